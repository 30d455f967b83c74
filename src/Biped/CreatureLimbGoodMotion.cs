/*
 * Per-limb motion record for one limb of a CreatureGoodMotion. It holds the limb's state, stick
 * input, stick accumulators, contact data and alignment angles. It reaches the limb's parts,
 * collision collectors, ground checker, input, attach, ragdoll and skeleton through the owning
 * motion on every access, so it caches none of them. State and stick values live in
 * HistoryProperty objects created with 3 and a starting value, and the state and inputStick
 * properties read and write their Value. The limb index given to the constructor must be valid for
 * Creature.ID_LEGS, Creature.ID_FEET and each per-limb array reached through motion.
 */
namespace Biped
{
    using UnityEngine;

    public class CreatureLimbGoodMotion
    {
        public CreatureGoodMotion motion;
        public int limbIndex = -1;
        public HistoryProperty<CreatureLimbGoodMotionState> stateHistoryProperty = new HistoryProperty<CreatureLimbGoodMotionState>(3, CreatureLimbGoodMotionState.INACTIVE);
        /// <summary>
        /// Two-slot arrays; nothing in this class reads or writes them.
        /// </summary>
        public int[] stateActivateFrames = new int[2];
        public int[] stateInactivateFrames = new int[2];
        public HistoryProperty<Vector2> inputStickHistoryProperty = new HistoryProperty<Vector2>(3, Vector2.zero);
        public Vector2 inputStickDelta = Vector2.zero;
        public float inputStickRatio;
        public float inputStickMag;
        public float inputStickMagDelta;
        public Vector3 inputStickCamVector = Vector3.zero;
        public float inputStickCamMagnitude;
        public Vector3 inputStickCamDirection = Vector3.zero;
        public float inputStickShiftAccumulation;
        public float inputStickPullAccumulation;
        public float inputStickReturnAccumulation;
        public float inputStickSpinAccumulation;
        public Vector3 contactVelocity = Vector3.zero;
        public bool contactSkateTag;
        public CreatureMotionSkateMaterial contactSkateMat;
        public float alignLegAngle;
        public float alignFootAngle;

        /// <summary>
        /// This is the only constructor, so the -1 default of limbIndex is always replaced by cLI.
        /// </summary>
        public CreatureLimbGoodMotion(CreatureGoodMotion cGM, int cLI)
        {
            this.motion = cGM;
            this.limbIndex = cLI;
        }

        public CreaturePartGoodMotion legPart
        {
            get
            {
                // The limb index is first mapped through Creature.ID_LEGS to a part ID, so
                // partList is indexed by part ID; e.g. the leg of limb 0 is
                // partList[Creature.ID_LEGS[0]].
                return this.motion.partList[Creature.ID_LEGS[this.limbIndex]];
            }
        }

        public CreaturePartGoodMotion footPart
        {
            get
            {
                return this.motion.partList[Creature.ID_FEET[this.limbIndex]];
            }
        }

        public CollisionCollector legCollisionCollector
        {
            get
            {
                // Read from the creature's limb on each call, so a replaced collector on the limb
                // is seen at once.
                return this.motion.creature.limbs[this.limbIndex].legCollisionCollector;
            }
        }

        public CollisionCollector footCollisionCollector
        {
            get
            {
                return this.motion.creature.limbs[this.limbIndex].footCollisionCollector;
            }
        }

        public GroundChecker groundChecker
        {
            get
            {
                return this.motion.creature.limbs[this.limbIndex].groundChecker;
            }
        }

        public CreatureLimbInput input
        {
            get
            {
                return this.motion.input.limbs[this.limbIndex];
            }
        }

        public CreatureLimbGoodAttach attach
        {
            get
            {
                return this.motion.goodAttach.limbs[this.limbIndex];
            }
        }

        public CreatureLimbRagdoll ragdoll
        {
            get
            {
                return this.motion.ragdoll.limbs[this.limbIndex];
            }
        }

        public CreatureLimbSkeleton skeleton
        {
            get
            {
                return this.motion.skeleton.limbs[this.limbIndex];
            }
        }

        public CreatureLimbGoodMotionState state
        {
            get
            {
                // Writes go through the history property, which is what keeps earlier state values
                // in this class.
                return this.stateHistoryProperty.Value;
            }
            set
            {
                this.stateHistoryProperty.Value = value;
            }
        }

        public Vector2 inputStick
        {
            get
            {
                return this.inputStickHistoryProperty.Value;
            }
            set
            {
                this.inputStickHistoryProperty.Value = value;
            }
        }
    }
}
