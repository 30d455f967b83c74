using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    /// <summary>
    /// One contact point: collider is the other object's collider, thisCollider the collector's own
    /// one it touched; enterTick is the tick the touch with that collider began.
    /// </summary>
    public class CollisionInfo
    {
        public Collider collider;
        public Collider thisCollider;
        public Vector3 point;
        public Vector3 normal;
        public Vector3 relativeVelocity;
        public int enterTick;
    }

    /// <summary>
    /// Gathers the contacts of its object's colliders. The physics callbacks of a step fill a
    /// pending set; Tick publishes it as collisionInfoDict, keyed by the other collider, so readers
    /// ticked after the collectors see the contacts of the last physics step.
    /// </summary>
    [DisallowMultipleComponent]
    public class CollisionCollector : EntityLogicComponent
    {
        [NonSerialized]
        public Dictionary<Collider, List<CollisionInfo>> collisionInfoDict = new Dictionary<Collider, List<CollisionInfo>>();

        Dictionary<Collider, List<CollisionInfo>> pendingInfoDict = new Dictionary<Collider, List<CollisionInfo>>();

        /// <summary>
        /// Tick each touching collider entered, kept until it exits.
        /// </summary>
        Dictionary<Collider, int> enterTickDict = new Dictionary<Collider, int>();

        public override EntityComponentType ComponentType { get { return EntityComponentType.ECT_CollisionCollector; } }

        public override void Tick(int tickID)
        {
            var published = collisionInfoDict;
            collisionInfoDict = pendingInfoDict;
            pendingInfoDict = published;
            pendingInfoDict.Clear();
        }

        /// <summary>
        /// Number of colliders touched in the last step.
        /// </summary>
        public int CollectCount { get { return collisionInfoDict.Count; } }

        /// <summary>
        /// Means over the contacts of the last step, in this object's local space: the contact
        /// normal scaled by the impact speed, and the relative velocity. Left as given when there
        /// is no contact.
        /// </summary>
        public void GetAverageCollisionInfo(ref Vector3 averageNormal, ref Vector3 averageVelocity)
        {
            Vector3 normalSum = Vector3.zero;
            Vector3 velocitySum = Vector3.zero;
            int count = 0;
            foreach (var pair in collisionInfoDict)
            {
                foreach (var info in pair.Value)
                {
                    normalSum += info.normal * info.relativeVelocity.magnitude;
                    velocitySum += info.relativeVelocity;
                    count++;
                }
            }
            if (count > 0)
            {
                averageNormal = transform.InverseTransformDirection(normalSum / count);
                averageVelocity = transform.InverseTransformDirection(velocitySum / count);
            }
        }

        /// <summary>
        /// True when the given collider of this object touched something in the last step.
        /// </summary>
        public bool IsSubPartCollided(Collider subPart)
        {
            foreach (var pair in collisionInfoDict)
            {
                foreach (var info in pair.Value)
                {
                    if (info.thisCollider == subPart)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void OnCollisionEnter(Collision collision)
        {
            enterTickDict[collision.collider] = TimeCounter.LastTick;
            Collect(collision);
        }

        private void OnCollisionStay(Collision collision)
        {
            Collect(collision);
        }

        private void OnCollisionExit(Collision collision)
        {
            enterTickDict.Remove(collision.collider);
        }

        void Collect(Collision collision)
        {
            int enterTick;
            if (!enterTickDict.TryGetValue(collision.collider, out enterTick))
            {
                enterTick = TimeCounter.LastTick;
                enterTickDict[collision.collider] = enterTick;
            }
            List<CollisionInfo> list;
            if (!pendingInfoDict.TryGetValue(collision.collider, out list))
            {
                list = new List<CollisionInfo>();
                pendingInfoDict[collision.collider] = list;
            }
            foreach (var contact in collision.contacts)
            {
                list.Add(new CollisionInfo
                {
                    collider = collision.collider,
                    thisCollider = contact.thisCollider,
                    point = contact.point,
                    normal = contact.normal,
                    relativeVelocity = collision.relativeVelocity,
                    enterTick = enterTick,
                });
            }
        }
    }
}
