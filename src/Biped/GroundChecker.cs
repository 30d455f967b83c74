using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    /// <summary>
    /// Sorts the contacts of the CollisionCollector on its object (a foot) by the angle of their
    /// normal to up, against the gravity of the creature above it (world up without one): LAND
    /// within landAngleMax, CEIL within landAngleMax of down, WALL between. The
    /// contact of the tick is the first found of LAND, WALL, CEIL, else NONE. contactHistoryTypes
    /// holds the types of the ticks before this one (Current is the last tick's).
    /// </summary>
    [DisallowMultipleComponent]
    public class GroundChecker : EntityLogicComponent
    {
        public float landAngleMax = 60f;

        [NonSerialized] public CollisionCollector collisionCollector;
        Creature creature;
        [NonSerialized] public List<CollisionInfo>[] contactCollisionInfoLists;
        [NonSerialized] public GroundCheckerContactType contactType = GroundCheckerContactType.NONE;
        public HistoryProperty<GroundCheckerContactType> contactHistoryTypes = new HistoryProperty<GroundCheckerContactType>(3, GroundCheckerContactType.NONE);
        /// <summary>
        /// Indexed by contact type: ticks in a row with / without that type.
        /// </summary>
        [NonSerialized] public int[] contactTypeActiveFrames = new int[(int)GroundCheckerContactType.COUNT];
        [NonSerialized] public int[] contactTypeInactiveFrames = new int[(int)GroundCheckerContactType.COUNT];

        [NonSerialized] public Collider contactCollider;
        [NonSerialized] public Vector3 contactNormal;
        [NonSerialized] public Vector3 contactVelocity;
        [NonSerialized] public PhysicMaterial contactSharedPhysicalMaterial;
        [NonSerialized] public BipedMaterialState contactBipedMaterialState = BipedMaterialState.ALL;

        public override EntityComponentType ComponentType { get { return EntityComponentType.ECT_GroundChekcer; } }

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            collisionCollector = GetComponent<CollisionCollector>();
            creature = GetComponentInParent<Creature>();
            contactCollisionInfoLists = new List<CollisionInfo>[(int)GroundCheckerContactType.COUNT];
            for (int i = 0; i < contactCollisionInfoLists.Length; i++)
            {
                contactCollisionInfoLists[i] = new List<CollisionInfo>();
            }
        }

        public override void Tick(int tickID)
        {
            contactHistoryTypes.Value = contactType;
            for (int i = 0; i < contactCollisionInfoLists.Length; i++)
            {
                contactCollisionInfoLists[i].Clear();
            }
            if (collisionCollector)
            {
                foreach (var pair in collisionCollector.collisionInfoDict)
                {
                    foreach (var info in pair.Value)
                    {
                        contactCollisionInfoLists[(int)Classify(info.normal)].Add(info);
                    }
                }
            }

            contactType = GroundCheckerContactType.NONE;
            for (int i = 0; i < (int)GroundCheckerContactType.NONE; i++)
            {
                if (contactCollisionInfoLists[i].Count > 0)
                {
                    contactType = (GroundCheckerContactType)i;
                    break;
                }
            }

            if (contactType == GroundCheckerContactType.NONE)
            {
                contactCollider = null;
                contactNormal = Vector3.zero;
                contactVelocity = Vector3.zero;
                contactSharedPhysicalMaterial = null;
                contactBipedMaterialState = BipedMaterialState.ALL;
            }
            else
            {
                var info = contactCollisionInfoLists[(int)contactType][0];
                contactCollider = info.collider;
                contactNormal = info.normal;
                var rig = info.collider.attachedRigidbody;
                contactVelocity = rig ? rig.GetPointVelocity(info.point) : Vector3.zero;
                contactSharedPhysicalMaterial = info.collider.sharedMaterial;
                contactBipedMaterialState = PhyMatConfig.Instance ? PhyMatConfig.Instance.Query(contactSharedPhysicalMaterial) : BipedMaterialState.ALL;
            }

            for (int i = 0; i < contactTypeActiveFrames.Length; i++)
            {
                contactTypeActiveFrames[i] = (int)contactType == i ? contactTypeActiveFrames[i] + 1 : 0;
                contactTypeInactiveFrames[i] = (int)contactType == i ? 0 : contactTypeInactiveFrames[i] + 1;
            }
        }

        GroundCheckerContactType Classify(Vector3 normal)
        {
            Vector3 up = creature != null && creature.gravityForceController != null ? -creature.gravityForceController.forceDirection : Vector3.up;
            float angle = Vector3.Angle(normal, up);
            if (angle <= landAngleMax)
            {
                return GroundCheckerContactType.LAND;
            }
            if (angle >= 180f - landAngleMax)
            {
                return GroundCheckerContactType.CEIL;
            }
            return GroundCheckerContactType.WALL;
        }

        public bool IsLand()
        {
            return contactType == GroundCheckerContactType.LAND;
        }

        /// <summary>
        /// Landed this tick: on ground now, not on ground the tick before.
        /// </summary>
        public bool JustLand()
        {
            return contactType == GroundCheckerContactType.LAND && contactHistoryTypes.Current != GroundCheckerContactType.LAND;
        }
    }
}
