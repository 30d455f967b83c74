/*
 * Scales a platform between startScale and endScale over time, driven by a TimeLooper. Each Tick
 * turns the looper's tick offset into a 0-to-1 phase, maps it through moveCurve and lerps
 * localScale. It can also switch solid colliders off when the platform shrinks past a threshold.
 * The Do/UnDo/Stop family changes the loop mode through ChangeLoopType. CaptureState and
 * ApplyState send the looper over the network as a TimerState and rebase its start tick to the
 * local clock.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Biped
{
    [StatusComponent(EntityComponentType.ECT_ScalePlatform, StatusType.Timer)]
    public class ScalePlatform : GamePlatform, INetComponent
    {
        [SerializeField]
        public Vector3 startScale;
        [SerializeField]
        public Vector3 endScale;
        [SerializeField]
        public AnimationCurve moveCurve;
        [SerializeField]
        public TimeLooper timeLooper;

        /// <summary>
        /// The looper most recently sent or received; ApplyState compares against it so it only
        /// rebases the timer when the incoming state has changed.
        /// </summary>
        private TimeLooper remoteLooper_;

        private List<Collider> colliders;
        public bool disableCollider = false;
        public float disableColliderThreshold;
        
        public override EntityComponentType ComponentType
        {
            get { return EntityComponentType.ECT_ScalePlatform; }
        }

        /// <summary>
        /// Moving until the looper reports that it has ended at the current tick.
        /// </summary>
        public override bool isMoving
        {
            get
            {
                return !timeLooper.IsEnd(TimeCounter.TickID);
            }
        }

        /// <summary>
        /// Returns 1 for the forward modes (once and loop), -1 for every other running mode, and 0
        /// when not moving.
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
                return 0;
            }
        }

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            colliders = new List<Collider>();
            // Only non-trigger colliders are gathered, so trigger volumes stay active at any
            // scale.
            Collider[] sub = GetComponentsInChildren<Collider>();
            for (int i = 0; i < sub.Length; ++i)
            {
                if (sub[i].isTrigger == false)
                {
                    colliders.Add(sub[i]);
                }
            }
        }
        public override void Tick(int tickID)
        {
            // The scale and colliders are recomputed only when the tick offset has changed since
            // the previous tick.
            tickOffSet.Value = timeLooper.GetTickOffset(tickID);
            if (tickOffSet.Value != tickOffSet.Prev)
            {
                // For example, offset 15 with PhaseTickCount 30 samples the curve at 0.5, and the
                // result is the lerp factor between the two scales.
                Ratio = moveCurve.Evaluate(tickOffSet.Value * 1.0f / this.timeLooper.PhaseTickCount);
                transform.localScale = Vector3.Lerp(startScale, endScale, Ratio);
                if(disableCollider && colliders != null && colliders.Count > 0)
                {
                    // The smallest axis decides. With a threshold of 0.1, a scale of (1, 0.05, 1)
                    // switches the colliders off.
                    if (Mathf.Min(Mathf.Min(transform.localScale.x, transform.localScale.y), transform.localScale.z) <= disableColliderThreshold)
                    {
                        for (int i = 0; i < colliders.Count; i++)
                        {
                            colliders[i].enabled = false;
                        }
                    }
                    else
                    {
                        for (int i = 0; i < colliders.Count; i++)
                        {
                            colliders[i].enabled = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Only the authority changes the looper; other peers receive it through ApplyState. Every
        /// caller recomputes Ratio from the looper's current time.
        /// </summary>
        public void ChangeLoopType(LooperType loopType, float ratio = 1.0f)
        {
            if (gameAuthority)
            {
                timeLooper.ChangeLoopType(TimeCounter.TickID, loopType, ratio);
            }
            float t = timeLooper.GetRatioTime(TimeCounter.TickID);
            this.Ratio = moveCurve.Evaluate(t);
        }
        public void Do()
        {
            ChangeLoopType(LooperType.LT_ONCE, 1.0f);
        }
        public void UnDo()
        {
            ChangeLoopType(LooperType.LT_INVERSE_ONCE, 1.0f);
        }
        public void Stop()
        {
            ChangeLoopType(LooperType.LT_STOP, 1.0f);
        }
        public void DoOnce(float ratio)
        {
            ChangeLoopType(LooperType.LT_ONCE, ratio);
        }
        public void DoInverseOnce(float ratio)
        {
            ChangeLoopType(LooperType.LT_INVERSE_ONCE, ratio);
        }
        public void DoPingPang(float ratio)
        {
            ChangeLoopType(LooperType.LT_PINGPANG, ratio);
        }
        public void DoLoop(float ratio)
        {
            ChangeLoopType(LooperType.LT_LOOP, ratio);
        }
        public void DoPercent(float ratio)
        {
            ChangeLoopType(LooperType.LT_ONCE, 1.0f);
            // Backdates the start so the run resumes part-way through. With phaseTickCount 60 and
            // ratio 0.25, startTick becomes LastTick minus 15. This line runs whether or not this
            // peer has authority.
            timeLooper.startTick = TimeCounter.LastTick - (int)(timeLooper.phaseTickCount * ratio);
        }
        public INetState CaptureState(SnapShot frameShot)
        {
            TimerState ret = frameShot.AllocStatus(StatusType.Timer) as TimerState;
            ret.state_ = timeLooper;
            remoteLooper_ = ret.state_;
            return ret;
        }

        public override void RecvState(INetState instate, int remoteTick)
        {
            ApplyState(instate, remoteTick);
        }

        public void ApplyState(INetState instate, int remoteTick)
        {
            TimerState rs = instate as TimerState;
            if ( rs.state_ != remoteLooper_ )
            {
                timeLooper = rs.state_;
                remoteLooper_ = rs.state_;
                if (timeLooper.loopType != LooperType.LT_STOP)
                {
                    // Keeps the same elapsed time on the local clock. With remoteTick 500 and a
                    // remote startTick of 450, the local startTick becomes LastTick minus 50. It
                    // is skipped for a stopped looper.
                    timeLooper.startTick = TimeCounter.LastTick - (remoteTick - rs.state_.startTick);
                }
            }
        }
    }
}
