/*
 * Plays a sound and a visual effect when the moving object enters a new segment or changes
 * direction, using every info entry that matches the new direction and segment index. Each frame,
 * InfoUpdate compares the mover's current direction and segment with the values RecordUpdate
 * stored at the end of the previous frame, and then RecordUpdate stores the current values. Update
 * must keep this order: recording first would make the comparison always equal, and nothing would
 * ever play.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class AutomaticMovingBlockEffect : AOIBehaviour
    {
        [NonSerialized] public Rigidbody rig;
        [NonSerialized] public SimpleMoveObject move;
        /// <summary>
        /// Start at 0, so on the first frame a mover at segment 0 with direction 0 counts as
        /// unchanged; any other starting pair fires at once.
        /// </summary>
        [NonSerialized] public int moveSegmentIndexRecord;
        [NonSerialized] public int moveDirRecord;
        [NonSerialized] public bool movePendingTagRecord;

        [Header("Info")]
        public List<AutomaticMovingBlockEffectInfo> infoList = new List<AutomaticMovingBlockEffectInfo>();

        private void Awake()
        {
            rig = GetComponentInChildren<Rigidbody>();
            move = GetComponentInChildren<SimpleMoveObject>();
        }

        private void Update()
        {
            InfoUpdate();
            RecordUpdate();
        }

        private void InfoUpdate()
        {
            if (move == null)
            {
                return;
            }
            
            // Only a change since the previous frame goes on to play effects; a mover that stays
            // put plays nothing.
            if (!(moveDirRecord != move.moveCurrentDirection || move.moveCurrentSegmentIndex != moveSegmentIndexRecord))
            {
                return;
            }

            // The loop does not stop at the first match, so duplicate entries for one direction
            // and segment each play.
            for (var i = 0; i < infoList.Count; i++)
            {
                if (infoList[i].direction == move.moveCurrentDirection &&
                    infoList[i].segmentIndex == move.moveCurrentSegmentIndex)
                {
                    if (!String.IsNullOrEmpty(infoList[i].soundName))
                    {
                        // The sound is played at the Rigidbody found in Awake.
                        MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(infoList[i].soundName, rig.gameObject);
                    }

                    if (infoList[i].vfxTrigger != null)
                    {
                        infoList[i].vfxTrigger.PlayEffect(infoList[i].vfxTrigger.transform.position, infoList[i].vfxTrigger.transform.rotation);
                    }
                }
            }
        }
        
        private void RecordUpdate()
        {
            if (move != null)
            {
                moveDirRecord = move.moveCurrentDirection;
                moveSegmentIndexRecord = move.moveCurrentSegmentIndex;
                movePendingTagRecord = move.movePendingUpdateTag;
            }
        }
    }
}
