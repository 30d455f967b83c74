/*
 * Holds network state for a double leash lever: an enum state and two floats, serialized as an int
 * followed by the two floats. Encode and Decode must keep the same field order. Delta returns null
 * when the two states are equal within a 0.001 tolerance. Otherwise it returns a state whose
 * floats are differences and whose enum is copied as is. ReDelta adds such a delta back onto a
 * base.
 */
using System;

namespace Biped
{
    [Status(StatusType.DoubleLeashLever)]
    public class DoubleLeashLeverNetState : PoolState<DoubleLeashLeverNetState>, INetState
    {
        public DoubleLeashLeverState state;
        public float pushDistance;
        public float pushSpeed;
        
        public override void Encode(WriteStream stream)
        {
            // The enum travels as its int value; Decode casts it back.
            stream.WriteInt((int)state);
            stream.WriteFloat(pushDistance);
            stream.WriteFloat(pushSpeed);
        }

        public override void Decode(ReadStream stream)
        {
            var stateInt = 0;
            stream.ReadInt(ref stateInt);
            
            state = (DoubleLeashLeverState)stateInt;
            stream.ReadFloat(ref pushDistance);
            stream.ReadFloat(ref pushSpeed);
        }

        public override bool Equal(DoubleLeashLeverNetState targetNetState)
        {
            // Floats count as equal within 0.001, so a pushDistance change from 1.0000 to 1.0005
            // produces no delta.
            return targetNetState.state == state &&
                   Math.Abs(targetNetState.pushDistance - pushDistance) < 0.001f &&
                   Math.Abs(targetNetState.pushSpeed - pushSpeed) < 0.001f;
        }

        public override void Assign(DoubleLeashLeverNetState targetNetState)
        {
            state = targetNetState.state;
            pushDistance = targetNetState.pushDistance;
            pushSpeed = targetNetState.pushSpeed;
        }
        
        public INetState DumpCreate(SnapShot dumpTo)
        {
            var dumpNetState = dumpTo.AllocStatus(StatusType.DoubleLeashLever) as DoubleLeashLeverNetState;
            dumpNetState.state = state;
            dumpNetState.pushDistance = pushDistance;
            dumpNetState.pushSpeed = pushSpeed;
            return dumpNetState;
        }

        public override DoubleLeashLeverNetState Delta(DoubleLeashLeverNetState targetNetState, SnapShot deltaTo)
        {
            if (targetNetState.Equal(this))
            {
                return null;
            }
            
            var deltaState = deltaTo.AllocStatus(StatusType.DoubleLeashLever) as DoubleLeashLeverNetState;
            // An enum difference has no meaning, so the absolute state is sent; ReDelta likewise
            // takes it from the delta.
            deltaState.state = state;
            // Example: the base has pushDistance 1.0 and this state has 1.5, so the delta carries
            // 0.5; ReDelta on that base gives 1.0 + 0.5 = 1.5.
            deltaState.pushDistance = pushDistance - targetNetState.pushDistance;
            deltaState.pushSpeed = pushSpeed - targetNetState.pushSpeed;
            return deltaState;
        }

        public override DoubleLeashLeverNetState ReDelta(DoubleLeashLeverNetState targetNetState, SnapShot reDeltaTo)
        {
            var reDeltaState = reDeltaTo.AllocStatus(StatusType.DoubleLeashLever) as DoubleLeashLeverNetState;
            reDeltaState.state = targetNetState.state;
            reDeltaState.pushDistance = pushDistance + targetNetState.pushDistance;
            reDeltaState.pushSpeed = pushSpeed + targetNetState.pushSpeed;
            return reDeltaState;
        }
    }
}
