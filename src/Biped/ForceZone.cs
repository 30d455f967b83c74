/*
 * Base for zones that give a force direction at a world point; subclasses override
 * CalculateForceDirection, and the base returns normalized gravity with its sign set by
 * inverseTag. Awake records the nearest Rigidbody up the hierarchy and the non-trigger colliders
 * under this object's parent and in extendColliderList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public abstract class ForceZone : MonoBehaviour
    {
        [Header("Basic")]
        public int priority;
        public bool inverseTag;
        [NonSerialized] public Rigidbody rig;
        [NonSerialized] public List<Collider> colliderList;
        /// <summary>
        /// Sign multiplier used by the zones: -1 when inverseTag is set, otherwise 1.
        /// </summary>
        public float inverseDirection
        {
            get
            {
                if (inverseTag) return -1.0f;
                else return 1.0f;
            }
        }

        [Header("Collider")]
        public bool colliderFilterTag = true;
        public List<Collider> extendColliderList = new List<Collider>();

        /// <summary>
        /// Taken when the component is constructed, so later changes to Physics.gravity do not
        /// reach it.
        /// </summary>
        private Vector3 defgravity = Physics.gravity.normalized;
        private void Awake()
        {
            rig = transform.GetComponentInParent<Rigidbody>();
            colliderList = new System.Collections.Generic.List<Collider>();
            // Searches from the parent, so sibling and parent colliders count too;
            // transform.parent must not be null.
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

        public virtual Vector3 CalculateForceDirection(Vector3 point)
        {
            return defgravity * inverseDirection;
        }
    }
}
