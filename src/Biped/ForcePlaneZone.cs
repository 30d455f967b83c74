/*
 * Pushes along the zone's own down axis, flipped by inverseTag, with one value for every point.
 * Awake collects the parent Rigidbody and the non-trigger colliders under this object's parent
 * plus extendColliderList.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Profiling;

namespace Biped
{
    public class ForcePlaneZone : ForceZone
    {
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
            // Independent of point, so every body in the zone gets the same direction.
            return -transform.up * inverseDirection;
        }
    }
}
