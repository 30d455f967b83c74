/*
 * Shows the terms text and the privacy text in a scrollable panel, either as a two-page first-run
 * acceptance flow or as a read-only view of one text. InitShowMenu picks the mode from the static
 * AgreementOption and the saved bAcceptAgreement flag, then sets the text, hints and visible
 * buttons. FireInputEvent then drives scrolling, page changes and closing. A one-second input lock
 * set by resetTimer is counted down inside FireInputEvent, so each page shown starts by ignoring
 * input. Acceptance is written to ArchiveManager data and saved before the panel hides and the
 * welcome menu is shown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

namespace Biped
{
    public class AgreementPanelUINode : GameUIBaseNode
    {
        #region members

        public string strContentKey = "Policy_Terms";
        public string strComfirmKey = "Policy_Confirm";
        public TextMeshProUGUI txAgreement;
        public Scrollbar scrollBar;

        /// <summary>
        /// Number of presses needed to cross the whole scrollbar; InitShowMenu turns it into
        /// valueOneStep.
        /// </summary>
        [Range(1, 50)]
        public int stepScrollBar = 20;

        public MouseButton btnReject;
        public MouseButton btnAccept;
        public MouseButton btnBack;
        public JoystickHint hint;

        /// <summary>
        /// Cached scrollbar position in 0..1, kept apart from scrollBar.value. MoveUp raises it,
        /// MoveDown lowers it, and SetScrollBarValue clamps it before writing it to the widget.
        /// </summary>
        private float valueScrollBar = 1;
        /// <summary>
        /// Overwritten in InitShowMenu before any scroll input is read.
        /// </summary>
        private float valueOneStep = 5f * 0.01f;

        /// <summary>
        /// Seconds left of the input lock; while positive, FireInputEvent only counts it down and
        /// swallows the input.
        /// </summary>
        private float timer = 0;
        private float timeout = 1;

        private Animator m_Animator;
        /// <summary>
        /// Counts submits in the first-run flow: 1 switches to the privacy page, 2 accepts and
        /// closes.
        /// </summary>
        public int Step = 0;
        /// <summary>
        /// Static, so it is shared by every instance. None means the first-run flow; any other
        /// value opens the matching text read-only, once the agreement has been accepted.
        /// </summary>
        public static Option AgreementOption = Option.None;

        public enum Option
        {
            None,
            Agreement,
            Policy
        }
        #endregion

        public override GameMenuType menuType { get { return GameMenuType.Game_Menu_AgreementPanel; } }

        #region override functions

        public override void InitShowMenu()
        {
            base.InitShowMenu();

            valueScrollBar = 1;
            // With the default 20 steps, each press moves 1/20 = 0.05 of the bar.
            valueOneStep = 1f / stepScrollBar;

            // First-run mode whenever no specific text was requested or the agreement was never
            // accepted, so a save without acceptance always gets the accept and reject layout.
            bool start = (AgreementOption == Option.None || !ArchiveManager.data.bAcceptAgreement);
            if (start)
            {
                resetTimer();
                SetContent(true);
                hint.SetHint(new string[] { "Policy_Reject", "Policy_Accept" }, new JoystickIcon[] { JoystickIcon.ButtonB, JoystickIcon.ButtonA });

            }
            else
            {
                // Read-only view: Agreement shows the terms, and any other option shows the
                // privacy text.
                SetContent(AgreementOption == Option.Agreement);
                hint.SetHint(new string[] { "Button_Yes" }, new JoystickIcon[] { JoystickIcon.ButtonA });

            }
            // Back is offered only in read-only view; accept and reject only in first-run mode.
            btnBack.display = !start;
            btnAccept.display = start;
            btnReject.display = start;

            // The Animator is looked up once and cached; FireInputEvent uses it to play the fade
            // to the privacy page.
            if (m_Animator == null)
            {
                m_Animator = GetComponent<Animator>();
            }

            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Game_Option");
        }

        void resetTimer()
        {
            timer = timeout;
        }

        void resetScrollView()
        {
            if (scrollBar != null)
            {
                scrollBar.value = 1f;
            }
        }
        void SetContent(bool isAgreement)
        {
            if (isAgreement)
                txAgreement.text = GetAgreementContent();
            else
                txAgreement.text = GetPrivatePolicyContent();
        }
        /// <summary>
        /// Records both agreement and privacy acceptance and saves before hiding, so the next
        /// InitShowMenu sees bAcceptAgreement as true.
        /// </summary>
        void CloseMenu()
        {
            ArchiveManager.data.bAcceptAgreement = true;
            ArchiveManager.data.bAcceptPrivacy = true;
            SimpleSingleton<ArchiveManager>.Instance.Save();

            Hide();
        }
        #endregion

        #region input

        protected override bool FireInputEvent()
        {
            // Input lock: every call while the timer runs is consumed, so a press in the first
            // second after opening or changing page has no effect.
            if (timer > 0)
            {
                timer -= Time.deltaTime;
                return true;
            }
            // Down and up are checked before submit and cancel, so they win when several are
            // active in the same call.
            if (BipedInputControl.isDown)
            {
                this.MoveDown();
                return true;
            }
            else if (BipedInputControl.isUp)
            {
                this.MoveUp();
                return true;
            }
            if (BipedInputControl.isSubmit)
            {
                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm");

                // Any requested option returns straight to the welcome menu without recording
                // acceptance, even when the first-run layout was shown.
                if (AgreementOption != Option.None)
                {
                    Hide();
                    return true;
                }
                // The first submit (Step 1) fades in the privacy page, scrolls it to the top and
                // restarts the input lock. The second submit (Step 2) accepts and closes.
                Step++;
                if (Step == 2)
                {
                    CloseMenu();
                }
                else
                {
                    m_Animator.Play("useraggreementfadein");
                    SetContent(false);
                    resetScrollView();
                    resetTimer();
                }
                return true;
            }
            else if (BipedInputControl.isCancel)
            {
                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Cancel");
                // Only the first-run flow asks for confirmation. The dialog text comes from
                // strComfirmKey, and its single Yes button calls OnConfirmReject. In read-only
                // view, cancel is consumed with only the sound.
                if (AgreementOption == Option.None)
                {

                    GameMenuManager.GetInstance().Popup(PopupType.Dialog, "", SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString(strComfirmKey), new Action[]
                    {
                        OnConfirmReject
                    }, new string[] { "Button_Yes" },
                    new JoystickIcon[] { JoystickIcon.ButtonA });
                }

                return true;
            }
            return base.FireInputEvent();
        }

        /// <summary>
        /// Hides this panel first, then always shows the welcome menu.
        /// </summary>
        void Hide()
        {
            GameMenuManager.GetInstance().HideMenu(GameMenuType.Game_Menu_AgreementPanel);

            GameMenuManager.GetInstance().ShowMenu(GameMenuType.Game_Menu_Welcome);

        }

        #endregion

        #region 滚动条

        void MoveUp()
        {
            SetScrollBarValue(valueScrollBar + valueOneStep);
        }

        void MoveDown()
        {
            SetScrollBarValue(valueScrollBar - valueOneStep);
        }

        /// <summary>
        /// Clamps to 0..1 and plays the select sound only when the value actually changes. For
        /// example, at 0.02 with a 0.05 step, MoveDown moves to 0 with a sound, and the next press
        /// stays at 0 silently.
        /// </summary>
        private void SetScrollBarValue(float value)
        {//通过移动ScrollBar实现移动，控制显示范围
            if (scrollBar != null)
            {
                float preValue = valueScrollBar;
                valueScrollBar = value;
                valueScrollBar = Mathf.Clamp(valueScrollBar, 0, 1f);
                scrollBar.value = valueScrollBar;

                if (preValue != valueScrollBar)
                {
                    MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Select_Vertical", this.gameObject);
                }
            }
        }
        #endregion

        /// <summary>
        /// The terms text comes from the configurable strContentKey, while the privacy text below
        /// uses a fixed key.
        /// </summary>
        string GetAgreementContent()
        {
            return SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString(strContentKey);

        }

        string GetPrivatePolicyContent()
        {
            return SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Privacy_Terms");

        }

        #region Popup Events

        public void OnCancelReject()
        {
        }

        public void OnConfirmReject()
        {
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm");
        }

        #endregion


    }
}
