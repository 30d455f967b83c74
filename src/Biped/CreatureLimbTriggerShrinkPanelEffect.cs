/*
 * Presents a limb-count requirement on a shrinking panel. Each physics step it shows a
 * LimbCountBubbleDialog from the DialogSystem pool over popChatTrans. This happens while that
 * anchor is active and CreatureRegister reports a creature within popChatVisibleDistance of
 * popChatDetectCenter. It refreshes the dialog and plays a sound when the valid limb count
 * changes, and it returns the dialog to the pool once it has hidden. While the ScalePlatform
 * moves, it drives two animators from its loop progress. It shakes a vibration display while the
 * trigger is in conflict. AOI updates also toggle the dialog object.
 */
using System;
using UnityEngine;
using System.Text;

namespace Biped
{
    public class CreatureLimbTriggerShrinkPanelEffect : AOIBehaviour
    {
        public CreatureLimbNumberMatchTrigger trigger;

        public SimpleDisplayNumberDecal displayNumber;

        public ScalePlatform scaleMove;
        public Animator modelScaleAnimator;
        public Animator uvScaleAnimator;

        public SimpleDisplayVibration displayVibration;
            public float popChatVisibleDistance = 1.0f;
        public Transform popChatDetectCenter = null;

        public Transform popChatTrans = null;
        public bool popChatHideInfo = false;
        public string popChatLabel = "Hint_Feet";
        public Color requireTextColor = Color.white;
        public Color matchTextColor = Color.white;
        public Color confiltTextColor = Color.white;

        public string limbCountChangedSoundEvent = "Play_HUD_Feet_Count";
        public bool disableMatchSound = true;
        public string limbCountMatchSoundEvent = "Play_HUD_Stone_StepOn";

        [NonSerialized]
        public float displayVibrationIntensity = 0.0f;
        [NonSerialized]
        public float displayVibrationIntensityStep = 0.04f;
        private string richTex = "";
        private StringBuilder sb = new StringBuilder(30);
        /// <summary>
        /// -1 means no count has been read yet. The first step copies the current count, so no
        /// change sound plays at startup.
        /// </summary>
        private int recordCount = -1;
        private string matchcolorStr;
        private string confiltcolorStr;
        private string requireColorStr;

        private LimbCountBubbleDialog popChat;
        /// <summary>
        /// Last visibility decision, so Show and Hide are called only when it flips.
        /// </summary>
        private bool popChatLastShow;
        void Awake()
        {
            // Defaults the detection centre to this object, so the distance test and the gizmo
            // always have a position.
            if (popChatDetectCenter == null)
            {
                popChatDetectCenter = this.transform;
            }

            matchcolorStr = ColorUtility.ToHtmlStringRGBA(matchTextColor);
            confiltcolorStr = ColorUtility.ToHtmlStringRGBA(confiltTextColor);
            requireColorStr = ColorUtility.ToHtmlStringRGBA(requireTextColor);
        }

        /// <summary>
        /// Also enables or disables the held dialog's object with the AOI flag. Without a dialog,
        /// only the base update runs.
        /// </summary>
        public override void DoAOIUpdate(bool flag)
        {
            base.DoAOIUpdate(flag);
            if (popChat)
            {
                popChat.gameObject.SetActive(flag);
            }
        }

        void Start()
        {
            UpdateRichText();
        }

        /// <summary>
        /// Pushes the current count and requirement into the dialog. It does nothing while no
        /// dialog is held, which is why it runs again right after one is acquired.
        /// </summary>
        void UpdateRichText()
        {
            if (popChat)
            {
                popChat.SetLimbCount(trigger.validLimbCount, trigger.limbMatchRequirement);
        }
        }

        void FixedUpdate()
        {
            NumberFixedUpdate();
            AnimatorFixedUpdate();
            VibrationFixedUpdate();
        }

        /// <summary>
        /// Draws the dialog detection radius around the same centre the distance test uses.
        /// </summary>
        void OnDrawGizmos()
        {
            Gizmos.color = new Color(1f, 0.2f, 0.2f);

            Vector3 center = this.transform.position;
            if (popChatDetectCenter != null)
            {
                center = popChatDetectCenter.position;
            }

            Gizmos.DrawWireSphere(center, popChatVisibleDistance);
        }

