/*
 * Shared state machine for the pop chat parts. It keeps a requested targetState set by Display and
 * Sleep, an actual state stored in a HistoryProperty, and per-state timers. Subclasses call
 * StateUpdate to move state toward targetState, then TimeUpdate to advance the timers.
 */
using UnityEngine;

namespace Biped
{
    public abstract class PopChatDisplayable : MonoBehaviour
    {
        [System.NonSerialized] public HistoryProperty<PopChatDisplayState>
            stateHistoryProperty = new HistoryProperty<PopChatDisplayState>(3, PopChatDisplayState.SLEEP);
        [System.NonSerialized] public float[]
            stateActiveTimes = new float[2] { 0.00f, 1.00f };
        [System.NonSerialized] public float[]
            stateInactiveTimes = new float[2] { 1.00f, 0.00f };
        [System.NonSerialized] public PopChatDisplayState targetState = PopChatDisplayState.SLEEP;

        #region **************************** Main
        public PopChatDisplayState state
        {
            get
            {
                return stateHistoryProperty.Value;
            }

            set
            {
                stateHistoryProperty.Value = value;
            }
        }

        /// <summary>
        /// Base rule: state takes the requested value on the next update, with no conditions.
        /// </summary>
        protected virtual void StateUpdate()
        {
            if (targetState != state)
            {
                state = targetState;
            }
        }

        protected virtual void DisplayUpdate()
        {

        }

        /// <summary>
        /// Slot i belongs to the state whose integer value is i. For the current state, active time
        /// grows by the frame time and inactive time is zeroed; every other slot does the reverse.
        /// For example, three 0.02 s frames in one state add 0.06 to its active slot while its
        /// inactive slot stays 0.
        /// </summary>
        protected virtual void TimeUpdate()
        {
            for (int i = 0; i < stateInactiveTimes.Length; ++i)
            {
                stateInactiveTimes[i] = ((int)state == i) ? 0.0f : stateInactiveTimes[i] + Time.deltaTime;
            }
            for (int i = 0; i < stateActiveTimes.Length; ++i)
            {
                stateActiveTimes[i] = ((int)state == i) ? stateActiveTimes[i] + Time.deltaTime : 0.0f;
            }
        }

        #region **************************** Interface

        public virtual void Display()
        {
            targetState = PopChatDisplayState.DISPLAY;
        }

        public virtual void Sleep()
        {
            targetState = PopChatDisplayState.SLEEP;
        }
        #endregion

        #endregion
    }
}
