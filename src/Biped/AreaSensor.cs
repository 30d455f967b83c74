/*
 * Tracks which activated areas the trigger collector currently overlaps, as a bitmask for quick
 * membership tests plus one list of areas per area type. Init fetches the collector, allocates 17
 * lists and caches the parent rigidbody and creature. Each Tick compares the collector's sequence
 * number with the one stored on the previous tick. Only when it has changed are the mask and lists
 * cleared and rebuilt from the collector's current trigger list. InArea, GetArea and GetAreaList
 * read that rebuilt state, and the AOI members report a position and distance and set a culling
 * flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    [RequireComponent(typeof(TriggerCollector))]
    public class AreaSensor
        : EntityLogicComponent, AOIComponent
    {
        [NonSerialized]
        public TriggerCollector triggerCollector;

        /*小技巧: 用掩码可以快速判断是否在某区域;*/
        public AreaMask   areaMask;

        /// <summary>
        /// Indexed by the integer value of AreaType, one list per type, so every AreaType value
        /// used here must be below 17.
        /// </summary>
        [NonSerialized]
        public List<Area>[] areaLists;

        public Rigidbody rig;
        public Creature creature;
        [NonSerialized]
        public bool     hasRig;

        /// <summary>
        /// Collector sequence number recorded at the end of the last Tick and compared on the next
        /// one.
        /// </summary>
        private int preSeq;

        private bool AOICulling;

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            triggerCollector = GetComponent<TriggerCollector>();
            Logger.Assert(triggerCollector
                          != null, "trigger collector is null", gameObject);

            areaMask = AreaMask.NONE;

            // Each of the 17 lists starts with capacity 32, so up to 32 areas of one type can be
            // added without reallocating.
            areaLists = new List<Area>[17];
            for (var i = 0; i < areaLists.Length; i++)
            {
                areaLists[i] = new List<Area>();
                areaLists[i].Capacity = 32;
            }

            rig = GetComponentInParent<Rigidbody>();
            creature = GetComponentInParent<Creature>();
            hasRig = rig != null;
        }

        public override EntityComponentType ComponentType
        {
            get { return EntityComponentType.ECT_AreaSensor; }
        }

        public override void Tick(int tickID)
        {
            // Rebuilding only on change avoids clearing and refilling every list each tick; preSeq
            // is updated either way.
            if (triggerCollector.HasChanged(preSeq))
            {
                ClearFixedUpdate();
                CollectFixedUpdate();
            }

            preSeq = triggerCollector.Seq;
        }


        private void ClearFixedUpdate()
        {
            // The mask is reset before collecting, so areas no longer overlapped drop out.
            areaMask = AreaMask.NONE;
            for (var i = 0; i < areaLists.Length; i++)
            {
                areaLists[i].Clear();
            }
        }

        private void CollectFixedUpdate()
        {
            for (int i = 0; i < triggerCollector.currentTriggerInfoList.Count;
                 i++)
            {
                // Trigger entries with no mapped entity are skipped.
                if (triggerCollector.currentTriggerInfoList[i].colliderEntity
                    == null)
                {
                    continue;
                }

                var area = (Area) triggerCollector.currentTriggerInfoList[i].
                                                   colliderEntity.
                                                   GetEntityComponent(
                                                       EntityComponentType.
                                                           ECT_Area);
                // Only activated areas count, meaning their trigger collider is enabled; Unity's
                // bool test also rejects a null or destroyed component.
                if (area && area.isActivated)
                {
                    // Each area type sets one bit: a type with value 3 ORs in 1 << 3 = 8. Several
                    // areas of the same type set the same bit, but each is added to the list.
                    areaMask
                        = areaMask | ((AreaMask) (1
                                                  << (int) area.areaType));
                    areaLists[(int) area.areaType].Add(area);
                }
            }
        }


        public bool InArea(AreaType aT)
        {
            // True when the bit for aT was set in the last rebuild.
            return (areaMask & (AreaMask) (1 << (int) aT)) != 0;
        }


        public Area GetArea(AreaType aT)
        {
            // Returns the first area of that type in collector order, or null when none was
            // collected.
            if (areaLists[(int) aT].Count > 0)
            {
                return areaLists[(int) aT][0];
            }

            return null;
        }

        public List<Area> GetAreaList(AreaType aT)
        {
            // Returns the live list itself, which is cleared and refilled on the next rebuild.
            return areaLists[(int) aT];
        }

        public bool SelfControl { get { return true; } }
        public void Resume()
        {
            AOICulling = false;
        }

        public void Pause()
        {
            AOICulling = true;
        }

        /// <summary>
        /// The AOI distance comes from the current level's pause setting.
        /// </summary>
        public float AOIDistance()
        {
            return Level.CurLevel.AOIPause;
        }

        public Vector3 GetPos()
        {
            return transform.position;
        }
    }
}
