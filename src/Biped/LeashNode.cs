/*
 * One rigidbody segment of a leash rope, with helpers to follow a connected body and to snap back
 * to a saved pose on respawn.
 */
using UnityEngine;

namespace Biped
{
    public class LeashNode : MonoBehaviour
    {
        public Vector3 Offset = new Vector3(0, 0, -0.3f);
        public ConfigurableJoint nodeJoint;
        public Rigidbody nodeRig;

        public CapsuleCollider nodeCollider;

        public NodeType type;

        public Transform anchorView;

        [ReadOnly]
        public Vector3 respawnPos;

        [ReadOnly]
        public Quaternion respawnRot;

        public Rigidbody attachRig = null;

        public Vector3 GetConnectAnchor()
        {
            // anchorView is hidden in Awake, but its transform still supplies this point, returned
            // in this node's local space.
            return gameObject.transform.InverseTransformPoint(anchorView.position);
        }

        public Vector3 GetAttachPoint()
        {
            // Offset is in attachRig's local space, so the default is 0.3 units along that body's
            // local -z; attachRig must already have been set by ConnectToPart.
            return attachRig.transform.TransformPoint(Offset);
        }

        public void OnDie()
        {
           
        }

        public void BeforeRespawn()
        {
            transform.position = respawnPos;
            transform.rotation = respawnRot;

            // Zeroing both velocities as well keeps the node from carrying old motion into the
            // restored pose.
            nodeRig.velocity = Vector3.zero;
            nodeRig.angularVelocity = Vector3.zero;
        }

        public void DoRespawn()
        {
            transform.position = respawnPos;
            transform.rotation = respawnRot;

            nodeRig.velocity = Vector3.zero;
            nodeRig.angularVelocity = Vector3.zero;
        }

        
        public void ConnectToPart(RagdollPart part, float connectMassScale)
        {
            attachRig = part.rigidbody;
        }

        public void AttachUpdate()
        {
            nodeRig.MovePosition(attachRig.transform.TransformPoint(Offset));
        }

        public void Awake()
        {
            if (anchorView)
            {
                anchorView.gameObject.SetActive(false);
            }
        }
    }
}
