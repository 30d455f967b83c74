/*
 * Finds the Ragdoll among the entity's children and, in Init, caches its core, leg and foot parts,
 * the ConfigurableJoint on each leg and foot rigidbody, and two CreatureLimbRagdoll objects
 * indexed 0 for left and 1 for right. The gap properties and the index-based helpers turn each
 * joint anchor into a world point through its owning part's transform and subtract those points,
 * giving vectors between joints or from a joint to the core. Init must run before any property or
 * helper is read, because all of them go through the fields it sets.
 */
using UnityEngine;

namespace Biped
{
    public class CreatureRagdoll : EntityLogicComponent
    {
        [System.NonSerialized]
        public Ragdoll localRagdoll;

        [System.NonSerialized]
        public RagdollPart corePart;
        [System.NonSerialized]
        public RagdollPart leftLegPart;
        [System.NonSerialized]
        public RagdollPart leftFootPart;
        [System.NonSerialized]
        public RagdollPart rightLegPart;
        [System.NonSerialized]
        public RagdollPart rightFootPart;

        [System.NonSerialized]
        public ConfigurableJoint leftLegToCoreJoint;
        [System.NonSerialized]
        public ConfigurableJoint leftFootToLegJoint;
        [System.NonSerialized]
        public ConfigurableJoint rightLegToCoreJoint;
        [System.NonSerialized]
        public ConfigurableJoint rightFootToLegJoint;

        [System.NonSerialized]
        public CreatureLimbRagdoll leftLimb;
        [System.NonSerialized]
        public CreatureLimbRagdoll rightLimb;

        [System.NonSerialized]
        public CreatureLimbRagdoll[] limbs;

        public override EntityComponentType ComponentType
        { get { return EntityComponentType.ECT_CreatureRagdoll; } }

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);

            // The integer ids passed to GetPart are slot indices in the Ragdoll's partList, so the
            // enum values must match that order.
            localRagdoll = GetComponentInChildren<Ragdoll>();
            corePart = localRagdoll.GetPart((int)ECreaturePartId.ECPI_CORE);
            leftLegPart = localRagdoll.GetPart((int)ECreaturePartId.ECPI_LEFT_LEG);
            leftFootPart = localRagdoll.GetPart((int)ECreaturePartId.ECPI_LEFT_FOOT);
            rightLegPart = localRagdoll.GetPart((int)ECreaturePartId.ECPI_RIGHT_LEG);
            rightFootPart = localRagdoll.GetPart((int)ECreaturePartId.ECPI_RIGHT_FOOT);
            leftLegToCoreJoint = leftLegPart.rigidbody.GetComponent<ConfigurableJoint>();
            leftFootToLegJoint = leftFootPart.rigidbody.GetComponent<ConfigurableJoint>();
            rightLegToCoreJoint = rightLegPart.rigidbody.GetComponent<ConfigurableJoint>();
            rightFootToLegJoint = rightFootPart.rigidbody.GetComponent<ConfigurableJoint>();

            // The limb objects read parts back through GetPart, so they can only be built after
            // localRagdoll is set.
            leftLimb = new CreatureLimbRagdoll(this, 0);
            rightLimb = new CreatureLimbRagdoll(this, 1);

            // Array order is the limb index, 0 left and 1 right, which GetLegJointPos and
            // GetFootJointToLegJointGap rely on.
            limbs = new CreatureLimbRagdoll[2] { leftLimb, rightLimb };
        }

        public override void Tick(int tickID)
        {
            
        }

        /// <summary>
        /// Forwards to localRagdoll; CreatureLimbRagdoll calls this during Init.
        /// </summary>
        public RagdollPart GetPart(int partId)
        {
            return localRagdoll.GetPart(partId);
        }

        /// <summary>
        /// Core rigidbody position minus the world-space left leg joint anchor, returned as a
        /// Vector2, so only x and y are kept.
        /// </summary>
        public Vector2 leftJointToCoreGap
        {
            get
            {
                return corePart.rigidbody.position - leftLegPart.transform.TransformPoint(leftLegPart.joint.anchor);
            }
        }

        public Vector2 rightJointToCoreGap
        {
            get
            {
                return corePart.rigidbody.position - rightLegPart.transform.TransformPoint(rightLegPart.joint.anchor);
            }
        }

        /// <summary>
        /// Points from the left leg's world joint anchor to the right leg's, both taken through
        /// each leg part's transform.
        /// </summary>
        public Vector3 leftLegJointToRightLegJointGap
        {
            get
            {
                return rightLegPart.transform.TransformPoint(rightLegPart.joint.anchor) - leftLegPart.transform.TransformPoint(leftLegPart.joint.anchor);
            }
        }

        /// <summary>
        /// Points from the foot's world joint anchor to the leg's world joint anchor on the same
        /// side.
        /// </summary>
        public Vector3 leftFootJointToLegJointGap
        {
            get
            {
                return leftLegPart.transform.TransformPoint(leftLegPart.joint.anchor) - leftFootPart.transform.TransformPoint(leftFootPart.joint.anchor);
            }
        }

        public Vector3 rightFootJointToLegJointGap
        {
            get
            {
                return rightLegPart.transform.TransformPoint(rightLegPart.joint.anchor) - rightFootPart.transform.TransformPoint(rightFootPart.joint.anchor);
            }
        }

        /// <summary>
        /// World position of the leg joint anchor for limb 0 (left) or 1 (right).
        /// </summary>
        public Vector3 GetLegJointPos(int targetLimbIndex)
        {
            // Only 0 and 1 are valid; any other index returns Vector3.zero instead of reaching the
            // array.
            if (targetLimbIndex < 0 || targetLimbIndex >= 2)
                return Vector3.zero;

            return limbs[targetLimbIndex].legPart.transform.TransformPoint(limbs[targetLimbIndex].legPart.joint.anchor);
        }

        public Vector3 GetFootJointToLegJointGap(int targetLimbIndex)
        {
            if (targetLimbIndex < 0 || targetLimbIndex >= 2)
                return Vector3.zero;

            // Gives the same vector as leftFootJointToLegJointGap or rightFootJointToLegJointGap,
            // picked by index.
            return limbs[targetLimbIndex].legPart.transform.TransformPoint(limbs[targetLimbIndex].legPart.joint.anchor) - limbs[targetLimbIndex].footPart.transform.TransformPoint(limbs[targetLimbIndex].footPart.joint.anchor);
        }
    }
}
