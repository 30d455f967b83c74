/*
 * Defines a comparer for AreaType and the abstract base for trigger areas. An Area is an entity
 * component whose collider must be a trigger. Its activated state is simply whether that collider
 * is enabled, which is what AreaSensor checks when collecting. When aoiPhysic is set, AOI updates
 * switch the collider on or off, so an area outside AOI range stops being collected.
 */
using Cinemachine;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class AreaTypeEqualityComparer : IEqualityComparer<AreaType>
    {
        public bool Equals(AreaType first, AreaType second)
        {
            return first == second;
        }

        public int GetHashCode(AreaType instance)
        {
            // Uses the enum's underlying integer as the hash, so distinct values hash distinctly.
            return (int) instance;
        }
    }

    [DisallowMultipleComponent]
    [RequireComponent(typeof(Collider))]
    public abstract class Area : EntityLogicComponent
    {
        public Collider areaTrigger;
        public bool     aoiPhysic = true;

        public abstract AreaType areaType { get; }

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            areaTrigger = GetComponent<Collider>();

            // A non-trigger collider is only logged as an error; Init still completes.
            if (!areaTrigger.isTrigger)
            {
                Logger.LogError("area need collider trigger", gameObject);
            }
        }

        public override EntityComponentType ComponentType
        {
            get { return EntityComponentType.ECT_Area; }
        }

        public override void Tick(int tickID) { }


        public override void UpdateAOIFlag(bool flag)
        {
            base.UpdateAOIFlag(flag);
            // With aoiPhysic off, AOI changes leave the trigger's enabled state alone.
            if (aoiPhysic)
            {
                areaTrigger.enabled = flag;
            }
        }

        public bool isActivated
        {
            get { return areaTrigger.enabled; }
            set
            {
                // The setter ignores the value when no collider was cached.
                if (areaTrigger)
                {
                    areaTrigger.enabled = value;
                }
            }
        }
    }
}
