/*
 * Carries a creature's synced state as a pooled network state: motion and attach state ints,
 * hit-effect ticks, ratios and points, a hit entity id and a respawn position. Encode and Decode
 * write and read the fields in one fixed order, so the two lists must change together. Delta
 * stores field-wise differences against a baseline and returns null when Equal finds no change,
 * and ReDelta adds such a difference back onto a baseline. Assign and DumpCreate copy every field,
 * DumpCreate into a state allocated from a snapshot.
 */
using UnityEngine;

namespace Biped
{
    [Status(StatusType.Creature)]
    public class CreatureNetState : PoolState<CreatureNetState>, INetState {
        public int motionBodyMotionStateInt;
        public int attachLeftLimbAttachStateInt;
        public int attachRightLimbAttachStateInt;
        public int hitBlowVibrationPlayTick;
        public float hitBlowVibrationRatio;
        public int hitParticleHitPlayTick;
        public float hitParticleHitRatio;
        public Vector3 hitParticleHitPoint = Vector3.zero;
        public Vector3 hitParticleHitDirection = Vector3.zero;
        public int hitNpcHitSoundPlayTick;
        public uint hitNpcHitEntityID;
        public Vector3 respawnRespawnPos = Vector3.zero;

        /// <summary>
        /// This field order is the wire format; Decode reads the same fields back with the same
        /// types in the same sequence.
        /// </summary>
        public override void Encode(WriteStream stream) {
            stream.WriteInt(motionBodyMotionStateInt);
            stream.WriteInt(attachLeftLimbAttachStateInt);
            stream.WriteInt(attachRightLimbAttachStateInt);
            stream.WriteInt(hitBlowVibrationPlayTick);
            stream.WriteFloat(hitBlowVibrationRatio);
            stream.WriteInt(hitParticleHitPlayTick);
            stream.WriteFloat(hitParticleHitRatio);
            stream.WriteVector3(ref hitParticleHitPoint);
            stream.WriteVector3(ref hitParticleHitDirection);
            stream.WriteInt(hitNpcHitSoundPlayTick);
            stream.WriteUInt(hitNpcHitEntityID);
            stream.WriteVector3(ref respawnRespawnPos);
        }

        public override void Decode(ReadStream stream) {
            stream.ReadInt(ref motionBodyMotionStateInt);
            stream.ReadInt(ref attachLeftLimbAttachStateInt);
            stream.ReadInt(ref attachRightLimbAttachStateInt);
            stream.ReadInt(ref hitBlowVibrationPlayTick);
            stream.ReadFloat(ref hitBlowVibrationRatio);
            stream.ReadInt(ref hitParticleHitPlayTick);
            stream.ReadFloat(ref hitParticleHitRatio);
            stream.ReadVector3(ref hitParticleHitPoint);
            stream.ReadVector3(ref hitParticleHitDirection);
            stream.ReadInt(ref hitNpcHitSoundPlayTick);
            stream.ReadUInt(ref hitNpcHitEntityID);
            stream.ReadVector3(ref respawnRespawnPos);
        }

        /// <summary>
        /// Compares only the three state ints, the three play ticks and the respawn position. The
        /// ratios, hit point, hit direction and hit entity id are not checked.
        /// </summary>
        public override bool Equal(CreatureNetState targetNetState) {
            if (motionBodyMotionStateInt != targetNetState.motionBodyMotionStateInt
                || attachLeftLimbAttachStateInt != targetNetState.attachLeftLimbAttachStateInt
                || attachRightLimbAttachStateInt != targetNetState.attachRightLimbAttachStateInt
                || hitBlowVibrationPlayTick != targetNetState.hitBlowVibrationPlayTick
                || hitParticleHitPlayTick != targetNetState.hitParticleHitPlayTick
                || hitNpcHitSoundPlayTick != targetNetState.hitNpcHitSoundPlayTick
                ) {
                return false;
            }
            // The test uses squared distance: 0.001 matches a distance of about 0.0316, so smaller
            // respawn moves count as equal.
            if ((respawnRespawnPos - targetNetState.respawnRespawnPos).sqrMagnitude >= 0.001f) {
                return false;
            }
            return true;
        }

        public override void Assign(CreatureNetState targetNetState) {
            motionBodyMotionStateInt = targetNetState.motionBodyMotionStateInt;
            attachLeftLimbAttachStateInt = targetNetState.attachLeftLimbAttachStateInt;
            attachRightLimbAttachStateInt = targetNetState.attachRightLimbAttachStateInt;
            hitBlowVibrationPlayTick = targetNetState.hitBlowVibrationPlayTick;
            hitBlowVibrationRatio = targetNetState.hitBlowVibrationRatio;
            hitParticleHitPlayTick = targetNetState.hitParticleHitPlayTick;
            hitParticleHitRatio = targetNetState.hitParticleHitRatio;
            hitParticleHitPoint = targetNetState.hitParticleHitPoint;
            hitParticleHitDirection = targetNetState.hitParticleHitDirection;
            hitNpcHitSoundPlayTick = targetNetState.hitNpcHitSoundPlayTick;
            hitNpcHitEntityID = targetNetState.hitNpcHitEntityID;
            respawnRespawnPos = targetNetState.respawnRespawnPos;
        }

