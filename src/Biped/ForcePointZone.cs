/*
 * Pulls toward the zone's position, or pushes away when inverseTag is set. Awake collects the
 * rigidbody and non-trigger colliders as the other zones do.
 */
using UnityEngine;
using UnityEngine.Profiling;

namespace Biped
{
    public class ForcePointZone : ForceZone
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
            // A point exactly at the center gives a zero vector, since normalizing zero returns
            // zero.
            return -(point - transform.position).normalized * inverseDirection;
        }
    }
}
