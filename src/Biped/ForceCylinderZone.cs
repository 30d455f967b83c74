/*
 * Gives a direction field around a cylinder. Between the end caps, points are pushed toward or
 * away from the axis. Beyond the caps, they go toward the mid-plane over the disk and toward a rim
 * point outside it, or follow gravity when diskForceTag is off. Awake collects the rigidbody and
 * colliders as the other zones do.
 */
using System;
using UnityEngine;

namespace Biped
{
    public class ForceCylinderZone : ForceZone
    {
        public float radius = 1;
        public float height = 1;
        public Vector3 offset = Vector3.zero;
        public bool diskForceTag = true;
        /// <summary>
        /// Captured when the component is constructed, and returned without the inverse sign.
        /// </summary>
        [NonSerialized] public Vector3 gravityDirection = Physics.gravity.normalized;

        private void Awake()
        {
            rig = transform.GetComponentInParent<Rigidbody>();
            colliderList = new System.Collections.Generic.List<Collider>();
            foreach (var col in transform.parent.GetComponentsInChildren<Collider>())
            {
                if (col.isTrigger == false)
                {
                    colliderList.Add(col);
                }
            }
            foreach (var col in extendColliderList)
            {
                if (col.isTrigger == false)
                {
                    colliderList.Add(col);
                }
            }
        }

        public override Vector3 CalculateForceDirection(Vector3 point)
        {
            // Splits the offset from the shifted center into a part along transform.up and a part
            // across it.
            Vector3 cylinderCenter = transform.position + transform.TransformVector(offset);
            Vector3 vertOffset = point - cylinderCenter;
            Vector3 upAxis = Vector3.Dot(vertOffset, transform.up) * transform.up;
            Vector3 upDir = upAxis.normalized;
            float upDis = upAxis.magnitude;
            Vector3 horizontalAxis = vertOffset - upAxis;
            Vector3 horizontalDir = horizontalAxis.normalized;
            float horizontalDis = horizontalAxis.magnitude;

            // With height 2, an axial distance of 0.5 is inside, so the result points toward the
            // axis; a point exactly on the axis gives a zero vector.
            if (upDis < height * 0.5f)
            {
                return -horizontalDir * inverseDirection;
            }
            else
            {
                if (diskForceTag)
                {
                    if (horizontalDis < radius)
                    {
                        return -upDir * inverseDirection;
                    }
                    else
                    {
                        // Rim point on the cap edge nearest the point; the result points toward
                        // it, rounding the edge.
                        Vector3 sphereCenter = transform.position + upDir * 0.5f * height + horizontalDir * radius;
                        Vector3 sphereDir = (point - sphereCenter).normalized;
                        return -sphereDir * inverseDirection;
                    }
                }
                else
                {
                    return gravityDirection;
                }
            }
        }
    }
}
