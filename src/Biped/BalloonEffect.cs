/*
 * Presents a balloon's state on each rendered frame through scale fades and wind, charge and rope
 * sounds. It reads only the Balloon's synced fields and its attach joint, so it behaves the same
 * on the authority and on other peers. Update runs the presentation steps first and RecordUpdate
 * last; each step compares current values with the records of the previous frame to fire one-shot
 * sounds and to time the fade cascade, so RecordUpdate has to stay at the end.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Biped
{
    public class BalloonEffect : AOIBehaviour
    {
        /// <summary>
        /// Delay in seconds between successive fade elements in the death and revival cascades.
        /// </summary>
        [Header("Scale")] [System.NonSerialized] public float scaleExecuteTimeInterval = 0.12f;
        [Header("Icon Dialog")] public float dialogOffsetAngle = 0;
        public CreatureCountChecker dialogChecker;
        [Header("Sound")] public bool moveSoundEnableTag = true;
        [System.NonSerialized] public string ropeDragPlaySound = "Play_SFX_Rope_Drag_Force";
        [System.NonSerialized] public string ropeDragStopSound = "Stop_SFX_Rope_Drag_Force";
        [System.NonSerialized] public string ropeBreakSound = "Play_SFX_Rope_Break";
        [System.NonSerialized] public string chargeSound = "Play_obj_balloon_charge";
        [System.NonSerialized] public string dischargeSound = "Play_obj_balloon_discharge";
        [System.NonSerialized] public string moveStartSound = "Play_SFX_Balloon_Fly_Wind";
        [System.NonSerialized] public string moveStopSound = "Stop_SFX_Balloon_Fly_Wind";

        /// <summary>
        /// Rope segment whose rigidbody carries the rope sounds; the rope needs more than five
        /// segments.
        /// </summary>
        [System.NonSerialized] public int ropeDragSegmentIndex = 5;

        [System.NonSerialized] public Balloon balloon;
        [System.NonSerialized] public List<SimpleDisplayScaleFade> scaleFadeList;
        [System.NonSerialized] public IconBubbleDialogHandler dialogHandler;
        [System.NonSerialized] public bool dialogShowTag;
        /// <summary>
        /// Previous-frame copies used for edge detection; stateRecord starts as DEAD.
        /// </summary>
        [System.NonSerialized] public BalloonState stateRecord = BalloonState.DEAD;
        [System.NonSerialized] public bool ropeDragSoundPlayTag;
        [System.NonSerialized] public bool moveSoundPlayTag;
        [System.NonSerialized] public bool jointBreakTagRecord;
        /// <summary>
        /// Time.time stamps of entering and leaving DEAD, written by RecordUpdate.
        /// </summary>
        [System.NonSerialized] public float stateDeadActiveTime;
        [System.NonSerialized] public float stateDeadInactiveTime;

        void Awake()
        {
            balloon = GetComponent<Balloon>();
            scaleFadeList = new List<SimpleDisplayScaleFade>(GetComponentsInChildren<SimpleDisplayScaleFade>());
            dialogHandler = GetComponentInChildren<IconBubbleDialogHandler>();
            dialogHandler.Init();
        }

        void Update()
        {
            // Skips frames until balloon.IsInit() is true, because the steps below read parts that
            // Balloon.Init caches.
            if (!balloon.IsInit())
            {
                return;
            }
            ScaleUpdate();
            MoveSoundUpdate();
            ChargeSoundUpdate();
            RopeSoundUpdate();
            RecordUpdate();
        }

        private void ScaleUpdate()
        {
            // On death, element i fades out once i × 0.12 s have passed since stateDeadActiveTime;
            // with four elements the thresholds are 0, 0.12, 0.24 and 0.36 s.
            if (balloon.syncState == BalloonState.DEAD)
            {
                for (int i = 0; i < scaleFadeList.Count; i++)
                {
                    if (Time.time - stateDeadActiveTime >= (i * scaleExecuteTimeInterval))
                    {
                        if (scaleFadeList[i].state == SimpleDisplayFadeState.SUSTAIN)
                        {
                            scaleFadeList[i].Disappear();
                        }
                    }
                }
            }
            else
            {
                if (scaleFadeList.Count > 0)
                {
                    // The first element's fade-out follows the synced collider scale, so the
                    // visible body shrinks together with the top collider.
                    scaleFadeList[0].SetScaleFadeOut(balloon.syncTopColliderScale);
                    for (int i = 0; i < scaleFadeList.Count; i++)
                    {
                        // Revival runs the cascade backwards from stateDeadInactiveTime: the last
                        // element appears first, and with four elements element 0 appears after
                        // 0.36 s. Only SUSTAIN or SLEEP elements are switched, so each element is
                        // triggered once per cascade.
                        if (Time.time - stateDeadInactiveTime >= (((scaleFadeList.Count - 1) - i) * scaleExecuteTimeInterval))
                        {
                            if (scaleFadeList[i].state == SimpleDisplayFadeState.SLEEP)
                            {
                                scaleFadeList[i].Appear();
                            }
                        }
                    }
                }
            }
        }

        private void DialogUpdate()
        {
            if (!dialogHandler || !dialogChecker || !balloon)
            {
                return;
            }
            if (!dialogShowTag)
            {
                if (balloon.attachMatList != null)
                {
                    var former_show_tag = dialogChecker.creatureCount > 0;
                    foreach (var mat in balloon.attachMatList)
                    {
                        if (mat.limbCount > 0 || mat.type == CreatureAttachMaterialType.NORMAL)
                        {
                            former_show_tag = false;
                            break;
                        }
                    }
                    if (former_show_tag)
                    {
                        dialogShowTag = true;
                    }
                }
            }
            else
            {
                if (balloon.attachMatList != null)
                {
                    var latter_show_tag = dialogChecker.creatureCount > 0;
                    foreach (var mat in balloon.attachMatList)
                    {
                        if (mat.limbCount > 0 || mat.type == CreatureAttachMaterialType.NORMAL)
                        {
                            latter_show_tag = false;
                            break;
                        }
                    }
                    if (!latter_show_tag)
                    {
                        dialogShowTag = false;
                        dialogHandler.Hide();
                    }
                }
            }
        }

        private void MoveSoundUpdate()
        {
            if (!balloon)
            {
                return;
            }
            if (!moveSoundEnableTag)
            {
                return;
            }
            if (!balloon.supportPad)
            {
                return;
            }
            // Only anchored balloons with sound enabled get here; the wind sound lasts for the
            // whole LEAK state, and moveSoundPlayTag makes start and stop fire once per edge.
            if (balloon.syncState == BalloonState.LEAK)
            {
                if (!moveSoundPlayTag)
                {
                    SoundManager.Instance.PlaySoundEffect(moveStartSound, balloon.topRig.gameObject);
                    moveSoundPlayTag = true;
                }
            }
            else
            {
                if (moveSoundPlayTag)
                {
                    SoundManager.Instance.PlaySoundEffect(moveStopSound, balloon.topRig.gameObject);
                    moveSoundPlayTag = false;
                }
            }
        }

        private void ChargeSoundUpdate()
        {
            if (!balloon)
            {
                return;
            }
            // Only state changes matter here; stateRecord is updated later in the same frame by
            // RecordUpdate.
            if (balloon.syncState == stateRecord)
            {
                return;
            }
            if (balloon.syncState == BalloonState.DEACTIVATE)
            {
                return;
            }
            else if (balloon.syncState == BalloonState.INFLATE)
            {
                // The charge sound fires only on a DEACTIVATE to INFLATE change.
                if (stateRecord == BalloonState.DEACTIVATE)
                {
                    SoundManager.Instance.PlaySoundEffect(chargeSound, balloon.topRig.gameObject);
                }
            }
        }

        private void RopeSoundUpdate()
        {
            if (!balloon)
            {
                return;
            }

            if (!balloon.attachJoint)
            {
                return;
            }

            // The drag sound runs while the rope is intact and accumulationValue is positive;
            // break_tag is true only on the first frame breakTag is seen set.
            var play_tag = !balloon.attachJoint.breakTag && (balloon.attachJoint.accumulationValue > 0f);
            var break_tag = !jointBreakTagRecord && balloon.attachJoint.breakTag;
            if (play_tag)
            {
                if (!ropeDragSoundPlayTag)
                {
                    SoundManager.Instance.PlaySoundEffect(ropeDragPlaySound, balloon.rope.segmentList[ropeDragSegmentIndex].rig.gameObject);
                    // The flag takes play_tag, true here and false in the stop branch, so each
                    // sound call happens once per change.
                    ropeDragSoundPlayTag = play_tag;
                }
            }
            else
            {
                if (ropeDragSoundPlayTag)
                {
                    SoundManager.Instance.PlaySoundEffect(ropeDragStopSound, balloon.rope.segmentList[ropeDragSegmentIndex].rig.gameObject);
                    ropeDragSoundPlayTag = play_tag;
                }
            }
            if (break_tag)
            {
                SoundManager.Instance.PlaySoundEffect(ropeBreakSound, balloon.rope.segmentList[ropeDragSegmentIndex].rig.gameObject);
            }
        }

        private void RecordUpdate()
        {
            if (!balloon)
            {
                return;
            }
            // Stamps the time of each DEAD edge for ScaleUpdate's cascades.
            if (stateRecord != balloon.syncState)
            {
                if (balloon.syncState == BalloonState.DEAD)
                {
                    stateDeadActiveTime = Time.time;
                }
                if (stateRecord == BalloonState.DEAD)
                {
                    stateDeadInactiveTime = Time.time;
                }
                stateRecord = balloon.syncState;
            }
            // Stored for RopeSoundUpdate's break check on the next frame.
            jointBreakTagRecord = balloon.attachJoint.breakTag;
        }
    }
}