        void NumberFixedUpdate()
        {
            if (!trigger)
                return;

            if (recordCount == -1)
            {
                recordCount = trigger.validLimbCount;
            }
            
            if (popChatTrans)
            {
                // hideInHierachy holds whether the anchor is active in the hierarchy. The bubble
                // can show, and gets updated, only while it is true.
                bool hideInHierachy = popChatTrans.gameObject.activeInHierarchy;
                bool show = hideInHierachy && CreatureRegister.IsNearestInDistance2D(popChatDetectCenter.position, popChatVisibleDistance);
                if (show != popChatLastShow)
                {
                    if (show)
                    {
                        if (popChat == null)
                        {
                            // A dialog is taken from the pool only when none is held. It is reused
                            // for later shows until it is reclaimed.
                            popChat = DialogSystem.Instance.Require<LimbCountBubbleDialog>();
                            popChat.SetAnchorTransform(popChatTrans);
                            UpdateRichText();
                        }
                        popChat.Show();
                    }
                    else if (popChat != null)
                    {
                        popChat.Hide();
                    }

                    popChatLastShow = show;
                }

                // After Hide, once the dialog reports HIDE it goes back to the pool and the field
                // is cleared, so the next show requires a fresh one.
                if (popChat && popChat.state == BubbleDialogState.HIDE)
                {
                    DialogSystem.Instance.Reclaim<LimbCountBubbleDialog>(popChat);
                    popChat = null;
                }

                // recordCount advances only while a dialog is held. A change that happens with no
                // dialog is still announced the next time one is present.
                if (hideInHierachy && trigger.validLimbCount != recordCount && popChat)
                {
                    UpdateRichText();
                    recordCount = trigger.validLimbCount;
                    popChat.SetExpression(PopChatContentType.EXP_TYPE_TEXT, richTex);

                    // With disableMatchSound true, the default, reaching the requirement plays the
                    // ordinary change sound instead of the match sound.
                    if (trigger.validLimbCount == trigger.limbMatchRequirement && !disableMatchSound)
                    {
                        MonoSingleton<SoundManager>.Instance.PlaySoundEffect(limbCountMatchSoundEvent, popChatTrans.gameObject);
                    }
                    else
                    {
                        MonoSingleton<SoundManager>.Instance.PlaySoundEffect(limbCountChangedSoundEvent, popChatTrans.gameObject);

                    }
                }

            }

        
        }

        void AnimatorFixedUpdate()
        {
            if (!scaleMove)
                return;

            if (!scaleMove.isMoving)
                return;

            if (!modelScaleAnimator || !uvScaleAnimator)
                return;

            // normalizedTime is the ScalePlatform loop progress at the current tick. The model
            // animator gets it remapped to the range 0 to 0.2 (0.5 becomes 0.1), and the UV
            // animator gets it unchanged.
            float normalizedTime = scaleMove.timeLooper.GetRatioTime(TimeCounter.TickID);
            modelScaleAnimator.SetFloat("ScaleTransitionNormalizedTime", Mathf.Lerp(0f, 0.2f, normalizedTime));
            uvScaleAnimator.SetFloat("ScaleTransitionNormalizedTime", normalizedTime);
        }

        void VibrationFixedUpdate()
        {
            if (!trigger || !displayVibration)
                return;

            // In conflict the intensity moves toward 0.032 by 0.04 per step, so it arrives in one
            // step. In any other status it drops to 0 just as fast.
            if (trigger.status == CreatureLimbNumberMatchTriggerStatus.CONFLICT)
            {
                displayVibrationIntensity = Mathf.MoveTowards(displayVibrationIntensity, 0.032f, displayVibrationIntensityStep);
            }
            else
            {
                displayVibrationIntensity = Mathf.MoveTowards(displayVibrationIntensity, 0.0f, displayVibrationIntensityStep); ;
            }

            if (displayVibrationIntensity > 0.0f)
            {
                displayVibration.SetVibrationFrameCountdown(2);
                displayVibration.SetVibrationIntensity(displayVibrationIntensity);
            }
        }
    }
}
