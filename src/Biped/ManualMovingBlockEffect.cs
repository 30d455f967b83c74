/*
 * Plays one-shot visual and sound cues for a moving block by watching a SimpleMoveObject found on
 * this object or its children. Each frame VFXUpdate and SoundUpdate compare the object's current
 * direction and pending-move tag with the values stored on the previous frame, and only then
 * RecordUpdate stores the new values. Cues therefore fire once per change, and calling
 * RecordUpdate earlier in Update would make every comparison see no change.
 */
using System;
using UnityEngine;

namespace Biped {
    public class ManualMovingBlockEffect : AOIBehaviour {
        /// <summary>
        /// Found in Awake; every sound cue is emitted on this rigidbody's GameObject.
        /// </summary>
        [NonSerialized]
        public Rigidbody rig;

        [NonSerialized]
        public SimpleMoveObject move;

        /// <summary>
        /// Direction and pending tag as seen on the previous frame; they start at 0 and false, so
        /// an object that is already pending on the first frame triggers a cue at once.
        /// </summary>
        [NonSerialized]
        public int moveDirRecord;

        [NonSerialized]
        public bool movePendingTagRecord;

        [Header("Particle")]
        public VFXTrigger moveOutVFXTrigger;
        public VFXTrigger moveInVFXTrigger;

        [Header("Sound")]
        public string moveOutSampleName = "Play_obj_slotblock_moveout";

        public string moveInSampleName = "Play_obj_slotblock_movein";

        public string moveStopSampleName = "Play_obj_slotblock_move_stop";

        private void Awake()
        {
            rig = GetComponentInChildren<Rigidbody>();
            move = GetComponentInChildren<SimpleMoveObject>();
        }

        private void Update()
        {
            // VFX and sound both run before RecordUpdate so that they read the same change.
            VFXUpdate();
            SoundUpdate();
            RecordUpdate();
        }

        /// <summary>
        /// Chooses at most one effect. When the pending tag has just turned on, a direction of
        /// exactly 1 picks the move-out trigger and any other direction the move-in trigger; when
        /// the tag has just turned off, no effect plays. When the tag stays on but the direction
        /// changes, the test is direction &gt; 0 instead, so a switch from -1 to 2 plays move-out.
        /// </summary>
        private void VFXUpdate()
        {
            if (!move)
                return;
            // Neither value changed since the last frame, so there is nothing to cue.
            if (moveDirRecord == move.moveCurrentDirection && move.movePendingUpdateTag == movePendingTagRecord)
                return;
            if (movePendingTagRecord != move.movePendingUpdateTag) {
                if (move.movePendingUpdateTag) {
                    if (move.moveCurrentDirection == 1) {
                        if (moveOutVFXTrigger) {
                            moveOutVFXTrigger.PlayEffect(moveOutVFXTrigger.transform.position, moveOutVFXTrigger.transform.rotation);
                            return;
                        }
                    } else if (moveInVFXTrigger) {
                        moveInVFXTrigger.PlayEffect(moveInVFXTrigger.transform.position, moveInVFXTrigger.transform.rotation);
                        return;
                    }
                }
            } else if (move.movePendingUpdateTag && moveDirRecord != move.moveCurrentDirection) {
                if (move.moveCurrentDirection > 0) {
                    if (moveOutVFXTrigger) {
                        moveOutVFXTrigger.PlayEffect(moveOutVFXTrigger.transform.position, moveOutVFXTrigger.transform.rotation);
                        return;
                    }
                } else if (moveInVFXTrigger) {
                    moveInVFXTrigger.PlayEffect(moveInVFXTrigger.transform.position, moveInVFXTrigger.transform.rotation);
                }
            }
        }

        /// <summary>
        /// Uses the same change detection and direction rules as VFXUpdate, and also plays the stop
        /// sample when the pending tag turns off. A null or empty sample name skips that cue.
        /// </summary>
        private void SoundUpdate()
        {
            if (!move)
                return;
            if (moveDirRecord == move.moveCurrentDirection && move.movePendingUpdateTag == movePendingTagRecord)
                return;
            if (movePendingTagRecord != move.movePendingUpdateTag) {
                if (move.movePendingUpdateTag) {
                    if (move.moveCurrentDirection == 1) {
                        if (!string.IsNullOrEmpty(moveOutSampleName)) {
                            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(moveOutSampleName, rig.gameObject);
                            return;
                        }
                    } else if (!string.IsNullOrEmpty(moveInSampleName)) {
                        MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(moveInSampleName, rig.gameObject);
                        return;
                    }
                } else if (!string.IsNullOrEmpty(moveStopSampleName)) {
                    MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(moveStopSampleName, rig.gameObject);
                    return;
                }
            } else if (move.movePendingUpdateTag && moveDirRecord != move.moveCurrentDirection) {
                if (move.moveCurrentDirection > 0) {
                    if (!string.IsNullOrEmpty(moveOutSampleName)) {
                        MonoSingleton<SoundManager>.Instance.PlaySoundEffect(moveOutSampleName, rig.gameObject);
                        return;
                    }
                } else if (!string.IsNullOrEmpty(moveInSampleName)) {
                    MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(moveInSampleName, rig.gameObject);
                }
            }
        }

        /// <summary>
        /// Runs last in Update so that the two methods above always compare against the previous
        /// frame's values.
        /// </summary>
        private void RecordUpdate()
        {
            if (move != null) {
                moveDirRecord = move.moveCurrentDirection;
                movePendingTagRecord = move.movePendingUpdateTag;
            }
        }
    }
}
