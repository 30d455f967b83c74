/*
 * Binds an assigned creature to this object through its Joint. FlyConnectObj moves the creature
 * here and connects its ragdoll core, FlyDisConnectedObj releases it and forgets the creature, and
 * ResetCreatureSpeed stops the ragdoll.
 */
using DG.Tweening;
using UnityEngine;

namespace Biped
{
    public class FlyConnector : EntityLogicComponent
    {
        private Joint               bodyJoint;
        public Creature attachObjCreature;

        public override EntityComponentType ComponentType => EntityComponentType.ECT_FlyConnector;

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            bodyJoint = GetComponent<Joint>();
        }

        public override void Tick(int tickID)
        {

        }

        public bool isConnected
        {
            get { return bodyJoint.connectedBody != null; }
        }

        public void FlyConnectObj()
        {
            // Does nothing until a creature is assigned, or while a body is already connected.
            if (attachObjCreature != null && bodyJoint != null&& (!bodyJoint.connectedBody))
            {
                attachObjCreature.MoveToPosition(transform.position, transform.rotation);
                bodyJoint.connectedBody = attachObjCreature.ragdoll.corePart.transform.gameObject.GetComponent<Rigidbody>();
                // Auto-configuration is turned off first so the zero connected anchor stays as
                // set. This pins the origin of the creature's core to the joint's origin.
                bodyJoint.autoConfigureConnectedAnchor = false;
                bodyJoint.anchor = Vector3.zero;
                bodyJoint.connectedAnchor = Vector3.zero;
            }
        }

        public void FlyDisConnectedObj()
        {
            if (bodyJoint != null)
            {
                bodyJoint.connectedBody = null;
                attachObjCreature = null;
            }
        }

        public void ResetCreatureSpeed()
        {
            if (attachObjCreature != null)
            {
                attachObjCreature.localRagdoll.Velocity = Vector3.zero;
            }
        }
    }
}
