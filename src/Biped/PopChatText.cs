/*
 * A text label that types its string out over time while fading color and scale in on Display and
 * out on Sleep. SetText stores the target string and calls PlayText, which resets playback. Each
 * frame StringUpdate then shows a growing prefix until the whole string is out. The interval is
 * read every frame, so changing it mid-play changes the pace at once.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Biped
{
    public class PopChatText : PopChatDisplayable
    {
        [Header("Reference")]
        public Text text;
        [Header("Background Image")]
        public Image bgImage;
        [System.NonSerialized] public SimpleDisplayPositionVibration displayPositionVibration;
        [System.NonSerialized] public SimpleDisplayScaleTremble displayScaleTremble;
        [System.NonSerialized] public SimpleDisplayColorFade displayColorFade;
        [System.NonSerialized] public SimpleDisplayScaleFade displayScaleFade;
        /// <summary>
        /// Starts true so nothing is typed until PlayText is called.
        /// </summary>
        [System.NonSerialized] private bool textPlayFinishedTag = true;
        [System.NonSerialized] private float textPlayInterval;
        [System.NonSerialized] private float textPlayTime;
        [System.NonSerialized] private string textStringRuntime = "";
        [System.NonSerialized] private string textStringTarget = "";

        /// <summary>
        /// Same rule as for the emoji: displayed, and both fades at SUSTAIN.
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

        /// <summary>
        /// The string advances after state has followed the request and before the timers.
        /// </summary>
        void OnUpdate()
        {
            StateUpdate();
            StringUpdate();
            TimeUpdate();
        }

        void StringUpdate()
        {
            if (!text)
            {
                return;
            }

            if (textPlayFinishedTag)
            {
                return;
            }
            textPlayTime += Time.deltaTime;
            int textStringTargetLengthTeArget = 0;
            // An interval of zero or less shows the full string at once. Otherwise the length is
            // ceil(time / interval); for example, 0.12 s at 0.05 s per character gives ceil(2.4) =
            // 3 characters. With a nonzero frame time the first frame already shows one character,
            // and an empty string finishes on the first update.
            if (textPlayInterval <= 0.0f)
            {
                textStringTargetLengthTeArget = textStringTarget.Length;
            }
            else
            {
                textStringTargetLengthTeArget = Mathf.CeilToInt(textPlayTime / textPlayInterval);
            }
            // Once the computed length reaches the full length, the whole string is shown and
            // playback stops until PlayText runs again.
            if (textStringTargetLengthTeArget < textStringTarget.Length)
            {
                textStringRuntime = textStringTarget.Substring(0, textStringTargetLengthTeArget);
            }
            else
            {
                textStringRuntime = textStringTarget;
                textPlayFinishedTag = true;
            }
            text.text = textStringRuntime;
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
        public void SetText(string s)
        {
            // A null string is ignored, and the current playback carries on unchanged.
            if (s == null)
            {
                return;
            }
            textStringTarget = s;
            PlayText();
        }

        public void SetSize(int s)
        {
            text.fontSize = s;
        }

        public void SetColor(Color c)
        {
            displayColorFade.SetColor(c);
        }

        public void SetPlayInterval(float i)
        {
            textPlayInterval = i;
        }

        public void ShowBackground(bool bShow)
        {
            if (bgImage)
            {
                bgImage.gameObject.SetActive(bShow);
            }
        }

        /// <summary>
        /// The label is not written here; the next StringUpdate replaces it with the first prefix.
        /// </summary>
        public void PlayText()
        {
            textPlayFinishedTag = false;
            textPlayTime = 0.0f;
            textStringRuntime = "";
        }
        #endregion

        #endregion
    }
}
