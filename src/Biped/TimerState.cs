/*
 * Network state that carries a TimeLooper in snapshots. Encoding and decoding go through the
 * looper itself. DumpCreate copies five of its fields into a pooled state. Delta and ReDelta turn
 * those fields into differences against a base state and add them back, so ReDelta applied to
 * Delta(base, x) rebuilds x field by field.
 */
using UnityEngine;
namespace Biped
{
    [Status(StatusType.Timer)]
    public class TimerState : PoolState<TimerState>, INetState
    {
        public TimeLooper state_;

        public override void Encode(WriteStream stream)
        {
            state_.Encode(stream);
        }

        public override void Decode(ReadStream stream)
        {
            state_.Decode(stream);
        }

        /// <summary>
        /// Copies loop type, start tick, phase length, phase ratio and initial offset into a state
        /// taken from the target snapshot's pool.
        /// </summary>
        public INetState DumpCreate(SnapShot dumpTo)
        {
            TimerState ba = dumpTo.AllocStatus(StatusType.Timer) as TimerState;
            ba.state_.loopType = this.state_.loopType;
            ba.state_.startTick = this.state_.startTick;
            ba.state_.phaseTickCount = this.state_.phaseTickCount;
            ba.state_.phaseRatio = this.state_.phaseRatio;
            ba.state_.initOffSet = this.state_.initOffSet;
            return ba;
        }

        /// <summary>
        /// Returns null when nothing changed. Otherwise each field holds this minus the base; for
        /// example, startTick 120 against a base of 100 gives 20. The loop type is subtracted as
        /// its enum number.
        /// </summary>
        public override TimerState Delta(TimerState ba, SnapShot deltaTo)
        {
            if (ba.Equal(this))
            {
                return null;
            }
            TimerState delta = deltaTo.AllocStatus(StatusType.Timer) as TimerState;
            delta.state_.loopType = (LooperType)(this.state_.loopType - ba.state_.loopType);
            delta.state_.startTick = this.state_.startTick - ba.state_.startTick;
            delta.state_.phaseTickCount = this.state_.phaseTickCount - ba.state_.phaseTickCount;
            delta.state_.phaseRatio = this.state_.phaseRatio - ba.state_.phaseRatio;
            delta.state_.initOffSet = this.state_.initOffSet - ba.state_.initOffSet;
            return delta;
        }

        /// <summary>
        /// Equality is the looper's own == comparison.
        /// </summary>
        public override bool Equal(TimerState other)
        {
            return other.state_ == this.state_;
        }

        /// <summary>
        /// Adds each delta field to this base state, which undoes Delta; a base startTick of 100
        /// plus a delta of 20 gives 120.
        /// </summary>
        public override TimerState ReDelta(TimerState delta, SnapShot reDeltaTo)
        {
            TimerState ret = reDeltaTo.AllocStatus(StatusType.Timer) as TimerState;
            ret.state_.loopType = this.state_.loopType + (int)delta.state_.loopType;
            ret.state_.startTick = this.state_.startTick + delta.state_.startTick;
            ret.state_.phaseTickCount = state_.phaseTickCount + delta.state_.phaseTickCount;
            ret.state_.phaseRatio = this.state_.phaseRatio + delta.state_.phaseRatio;
            ret.state_.initOffSet = this.state_.initOffSet + delta.state_.initOffSet;
            return ret;
        }

        public override void Assign(TimerState other)
        {
            this.state_ = other.state_;
        }
    }
}
