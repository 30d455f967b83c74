/*
 * Holds the network state of a rolling rock: its lifecycle state, a bump counter and the rigidbody
 * angular speed. They are written as int, int, float, in the order Decode must read them back.
 * Delta stores field differences against a base state, and returns null when Equal finds them the
 * same within 0.001 of angular speed. ReDelta adds such a delta back onto a base. The enum state
 * is copied as is in both directions and is never differenced.
 */
using System;

namespace Biped {
    [Status(StatusType.RollingRock)]
    public class RollingRockNetState : PoolState<RollingRockNetState>, INetState {
        public RollingRockState state;
        public int bumpTick;
        public float rigAngularSpeed;

        public override void Encode(WriteStream stream) {
            stream.WriteInt((int)state);
            stream.WriteInt(bumpTick);
            stream.WriteFloat(rigAngularSpeed, 0);
        }

        public override void Decode(ReadStream stream) {
            int rollingRockState = 0;
            stream.ReadInt(ref rollingRockState);
            state = (RollingRockState)rollingRockState;
            stream.ReadInt(ref bumpTick);
            stream.ReadFloat(ref rigAngularSpeed, 0);
        }

        public override bool Equal(RollingRockNetState targetNetState) {
            return state == targetNetState.state && bumpTick == targetNetState.bumpTick && Math.Abs(rigAngularSpeed - targetNetState.rigAngularSpeed) < 0.001f;
        }

        public override void Assign(RollingRockNetState targetNetState) {
            this.state = targetNetState.state;
            this.bumpTick = targetNetState.bumpTick;
            this.rigAngularSpeed = targetNetState.rigAngularSpeed;
        }

        /// <summary>
        /// Fills a full copy into a status allocated from the given snapshot, not a difference.
        /// </summary>
        public INetState DumpCreate(SnapShot dumpTo) {
            RollingRockNetState state = dumpTo.AllocStatus(StatusType.RollingRock) as RollingRockNetState;
            state.state = this.state;
            state.bumpTick = this.bumpTick;
            state.rigAngularSpeed = this.rigAngularSpeed;
            return state;
        }

        public override RollingRockNetState Delta(RollingRockNetState targetNetState, SnapShot deltaTo) {
            if(targetNetState.Equal(this)) {
                return null;
            }
            RollingRockNetState state = deltaTo.AllocStatus(StatusType.RollingRock) as RollingRockNetState;
            state.state = this.state;
            // For example, a current bumpTick of 12 against a base of 9 stores 3, and ReDelta on
            // the base of 9 with that delta rebuilds 12.
            state.bumpTick = this.bumpTick - targetNetState.bumpTick;
            state.rigAngularSpeed = this.rigAngularSpeed - targetNetState.rigAngularSpeed;
            return state;
        }

        public override RollingRockNetState ReDelta(RollingRockNetState targetDeltaState, SnapShot reDeltaTo) {
            RollingRockNetState state = reDeltaTo.AllocStatus(StatusType.RollingRock) as RollingRockNetState;
            // The state taken from the delta is the absolute value, because Delta copies it
            // without subtracting.
            state.state = targetDeltaState.state;
            state.bumpTick = this.bumpTick + targetDeltaState.bumpTick;
            state.rigAngularSpeed = this.rigAngularSpeed + targetDeltaState.rigAngularSpeed;
            return state;
        }
    }
}
