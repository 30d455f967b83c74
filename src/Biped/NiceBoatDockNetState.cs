/*
 * Network state for a dock that holds a single docked-boat count and is drawn from a pool. Delta
 * returns null when both counts match; otherwise it returns this count minus the target's count.
 * ReDelta adds a delta back onto this count. For example, a base of 1 and a current count of 2
 * give a delta of 1, and ReDelta on 1 with that delta gives 2.
 */
using UnityEngine;

namespace Biped
{
    [Status(StatusType.NiceBoatDock)]
    public class NiceBoatDockNetState : PoolState<NiceBoatDockNetState>, INetState
    {
        public int portedCount;

        public override void Encode(WriteStream stream)
        {
            stream.WriteInt(portedCount);
        }

        public override void Decode(ReadStream stream)
        {
            stream.ReadInt(ref portedCount);
        }

        public override bool Equal(NiceBoatDockNetState targetNetState)
        {
            return targetNetState.portedCount == portedCount;
        }

        public override void Assign(NiceBoatDockNetState targetNetState)
        {
            portedCount = targetNetState.portedCount;
        }

        public INetState DumpCreate(SnapShot dumpTo)
        {
            NiceBoatDockNetState nbdns = dumpTo.AllocStatus(StatusType.NiceBoatDock) as NiceBoatDockNetState;
            nbdns.portedCount = portedCount;
            return nbdns;
        }

        public override NiceBoatDockNetState Delta(NiceBoatDockNetState targetNetState, SnapShot deltaTo)
        {
            // A null result means there is no change to send.
            if (targetNetState.Equal(this))
            {
                return null;
            }
            NiceBoatDockNetState nbdns = deltaTo.AllocStatus(StatusType.NiceBoatDock) as NiceBoatDockNetState;
            nbdns.portedCount = portedCount - targetNetState.portedCount;
            return nbdns;
        }

        public override NiceBoatDockNetState ReDelta(NiceBoatDockNetState targetDeltaState, SnapShot reDeltaTo)
        {
            NiceBoatDockNetState nbdns = reDeltaTo.AllocStatus(StatusType.NiceBoatDock) as NiceBoatDockNetState;
            nbdns.portedCount = portedCount + targetDeltaState.portedCount;
            return nbdns;
        }
    }
}
