/*
 * Carries an entity's live type, respawn step and play status across the network as three ints.
 * Encode and Decode use the same field order, which any new field must also follow. Delta returns
 * null when nothing changed and otherwise returns the field-by-field difference. ReDelta adds a
 * delta back onto a baseline.
 */
using UnityEngine;

namespace Biped
{
    [Status(StatusType.EntityStatus)]
    public class EntityStatusNetState : PoolState<EntityStatusNetState>, INetState
    {
        public int liveTypeInt;

        public int respawnStepInt;

        public int playStatusInt;

        /// <summary>
        /// The order liveType, respawnStep, playStatus must match Decode exactly, or the fields
        /// would be read into the wrong slots.
        /// </summary>
        public override void Encode(WriteStream stream)
        {
            stream.WriteInt(this.liveTypeInt);
            stream.WriteInt(this.respawnStepInt);
            stream.WriteInt(playStatusInt);
        }

        public override void Decode(ReadStream stream)
        {
            stream.ReadInt(ref this.liveTypeInt);
            stream.ReadInt(ref this.respawnStepInt);
            stream.ReadInt(ref this.playStatusInt);
        }

        public override bool Equal(EntityStatusNetState targetNetState)
        {
            return (this.liveTypeInt == targetNetState.liveTypeInt) &&
                   (this.respawnStepInt == targetNetState.respawnStepInt) &&
                   (playStatusInt == targetNetState.playStatusInt);
        }

        public override void Assign(EntityStatusNetState targetNetState)
        {
            this.liveTypeInt = targetNetState.liveTypeInt;
            this.respawnStepInt = targetNetState.respawnStepInt;
            this.playStatusInt = targetNetState.playStatusInt;
        }

        public INetState DumpCreate(SnapShot dumpTo)
        {
            EntityStatusNetState state = dumpTo.AllocStatus(StatusType.EntityStatus) as EntityStatusNetState;
            state.liveTypeInt = this.liveTypeInt;
            state.respawnStepInt = this.respawnStepInt;
            state.playStatusInt = playStatusInt;
            return state;
        }

        public override EntityStatusNetState Delta(EntityStatusNetState targetNetState, SnapShot deltaTo)
        {
            // A null result means no change. Callers must treat null as equality, not as an error.
            if (targetNetState.Equal(this))
            {
                return null;
            }

            EntityStatusNetState state = deltaTo.AllocStatus(StatusType.EntityStatus) as EntityStatusNetState;
            // Each field is this minus the baseline. For example, this {1,2,0} against a baseline
            // {0,0,0} gives a delta of {1,2,0}.
            state.liveTypeInt = this.liveTypeInt - targetNetState.liveTypeInt;
            state.respawnStepInt = this.respawnStepInt - targetNetState.respawnStepInt;
            state.playStatusInt = playStatusInt - targetNetState.playStatusInt;
            return state;
        }

        /// <summary>
        /// Reverses Delta when called on the baseline: a baseline {0,0,0} plus a delta {1,2,0}
        /// rebuilds {1,2,0}.
        /// </summary>
        public override EntityStatusNetState ReDelta(EntityStatusNetState targetDeltaState, SnapShot RedeltaTo)
        {
            EntityStatusNetState state =
                RedeltaTo.AllocStatus(StatusType.EntityStatus) as EntityStatusNetState;
            state.liveTypeInt = this.liveTypeInt + targetDeltaState.liveTypeInt;
            state.respawnStepInt = this.respawnStepInt + targetDeltaState.respawnStepInt;
            state.playStatusInt = playStatusInt + targetDeltaState.playStatusInt;
            return state;
        }
    }
}
