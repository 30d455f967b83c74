/*
 * Builds, on Init, the list of non-trigger colliders that the squeeze-protector system may stop
 * colliding with a sensed creature's legs, feet or core. It collects these colliders from
 * ignoreColliderGroupTrans and from each transform in ignoreColliderGroupTransList, skips anything
 * already listed, and then removes destroyed entries. It also caches the TriggerCollector on the
 * same GameObject, whose contacts the system reads each tick.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class CreatureLimbSqueezeProtector : EntityLogicComponent
    {
        /// <summary>
        /// Read by the system: when true, sensing one side is enough to ignore that side's leg and
        /// foot; when false, both sides must be sensed.
        /// </summary>
        [Header("Collider")]
        public bool ignoreLimbTag = true;
        public Transform ignoreColliderGroupTrans;
        public List<Transform> ignoreColliderGroupTransList = new List<Transform>();
        /// <summary>
        /// Entries set in the inspector are kept, and collected colliders are appended after them.
        /// </summary>
        public List<Collider> ignoreColliderList = new List<Collider>();

        [NonSerialized]
        public TriggerCollector triggerCollector;

        public override EntityComponentType ComponentType
        {
            get { return EntityComponentType.ECT_CreatureLimbSqueezeProtector; }
        }

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);

            triggerCollector = GetComponent<TriggerCollector>();

            if (ignoreColliderGroupTrans)
            {
                foreach (var c in ignoreColliderGroupTrans.GetComponentsInChildren<Collider>())
                {
                    if (!c)
                        continue;
                    if (c.isTrigger)
                        continue;
                    if (ignoreColliderList.Contains(c))
                        continue;
                    ignoreColliderList.Add(c);
                }
            }
            foreach (var cgob in ignoreColliderGroupTransList)
            {
                foreach (var c in cgob.GetComponentsInChildren<Collider>())
                {
                    if (!c)
                        continue;
                    if (c.isTrigger)
                        continue;
                    if (ignoreColliderList.Contains(c))
                        continue;
                    ignoreColliderList.Add(c);
                }
            }
            //remove pending null collider
            for (int i = ignoreColliderList.Count - 1; i >= 0; i--)
            {
                // Destroyed or empty entries, such as ones left over from the inspector, are
                // removed backwards so the indices still to be checked stay valid.
                if (!ignoreColliderList[i])
                {
                    ignoreColliderList.RemoveAt(i);
                    continue;
                }
            }
        }
    }
}
