/*
 * Network snapshot of a boat. It carries the state enum, plate velocity, submerge direction,
 * sensed creature id, drive direction, stomp and bump tick counters, and a bump ratio. Encode and
 * Decode must keep the same field order. Equal treats vectors and the ratio as equal within a
 * 0.001 tolerance and compares ints and the enum exactly. Delta and ReDelta send numeric fields as
 * differences, while the state is sent whole.
 */
using UnityEngine;

namespace Biped
{
    [Status(StatusType.NiceBoat)]
    public class NiceBoatNetState : PoolState<NiceBoatNetState>, INetState
    {
        public NiceBoatState state;
        public Vector3 plateRigVelocity = Vector3.zero;
        public Vector3 submergeDirection = Vector3.zero;
        /// <summary>
        /// A value of -1 means no creature is sensed, and the effect code tests for an id of 0 or
        /// more.
        /// </summary>
        public int senseCreatureEntityID = -1;
        public Vector3 driveDirection = Vector3.zero;
        public int driveStompTick = 0;
        public int bumpTick = 0;
        public float bumpRatio = 0;

        public override void Encode(WriteStream stream)
        {
            // The enum is written as an int, and this order must match Decode field for field.
            stream.WriteInt((int)state);
            stream.WriteVector3(ref plateRigVelocity,0);
            stream.WriteVector3(ref submergeDirection,0);
            stream.WriteInt(senseCreatureEntityID);
            stream.WriteVector3(ref driveDirection,0);
            stream.WriteInt(driveStompTick);
            stream.WriteInt(bumpTick);
            stream.WriteFloat(bumpRatio,0);
        }

        public override void Decode(ReadStream stream)
        {
            // A temporary int is used because ReadInt fills an int by ref, and the result is then
            // cast back to the enum.
            int stateDummy = 0;
            stream.ReadInt(ref stateDummy);
            state = (NiceBoatState)stateDummy;
            stream.ReadVector3(ref plateRigVelocity,0);
            stream.ReadVector3(ref submergeDirection, 0);
            stream.ReadInt(ref senseCreatureEntityID);
            stream.ReadVector3(ref driveDirection, 0);
            stream.ReadInt(ref driveStompTick);
            stream.ReadInt(ref bumpTick);
            stream.ReadFloat(ref bumpRatio,0);
        }

        public override bool Equal(NiceBoatNetState targetNetState)
        {
            if(targetNetState.state != state)
            {
                return false;
            }
            // The squared-length threshold of 0.001 treats vectors as equal when they differ by
            // less than about 0.0316 in length.
            if((targetNetState.plateRigVelocity-plateRigVelocity).sqrMagnitude >= 0.001f)
            {
                return false;
            }
            if ((targetNetState.submergeDirection - submergeDirection).sqrMagnitude >= 0.001f)
            {
                return false;
            }
            if (targetNetState.senseCreatureEntityID != senseCreatureEntityID)
            {
                return false;
            }
            if ((targetNetState.driveDirection - driveDirection).sqrMagnitude >= 0.001f)
            {
                return false;
            }
            if (targetNetState.driveStompTick != driveStompTick)
            {
                return false;
            }
            if (targetNetState.bumpTick != bumpTick)
            {
                return false;
            }
            // The ratio uses an absolute difference of 0.001.
            if (Mathf.Abs(targetNetState.bumpRatio -bumpRatio) >= 0.001f)
            {
                return false;
            }
            return true;
        }
        public override void Assign(NiceBoatNetState targetNetState)
        {
            state = targetNetState.state;
            plateRigVelocity = targetNetState.plateRigVelocity;
            submergeDirection = targetNetState.submergeDirection;
            senseCreatureEntityID = targetNetState.senseCreatureEntityID;
            driveDirection = targetNetState.driveDirection;
            driveStompTick = targetNetState.driveStompTick;
            bumpTick = targetNetState.bumpTick;
            bumpRatio = targetNetState.bumpRatio;
        }

        public INetState DumpCreate(SnapShot dumpTo)
        {
            NiceBoatNetState niceBoatNS = dumpTo.AllocStatus(StatusType.NiceBoat) as NiceBoatNetState;
            niceBoatNS.state = state;
            niceBoatNS.plateRigVelocity = plateRigVelocity;
            niceBoatNS.submergeDirection = submergeDirection;
            niceBoatNS.senseCreatureEntityID = senseCreatureEntityID;
            niceBoatNS.driveDirection = driveDirection;
            niceBoatNS.driveStompTick = driveStompTick;
            niceBoatNS.bumpTick = bumpTick;
            niceBoatNS.bumpRatio = bumpRatio;
            return niceBoatNS;
        }

        /// <summary>
        /// Returns null when the states match within tolerance, so small drifts are not sent. Ints,
        /// vectors and the ratio become this minus the target: bumpTick 12 against 10 gives 2, and
        /// a creature id going from -1 to 5 gives 6. The enum cannot be subtracted, so it is copied
        /// as it is.
        /// </summary>
        public override NiceBoatNetState Delta(NiceBoatNetState targetNetState, SnapShot deltaTo)
        {
            if (targetNetState.Equal(this))
            {
                return null;
            }
            NiceBoatNetState niceBoatNS = deltaTo.AllocStatus(StatusType.NiceBoat) as NiceBoatNetState;
            niceBoatNS.state = state;
            niceBoatNS.plateRigVelocity = plateRigVelocity-targetNetState.plateRigVelocity;
            niceBoatNS.submergeDirection = submergeDirection - targetNetState.submergeDirection;
            niceBoatNS.senseCreatureEntityID = senseCreatureEntityID - targetNetState.senseCreatureEntityID;
            niceBoatNS.driveDirection = driveDirection - targetNetState.driveDirection;
            niceBoatNS.driveStompTick = driveStompTick - targetNetState.driveStompTick;
            niceBoatNS.bumpTick = bumpTick - targetNetState.bumpTick;
            niceBoatNS.bumpRatio = bumpRatio - targetNetState.bumpRatio;
            return niceBoatNS;
        }
        /// <summary>
        /// Here this is the base and the argument is the delta: numeric fields add up, and the
        /// state comes straight from the delta. A base id of -1 plus a delta of 6 gives back 5, and
        /// a velocity of (1,0,0) plus (0.5,0,0) gives (1.5,0,0).
        /// </summary>
        public override NiceBoatNetState ReDelta(NiceBoatNetState targetDeltaState, SnapShot reDeltaTo)
        {
            NiceBoatNetState niceBoatNS = reDeltaTo.AllocStatus(StatusType.NiceBoat) as NiceBoatNetState;
            niceBoatNS.state = targetDeltaState.state;
            niceBoatNS.plateRigVelocity = plateRigVelocity + targetDeltaState.plateRigVelocity;
            niceBoatNS.submergeDirection = submergeDirection + targetDeltaState.submergeDirection;
            niceBoatNS.senseCreatureEntityID = senseCreatureEntityID + targetDeltaState.senseCreatureEntityID;
            niceBoatNS.driveDirection = driveDirection + targetDeltaState.driveDirection;
            niceBoatNS.driveStompTick = driveStompTick + targetDeltaState.driveStompTick;
            niceBoatNS.bumpTick = bumpTick + targetDeltaState.bumpTick;
            niceBoatNS.bumpRatio = bumpRatio + targetDeltaState.bumpRatio;
            return niceBoatNS;
        }
    }
}
