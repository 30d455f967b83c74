/*
 * An emoji image with an optional background that fades color and scale in on Display and out on
 * Sleep. Each frame the base StateUpdate copies the request into state, then the timers advance.
 * Callers can poll appearFinishTag and disappearFinishTag to learn whether both fades have settled
 * in the matching state.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Biped
{
    public class PopChatEmoji : PopChatDisplayable
    {
        [Header("Reference")]
        public Image emojiImage;
        [Header("Background Image")]
        public Image bgImage;
        [System.NonSerialized] public SimpleDisplayPositionVibration displayPositionVibration;
        [System.NonSerialized] public SimpleDisplayScaleTremble displayScaleTremble;
        [System.NonSerialized] public SimpleDisplayColorFade displayColorFade;
        [System.NonSerialized] public SimpleDisplayScaleFade displayScaleFade;

        /// <summary>
        /// True only when displayed and both fades report SUSTAIN. A Display call alone is not
        /// enough: the next update must copy the request into state and both fades must finish.
        /// </summary>
        public bool appearFinishTag
        {
            get
            {
                return (state == PopChatDisplayState.DISPLAY)
                    && (displayColorFade.state == SimpleDisplayFadeState.SUSTAIN)
                    && (displayScaleFade.state == SimpleDisplayFadeState.SUSTAIN);
            }
        }

        /// <summary>
        /// The sleeping counterpart: state must be SLEEP and both fades must have reached their
        /// SLEEP state.
        /// </summary>
        public bool disappearFinishTag
        {
            get
            {
                return (state == PopChatDisplayState.SLEEP)
                    && (displayColorFade.state == SimpleDisplayFadeState.SLEEP)
                    && (displayScaleFade.state == SimpleDisplayFadeState.SLEEP);
            }
        }

        #region **************************** Main

        private void Awake()
        {
            OnAwake();
        }

        private void Update()
        {
            OnUpdate();
        }

        void OnAwake()
        {
            displayPositionVibration = GetComponent<SimpleDisplayPositionVibration>();
            displayScaleTremble = GetComponent<SimpleDisplayScaleTremble>();
            displayColorFade = GetComponent<SimpleDisplayColorFade>();
            displayScaleFade = GetComponent<SimpleDisplayScaleFade>();
        }

        void OnUpdate()
        {
            StateUpdate();
            TimeUpdate();
        }

        public override void Display()
        {
            base.Display();
            displayColorFade.Appear();
            displayScaleFade.Appear();
        }

        public override void Sleep()
        {
            base.Sleep();
            displayColorFade.Disappear();
            displayScaleFade.Disappear();
        }

        #region **************************** Interface

        public void SetSprite(Sprite s)
        {
            emojiImage.sprite = s;
        }

        /// <summary>
        /// The color goes to the color fade helper rather than onto the image directly.
        /// </summary>
        public void SetColor(Color c)
        {
            displayColorFade.SetColor(c);
        }

        public void SetMaterial(Material m)
        {
            emojiImage.material = m;
        }

        public void ShowBackground(bool bShow)
        {
            // The background is optional; without one this does nothing.
            if (bgImage)
            {
                bgImage.gameObject.SetActive(bShow);
            }
        }
        #endregion

        #endregion
    }
}
