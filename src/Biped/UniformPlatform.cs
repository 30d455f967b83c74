/*
 * Tracks a rigidbody platform's motion with a TimeLooper that peers exchange as timer status.
 * CaptureState puts the current looper into a snapshot. RecvState and ApplyState replace it with a
 * received looper and shift its start tick onto the local tick counter. isMoving and moveDirection
 * both read the looper at TimeCounter.TickID.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    /// <summary>
    /// Platform driven by a synced timer status; its Tick does nothing, so the looper timing is all
    /// it has.
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    [StatusComponent(EntityComponentType.ECT_UnfiromPlatform, StatusType.Timer)]
    public class UniformPlatform : GamePlatform, INetComponent
    {
        [SerializeField]
        public List<TransformState> transformStates;
        [SerializeField]
        public TimeLooper timeLooper;

        /// <summary>
        /// Last looper received from the network, so a looper equal to it is neither taken nor
        /// rebased again.
        /// </summary>
        private TimeLooper remoteLooper_;

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
        }

        public override EntityComponentType ComponentType
        {
            get { return EntityComponentType.ECT_UnfiromPlatform; }
        }

        public override bool isMoving
        {
            get
            {
                return !timeLooper.IsEnd(TimeCounter.TickID);
            }
        }

        public override int moveDirection
        {
            get
            {
                if (isMoving)
                {
                    // LT_ONCE and LT_LOOP count as forward (1), any other running type gives -1,
                    // and an ended looper gives 0.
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

        public override void Tick(int tickID) { }

        public INetState CaptureState(SnapShot frameShot)
        {
            TimerState ret = frameShot.AllocStatus(StatusType.Timer) as TimerState;
            // The looper goes out with its start tick in sender ticks; receivers convert it using
            // the remoteTick they are given.
            ret.state_ = timeLooper;
            return ret;
        }

        public override void RecvState(INetState instate, int remoteTick)
        {
            TimerState rs = instate as TimerState;
            if (rs.state_ != remoteLooper_)
            {
                timeLooper = rs.state_;
                remoteLooper_ = rs.state_;
                if (timeLooper.loopType != LooperType.LT_STOP)
                {
                    // Example: remoteTick 500 and startTick 480 mean 20 ticks elapsed, so with
                    // LastTick 1000 the start tick becomes 980 and the phase matches the sender.
                    // LT_STOP keeps its start tick unchanged.
                    timeLooper.startTick = TimeCounter.LastTick - (remoteTick - rs.state_.startTick);
                }
            }
        }

        /// <summary>
        /// The authority takes the received looper and rebases only a running loop with a positive
        /// start tick; other peers behave as in RecvState.
        /// </summary>
        public void ApplyState(INetState instate, int remoteTick)
        {
            TimerState rs = instate as TimerState;
            if (gameAuthority)
            {
                timeLooper = rs.state_;
                // A start tick of zero or less and non-looping types keep the received start tick
                // as is.
                if (timeLooper.startTick > 0 && timeLooper.loopType == LooperType.LT_LOOP)
                {
                    // Ticks the sender had already run; the local start tick is moved back by the
                    // same amount.
                    int offset = (remoteTick - timeLooper.startTick);
                    timeLooper.startTick = TimeCounter.LastTick - offset;
                }
             }
             else
            {
                if (rs.state_ != remoteLooper_)
                {
                    timeLooper = rs.state_;
                    remoteLooper_ = rs.state_;
                    if (timeLooper.loopType != LooperType.LT_STOP)
                    {
                        timeLooper.startTick = TimeCounter.LastTick - (remoteTick - rs.state_.startTick);
                    }
                }
            }
        }
    }
}
