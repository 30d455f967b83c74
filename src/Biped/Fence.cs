/*
 * Networked two-state barrier whose requested state takes effect on the next simulation tick. Up,
 * Down and received snapshots only set targetState. Tick copies that target into state, switches
 * the box collider to match, then advances per-state frame counters that effect scripts read for
 * timing. CaptureState sends the current state as a plain integer, and ApplyState turns a received
 * integer back into the target.
 */
using UnityEngine;

using System;
using Biped;

namespace Biped
{
    [StatusComponentAttribute(EntityComponentType.ECT_Fence, StatusType.SimpleInt)]
    [SelectionBase]
    public class Fence : EntityLogicComponent, INetComponent
    {
        public override EntityComponentType ComponentType
        {
            get
            {
                return EntityComponentType.ECT_Fence;
            }
        }
        #region basic property
        public FenceState startState = FenceState.DOWN;
        /// <summary>
        /// state is stored in stateHistoryProperty, so every read and write of it goes through that
        /// property's Value.
        /// </summary>
        public FenceState state { get { return this.stateHistoryProperty.Value; } set { this.stateHistoryProperty.Value = value; } }
        public HistoryProperty<FenceState> stateHistoryProperty = new HistoryProperty<FenceState>(3, FenceState.DOWN);
        #endregion

        #region run-time & cache
        /// <summary>
        /// The arrays hold one counter per FenceState value, indexed by the state's integer value,
        /// so each array needs a slot for every state.
        /// </summary>
        [NonSerialized]
        public int[] stateActiveFrames = new int[2];
        [NonSerialized]
        public int[] stateInactiveFrames = new int[2];
        [NonSerialized]
        public FenceState targetState = FenceState.DOWN;
        [NonSerialized]
        public Rigidbody rig;
        [NonSerialized]
        public BoxCollider boxCol;
        #endregion

        #region net motion
        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);

            this.rig = GetComponentInChildren<Rigidbody>();
            this.boxCol = GetComponentInChildren<BoxCollider>();

            // state itself is not set here; the first Tick copies this target into it.
            this.targetState = this.startState;
        }

        /// <summary>
        /// The order matters because the counters are updated after the state change. At the end of
        /// the tick in which a state begins, its active counter already reads 1.
        /// </summary>
        public override void Tick(int tickID)
        {
            this.StateFixedUpdate();
            this.ColliderFixedUpdate();
            this.TimeFixedUpdate();
        }

        //Apply Snap to Entity
        public void ApplyState(INetState apply_state, int tickID)
        {
            // The incoming integer only becomes the target; the visible state follows on the next
            // Tick, just as it does after a local Up or Down.
            SimpleIntState state = apply_state as SimpleIntState;
            this.targetState = (FenceState)state.simpleValue;
        }

        //Capture Snap from Entity
        public INetState CaptureState(SnapShot frameSnap)
        {
            SimpleIntState state = frameSnap.AllocStatus(StatusType.SimpleInt) as SimpleIntState;
            state.simpleValue = (int)this.state;
            return state;
        }

        public override void RecvState(INetState state, int remoteTickID)
        {
            this.ApplyState(state, remoteTickID);
        }
        #endregion

        #region fixed update method
        private void StateFixedUpdate()
        {
            // With two states, this amounts to setting state to targetState whenever they differ.
            if (this.state == FenceState.DOWN)
            {
                if (this.targetState == FenceState.UP)
                {
                    this.state = FenceState.UP;
                }
            }
            else
            {
                if (this.targetState == FenceState.DOWN)
                {
                    this.state = FenceState.DOWN;
                }
            }
        }

        /// <summary>
        /// The box collider is enabled while DOWN and disabled while UP. The checks avoid rewriting
        /// enabled when it already matches.
        /// </summary>
        private void ColliderFixedUpdate()
        {
            //box up down
            if (this.state == FenceState.DOWN)
            {
                if (!this.boxCol.enabled)
                {
                    this.boxCol.enabled = true;
                }
            }
            else
            {
                if (this.boxCol.enabled)
                {
                    this.boxCol.enabled = false;
                }
            }
        }

        /// <summary>
        /// Example: after three ticks in UP, stateActiveFrames[UP] is 3 and
        /// stateInactiveFrames[DOWN] is 3, while the other two counters are 0.
        /// </summary>
        private void TimeFixedUpdate()
        {
            for (int i = 0; i < this.stateInactiveFrames.Length; ++i)
            {
                if ((int)this.state == i)
                {
                    this.stateInactiveFrames[i] = 0;
                }
                else
                {
                    this.stateInactiveFrames[i] += 1;
                }
            }

            for (int i = 0; i < this.stateActiveFrames.Length; ++i)
            {
                if ((int)this.state == i)
                {
                    this.stateActiveFrames[i] += 1;
                }
                else
                {
                    this.stateActiveFrames[i] = 0;
                }
            }
        }
        #endregion

        public void Up()
        {
            // This only acts when state and target both read DOWN, so a call made while a change
            // is pending is ignored; Down mirrors this for UP.
            if (this.state == FenceState.DOWN && this.targetState == FenceState.DOWN)
            {
                this.targetState = FenceState.UP;
            }
        }
        public void Down()
        {
            if (this.state == FenceState.UP && this.targetState == FenceState.UP)
            {
                this.targetState = FenceState.DOWN;
            }
        }
    }
}
