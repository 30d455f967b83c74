/*
 * Plays a hit voice sound while the moving object is in the chosen segment and the creature-count
 * checker lists player creatures. At most one boy sound and one girl sound play per visit, each at
 * the first matching creature's core Rigidbody. SoundUpdate resets the per-gender flags only when
 * the segment differs from the one RecordUpdate stored on the previous frame. Update must
 * therefore run the sound step before the record step.
 */
using System;
using UnityEngine;

namespace Biped
{
    public class HitMovingBlockEffect : MonoBehaviour
    {
        [NonSerialized] public CreatureCountChecker countChecker;
        [NonSerialized] public SimpleMoveObject move;
        /// <summary>
        /// -1 matches no real segment index, so the first frame counts as entering whatever segment
        /// the mover is in.
        /// </summary>
        [NonSerialized] public int moveSegmentIndexRecord = -1;
        [NonSerialized] public bool hitBoySoundPlayTag;
        [NonSerialized] public bool hitGirlSoundPlayTag;
        public int hitMoveSegmentIndex;
        public string hitBoySoundSampleName = "Play_Ono_Aku_Hit";
        public string hitGirlSoundSampleName = "Play_Ono_Sila_Hit";

        private void Awake()
        {
            countChecker = GetComponentInChildren<CreatureCountChecker>();
            move = GetComponentInChildren<SimpleMoveObject>();
        }

        private void Update()
        {
            SoundUpdate();
            RecordUpdate();
        }

        private void SoundUpdate()
        {
            if (countChecker == null)
            {
                return;
            }

            if (move == null)
            {
                return;
            }
            
            if (move.moveCurrentSegmentIndex == hitMoveSegmentIndex)
            {
                // The flags reset only on entry; after leaving the segment they stay set until the
                // next entry clears them.
                if (move.moveCurrentSegmentIndex != moveSegmentIndexRecord)
                {
                    hitBoySoundPlayTag = false;
                    hitGirlSoundPlayTag = false;
                }
                
                for (var i = 0; i < countChecker.creatureList.Count; i++)
                {
                    // Creatures that are not PT_Player are ignored, and a player of neither gender
                    // plays nothing.
                    if (countChecker.creatureList[i].playerType == PlayerType.PT_Player)
                    {
                        if (countChecker.creatureList[i].playerGender == PlayerGender.PG_Boy)
                        {
                            if (!hitBoySoundPlayTag)
                            {
                                MonoSingleton<SoundManager>.Instance.PlaySoundEffect(hitBoySoundSampleName, countChecker.creatureList[i].core.coreRig.gameObject);
                                hitBoySoundPlayTag = true;
                            }
                        }
                        else if (countChecker.creatureList[i].playerGender == PlayerGender.PG_Girl && !hitGirlSoundPlayTag)
                        {
                            MonoSingleton<SoundManager>.Instance.PlaySoundEffect(hitGirlSoundSampleName, countChecker.creatureList[i].core.coreRig.gameObject);
                            hitGirlSoundPlayTag = true;
                        }
                    }
                }
            }
        }
        
        private void RecordUpdate()
        {
            if (move == null)
            {
                return;
            }
            
            moveSegmentIndexRecord = move.moveCurrentSegmentIndex;
        }
    }
}
