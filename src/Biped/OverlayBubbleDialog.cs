/*
 * Runs a screen-space dialog box that types in its text, lets the player skip the typing, and
 * shows a confirm button once the text is complete. Init clones the bubble and button materials,
 * sets the button icon and deactivates the object. Show reactivates it and subscribes RefreshIcon
 * to controller-type changes, and Hide removes that subscription. Each OnUpdate plays the appear
 * or disappear clip when the state changes, advances the typing clock, then handles the button;
 * RecordUpdate caches whether the pause menu is open, so input is ignored behind it.
 * IsDisplayFinished reports done only when every character is shown and either auto-finish was
 * requested or the player confirmed.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Biped
{
    public class OverlayBubbleDialog : Bubble
    {
        //logic state
        [NonSerialized] public float charAlphaStep = 0.1f;
        [NonSerialized] public float charDisplayInterval = 0.01f;
        [NonSerialized] public OverlayBubbleDialogAlignment displayAlignment = OverlayBubbleDialogAlignment.LEFT;
        [NonSerialized] public string displayText = "";

        [NonSerialized] public Color displayTextColor = Color.white;
        [NonSerialized] public Color displayBubbleColor = new Color(0.25f, 0.25f, 0.25f, 1f);
        [NonSerialized] public Color displayButtonColor = Color.white;

        //ui component
        [NonSerialized] public Image bubbleImage;
        [NonSerialized] public Animator bubbleAnimator;
        [NonSerialized] public Material bubbleMaterial;
        [NonSerialized] public TextMeshProUGUI tmpText;
        [NonSerialized] public Material tmpTextMat;
        [NonSerialized] public Image buttonImage;
        [NonSerialized] public Animator buttonAnimator;
        [NonSerialized] public Material buttonMaterial;

        //timeline
        [NonSerialized] public float displayTime = 0.0f;
        [NonSerialized] public bool displayShakeTag = false;
        /// <summary>
        /// When set, the text counts as finished as soon as it is fully typed, and the button never
        /// appears.
        /// </summary>
        [NonSerialized] public bool displayAutoFinishTag = false;
        [NonSerialized] public float displayAlpha = 0.0f;
        [NonSerialized] public int displayTextCount = 0;
        [NonSerialized] public int displayTextCountRecord = 0;
        /// <summary>
        /// Limits skipping to once per text; DisplayText clears it.
        /// </summary>
        [NonSerialized] public bool displayTextSkipTag = false;
        /// <summary>
        /// displayButtonTag tracks whether the button's appear clip has played, and
        /// displayButtonConfirmTag records the player's confirm for the current text.
        /// </summary>
        [NonSerialized] public bool displayButtonTag = false;
        [NonSerialized] public bool displayButtonConfirmTag = false;

        private bool pauseMenuOpen;

        public const float SHAKE_INTENSITY = 6.4f;
        /// <summary>
        /// Extra characters' worth of time added on a skip so the clock lands past the end; with 40
        /// characters at 0.02 s, displayTime jumps to (40+16)×0.02 = 1.12 s.
        /// </summary>
        public const int TEXT_SKIP_EXTEND = 16;

        public override void Init()
        {
            base.Init();
            var bubbleTrans = transform.Find("Bubble");
            bubbleImage = bubbleTrans.GetComponent<Image>();
            bubbleAnimator = bubbleTrans.GetComponent<Animator>();
            // Per-instance copies mean later changes to these materials touch only this dialog.
            bubbleMaterial = new UnityEngine.Material(bubbleImage.material);
            bubbleImage.material = bubbleMaterial;

            var textTrans = bubbleTrans.Find("Text");
            tmpText = textTrans.GetComponent<TextMeshProUGUI>();

            var buttonTrans = bubbleTrans.Find("Button");
            buttonImage = buttonTrans.GetComponent<Image>();
            buttonAnimator = buttonTrans.GetComponent<Animator>();
            buttonMaterial = new UnityEngine.Material(buttonImage.material);
            buttonImage.material = buttonMaterial;

            RefreshIcon(null);

            // Starts inactive; Show reactivates it, and BubbleUpdate deactivates it again on HIDE.
            gameObject.SetActive(false);
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            BubbleUpdate();
            TextUpdate();
            ButtonUpdate();
        }
        
        void BubbleUpdate()
        {
            if (state == BubbleDialogState.APPEAR)
            {
                if (stateRecord != state)
                {
                    // The clip starts from time 0 only on the first update in the new state.
                    bubbleAnimator.Play("overlaydialog_appear_left",0,0);
                }
            }
            else if (state == BubbleDialogState.DISAPPEAR)
            {
                if (stateRecord != state)
                {
                    bubbleAnimator.Play("overlaydialog_disappear_left",0,0);
                }
            }
            else if (state == BubbleDialogState.HIDE)
            {
                gameObject.SetActive(false);
            }
        }

        void ButtonUpdate()
        {
            var displayButtonNow = false;
            if (state == BubbleDialogState.SHOW)
            {
                // The button is wanted only while shown, fully typed, not auto-finishing and not
                // yet confirmed, so a confirm sends the next frame into the else branch, which
                // hides the button.
                if (!displayAutoFinishTag && !displayButtonConfirmTag && displayTextCount == tmpText.textInfo.characterCount)
                {
                    displayButtonNow = true;
                }
            }

            if (displayButtonNow)
            {
                // The frame that plays the appear clip reads no input, so a skip press handled in
                // TextUpdate on the same frame cannot also confirm.
                if (!displayButtonTag)
                {
                    displayButtonTag = true;
                    buttonAnimator.Play("overlaydialog_button_appear", 0, 0);
                }
                else
                {
                    if(!pauseMenuOpen)
                    { 
                        // A touch counts only on the frame it begins.
                        if (BipedInputControl.isSubmit || BipedInputControl.isClick ||
                            (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began))
                        {
                            displayButtonConfirmTag = true;
                            // The click sound plays only in local or server games; on clients the
                            // confirm is silent.
                            if (Game.isLocal || Game.isServer)
                            {
                                Biped.SoundManager.GetInstance().PlaySoundEffect("Play_UI_Volume_Change", gameObject);
                            }
                        }
                    }
                }
            }
            else
            {
                if (displayButtonTag)
                {
                    displayButtonTag = false;
                    buttonAnimator.Play("overlaydialog_button_disappear", 0, 0);
                }
            }
        }
        
        void TextUpdate()
        {
            if (state == BubbleDialogState.SHOW)
            {
                
                // Only the side with authority can skip, and not while the pause menu is open.
                if(Game.hasAuthority && !pauseMenuOpen)
                {
                if (BipedInputControl.isSubmit || BipedInputControl.isClick)
                {
                    if (displayTextCount < tmpText.textInfo.characterCount && !displayTextSkipTag)
                    {
                        displayTextSkipTag = true;

                        Biped.SoundManager.GetInstance().PlaySoundEffect("Play_UI_Volume_Change", gameObject);

                        // A skip moves the clock past the last character instead of setting the
                        // count, so the shader reveal and displayTextCount both reach the end on
                        // this frame.
                        displayTime = charDisplayInterval * (tmpText.textInfo.characterCount + TEXT_SKIP_EXTEND);
                    }
                }
                }

                displayTime += Time.deltaTime;
                // The count is derived from the clock each frame, so after a skip it clamps to the
                // full character count.
                displayTextCount = Mathf.Clamp(Mathf.FloorToInt(displayTime / charDisplayInterval),0,tmpText.textInfo.characterCount);
                tmpTextMat.SetFloat("_TimeProgress",displayTime);
                
            }
        }
        
        protected override void RecordUpdate()
        {
            base.RecordUpdate();
            displayTextCountRecord = displayTextCount;
            // Cached so that TextUpdate and ButtonUpdate read a stored flag instead of querying
            // the menu manager.
            var pauseMenuShow = GameMenuManager.GetInstance().IsMenuShow(GameMenuType.Game_Menu_Gaming_Pause);
            if (pauseMenuOpen != pauseMenuShow)
            {
                pauseMenuOpen = pauseMenuShow;
            }
        }

        private void RefreshIcon(object sender)
        {
            if (buttonImage)
            {
                buttonImage.sprite = SimpleSingleton<JoystickAltas>.GetInstance().GetSprite(JoystickIcon.ButtonA, false);
                // On game clients the button icon is hidden, though its sprite is still assigned.
                if (GameState.CurState() == EGameState.GameClient)
                {
                    buttonImage.gameObject.SetActive(false);
                }
                else
                {
                    buttonImage.gameObject.SetActive(true);
                }
            }
        }

        public void Show(OverlayBubbleDialogAlignment targetAlignment)
        {
            if (state == BubbleDialogState.DISAPPEAR || state == BubbleDialogState.HIDE)
            {
                gameObject.SetActive(true);
                // Registered only when reopening from DISAPPEAR or HIDE and removed only when
                // hiding from SHOW or APPEAR, so each subscription pairs with one visible period.
                SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EControllerTypeChange, RefreshIcon, false);
                state = BubbleDialogState.APPEAR;
                displayAlignment = targetAlignment;
                displayText = "";
                tmpText.SetText("", true);
                // Clearing auto-finish makes a reopened dialog wait for a confirm unless
                // DisplayText requests otherwise.
                displayAutoFinishTag = false;
            }
        }

        public bool DisplayText(string targetText, float targetCharDisplayInterval = 0.02f,bool targetShakeTag = false,bool targetAutoFinishTag = false)
        {
            if (state != BubbleDialogState.APPEAR && state != BubbleDialogState.SHOW)
                return false;
            if (displayText == targetText)
                return false;
            // The icon is re-picked for every new text, as well as on controller-type events.
            RefreshIcon(null);
            //tmp
            tmpTextMat = tmpText.fontMaterial;

            displayTime = 0.0f;
            displayText = targetText;
            // Resetting the count and the skip and confirm tags starts a fresh skip-and-confirm
            // cycle for the new text.
            displayTextCount = 0;
            charDisplayInterval = targetCharDisplayInterval;
            displayShakeTag = targetShakeTag;
            displayAutoFinishTag = targetAutoFinishTag;
            displayTextSkipTag = false;
            displayButtonConfirmTag = false;
            tmpText.SetText(targetText, true);
            tmpTextMat.SetFloat("_TimeProgress",0);
            tmpTextMat.SetFloat("_PopInterval",targetCharDisplayInterval);
            tmpTextMat.SetFloat("_ShakeIntensity",targetShakeTag ? SHAKE_INTENSITY : 0);
            return true;
        }

        public void Hide()
        {
            if (state == BubbleDialogState.SHOW || state == BubbleDialogState.APPEAR)
            {
                SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.EControllerTypeChange, RefreshIcon);

                state = BubbleDialogState.DISAPPEAR;
            }
        }

        public bool IsShowing()
        {
            return state == BubbleDialogState.SHOW;
        }

        public bool IsHiding()
        {
            return state == BubbleDialogState.HIDE;
        }

        public bool IsTypeEffectFinished()
        {
            if (state != BubbleDialogState.SHOW)
            {
                return false;
            }
            return displayTextCount == tmpText.textInfo.characterCount;
        }
        
        public bool IsDisplayFinished()
        {
            if (state != BubbleDialogState.SHOW)
            {
                return false;
            }

            if (displayTextCount == tmpText.textInfo.characterCount)
            {
                // A fully typed text alone is not enough; auto-finish or the player's confirm is
                // also required, unlike in IsTypeEffectFinished.
                if (displayAutoFinishTag || displayButtonConfirmTag)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
