/*
 * Drives a fence's visuals and sound from the Fence on the same object. Each frame it turns the
 * fence's active-frame count into a target angle through the up or down curve and eases the
 * rotating transform toward that angle. It plays the lift sound when the fence state differs from
 * the last recorded one, and only then records the new state.
 */
using Biped;
using System;
using UnityEngine;

namespace Biped
{
    public class FenceEffect : MonoBehaviour
    {
        #region Rotate
        [Header("Rotate")]
        public Transform rotateTrans;

        public float rotateAngle = 100f;
        public float rotateAngleStep = 16f;
        public float rotateUpTime = 1f;
        public AnimationCurve rotateUpCurve = new AnimationCurve();
        public float rotateDownTime = 1f;
        public AnimationCurve rotateDownCurve = new AnimationCurve();
        #endregion

        #region sound sample

        [Header("Sound")]
        public Transform liftUpSampleLocatorTrans;
        public Transform liftDownSampleLocatorTrans;

        /// <summary>
        /// These are the sound event names passed to SoundManager. Being NonSerialized, they keep
        /// these values rather than any Inspector edits.
        /// </summary>
        [NonSerialized]
        public string liftUpSampleName = "Play_obj_baluster_up";
        [NonSerialized]
        public string liftDownSampleName = "Play_obj_baluster_down";
        #endregion

        [NonSerialized]
        public Fence fence = null;
        [NonSerialized]
        public FenceState fenceStateRecord = FenceState.DOWN;

        [NonSerialized]
        public float rotateAngleRuntime = 0f;

        void Awake()
        {
            this.fence = GetComponent<Fence>();
            // The record starts at startState, so a sound plays only once the fence's state
            // differs from it.
            this.fenceStateRecord = this.fence.startState;
        }

        void Update()
        {
            this.AngleUpdate();

            // SoundUpdate must run before RecordUpdate because it compares against the previous
            // frame's state; swapping the two would silence every change.
            this.SoundUpdate();

            this.RecordUpdate();
        }

        private void AngleUpdate()
        {
            if (!this.fence)
            {
                return;
            }
            if (!this.rotateTrans)
            {
                return;
            }

            var angle = 0.0f;
            if (this.fence.state == FenceState.UP)
            {
                // The counters advance once per tick, and each count is converted as 1/60 s.
                // Example: 30 frames in UP with rotateUpTime 1 gives 0.5, so the angle is 100
                // times rotateUpCurve at 0.5.
                var elapseTime_up = (1f / 60f) * this.fence.stateActiveFrames[(int)FenceState.UP];
                angle = this.rotateAngle * this.rotateUpCurve.Evaluate(Mathf.Clamp01(elapseTime_up / this.rotateUpTime));
            }
            else
            {
                var elapseTime_down = (1f / 60f) * this.fence.stateActiveFrames[(int)FenceState.DOWN];
                angle = this.rotateAngle * this.rotateDownCurve.Evaluate(Mathf.Clamp01(elapseTime_down / this.rotateDownTime));
            }

            // MoveTowards limits each frame's change to rotateAngleStep degrees. For example,
            // moving from 0 toward a target of 100 goes to 16, then 32, which smooths jumps when
            // the state flips.
            this.rotateAngleRuntime = Mathf.MoveTowards(this.rotateAngleRuntime, angle, this.rotateAngleStep);
            this.rotateTrans.localRotation = Quaternion.Euler(0, 0, this.rotateAngleRuntime);
        }

        private void SoundUpdate()
        {
            if (!this.liftDownSampleLocatorTrans || !this.liftUpSampleLocatorTrans)
            {
                return;
            }

            if (this.fenceStateRecord == this.fence.state)
            {
                return;
            }

            if (this.fence.state == FenceState.DOWN)
            {
                SoundManager.Instance.PlaySoundEffect(this.liftDownSampleName, this.liftDownSampleLocatorTrans.gameObject);
            }
            else
            {
                SoundManager.Instance.PlaySoundEffect(this.liftUpSampleName, this.liftUpSampleLocatorTrans.gameObject);
            }
        }

        private void RecordUpdate()
        {
            if (this.fenceStateRecord != this.fence.state)
            {
                this.fenceStateRecord = this.fence.state;
            }
        }
    }
}
