/*
 * Swaps the physic material of each foot's first collider according to the motion mode. Both feet
 * get idle-free with no limb active. The moving foot gets reach and the other foot support in
 * single-limb modes, and both get skate in two-limb mode. Modes not listed fall back to idle-free,
 * since both locals start with it.
 */
namespace Biped
{
    using UnityEngine;

    public class PhysicMatSkateUnit : IPhysicMatMotionUnit
    {
        public PhysicMaterial footIdleFreePhysicMat;
        public PhysicMaterial footIdleSupportPhysicMat;
        public PhysicMaterial footReachPhysicMat;
        public PhysicMaterial footSkatePhysicMat;

        public override void Process(Creature creature, MotionMode motionMode)
        {
            // Only the first collider of each foot is changed; any other foot colliders keep their
            // material.
            Collider leftFootCollider = creature.ragdoll.leftFootPart.colliderList[0];
            Collider rightFootCollider = creature.ragdoll.rightFootPart.colliderList[0];
            PhysicMaterial leftFootMaterial = this.footIdleFreePhysicMat;
            PhysicMaterial rightFootMaterial = this.footIdleFreePhysicMat;
            switch (motionMode)
            {
                case MotionMode.MM_ZERO:
                    leftFootMaterial = this.footIdleFreePhysicMat;
                    rightFootMaterial = this.footIdleFreePhysicMat;
                    break;

                case MotionMode.MM_LEFT_LIMB:
                    leftFootMaterial = this.footReachPhysicMat;
                    rightFootMaterial = this.footIdleSupportPhysicMat;
                    break;

                case MotionMode.MM_RIGHT_LIMB:
                    leftFootMaterial = this.footIdleSupportPhysicMat;
                    rightFootMaterial = this.footReachPhysicMat;
                    break;

                case MotionMode.MM_TWO_LIMB:
                    leftFootMaterial = this.footSkatePhysicMat;
                    rightFootMaterial = this.footSkatePhysicMat;
                    break;
            }
            // sharedMaterial assigns the asset itself, so editing that material later affects
            // every collider using it.
            leftFootCollider.sharedMaterial = leftFootMaterial;
            rightFootCollider.sharedMaterial = rightFootMaterial;
        }
    }
}
