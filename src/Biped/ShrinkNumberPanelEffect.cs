/*
 * Presents a ShrinkNumberPanel on the same GameObject each frame, using only its synced state and
 * count plus its moving platform's values. Update runs the popup, effect and sound steps, then
 * RecordUpdate stores syncState, the valid count and the platform's tick offset, so the earlier
 * steps fire once per change by comparing against the previous frame. The popup bubble shows the
 * valid count against senseLimbNumber and is borrowed from and returned to DialogSystem. Shrink,
 * expand and move sounds are paired start and stop events tracked by flags.
 */
using System;
using UnityEngine;
using System.Text;

namespace Biped
{
    public class ShrinkNumberPanelEffect : AOIBehaviour
    {
        [Header("Shrink Sound")]
        public GameObject shrinkSoundObj;

        public string startShrinkEventName = "Play_TriggerPanel_gen_folding_start";

        public string stopShrinkEventName = "Play_TriggerPanel_gen_folding_stop";

        public string startExpandEventName = "Play_TriggerPanel_gen_folding_start";

        public string stopExpandEventName = "Play_TriggerPanel_gen_folding_stop";

        [Header("Move Sound")]
        public GameObject moveSoundObj;

        public string startMoveEventName = "Play_TriggerMovePanel_4x4_start";

        public string stopMoveEventName = "Play_TriggerMovePanel_4x4_stop";

        [Header("Particle")]
        public VFXTrigger scaleVFXTrigger;

        public VFXTrigger moveVFXTrigger;

        [NonSerialized]
        public ShrinkNumberPanel panel;

        [NonSerialized]
        public LimbCountBubbleDialog popChat;

        [NonSerialized]
        public Transform popchatTrans;

        [Header("Popchat")]
        public string popchatLabel = "Hint_Feet";

        public float popchatVisibleDistance = 1;

        public Color popchatRequireTextColor = Color.white;

        public Color popchatMatchTextColor = Color.white;

        public Color popchatConfiltTextColor = Color.red;

        /// <summary>
        /// Hex RGBA forms of the three colours, filled in Awake.
        /// </summary>
        [NonSerialized]
        private string popchatRequireTextColorString = "";

        [NonSerialized]
        private string popchatMatchTextColorString = "";

        [NonSerialized]
        private string popchatConflictTextColorString = "";

        [NonSerialized]
        public StringBuilder popchatStringBuilder = new StringBuilder(30);

        [NonSerialized]
        public string popchatRichText = "";

        [Header("LimbSound")]
        public string limbCountChangedSoundEvent = "Play_HUD_Feet_Count";

        /// <summary>
        /// Each flag is true between a start event and its matching stop event.
        /// </summary>
        [NonSerialized]
        public bool shrinkSoundPlayTag;

        [NonSerialized]
        public bool expandSoundPlayTag;

        [NonSerialized]
        public bool moveSoundPlayTag;

        /// <summary>
        /// Previous-frame values written by RecordUpdate.
        /// </summary>
        [NonSerialized]
        public ShrinkNumberPanelState syncStateRecord;

        [NonSerialized]
        public int validLimbCountRecord = -1;

        /// <summary>
        /// -1 means not yet seeded; PopchatUpdate first copies the current count in, so no count
        /// sound plays at start.
        /// </summary>
        [NonSerialized]
        public int movePlatformLimbCountRecord = -1;

        [NonSerialized]
        public int movePlatformTickOffsetRecord;

        /// <summary>
        /// Height above the rigidbody along its up axis at which the effects spawn.
        /// </summary>
        [NonSerialized]
        public float scaleHeightOffset = 0.75f;

        [NonSerialized]
        public float moveHeightOffset = 0.75f;

        /// <summary>
        /// Needs a Graphics/UITransform child to anchor the bubble.
        /// </summary>
        private void Awake()
        {
            panel = GetComponent<ShrinkNumberPanel>();
            popchatTrans = transform.Find("Graphics").Find("UITransform");
            popchatMatchTextColorString = ColorUtility.ToHtmlStringRGBA(popchatMatchTextColor);
            popchatConflictTextColorString = ColorUtility.ToHtmlStringRGBA(popchatConfiltTextColor);
            popchatRequireTextColorString = ColorUtility.ToHtmlStringRGBA(popchatRequireTextColor);
        }

        private void Update()
        {
            PopchatUpdate();
            MoveVFXUpdate();
            ScaleVFXUpdate();
            ShrinkSoundUpdate();
            MoveSoundUpdate();
            RecordUpdate();
        }

