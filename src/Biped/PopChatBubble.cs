/*
 * Drives a bubble image entirely through sibling display helpers. Display and Sleep set the
 * requested state, start the color and scale fades in or out, and switch the camera zoom, camera
 * offset, vibration and tremble helpers on or off. The color and scale fades are required, while
 * the other four helpers are switched only when present. Each frame only the state timers advance.
 * The setters forward a target, sprite, pixel offset or fade-out scale to the matching helper or
 * image.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Biped
{
    public class PopChatBubble : PopChatDisplayable
    {
        [Header("Reference")]
        public Image bubbleImage;

        [System.NonSerialized] public SimpleDisplayPositionCameraOffset displayPositionCameraOffset;
        [System.NonSerialized] public SimpleDisplayPositionVibration displayPositionVibration;
        [System.NonSerialized] public SimpleDisplayScaleFade displayScaleFade;
        [System.NonSerialized] public SimpleDisplayScaleCameraZoom displayScaleCameraZoom;
        [System.NonSerialized] public SimpleDisplayScaleTremble displayScaleTremble;
        [System.NonSerialized] public SimpleDisplayColorFade displayColorFade;

        #region **************************** Main

        private void Awake()
        {
            OnAwake();
        }

        private void Update()
        {
            OnUpdate();
        }

        private void OnUpdate()
        {
            TimeUpdate();
        }

        /// <summary>
        /// Looked up once; a missing component leaves its field null, which Display and Sleep
        /// tolerate only for the four optional helpers.
        /// </summary>
        void OnAwake()
        {
            displayScaleCameraZoom = GetComponent<SimpleDisplayScaleCameraZoom>();
            displayPositionCameraOffset = GetComponent<SimpleDisplayPositionCameraOffset>();
            displayPositionVibration = GetComponent<SimpleDisplayPositionVibration>();
            displayScaleTremble = GetComponent<SimpleDisplayScaleTremble>();
            displayColorFade = GetComponent<SimpleDisplayColorFade>();
            displayScaleFade = GetComponent<SimpleDisplayScaleFade>();
        }

        public override void Display()
        {
            base.Display();
            displayColorFade.Appear();
            displayScaleFade.Appear();
            if (displayScaleCameraZoom)
            {
                displayScaleCameraZoom.SetScaleUpdateTag(true);
            }
            if (displayPositionCameraOffset)
            {
                displayPositionCameraOffset.SetPositionUpdateTag(true);
            }
            if (displayPositionVibration)
            {
                displayPositionVibration.SetVibrationUpdateTag(true);
            }
            if (displayScaleTremble)
            {
                displayScaleTremble.SetScaleUpdateTag(true);
            }
        }

        /// <summary>
        /// Puts the same helpers back in the opposite direction, again skipping the optional ones
        /// that are absent.
        /// </summary>
        public override void Sleep()
        {
            base.Sleep();
            displayColorFade.Disappear();
            displayScaleFade.Disappear();
            if (displayScaleCameraZoom)
            {
                displayScaleCameraZoom.SetScaleUpdateTag(false);
            }
            if (displayPositionCameraOffset)
            {
                displayPositionCameraOffset.SetPositionUpdateTag(false);
            }
            if (displayPositionVibration)
            {
                displayPositionVibration.SetVibrationUpdateTag(false);
            }
            if (displayScaleTremble)
            {
                displayScaleTremble.SetScaleUpdateTag(false);
            }
        }
        #region **************************** Interface
        /// <summary>
        /// Unlike Display and Sleep, this uses both camera helpers without a check, so both must be
        /// attached.
        /// </summary>
        public void SetTargetTransform(Transform t)
        {
            displayPositionCameraOffset.SetTargetTransform(t);
            displayScaleCameraZoom.SetTargetTransform(t);
        }

        public void SetSprite(Sprite s)
        {
            bubbleImage.sprite = s;
        }

        /// <summary>
        /// The pixel offset is applied by the camera offset helper, not by this object.
        /// </summary>
        public void SetPixelOffset(Vector2 o)
        {
            displayPositionCameraOffset.positionPixelOffset = o;
        }

        /// <summary>
        /// Only the fade-out scale is set; the fade-in scale keeps its previous value.
        /// </summary>
        public void SetScale(float s)
        {
            displayScaleFade.SetScaleFadeOut(s);
        }
        #endregion

        #endregion
    }
}
