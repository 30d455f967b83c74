/*
 * Pooled snapshot entry holding one PhysStateData for a networked rigidbody, with the copy, delta
 * and re-delta hooks that snapshots call. Delta against a base yields a new entry, or null when
 * nothing changed, and ReDelta on that base restores the full state.
 */
using UnityEngine;

namespace Biped
{
    [StatusAttribute(StatusType.NetBody)]
    class NetBodyState : PoolState<NetBodyState>, INetState
    {
        public PhysStateData state_ = PhysStateData.def;
        
		public override void Encode(WriteStream stream)
        {
            state_.Encode(stream);
        }

        public override void Decode(ReadStream stream)
        {
            state_.Decode(stream);
        }

        public INetState DumpCreate(SnapShot dumpTo)
        {   
            var st = dumpTo.AllocStatus(StatusType.NetBody) as NetBodyState;
            st.state_ = state_;
            
            return st;
        }

        public override NetBodyState Delta(NetBodyState ba, SnapShot deltaTo)
        {
            // Null tells the caller that this entry has no change to send.
            if (ba.state_ == state_)
                return null;

            var re = deltaTo.AllocStatus(StatusType.NetBody) as NetBodyState;
            
            PhysStateData.DeltaState(ref ba.state_, ref state_ , ref re.state_);

            return re;
        }

        public override bool Equal(NetBodyState other)
        {
            return other.state_ == state_;
        }

        /// <summary>
        /// Here this entry is the base and delta is the received difference. The rebuilt state goes
        /// into an entry allocated from reDeltaTo.
        /// </summary>
        public override NetBodyState ReDelta(NetBodyState delta, SnapShot reDeltaTo)
        {
            var re = reDeltaTo.AllocStatus(StatusType.NetBody) as NetBodyState;
            PhysStateData.ReDeltaState(ref state_, ref delta.state_, ref re.state_);

            return re;
        }

        public override void Assign(NetBodyState other)
        {
            state_ = other.state_;
        }
    }
}