        /// <summary>
        /// When called with false, a held bubble is returned to DialogSystem at once instead of
        /// waiting for its hide.
        /// </summary>
        public override void DoAOIUpdate(bool flag)
        {
            base.DoAOIUpdate(flag);
            if (popChat != null && !flag)
            {
                DialogSystem.Instance.Reclaim<LimbCountBubbleDialog>(popChat);
                popChat = null;
            }
        }

        private void PopchatUpdate()
        {
            if (!panel)
                return;
            if (!panel.IsInit())
                return;
            if (movePlatformLimbCountRecord == -1)
                movePlatformLimbCountRecord = panel.syncValidLimbCount;
            // update ui
            if (!popchatTrans)
                return;
            // Shows the bubble while its anchor is active and
            // CreatureRegister.IsNearestInDistance2D accepts it, requiring and anchoring a bubble
            // the first time.
            if (popchatTrans.gameObject.activeInHierarchy && CreatureRegister.IsNearestInDistance2D(popchatTrans.position, popchatVisibleDistance))
            {
                if (!popChat)
                {
                    popChat = DialogSystem.Instance.Require<LimbCountBubbleDialog>();
                    popChat.SetAnchorTransform(popchatTrans);
                    UpdateRichText();
                }
                if (popChat)
                {
                    popChat.Show();
                }
            }
            else if (popChat != null)
            {
                // Hiding can take more than one frame, so Hide is called again each frame and the
                // bubble is returned only once its state reads HIDE.
                popChat.Hide();
                // if hide ui finish.
                if (popChat.state == BubbleDialogState.HIDE)
                {
                    DialogSystem.Instance.Reclaim<LimbCountBubbleDialog>(popChat);
                    popChat = null;
                }
            }
            // Refreshes the count every frame regardless of visibility.
            UpdateRichText();
            // The count sound plays on any change of the synced count, even while no bubble is
            // shown.
            if (panel.syncValidLimbCount != movePlatformLimbCountRecord)
            {
                movePlatformLimbCountRecord = panel.syncValidLimbCount;
                MonoSingleton<SoundManager>.Instance.PlaySoundEffect(limbCountChangedSoundEvent, popchatTrans.gameObject);
            }
        }

        /// <summary>
        /// On entering SHRINK, plays the scale effect twice, at the front and back edges of the
        /// panel. Each point is half the collider depth times the rigidbody's local z scale along
        /// ±forward, raised by scaleHeightOffset; for a depth of 4 and scale 1 that is 2 units each
        /// way and 0.75 up.
        /// </summary>
        private void ScaleVFXUpdate()
        {
            if (!panel)
                return;
            if (!panel.IsInit())
                return;
            if (!scaleVFXTrigger)
                return;
            if (panel.syncState == ShrinkNumberPanelState.SHRINK && syncStateRecord != ShrinkNumberPanelState.SHRINK)
            {
                var forwardPos = panel.panelRig.position + panel.panelRig.transform.forward * panel.panelCollider.size.z * 0.5f * panel.panelRig.transform.localScale.z + panel.panelRig.transform.up * scaleHeightOffset;
                var forwardPosBackward = panel.panelRig.position + -panel.panelRig.transform.forward * panel.panelCollider.size.z * 0.5f * panel.panelRig.transform.localScale.z + panel.panelRig.transform.up * scaleHeightOffset;
                var rotation = panel.panelRig.rotation;
                scaleVFXTrigger.PlayEffect(forwardPos, rotation);
                scaleVFXTrigger.PlayEffect(forwardPosBackward, rotation);
            }
        }

        /// <summary>
        /// Skipped when the platform's start and end offsets lie within 0.001 of each other. An
        /// effect fires on the left edge (-right) when the tick offset reaches or leaves 0, and on
        /// the right edge when it reaches or leaves the timeLooper's phaseTickCount. The edge is
        /// half the collider width out, and the spawn rotation combines the panel's rotation with
        /// the prefab's own.
        /// </summary>
        private void MoveVFXUpdate()
        {
            if (!panel)
                return;
            if (!panel.IsInit())
                return;
            if (!moveVFXTrigger)
                return;
            if (Vector3.Distance(panel.movePlatform.startOffset, panel.movePlatform.endOffset) < 0.001f)
                return;
            if (panel.movePlatform.tickOffSet.Value == 0 && movePlatformTickOffsetRecord != 0 || panel.movePlatform.tickOffSet.Value != 0 && movePlatformTickOffsetRecord == 0)
            {
                var rightPos = panel.panelRig.position + -panel.panelRig.transform.right * panel.panelCollider.size.x * 0.5f + panel.panelRig.transform.up * moveHeightOffset;
                var rotation = panel.panelRig.rotation;
                moveVFXTrigger.PlayEffect(rightPos, rotation * moveVFXTrigger.particlePrefab.transform.rotation);
            }
            if (panel.movePlatform.tickOffSet.Value == panel.movePlatform.timeLooper.phaseTickCount && movePlatformTickOffsetRecord != panel.movePlatform.timeLooper.phaseTickCount || panel.movePlatform.tickOffSet.Value != panel.movePlatform.timeLooper.phaseTickCount && movePlatformTickOffsetRecord == panel.movePlatform.timeLooper.phaseTickCount)
            {
                var rightPos = panel.panelRig.position + panel.panelRig.transform.right * panel.panelCollider.size.x * 0.5f + panel.panelRig.transform.up * moveHeightOffset;
                var rotation = panel.panelRig.rotation * moveVFXTrigger.particlePrefab.transform.rotation;
                moveVFXTrigger.PlayEffect(rightPos, rotation);
            }
        }

