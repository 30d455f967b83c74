/*
 * Runs a timed show/hide state machine for UI bubbles. Outside code sets state to APPEAR or
 * DISAPPEAR, and each LateUpdate first lets StateUpdate turn those timed phases into SHOW or HIDE.
 * Then, when an ECS world is current, it adds the frame time to per-state clocks and copies state
 * into stateRecord. Updates stop while the game UI is paused and skip the first frame after
 * unpausing. Subclasses extend Init, OnUpdate, OnLateUpdate and RecordUpdate.
 */
using UnityEngine;

namespace Biped
{
    public class Bubble : MonoBehaviour
    {
        [System.NonSerialized]
        public float appearTime = 0.2f;

        [System.NonSerialized]
        public float disappearTime = 0.4f;

        [System.NonSerialized]
        public BubbleDialogState state = BubbleDialogState.HIDE;

        [System.NonSerialized]
        public BubbleDialogState stateRecord = BubbleDialogState.HIDE;

        /// <summary>
        /// Indexed by (int)state, so every BubbleDialogState value must be below 4. An active entry
        /// counts seconds in the current state; an inactive entry counts seconds since that state
        /// was last current.
        /// </summary>
        [System.NonSerialized]
        public float[] stateActiveTimes = new float[4];

        [System.NonSerialized]
        public float[] stateInactiveTimes = new float[4];

        [System.NonSerialized]
        public RectTransform baseRectTrans = null;

        enum PAUSEPULSE
        {
            Pause_Pulse_NORMAL,
            Pause_Pulse_Doing,
            Pause_Pulse_Jumped
        }

        /// <summary>
        /// Doing while paused, Jumped for the one unpaused frame that is skipped, and NORMAL after
        /// that.
        /// </summary>
        PAUSEPULSE bPausePulse = PAUSEPULSE.Pause_Pulse_NORMAL;

        public void Awake()
        {
            Init();
        }

        public void LateUpdate()
        {
            // Example: a paused frame sets Doing; the next unpaused frame finds Doing, sets Jumped
            // and returns without updating; the frame after that runs OnUpdate and OnLateUpdate
            // again.
            if (!GameUIDataUtil.GetInstance().IsPaused())
            {
                if (bPausePulse == PAUSEPULSE.Pause_Pulse_Jumped || bPausePulse == PAUSEPULSE.Pause_Pulse_NORMAL)
                {
                    bPausePulse = PAUSEPULSE.Pause_Pulse_NORMAL;
                    OnUpdate();
                    OnLateUpdate();
                }

                if (bPausePulse == PAUSEPULSE.Pause_Pulse_Doing)
                {
                    bPausePulse = PAUSEPULSE.Pause_Pulse_Jumped;
                    return;
                }
            }
            else
            {
                bPausePulse = PAUSEPULSE.Pause_Pulse_Doing;
            }

        }

        public virtual void Init()
        {
            baseRectTrans = transform.GetComponent<RectTransform>();
        }

        public virtual void OnUpdate()
        {
            StateUpdate();
        }

        public virtual void OnLateUpdate()
        {
            if (ECS.Current != null)
            {
                TimeUpdate();
                RecordUpdate();
            }
        }

        protected float GetAppearRatio()
        {
            // Not clamped. StateUpdate runs before TimeUpdate, so on the last APPEAR frame the
            // clock can pass appearTime before SHOW resets it, e.g. 0.21 / 0.2 = 1.05.
            return stateActiveTimes[(int)BubbleDialogState.APPEAR] / appearTime;
        }

        protected float GetDisAppearRatio()
        {
            return stateActiveTimes[(int)BubbleDialogState.DISAPPEAR] / disappearTime;
        }

        protected void StateUpdate()
        {
            switch (state)
            {
                // HIDE and SHOW are left only when outside code sets state; here only the two
                // timed phases advance.
                case BubbleDialogState.HIDE:
                    break;

                case BubbleDialogState.APPEAR:

                    if (stateActiveTimes[(int)BubbleDialogState.APPEAR] > appearTime)
                    {
                        state = BubbleDialogState.SHOW;
                    }

                    break;
                case BubbleDialogState.SHOW:
                    break;
                case BubbleDialogState.DISAPPEAR:

                    if (stateActiveTimes[(int)BubbleDialogState.DISAPPEAR] > disappearTime)
                    {
                        state = BubbleDialogState.HIDE;
                    }

                    break;
            }
        }

        protected virtual void RecordUpdate()
        {
            // Runs after TimeUpdate, so during the next OnUpdate stateRecord still holds the state
            // from the end of the last updated frame, and comparing it with state reveals any
            // change made since then.
            stateRecord = state;
        }

        protected void TimeUpdate()
        {
            for (int i = 0; i < stateInactiveTimes.Length; i++)
            {
                // Example in SHOW with deltaTime 0.016: the SHOW inactive entry becomes 0 and each
                // other one grows by 0.016. Below, only the SHOW active entry grows and the rest
                // drop to 0.
                stateInactiveTimes[i] = (int)state == i ? 0.0f : stateInactiveTimes[i] + Time.deltaTime;
            }

            for (int i = 0; i < stateActiveTimes.Length; i++)
            {
                stateActiveTimes[i] = (int)state == i ? stateActiveTimes[i] + Time.deltaTime : 0.0f;
            }
        }
    }
}