        /// <summary>
        /// Allocates from the snapshot's Creature status pool and casts the result; the as-cast
        /// yields null if the pool returns another type.
        /// </summary>
        public INetState DumpCreate(SnapShot dumpTo) {
            var netState = dumpTo.AllocStatus(StatusType.Creature) as CreatureNetState;
            netState.motionBodyMotionStateInt = motionBodyMotionStateInt;
            netState.attachLeftLimbAttachStateInt = attachLeftLimbAttachStateInt;
            netState.attachRightLimbAttachStateInt = attachRightLimbAttachStateInt;
            netState.hitBlowVibrationPlayTick = hitBlowVibrationPlayTick;
            netState.hitBlowVibrationRatio = hitBlowVibrationRatio;
            netState.hitParticleHitPlayTick = hitParticleHitPlayTick;
            netState.hitParticleHitRatio = hitParticleHitRatio;
            netState.hitParticleHitPoint = hitParticleHitPoint;
            netState.hitParticleHitDirection = hitParticleHitDirection;
            netState.hitNpcHitSoundPlayTick = hitNpcHitSoundPlayTick;
            netState.hitNpcHitEntityID = hitNpcHitEntityID;
            netState.respawnRespawnPos = respawnRespawnPos;
            return netState;
        }

        /// <summary>
        /// Returns null when the states compare equal, so only a change in a field that Equal
        /// checks produces a delta. When a delta is produced, every field, unchecked ones included,
        /// is stored as this minus the baseline; a state int of 5 against a baseline of 3 stores 2.
        /// </summary>
        public override CreatureNetState Delta(CreatureNetState targetNetState, SnapShot deltaTo) {
            if (targetNetState.Equal(this)) {
                return null;
            }

            var deltaByteState = deltaTo.AllocStatus(StatusType.Creature) as CreatureNetState;
            deltaByteState.motionBodyMotionStateInt = motionBodyMotionStateInt - targetNetState.motionBodyMotionStateInt;
            deltaByteState.attachLeftLimbAttachStateInt = attachLeftLimbAttachStateInt - targetNetState.attachLeftLimbAttachStateInt;
            deltaByteState.attachRightLimbAttachStateInt = attachRightLimbAttachStateInt - targetNetState.attachRightLimbAttachStateInt;
            deltaByteState.hitBlowVibrationPlayTick = hitBlowVibrationPlayTick - targetNetState.hitBlowVibrationPlayTick;
            deltaByteState.hitBlowVibrationRatio = hitBlowVibrationRatio - targetNetState.hitBlowVibrationRatio;
            deltaByteState.hitParticleHitPlayTick = hitParticleHitPlayTick - targetNetState.hitParticleHitPlayTick;
            deltaByteState.hitParticleHitRatio = hitParticleHitRatio - targetNetState.hitParticleHitRatio;
            deltaByteState.hitParticleHitPoint = hitParticleHitPoint - targetNetState.hitParticleHitPoint;
            deltaByteState.hitParticleHitDirection = hitParticleHitDirection - targetNetState.hitParticleHitDirection;
            deltaByteState.hitNpcHitSoundPlayTick = hitNpcHitSoundPlayTick - targetNetState.hitNpcHitSoundPlayTick;
            // uint subtraction wraps in C#'s default unchecked context. For example, 2 - 5 gives
            // 4294967293, and the matching addition in ReDelta wraps it back to 2.
            deltaByteState.hitNpcHitEntityID = hitNpcHitEntityID - targetNetState.hitNpcHitEntityID;
            deltaByteState.respawnRespawnPos = respawnRespawnPos - targetNetState.respawnRespawnPos;
            return deltaByteState;
        }

        /// <summary>
        /// Inverts Delta when called on the baseline: a baseline of 3 plus a stored 2 gives 5
        /// again. The result is a new snapshot allocation, and neither input is changed.
        /// </summary>
        public override CreatureNetState ReDelta(CreatureNetState targetDeltaState, SnapShot reDeltaTo) {
            var byteState = reDeltaTo.AllocStatus(StatusType.Creature) as CreatureNetState;
            byteState.motionBodyMotionStateInt = motionBodyMotionStateInt + targetDeltaState.motionBodyMotionStateInt;
            byteState.attachLeftLimbAttachStateInt = attachLeftLimbAttachStateInt + targetDeltaState.attachLeftLimbAttachStateInt;
            byteState.attachRightLimbAttachStateInt = attachRightLimbAttachStateInt + targetDeltaState.attachRightLimbAttachStateInt;
            byteState.hitBlowVibrationPlayTick = hitBlowVibrationPlayTick + targetDeltaState.hitBlowVibrationPlayTick;
            byteState.hitBlowVibrationRatio = hitBlowVibrationRatio + targetDeltaState.hitBlowVibrationRatio;
            byteState.hitParticleHitPlayTick = hitParticleHitPlayTick + targetDeltaState.hitParticleHitPlayTick;
            byteState.hitParticleHitRatio = hitParticleHitRatio + targetDeltaState.hitParticleHitRatio;
            byteState.hitParticleHitPoint = hitParticleHitPoint + targetDeltaState.hitParticleHitPoint;
            byteState.hitParticleHitDirection = hitParticleHitDirection + targetDeltaState.hitParticleHitDirection;
            byteState.hitNpcHitSoundPlayTick = hitNpcHitSoundPlayTick + targetDeltaState.hitNpcHitSoundPlayTick;
            byteState.hitNpcHitEntityID = hitNpcHitEntityID + targetDeltaState.hitNpcHitEntityID;
            byteState.respawnRespawnPos = respawnRespawnPos + targetDeltaState.respawnRespawnPos;
            return byteState;
        }
    }
}