        /// <summary>
        /// Acts only on a change of syncState. Entering SHRINK stops a playing expand sound and
        /// starts the shrink one, entering EXPAND does the reverse, and any other state stops
        /// whichever is playing. The flags keep each start matched by a single stop.
        /// </summary>
        private void ShrinkSoundUpdate()
        {
            if (!panel)
                return;
            if (!panel.IsInit())
                return;
            if (!shrinkSoundObj)
                return;
            if (panel.syncState == syncStateRecord)
                return;
            if (panel.syncState == ShrinkNumberPanelState.SHRINK)
            {
                if (expandSoundPlayTag && !string.IsNullOrEmpty(stopExpandEventName))
                {
                    expandSoundPlayTag = false;
                    MonoSingleton<SoundManager>.Instance.PlaySoundEffect(stopExpandEventName, shrinkSoundObj);
                }
                if (!shrinkSoundPlayTag && !string.IsNullOrEmpty(startShrinkEventName))
                {
                    shrinkSoundPlayTag = true;
                    MonoSingleton<SoundManager>.Instance.PlaySoundEffect(startShrinkEventName, shrinkSoundObj);
                }
            }
            else if (panel.syncState == ShrinkNumberPanelState.EXPAND)
            {
                if (shrinkSoundPlayTag && !string.IsNullOrEmpty(stopShrinkEventName))
                {
                    shrinkSoundPlayTag = false;
                    MonoSingleton<SoundManager>.Instance.PlaySoundEffect(stopShrinkEventName, shrinkSoundObj);
                }
                if (!expandSoundPlayTag && !string.IsNullOrEmpty(stopExpandEventName))
                {
                    expandSoundPlayTag = true;
                    MonoSingleton<SoundManager>.Instance.PlaySoundEffect(startExpandEventName, shrinkSoundObj);
                }
            }
            else
            {
                if (shrinkSoundPlayTag && !string.IsNullOrEmpty(stopShrinkEventName))
                {
                    shrinkSoundPlayTag = false;
                    MonoSingleton<SoundManager>.Instance.PlaySoundEffect(stopShrinkEventName, shrinkSoundObj);
                }
                if (expandSoundPlayTag && !string.IsNullOrEmpty(stopExpandEventName))
                {
                    expandSoundPlayTag = false;
                    MonoSingleton<SoundManager>.Instance.PlaySoundEffect(stopExpandEventName, shrinkSoundObj);
                }
            }
        }

        /// <summary>
        /// Follows the platform's isMoving flag directly rather than a recorded value, sending the
        /// start event once when motion begins and the stop event once when it ends.
        /// </summary>
        private void MoveSoundUpdate()
        {
            if (!panel)
                return;
            if (!panel.IsInit())
                return;
            if (!moveSoundObj)
                return;
            if (panel.movePlatform.isMoving)
            {
                if (!moveSoundPlayTag)
                {
                    moveSoundPlayTag = true;
                    MonoSingleton<SoundManager>.Instance.PlaySoundEffect(startMoveEventName, moveSoundObj);
                }
            }
            else if (moveSoundPlayTag)
            {
                moveSoundPlayTag = false;
                MonoSingleton<SoundManager>.Instance.PlaySoundEffect(stopMoveEventName, moveSoundObj);
            }
        }

        /// <summary>
        /// Must run last in Update so every step above compares against the previous frame.
        /// </summary>
        private void RecordUpdate()
        {
            if (!panel)
                return;
            if (!panel.IsInit())
                return;
            syncStateRecord = panel.syncState;
            validLimbCountRecord = panel.syncValidLimbCount;
            movePlatformTickOffsetRecord = panel.movePlatform.tickOffSet.Value;
        }

        /// <summary>
        /// Passes the synced count and the required number to the bubble, and does nothing when no
        /// bubble is held.
        /// </summary>
        private void UpdateRichText()
        {
            if (popChat)
                popChat.SetLimbCount(panel.syncValidLimbCount, panel.senseLimbNumber);
        }

    }
}
