/*
 * Per-part motion record that pairs a ragdoll part with its skeleton part and carries lift,
 * friction, alignment and summed force and torque values for motion code to fill in. The
 * constructor looks up the part's attachable component and collider material from the ragdoll
 * rigidbody's object.
 */
namespace Biped
{
    using UnityEngine;

    public class CreaturePartGoodMotion
    {
        public CreatureGoodMotion motion;
        public RagdollPart ragdoll;
        public SkeletonPart skeleton;
        public CreatureAttachable attachable;
        public PhysicMaterial physicalMat;
        public float liftAntiGravityRatio;
        public float liftBalanceRatio;
        public float frictionStatic;
        public float frictionDynamic;
        public Vector3 liftForce = Vector3.zero;
        public Vector3 liftBalanceForce = Vector3.zero;
        public Quaternion alignRotation = Quaternion.identity;
        public Vector3 alignForce = Vector3.zero;
        public Vector3 alignTorque = Vector3.zero;
        public Vector3 alignBalanceForce = Vector3.zero;
        public Vector3 sumForce = Vector3.zero;
        public Vector3 sumTorque = Vector3.zero;

        public CreaturePartGoodMotion(CreatureGoodMotion cGM, RagdollPart rP, SkeletonPart sP)
        {
            this.motion = cGM;
            this.ragdoll = rP;
            this.skeleton = sP;
            // rP.rigidbody must be set, since it is dereferenced here and twice below.
            this.attachable = rP.rigidbody.GetComponent<CreatureAttachable>();
            Collider collider = rP.rigidbody.GetComponent<Collider>();
            // Unity's bool conversion is false for a missing or destroyed collider, so the search
            // then falls back to child objects.
            if (!collider)
            {
                collider = rP.rigidbody.GetComponentInChildren<Collider>();
            }
            // If no collider exists on the object or its children, physicalMat stays null.
            if (collider)
            {
                this.physicalMat = collider.material;
            }
        }
    }
}
