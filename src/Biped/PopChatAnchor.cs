/*
 * A UI anchor that places itself relative to a target through a sibling offset component and
 * scales in and out through a sibling scale fade. Awake looks up the helper components on the same
 * object once. Every setter forwards to one of them without a presence check, so each helper that
 * is used must be attached. Each frame only the state timers advance.
 */
using UnityEngine;

namespace Biped
{
    public class PopChatAnchor : PopChatDisplayable
    {

        #region **************************** Main
        [System.NonSerialized] public RectTransform rectTrans;
        [System.NonSerialized] public SimpleDisplayPositionOffset displayPositionOffset;
        [System.NonSerialized] public SimpleDisplayPositionVibration displayPositionVibration;
        [System.NonSerialized] public SimpleDisplayScaleFade displayScaleFade;
        [System.NonSerialized] public SimpleDisplayScaleTremble displayScaleTremble;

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

        void OnAwake()
        {
            rectTrans = GetComponent<RectTransform>();
            displayPositionOffset = GetComponent<SimpleDisplayPositionOffset>();
            displayPositionVibration = GetComponent<SimpleDisplayPositionVibration>();
            displayScaleTremble = GetComponent<SimpleDisplayScaleTremble>();
            displayScaleFade = GetComponent<SimpleDisplayScaleFade>();
        }

        /// <summary>
        /// Sets the requested state and starts the scale fade-in in the same call.
        /// </summary>
        public override void Display()
        {
            base.Display();
            displayScaleFade.Appear();
        }

        public override void Sleep()
        {
            base.Sleep();
            // The scale fade-out starts immediately, alongside the sleep request.
            displayScaleFade.Disappear();
        }

        /// <summary>
        /// Needs a SimpleDisplayScaleTremble on the same object.
        /// </summary>
        public void Tremble()
        {
            displayScaleTremble.Tremble();
        }

        #region **************************** Interface

        public void SetPivot(Vector2 p)
        {
            rectTrans.pivot = p;
        }

        public void SetTargetTransform(Transform t)
        {
            // The offset component does the following; this anchor stores no target itself.
            displayPositionOffset.SetTargetTransform(t);
        }

        public void SetOffset(Vector2 o)
        {
            // The 2D offset is widened to a Vector3 with z set to zero.
            displayPositionOffset.offset = (Vector3)o;
        }

        public void SetScaleFadeIn(float s)
        {
            displayScaleFade.SetScaleFadeIn(s);
        }

        public void SetScaleFadeOut(float s)
        {
            displayScaleFade.SetScaleFadeOut(s);
        }
        #endregion

        #endregion
    }
}
