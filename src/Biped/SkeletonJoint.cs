using UnityEngine;

namespace Biped
{
    /// <summary>
    /// Skeleton-side mirror of a ConfigurableJoint: part is the body that owns the joint, and
    /// connectedPart is its connected body.
    /// </summary>
    public class SkeletonJoint
    {
        public string nameId = "Joint Id";
        public Skeleton skeleton;
        public SkeletonPart part;
        public SkeletonPart connectedPart;

        public ConfigurableJoint configurableJoint;

        public Vector3 position = Vector3.zero;

        public Vector3 connectedPartOffset = Vector3.zero;              // defines the offset from the joint when it comes to the connectedPart
        public Vector3 partOffset = Vector3.zero;                       // defines the offset from the joint when it comes to the part

        public Vector3 anchor = Vector3.zero;
        public Vector3 connectedAnchor = Vector3.zero;

        /// <summary>
        /// The anchors are copied once, so later edits to the ConfigurableJoint's anchors are not
        /// seen here.
        /// </summary>
        public SkeletonJoint(Skeleton s, string nI, ConfigurableJoint cJ)
        {
            this.skeleton = s;
            this.nameId = nI;
            anchor = cJ.anchor;
            part = s.GetPart(nI);
            connectedAnchor = cJ.connectedAnchor;
            // Without a connected body, connectedPart stays null; code that walks, aligns or draws
            // the skeleton skips it then.
            if (cJ.connectedBody)
            {
                connectedPart = s.GetPart(cJ.connectedBody.name);
            }
            this.configurableJoint = cJ;

        }
    }
}
