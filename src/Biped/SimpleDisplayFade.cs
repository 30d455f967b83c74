/*
 * Base class for fade components. It keeps a fade state machine with per-state active and inactive
 * timers, indexed by each state's integer value. Appear and Disappear request transitions, and
 * StateUpdate moves FADEIN to SUSTAIN and FADEOUT to SLEEP once the current state's active time
 * reaches its duration. TimeUpdate adds the frame's time. Subclasses call both from their own
 * Update, as SimpleDisplayColorFade does. Awake runs Init to apply defaultState, and SetUpdateTag
 * pauses everything.
 */
using System;
using UnityEngine;

namespace Biped
{
    public abstract class SimpleDisplayFade : AOIBehaviour
    {
        #region Time

        [Header("Time")]
        //  state fadeIn time.
        public float    fadeInTime  = 0.2f;
        //  state fadeOut time.
        public float    fadeOutTime = 0.2f;

        #endregion

        #region Curve

        [Header("Curve")]
        //  state fadeIn's curve to show fade up.
        public AnimationCurve   fadeInCurve = new AnimationCurve();
        //  state fadeOut's curve to show fade down.
        public AnimationCurve   fadeOutCurve = new AnimationCurve();

        #endregion

        /// <summary>
        /// State applied by Init; SLEEP leaves the initial state untouched.
        /// </summary>
        public SimpleDisplayFadeState  defaultState = SimpleDisplayFadeState.SLEEP;

        #region Instance Field

        [NonSerialized]
        protected bool  updateTag = true;
        [NonSerialized]
        public HistoryProperty<SimpleDisplayFadeState>  stateProperty = new HistoryProperty<SimpleDisplayFadeState>(3, SimpleDisplayFadeState.SLEEP);
        [NonSerialized]
        public float[]  stateActiveTimes    = new float[4];
        [NonSerialized]
        public float[]  stateInactiveTimes  = new float[4];


        #endregion

        #region Event Function  

        public void Awake()
		{
            Init();
		}

		#endregion

		#region Inherited

		public virtual void Init()
		{
			if (defaultState != SimpleDisplayFadeState.SLEEP)
            {
                // Every stored slot gets defaultState, not only the current one.
                for (int i = 0; i < stateProperty.Count; i++)
				{
                    stateProperty._values[i] = defaultState;
				}

                // The Appear or Disappear call also reaches overrides; in SimpleDisplayColorFade
                // it raises the pending flag, so the default state is drawn.
                if(defaultState == SimpleDisplayFadeState.FADEIN)
				{
                    this.Appear();
				}
				else if (defaultState == SimpleDisplayFadeState.FADEOUT)
				{
                    this.Disappear();
                }
            }
        }

        public SimpleDisplayFadeState state
        {
            get
            {
                return stateProperty.Value;
            }
            set
            {
                stateProperty.Value = value;
            }
        }

        #endregion

        #region Method

        protected void StateUpdate()
        {
            if(!updateTag)
            {
                return;
            }

            switch (state)
            {
                case SimpleDisplayFadeState.FADEIN:
                    {
                        // Compared before TimeUpdate adds this frame. With fadeInTime 0.2 at 60
                        // fps, the switch happens on the frame after the 12th frame's time has
                        // been counted.
                        if (stateActiveTimes[(int)SimpleDisplayFadeState.FADEIN] >= fadeInTime)
                        {
                            stateProperty.Value = SimpleDisplayFadeState.SUSTAIN;
                        }
                        break;
                    }
                case SimpleDisplayFadeState.SUSTAIN:
                    {
                        break;
                    }
                case SimpleDisplayFadeState.FADEOUT:
                    {
                        if (stateActiveTimes[(int)SimpleDisplayFadeState.FADEOUT] >= fadeOutTime)
                        {
                            stateProperty.Value = SimpleDisplayFadeState.SLEEP;
                        }
                        break;
                    }
            }
        }

        protected void TimeUpdate()
        {
            if(!updateTag)
			{
                return;
			}

            if(!updateTag)
            {
                return;
            }

            for (int i = 0; i < stateInactiveTimes.Length; i++)
            {
                stateInactiveTimes[i] = (int)state == i ? 0f : stateInactiveTimes[i] + Time.deltaTime;
            }

            for (int i = 0; i < stateActiveTimes.Length; i++)
            {
                // A new state always starts at 0, because its entry was zeroed while it was not
                // current. For example, Disappear halfway through FADEIN starts fadeOutCurve from
                // 0, so the alpha target jumps and alphaStep smooths the change.
                stateActiveTimes[i] = (int)state == i ? stateActiveTimes[i] + Time.deltaTime : 0f;
            }
        }

        public void SetUpdateTag(bool b)
        {
            // false freezes both the state and the timers; subclass updates that test updateTag
            // also stop.
            updateTag = b;
        }

        public virtual void Appear()
        {
            // Calls during FADEIN or SUSTAIN are ignored, so a fade-in already in progress is not
            // restarted.
            if(state == SimpleDisplayFadeState.FADEOUT || state == SimpleDisplayFadeState.SLEEP)
			{
                state = SimpleDisplayFadeState.FADEIN;
			}
        }

        public virtual void Disappear()
        {
            // Calls during FADEOUT or SLEEP are ignored, so a fade-out already in progress is not
            // restarted.
            if(state == SimpleDisplayFadeState.FADEIN || state == SimpleDisplayFadeState.SUSTAIN)
			{
                state = SimpleDisplayFadeState.FADEOUT;
            }
        }

        #endregion
    }

}
