/*
 * Rotates an object about rotateAxis between startAngle and endAngle on a TimeLooper schedule.
 * Each Tick reads the looper's offset, skips the tick if it is unchanged, maps it through the
 * curve to a ratio, and turns the interpolated angle into a rotation. The rotation is written as
 * localRotation, or, with a rigidbody, passed to MoveRotation combined with the parent's world
 * rotation. ChangeLoopType gates command methods on gameAuthority, and snapshot capture and apply
 * share the looper the same way as the moving platform's.
 */
using UnityEngine;
using DG.Tweening;
using Biped;
using UnityEngine.Networking;

namespace Biped
{
    [ExecuteInEditMode]
    [StatusComponent(EntityComponentType.ECT_RotatePlatform, StatusType.Timer)]
    public class RotatablePlatform : GamePlatform, INetComponent
    {
        [Header("Info")]
        public Vector3 rotateAxis;
        public float startAngle;
        public float endAngle;

        // edit control
        public AnimationCurve moveCurve;

        public TimeLooper timeLooper;

        // remote update data
        TimeLooper remoteLooper_;

        Rigidbody rb;

        public override EntityComponentType ComponentType { get { return EntityComponentType.ECT_RotatePlatform; } }

        /// <summary>
        /// Moving until the looper reports its end at the current TickID.
        /// </summary>
        public override bool isMoving
        {
            get
            {
                return !timeLooper.IsEnd(TimeCounter.TickID);
            }
        }

        /// <summary>
        /// LT_ONCE and LT_LOOP report 1 while moving, any other loop type reports -1, and a
        /// finished looper reports 0.
        /// </summary>
        public override int moveDirection
        {
            get
            {
                if (isMoving)
                {
                    if (timeLooper.loopType == LooperType.LT_ONCE || timeLooper.loopType == LooperType.LT_LOOP)
                    {
                        return 1;
                    }
                    else
                    {
                        return -1;
                    }
                }
                else
                {
                    return 0;
                }
            }
        }

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            // Whether a rigidbody exists decides between setting localRotation and calling
            // MoveRotation in Tick.
            this.rb = GetComponent<Rigidbody>();
        }

        public override void Tick(int tickID)
        {
            tickOffSet.Value = timeLooper.GetTickOffset(tickID);
            if (tickOffSet.Value != tickOffSet.Prev)
            {
                // The offset is divided by PhaseTickCount before curve evaluation, so an offset of
                // 15 out of 60 samples the curve at 0.25.
                Ratio = moveCurve.Evaluate((float)tickOffSet.Value / timeLooper.PhaseTickCount);
                // Mathf.Lerp clamps Ratio to 0..1, so curve overshoot does not rotate past either
                // angle. With startAngle 0, endAngle 90 and Ratio 0.5, the rotation is 45 degrees
                // about rotateAxis.
                var q = Quaternion.AngleAxis(Mathf.Lerp(startAngle, endAngle, Ratio), rotateAxis);
                if (this.rb == null)
                {
                    this.transform.localRotation = q;
                }
                else
                {
                    // MoveRotation takes a world rotation, so the local rotation is prefixed with
                    // the parent's world rotation to match the localRotation path; with no parent,
                    // identity is used.
                    Quaternion baseRotation = Quaternion.identity;
                    if (this.rb.transform.parent != null)
                    {
                        baseRotation = this.rb.transform.parent.rotation;
                    }
                    this.rb.MoveRotation(baseRotation * q);
                }
            }
        }

        /// <summary>
        /// Without gameAuthority the looper is left unchanged; the ratio defaults to 1.
        /// </summary>
        public void ChangeLoopType(LooperType loopType, float ratio = 1)
        {
            if (gameAuthority)
            {
                timeLooper.ChangeLoopType(TimeCounter.TickID, loopType, ratio);
            }
        }

        public void Do()
        {
            this.ChangeLoopType(LooperType.LT_ONCE);
        }

        public void UnDo()
        {
            this.ChangeLoopType(LooperType.LT_INVERSE_ONCE);
        }

        public void Stop()
        {
            this.ChangeLoopType(LooperType.LT_STOP);
        }

        public void DoOnce(float ratio)
        {
            this.ChangeLoopType(LooperType.LT_ONCE, ratio);
        }

        public void DoInverseOnce(float ratio)
        {
            this.ChangeLoopType(LooperType.LT_INVERSE_ONCE, ratio);
        }

        public void DoPingPang(float ratio)
        {
            this.ChangeLoopType(LooperType.LT_PINGPANG, ratio);
        }

        public void DoLoop(float ratio)
        {
            this.ChangeLoopType(LooperType.LT_LOOP, ratio);
        }

        public void DoPercent(float ratio)
        {
            this.ChangeLoopType(LooperType.LT_ONCE);
            // Backdates startTick so the run looks ratio of the way through its phase. With
            // phaseTickCount 40, ratio 0.5 and LastTick 200, startTick becomes 180.
            timeLooper.startTick = TimeCounter.LastTick - (int)(timeLooper.phaseTickCount * ratio);
        }

        /// <summary>
        /// The snapshot allocates the timer status, and the current looper is stored in it as the
        /// state to send.
        /// </summary>
        public INetState CaptureState(SnapShot frameSnap)
        {
            TimerState state = frameSnap.AllocStatus(StatusType.Timer) as TimerState;
            state.state_ = timeLooper;
            return state;
        }

        public override void RecvState(INetState instate, int remoteTick)
        {
            ApplyState(instate, remoteTick);
        }

        public void ApplyState(INetState instate, int remoteTick)
        {
            var state = instate as TimerState;
            // Equal to the last applied looper means no change, which stops repeated snapshots
            // from rebasing the start tick.
            if (state.state_ != remoteLooper_)
            {
                timeLooper = state.state_;
                remoteLooper_ = state.state_;
                if (timeLooper.loopType != LooperType.LT_STOP)
                {
                    // Rebases the start tick so local elapsed ticks equal remoteTick minus the
                    // remote startTick; a stopped looper keeps its start tick.
                    timeLooper.startTick = TimeCounter.LastTick - (remoteTick - state.state_.startTick);
                }
            }
        }
    }
}
