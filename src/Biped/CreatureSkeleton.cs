/*
 * Resolves a biped's five fixed skeleton parts (a core, plus a leg and a foot on each side) from
 * the child Skeleton, and exposes joint-to-joint offsets between them. Init finds the Skeleton,
 * registers part and group ids on it by name, caches each part, and then builds two limb views
 * that fetch their leg and foot back through GetPart. The gap properties read joint positions,
 * which Skeleton's align methods write, so they reflect the most recent alignment.
 */
using UnityEngine;

namespace Biped
{
    /// limb rigidbody.id list
    /// 0      core
    /// 1 2    left leg foot
    /// 3 4    right leg foot
    public class CreatureLimbSkeleton
    {
        public int limbIndex = -1;
        public CreatureSkeleton skeleton;
        public SkeletonPart legPart;
        public SkeletonPart footPart;

        /// <summary>
        /// Leg and foot ids are computed as limbIndex * 2 + 1 and limbIndex * 2 + 2, so index 0
        /// gives parts 1 and 2 and index 1 gives 3 and 4. This matches the list above only while
        /// the Creature id constants use the same numbering.
        /// </summary>
        public CreatureLimbSkeleton(CreatureSkeleton cS, int cLI)
        {
            this.skeleton = cS;
            this.limbIndex = cLI;
            this.legPart = skeleton.GetPart(cLI * 2 + 1);
            this.footPart = skeleton.GetPart(cLI * 2 + 2);
        }
    }

    public class CreatureSkeleton : EntityComponent
    {
        // References
        [System.NonSerialized]
        public Skeleton localSkeleton;

        [System.NonSerialized]
        public SkeletonPart corePart;
        [System.NonSerialized]
        public SkeletonPart leftLegPart;
        [System.NonSerialized]
        public SkeletonPart leftFootPart;
        [System.NonSerialized]
        public SkeletonPart rightLegPart;
        [System.NonSerialized]
        public SkeletonPart rightFootPart;

        [System.NonSerialized]
        public CreatureLimbSkeleton leftLimb;
        [System.NonSerialized]
        public CreatureLimbSkeleton rightLimb;

        [System.NonSerialized]
        public CreatureLimbSkeleton[] limbs;

        // Properties
        public override EntityComponentType ComponentType
        {
            get { return EntityComponentType.ECT_CreatureSkeleton; }
        }

        // Overrides
        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            localSkeleton = GetComponentInChildren<Skeleton>();
            // Register must run before the GetPart calls below, because id lookups resolve only
            // after RegisterPart has mapped each name. It also needs the Skeleton's parts to be
            // added already; otherwise no name matches and every id maps to nothing.
            Register(ref localSkeleton);

            corePart = localSkeleton.GetPart(Creature.ID_CORE);
            leftLegPart = localSkeleton.GetPart(Creature.ID_LEG_L);
            leftFootPart = localSkeleton.GetPart(Creature.ID_FOOT_L);
            rightLegPart = localSkeleton.GetPart(Creature.ID_LEG_R);
            rightFootPart = localSkeleton.GetPart(Creature.ID_FOOT_R);

            // Limbs are built last because their constructor reads parts through GetPart. The
            // order in limbs, left then right, is the index that GetFootJointToLegJointGap
            // expects.
            leftLimb = new CreatureLimbSkeleton(this, 0);
            rightLimb = new CreatureLimbSkeleton(this, 1);
            limbs = new CreatureLimbSkeleton[] { leftLimb, rightLimb };
        }

        // Functions
        #region Registration
        public static void Register(ref Skeleton s)
        {
            s.RegisterPart("CoreBody", Creature.ID_CORE);
            s.RegisterPart("LeftLeg", Creature.ID_LEG_L);
            s.RegisterPart("LeftFoot", Creature.ID_FOOT_L);
            s.RegisterPart("RightLeg", Creature.ID_LEG_R);
            s.RegisterPart("RightFoot", Creature.ID_FOOT_R);

            s.RegisterPartGroup(Creature.NAME_GROUP_ALL, Creature.ID_GROUP_BODY);
            s.RegisterPartGroup(Creature.NAME_GROUP_LIMB_L, Creature.ID_GROUP_LIMB_L);
            s.RegisterPartGroup(Creature.NAME_GROUP_LIMB_R, Creature.ID_GROUP_LIMB_R);
        }
        #endregion

        public SkeletonPart GetPart(int partId)
        {
            return localSkeleton.GetPart(partId);
        }

        public Vector2 leftJointToCoreGap
        {
            // The positions subtract as Vector3 and the result returns as Vector2, so the implicit
            // conversion drops z.
            get { return corePart.transformInfo.position - leftLegPart.joint.position; }
        }

        public Vector2 rightJointToCoreGap
        {
            get { return corePart.transformInfo.position - rightLegPart.joint.position; }
        }

        public Vector3 leftLegJointToRightLegJointGap
        {
            get { return rightLegPart.joint.position - leftLegPart.joint.position; }
        }

        public Vector3 leftFootJointToLegJointGap
        {
            get { return leftLegPart.joint.position - leftFootPart.joint.position; }
        }

        public Vector3 rightFootJointToLegJointGap
        {
            get { return rightLegPart.joint.position - rightFootPart.joint.position; }
        }

        public Vector3 GetFootJointToLegJointGap(int targetLimbIndex)
        {
            // Only indices 0 and 1 exist in limbs, and any other index returns a zero vector.
            // limbs itself is set only in Init.
            if (targetLimbIndex < 0 || targetLimbIndex >= 2)
            {
                return Vector3.zero;
            }
            else
            {
                return limbs[targetLimbIndex].legPart.joint.position - limbs[targetLimbIndex].footPart.joint.position;
            }
        }
    }
}
