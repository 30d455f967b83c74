/*
 * Wraps one Rigidbody with its transform, its colliders, a TransformInfo, its own joint and the
 * joints of other parts that attach to it. Skeleton creates these and uses iterationAccessTag as a
 * scratch visited flag during its walks.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    // limb rigidbody.id list
    // 0      core
    // 1 2    left leg foot
    // 3 4    right leg foot
    public class SkeletonPart
    {
        public string nameId = "Skeleton Part";
        public Skeleton skeleton;

        public Rigidbody rigidbody;
        public Transform transform;
        public List<Collider> colliderList;
        public TransformInfo transformInfo;
        public SkeletonJoint joint;
        public List<SkeletonJoint> connectedJointList = new List<SkeletonJoint>();

        public bool iterationAccessTag = false;

        public SkeletonPart(Skeleton s, string nI, Rigidbody rb)
        {
            this.skeleton = s;
            this.nameId = nI;
            this.rigidbody = rb;
            this.transform = rb.transform;
            // Filled once here from the rigidbody's transform and its children.
            this.colliderList = new List<Collider>(rb.transform.GetComponentsInChildren<Collider>());
            this.transformInfo = new TransformInfo(rb.transform);
        }
    }
}
