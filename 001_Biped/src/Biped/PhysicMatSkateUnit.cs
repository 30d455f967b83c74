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
            // Only the first collider of each foot receives the material.
            Collider collider = creature.ragdoll.leftFootPart.colliderList[0];
            Collider collider2 = creature.ragdoll.rightFootPart.colliderList[0];
            PhysicMaterial material = this.footIdleFreePhysicMat;
            PhysicMaterial material2 = this.footIdleFreePhysicMat;
            // The reaching foot gets the reach material while the other foot gets the support one;
            // an unlisted mode leaves both on the idle-free material.
            switch (motionMode)
            {
                case MotionMode.MM_ZERO:
                    material = this.footIdleFreePhysicMat;
                    material2 = this.footIdleFreePhysicMat;
                    break;

                case MotionMode.MM_LEFT_LIMB:
                    material = this.footReachPhysicMat;
                    material2 = this.footIdleSupportPhysicMat;
                    break;

                case MotionMode.MM_RIGHT_LIMB:
                    material = this.footIdleSupportPhysicMat;
                    material2 = this.footReachPhysicMat;
                    break;

                case MotionMode.MM_TWO_LIMB:
                    material = this.footSkatePhysicMat;
                    material2 = this.footSkatePhysicMat;
                    break;
            }
            // Setting sharedMaterial swaps the asset reference without creating a per-collider
            // copy.
            collider.sharedMaterial = material;
            collider2.sharedMaterial = material2;
        }
    }
}
