/*
 * Holds the network state of a GoodLever: gear index, accumulation direction, last shift tick and
 * break flag, encoded in that order. Encode and Decode must keep the same order. Equal compares
 * every field exactly. Delta returns null when nothing changed, and otherwise the field-wise
 * integer differences from the base with the break flag copied as is. ReDelta, called on the base,
 * adds a delta's differences back and takes the delta's break flag.
 */
namespace Biped
{
    [Status(StatusType.GoodLever)]
    public class GoodLeverNetState : PoolState<GoodLeverNetState>, INetState
    {
        public int gearIndex;
        public int accumulationDirection;
        public int pullCooldownTick;
        public bool breakHandleTag;

        public override void Encode(WriteStream stream)
        {
            stream.WriteInt(gearIndex);
            // The direction is -1, 0 or 1 here, so its delta lies between -2 and 2.
            stream.WriteInt(accumulationDirection);
            stream.WriteInt(pullCooldownTick);
            stream.WriteBool(breakHandleTag);
        }

        public override void Decode(ReadStream stream)
        {
            stream.ReadInt(ref gearIndex);
            stream.ReadInt(ref accumulationDirection);
            stream.ReadInt(ref pullCooldownTick);
            stream.ReadBool(ref breakHandleTag);
        }

        public override bool Equal(GoodLeverNetState targetNetState)
        {
            if (targetNetState.gearIndex != gearIndex)
            {
                return false;
            }
            
            if (targetNetState.accumulationDirection != accumulationDirection)
            {
                return false;
            }
            
            if (targetNetState.pullCooldownTick != pullCooldownTick)
            {
                return false;
            }
            
            if (targetNetState.breakHandleTag != breakHandleTag)
            {
                return false;
            }

            return true;
        }

        public override void Assign(GoodLeverNetState targetNetState)
        {
            gearIndex = targetNetState.gearIndex;
            accumulationDirection = targetNetState.accumulationDirection;
            pullCooldownTick = targetNetState.pullCooldownTick;
            breakHandleTag = targetNetState.breakHandleTag;
        }
        
        public INetState DumpCreate(SnapShot dumpTo)
        {
            var dumpNetState = dumpTo.AllocStatus(StatusType.GoodLever) as GoodLeverNetState;
            dumpNetState.gearIndex = gearIndex;
            dumpNetState.accumulationDirection = accumulationDirection;
            dumpNetState.pullCooldownTick = pullCooldownTick;
            dumpNetState.breakHandleTag = breakHandleTag;
            return dumpNetState;
        }

        public override GoodLeverNetState Delta(GoodLeverNetState targetNetState, SnapShot deltaTo)
        {
            if (targetNetState.Equal(this))
            {
                return null;
            }
            
            var deltaState = deltaTo.AllocStatus(StatusType.GoodLever) as GoodLeverNetState;
            // Example: the base has gear 0 and tick 100, and this state has gear 1 and tick 140,
            // so the delta carries 1 and 40; ReDelta gives 0 + 1 and 100 + 40.
            deltaState.gearIndex = gearIndex - targetNetState.gearIndex;
            deltaState.accumulationDirection = accumulationDirection - targetNetState.accumulationDirection;
            deltaState.pullCooldownTick = pullCooldownTick - targetNetState.pullCooldownTick;
            // A bool cannot be differenced, so the current flag is sent whole.
            deltaState.breakHandleTag = breakHandleTag;
            return deltaState;
        }

        public override GoodLeverNetState ReDelta(GoodLeverNetState targetDeltaState, SnapShot reDeltaTo)
        {
            var reDeltaState = reDeltaTo.AllocStatus(StatusType.GoodLever) as GoodLeverNetState;
            reDeltaState.gearIndex = gearIndex + targetDeltaState.gearIndex;
            reDeltaState.accumulationDirection = accumulationDirection + targetDeltaState.accumulationDirection;
            reDeltaState.pullCooldownTick = pullCooldownTick + targetDeltaState.pullCooldownTick;
            // The flag is taken from the delta, matching Delta, which stores the absolute value.
            reDeltaState.breakHandleTag = targetDeltaState.breakHandleTag;
            return reDeltaState;
        }
    }
}
