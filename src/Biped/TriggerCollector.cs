/*
 * Collects the colliders inside this object's trigger from OnTriggerEnter and OnTriggerExit. It
 * keeps a HashSet for fast membership and a list of TriggerColliderData holding the enter tick,
 * rigidbody and entity. Colliders the matcher rejects get Physics.IgnoreCollision against the
 * trigger, which stops later contact between the pair. Tick removes entries whose collider was
 * destroyed, disabled or deactivated, and clears everything when the trigger itself becomes
 * disabled. Seq is bumped on changes so consumers can compare a saved value through HasChanged.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Biped;

namespace Biped
{
    [DisallowMultipleComponent]
    public class TriggerCollector : EntityLogicComponent
    {
        /// <summary>
        /// Captured once on enter; the rigidbody and entity are not refreshed while the collider
        /// stays inside.
        /// </summary>
        public struct TriggerColliderData
        {
            public Collider triggerCol;
            public int EnterTick;
            public Rigidbody rigidbody;
            public Entity colliderEntity;

            public TriggerColliderData(Collider c, int tick, Rigidbody r, Entity ce)
            {
                triggerCol = c;
                EnterTick = tick;
                rigidbody = r;
                colliderEntity = ce;
            }
        }

        /// <summary>
        /// Mirrors the colliders in currentTriggerInfoList so enter can reject duplicates and exit
        /// can check membership without scanning.
        /// </summary>
        HashSet<Collider> collidersSet = new HashSet<Collider>();

        [NonSerialized]
        public List<TriggerColliderData> currentTriggerInfoList = new List<TriggerColliderData>();
        [NonSerialized]
        public List<TriggerColliderData> pendingTriggerInfoList = new List<TriggerColliderData>();

        [NonSerialized]
        public Collider triggerCollider;
        public int Seq = 0;

        public bool aoiPhysic = true;
        public GameObjectMatcher matcher = new GameObjectMatcher();
        bool prevColiderFlag;

        /// <summary>
        /// Indices are pushed in ascending order and popped in descending order, so RemoveAt never
        /// shifts an index still queued: with 1 and 3 queued, 3 is removed first.
        /// </summary>
        public Stack<int> clearStack = new Stack<int>();

        public void Clear()
        {
            collidersSet.Clear();
            currentTriggerInfoList.Clear();
            pendingTriggerInfoList.Clear();
        }

        public int CollectCount { get { return currentTriggerInfoList.Count; } }

        /// <summary>
        /// With aoiPhysic set, the trigger collider follows the AOI flag. The list is cleared on
        /// leaving AOI only when the set is empty, and Seq changes on every call.
        /// </summary>
        public override void UpdateAOIFlag(bool flag)
        {
            base.UpdateAOIFlag(flag);
            if (aoiPhysic)
            {
                triggerCollider.enabled = flag;
            }

            if (!flag && aoiPhysic && collidersSet.Count == 0)
            {
                currentTriggerInfoList.Clear();
            }
            Seq++;
        }

        public virtual bool HasChanged(int lastSeq)
        {
            return lastSeq != Seq;
        }

        public override EntityComponentType ComponentType { get { return EntityComponentType.ECT_TriggerCollector; } }

        /// <summary>
        /// Looks for a collider on this object first, then in its children, and records its enabled
        /// state so Tick can detect the first change.
        /// </summary>
        public void Awake()
        {
            triggerCollider = GetComponent<Collider>();
            if (!this.triggerCollider)
            {
                triggerCollider = GetComponentInChildren<Collider>();
            }

            prevColiderFlag = triggerCollider.enabled;

            Logger.Assert(triggerCollider != null, gameObject.name + " TriggerCollector Missing Collider Component", gameObject);
        }

        public override void Tick(int tickID)
        {
            for (int i = 0; i < currentTriggerInfoList.Count; i++)
            {
                // quick remedy as OnTriggerExit Event may be lost
                if (currentTriggerInfoList[i].triggerCol == null || !currentTriggerInfoList[i].triggerCol.enabled || !currentTriggerInfoList[i].triggerCol.gameObject.activeInHierarchy)
                {
                    clearStack.Push(i);
                }
            }

            while (clearStack.Count > 0)
            {
                var n = clearStack.Pop();
                collidersSet.Remove(currentTriggerInfoList[n].triggerCol);
                currentTriggerInfoList.RemoveAt(n);
                Seq++;
            }

            // Disabling the trigger may deliver no exit events, so entries are dropped on the
            // enabled-to-disabled edge; collidersSet is cleared with them.
            if (prevColiderFlag != triggerCollider.enabled)
            {
                if (!triggerCollider.enabled)
                {
                    currentTriggerInfoList.Clear();
                    collidersSet.Clear();
                    Seq++;
                }
            }
            prevColiderFlag = triggerCollider.enabled;
        }

        /// <summary>
        /// A rejected collider gets IgnoreCollision and returns without touching Seq; for accepted
        /// colliders, Seq is bumped even when the collider was already tracked.
        /// </summary>
        private void OnTriggerEnter(Collider c)
        {
            if (!matcher.IsMatching(c.gameObject) && triggerCollider != null)
            {
                Physics.IgnoreCollision(triggerCollider, c);
                return;
            }

            Seq++;
            if (!collidersSet.Contains(c))
            {
                // LastTick is stored as the enter tick, and PhysicsGlobalContext resolves the
                // entity owning the collider.
                currentTriggerInfoList.Add(new TriggerColliderData(c, TimeCounter.LastTick, c.attachedRigidbody, PhysicsGlobalContext.GetEntity(c)));
                collidersSet.Add(c);
            }
        }

        private void OnTriggerExit(Collider other)
        {

            if (!matcher.IsMatching(other.gameObject) && triggerCollider != null)
            {
                Physics.IgnoreCollision(triggerCollider, other);
                return;
            }

            Seq++;
            if (collidersSet.Contains(other))
            {
                collidersSet.Remove(other);
                // The set allows one entry per collider, so the scan stops after the first match
                // from the end.
                for (int i = currentTriggerInfoList.Count - 1; i >= 0; i--)
                {
                    if (currentTriggerInfoList[i].triggerCol == other)
                    {
                        currentTriggerInfoList.RemoveAt(i);
                        break;
                    }
                }
            }
        }
    }
}
