/*
 * Physical cover that opens and closes over a set number of simulation ticks through four states.
 * Open and Close start the OPENING or CLOSING phase. Each Tick first ends a finished phase, then
 * steers the body toward an angle taken from that phase's curve and progress, then advances the
 * per-state frame counters that measure progress. The angle is applied either as ConfigurableJoint
 * angular limits that physics follows or, with kinematicMoveTag, as a direct rotation from the
 * origin rotation.
 */
using UnityEngine;

using System;
using Biped;

namespace Biped
{
    public class JointCover : EntityLogicComponent
    {
        public override EntityComponentType ComponentType
        {
            get
            {
                return EntityComponentType.ECT_JointCover;
            }
        }
        #region basic property
        public JointCoverState startState = JointCoverState.CLOSED;
        public JointCoverState state { get { return this.stateHistoryProperty.Value; } set { this.stateHistoryProperty.Value = value; } }
        public HistoryProperty<JointCoverState> stateHistoryProperty = new HistoryProperty<JointCoverState>(3, JointCoverState.CLOSED);
        #endregion

        [Header("Basic")]
        public bool kinematicMoveTag = false;
        #region Animation
        [Header("Animation")]
        public float coverAngle = 150f;
        public float coverAngleLimit = 40f;
        public int coverOpenFrame = 60;
        public AnimationCurve coverOpenAngleCurve = new AnimationCurve();
        public int coverCloseFrame = 60;
        public AnimationCurve coverCloseAngleCurve = new AnimationCurve();
        #endregion

        #region run-time & cache
        /// <summary>
        /// One counter per JointCoverState value, indexed by the state's integer value; the active
        /// counter of the current state is its age in ticks.
        /// </summary>
        [NonSerialized]
        public int[] stateActiveFrames = new int[4];
        [NonSerialized]
        public int[] stateInactiveFrames = new int[4];

        [NonSerialized]
        public Rigidbody rig;
        [NonSerialized]
        public ConfigurableJoint joint;

        /// <summary>
        /// Captured in Init and used as the base rotation in kinematic mode.
        /// </summary>
        [NonSerialized]
        public Quaternion originRotation = Quaternion.identity;
        #endregion

        #region net motion
        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);

            this.rig = GetComponentInChildren<Rigidbody>();
            // A zero sleep threshold keeps the body from sleeping while its joint limits change.
            this.rig.sleepThreshold = 0f;
            this.joint = GetComponentInChildren<ConfigurableJoint>();

            this.originRotation = this.rig.rotation;

            this.state = this.startState;
        }

        public override void Tick(int tickID)
        {
            this.StateFixedUpdate();
            this.JointFixedUpdate();
            // The counters update last, so StateFixedUpdate and JointFixedUpdate see the values
            // from before this tick.
            this.TimeFixedUpdate();
        }
        #endregion

        #region fixed update method
        private void StateFixedUpdate()
        {
            if (this.state == JointCoverState.CLOSING)
            {
                if (this.stateActiveFrames[(int)JointCoverState.CLOSING] > this.coverCloseFrame)
                {
                    this.state = JointCoverState.CLOSED;
                }
            }
            else if (this.state == JointCoverState.OPENING)
            {
                // The counter must exceed the frame count. With coverOpenFrame 60, the OPENING
                // counter reads 0 on the first Tick after Open and 61 on the 62nd, which is when
                // OPEN is set.
                if (this.stateActiveFrames[(int)JointCoverState.OPENING] > this.coverOpenFrame)
                {
                    this.state = JointCoverState.OPEN;
                }
            }
        }

        private void JointFixedUpdate()
        {
            var angle = 0.0f;
            var angleLimit = 0.0f;

            if (this.state == JointCoverState.OPENING)
            {
                // Example: OPENING with coverOpenFrame 60 and a counter of 30 gives weight 0.5.
                // The angle is 150 times the open curve at 0.5, and the limit is 20 degrees.
                var elapseTime = (float)this.stateActiveFrames[(int)JointCoverState.OPENING] / (float)this.coverOpenFrame;
                var weight = Mathf.Clamp01(elapseTime);
                angle = this.coverAngle * this.coverOpenAngleCurve.Evaluate(weight);
                angleLimit = this.coverAngleLimit * weight;
            }
            else if (this.state == JointCoverState.CLOSING)
            {
                var elapseTime = (float)this.stateActiveFrames[(int)JointCoverState.CLOSING] / (float)this.coverCloseFrame;
                var weight = Mathf.Clamp01(elapseTime);
                angle = this.coverAngle * this.coverCloseAngleCurve.Evaluate(weight);
                // The limit shrinks while closing, from 40 at the start down to 0 at the end,
                // which is the reverse of opening.
                angleLimit = this.coverAngleLimit * (1 - weight);
            }
            else if (this.state == JointCoverState.OPEN)
            {
                angle = this.coverAngle;
                angleLimit = this.coverAngleLimit;
            }
            else
            {
                angle = 0f;
                angleLimit = 0f;
            }

            // The band never narrows below one degree, so CLOSED still allows -1 to 1 degree
            // around zero.
            angleLimit = Mathf.Max(angleLimit, 1f);

            if (!this.kinematicMoveTag)
            {
                SoftJointLimit low = new SoftJointLimit();
                // In joint mode, the cover may move within angle plus or minus angleLimit. The
                // body is woken and nudged with a tiny force on each Tick so the new limits take
                // effect.
                low.limit = angle - angleLimit;
                SoftJointLimit high = new SoftJointLimit();
                high.limit = angle + angleLimit;
                this.joint.lowAngularXLimit = low;
                this.joint.highAngularXLimit = high;
                this.rig.WakeUp();
                this.rig.AddForce(Vector3.up * 0.001f);
            }
            else
            {
                // In kinematic mode, the origin rotation is turned by -angle degrees about the
                // world Y axis.
                var newRot = Quaternion.Euler(0, -angle, 0) * this.originRotation;
                this.rig.MoveRotation(newRot);
            }
        }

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

        public void Open()
        {
            // The call is ignored when the cover is already opening or open, so repeated calls do
            // not restart progress. From CLOSING, the OPENING counter starts again from 0 because
            // it was reset while closing.
            if (this.state != JointCoverState.OPENING && this.state != JointCoverState.OPEN)
            {
                this.state = JointCoverState.OPENING;
            }
        }
        public void Close()
        {
            if (this.state != JointCoverState.CLOSING && this.state != JointCoverState.CLOSED)
            {
                this.state = JointCoverState.CLOSING;
            }
        }
    }
}
