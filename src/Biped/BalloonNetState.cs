/*
 * Network snapshot of a Balloon that carries only its state, encoded as a single int. Snapshot
 * code uses Equal and Delta to skip unchanged states: Delta returns null when the target already
 * matches, and otherwise it fills a state allocated from the given snapshot, as DumpCreate and
 * ReDelta do.
 */
using UnityEngine;

namespace Biped
{
    [Status(StatusType.Balloon)]
    public class BalloonNetState : PoolState<BalloonNetState>, INetState
    {
        public BalloonState state;

        public override void Encode(WriteStream stream)
        {
            stream.WriteInt((int)state);
        }
        public override void Decode(ReadStream stream)
        {
            // Decode must read exactly the one int that Encode writes.
            int _state = 0;
            stream.ReadInt(ref _state);
            state = (BalloonState)_state;
        }

        public override bool Equal(BalloonNetState targetNetState)
        {
            return (targetNetState.state == state);
        }

        public override void Assign(BalloonNetState targetNetState)
        {
            state = targetNetState.state;
        }

        public INetState DumpCreate(SnapShot dumpTo)
        {
            BalloonNetState state = dumpTo.AllocStatus(StatusType.Balloon) as BalloonNetState;
            state.state = this.state;
            return state;
        }

        public override BalloonNetState Delta(BalloonNetState targetNetState, SnapShot deltaTo)
        {
            if (targetNetState.Equal(this))
            {
                return null;
            }

            BalloonNetState state = deltaTo.AllocStatus(StatusType.Balloon) as BalloonNetState;
            state.state = this.state;
            return state;
        }

        public override BalloonNetState ReDelta(BalloonNetState targetDeltaState, SnapShot reDeltaTo)
        {
            BalloonNetState state = reDeltaTo.AllocStatus(StatusType.Balloon) as BalloonNetState;
            state.state = targetDeltaState.state;
            return state;
        }
    }
}
