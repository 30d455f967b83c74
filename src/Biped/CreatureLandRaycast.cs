/*
 * Casts a ray from each of the creature's two feet along the gravity direction, on even ticks
 * only, to find scene geometry below a foot that is not grounded. Init caches the ragdoll and
 * gravity controller from the owning creature and builds one per-limb record for indices 0 and 1,
 * each holding the latest hit flag and RaycastHit. The cast updates a record only while that
 * limb's ground checker reports no contact, so a grounded foot keeps its previous result.
 */
using System;
using UnityEngine;
namespace Biped
{
    public class CreatureLandRaycast : CreatureComponent
    {
        public override CreatureComponentType ComponentType { get { return CreatureComponentType.CCT_LandRaycast; } }

        [NonSerialized]
        public CreatureRagdoll ragdoll;


        [NonSerialized]
        public ForceController gravityForceController;

        [NonSerialized]
        public Vector3 gravityDirection = Physics.gravity.normalized;

        [NonSerialized]
        public float landRaycastDistance = 1.0f;

        [NonSerialized]
        public CreatureLimbLandRaycast leftLimb;

        [NonSerialized]
        public CreatureLimbLandRaycast rightLimb;

        [NonSerialized]
        public CreatureLimbLandRaycast[] limbs;


        [NonSerialized]
        public LayerMask landRaycastLayerMask;

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);

            // Must be assigned before the limb records are built, because each
            // CreatureLimbLandRaycast constructor reads ragdoll.limbs from this component.
            ragdoll = creature.ragdoll;
            gravityForceController = creature.gravityForceController;

            leftLimb = new CreatureLimbLandRaycast(this, 0);
            rightLimb = new CreatureLimbLandRaycast(this, 1);

            limbs = new CreatureLimbLandRaycast[2] { leftLimb, rightLimb };

            landRaycastDistance = 1.0f;

            landRaycastLayerMask = LayerMask.GetMask("StaticScene") | LayerMask.GetMask("DynamicScene");
        }

        public override void Tick(int tickID)
        {
            if (gameAuthority)
            {
                ServerTick();
            }
            else
            {
                ClientTick();
            }
        }

        private void ServerTick()
        {
            // Casts run only on even global tick IDs, e.g. tick 10 and 12 but not 11; between
            // casts the stored hit stays as last written.
            if (TimeCounter.TickID % 2 == 0)
            {
                LandRaycastFixedUpdate();
            }
        }

        private void ClientTick()
        {
            if (TimeCounter.TickID % 2 == 0)
            {
                LandRaycastFixedUpdate();
            }
        }

        private void LandRaycastFixedUpdate()
        {
            // A present force controller overrides the default direction; Unity's bool conversion
            // treats a destroyed controller as absent.
            Vector3 gravityDirection = gravityForceController? gravityForceController.forceDirection : this.gravityDirection;
            for (int i = 0; i < 2; ++i)
            {
                // Skipping grounded limbs leaves their hit flag and hit data untouched, so those
                // values are only current while the limb is airborne.
                if (!creature.limbs[i].groundChecker.IsLand())
                {
                    CreatureLimbLandRaycast landraycast = limbs[i];
                    // The ray starts at the foot part's world position, ignores trigger colliders,
                    // and fills the hit struct in place; the boolean records whether anything lay
                    // within landRaycastDistance.
                    landraycast.landRayCastHitTag = Physics.Raycast(landraycast.ragdoll.footPart.transform.position, gravityDirection, out landraycast.landRaycastHit, landRaycastDistance, landRaycastLayerMask, QueryTriggerInteraction.Ignore);
                }
            }
        }

    }
    public class CreatureLimbLandRaycast
    {
        public CreatureLandRaycast landRaycast;

        public CreatureLimbRagdoll ragdoll;

        public bool landRayCastHitTag = false;
        public RaycastHit landRaycastHit;

        public int limbIndex = -1;

        public CreatureLimbLandRaycast(CreatureLandRaycast cLR, int cLI)
        {
            this.landRaycast = cLR;
            this.limbIndex = cLI;
            // cLI must be a valid index into the owner's ragdoll.limbs.
            this.ragdoll = cLR.ragdoll.limbs[cLI];
        }
    }
}
