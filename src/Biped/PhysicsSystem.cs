/*
 * Fills the shared PhysicsGlobalContext. LevelInit takes the context from the level object, makes
 * it the static instance, indexes every collider in the scene, and maps solid colliders carrying
 * skate materials and trigger colliders carrying force zones. RegisterEntities then walks each
 * entity's child colliders and rigidbodies and records which entity and creature owns each one,
 * which colliders are named feet, and which carry force zones. Tick does nothing, so the maps
 * change only through these two calls. LevelInit must run before RegisterEntities, which uses
 * context.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class PhysicsSystem : EntityLogicSystem
    {
        public PhysicsGlobalContext context;

        /* public:enum:logicsystemtype */
        public override EntitySystemType GetEntitySystemType()
        {
            return EntitySystemType.EST_PhysicsSystem;
        }

        public override void LevelInit(Level level)
        {
            context
                = level.GetComponent<PhysicsGlobalContext>();
            // Pointing the static instance at the level's context makes the static getters read
            // the same maps this system fills.
            if (PhysicsGlobalContext.Instance != context)
            {
                PhysicsGlobalContext.Instance = context;
            }

            // FindObjectsOfType returns only active objects, so inactive colliders get no index.
            context.allCollider = GameObject
                .FindObjectsOfType<Collider>();

            for (int i = 0; i < context.allCollider.Length; i++)
            {
                // Writing through the indexer lets a collider that already has an entry take its
                // new position.
                context.colliderIndex[context.allCollider[i]] = i;
            }

            // Clearing first keeps the Add calls below from meeting a collider left from an
            // earlier call.
            context.ColliderSkateMap.Clear();
            var skateMats = GameObject
                .FindObjectsOfType<CreatureMotionSkateMaterial>();
            for (int i = 0, len = skateMats.Length; i < len; i++)
            {
                var iCol = skateMats[i].GetComponent<Collider>();
                // Skate materials count only on solid colliders, force zones only on triggers.
                if (iCol && !iCol.isTrigger)
                {
                    context.ColliderSkateMap
                        .Add(iCol, skateMats[i]);
                }
            }

            var zones = GameObject
                .FindObjectsOfType<ForceZone>();
            for (int i = 0, len = zones.Length; i < len; i++)
            {
                var iCol = zones[i].GetComponent<Collider>();
                if (iCol && iCol.isTrigger)
                {
                    // Dictionary.Add throws ArgumentException when the collider is already a key.
                    context.zoneColliderMap.Add(iCol, zones[i]);
                }
            }
        }

        public override void RegisterEntities(List<Entity> entities)
        {
            for (int i = 0; i < entities.Count; i++)
            {
                if (entities[i] == null)
                {
                    continue;
                }

                // GetComponentsInChildren includes the entity's own object and, by default, only
                // active children.
                var cols = entities[i].gameObject
                    .GetComponentsInChildren<Collider>();
                var rigs = entities[i].gameObject
                    .GetComponentsInChildren<Rigidbody>();

                for (int j = 0; j < cols.Length; j++)
                {
                    {
                        // A collider belongs to this entity when the nearest Entity at or above it
                        // is this one, so colliders under a nested child entity are left to that
                        // entity.
                        if (cols[j].GetComponentInParent<Entity>()
                            == entities[i])
                        {
                            context.colliderEntityMap[cols[j]] = entities[i];
                        }
                        else
                        {
                            var _entity = cols[j].GetComponent<Entity>();
                            if (_entity == entities[i])
                            {
                                context.colliderEntityMap[cols[j]] = _entity;
                            }
                        }
                    }

                    // Any collider under a creature maps to that creature, whether or not it was
                    // claimed for this entity.
                    var creature = cols[j].GetComponentInParent<Creature>();
                    if (creature != null)
                    {
                        context.ColliderCreatureMap[cols[j]] = creature;
                        // Feet are recognized only by the exact GameObject names LeftFoot and
                        // RightFoot, and that name is stored as the value.
                        if (cols[j].gameObject.name == "LeftFoot"
                            || cols[j].gameObject.name == "RightFoot")
                        {
                            context.footColliderMap[cols[j]]
                                = cols[j].gameObject.name;
                        }
                    }

                    // Entity force zones are written through the indexer, so a zone already added
                    // by LevelInit is overwritten instead of throwing.
                    var zone = cols[j].GetComponent<ForceZone>();
                    if (zone)
                    {
                        context.zoneColliderMap[cols[j]]
                            = zone;
                    }
                }

                // Rigidbodies follow the same ownership rule as colliders.
                for (int j = 0; j < rigs.Length; j++)
                {
                    if (rigs[j].GetComponentInParent<Entity>()
                        == entities[i])
                    {
                        context.rigidbodyEntityMap[rigs[j]] = entities[i];
                    }
                    else
                    {
                        var _entity = rigs[j].GetComponent<Entity>();
                        if (_entity == entities[i])
                        {
                            context.rigidbodyEntityMap[rigs[j]] = _entity;
                        }
                    }

                    // As with colliders, any rigidbody under a creature maps to that creature.
                    var creature = rigs[j].GetComponentInParent<Creature>();
                    if (creature != null)
                    {
                        context.rigidbodyCreatureMap[rigs[j]] = creature;
                    }
                }
            }
        }

        /* public:enum:tick */
        public override void Tick(int tickID)
        {
        }
    }
}
