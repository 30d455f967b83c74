/*
 * Shared lookup tables from colliders and rigidbodies to the entities, creatures, skate materials,
 * foot names and force zones that own them, filled by PhysicsSystem at level start and on entity
 * registration. Awake publishes this instance through the static Instance, and
 * PhysicsSystem.LevelInit replaces it with the level's context if the two differ. The static
 * getters return null for a null key or one never registered, and they need Instance to be set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class PhysicsGlobalContext : GlobalComponent
    {
        public static PhysicsGlobalContext Instance;

        [NonSerialized]
        public Collider[] allCollider;

        [NonSerialized]
        public Dictionary<Collider, Entity> colliderEntityMap
            = new Dictionary<Collider, Entity>();

        [NonSerialized]
        public Dictionary<Rigidbody, Entity> rigidbodyEntityMap
            = new Dictionary<Rigidbody, Entity>();

        [NonSerialized]
        public Dictionary<Rigidbody, Creature> rigidbodyCreatureMap
            = new Dictionary<Rigidbody, Creature>();

        [NonSerialized]
        public Dictionary<Collider, CreatureMotionSkateMaterial>
            ColliderSkateMap =
                new Dictionary<Collider, CreatureMotionSkateMaterial>();

        [NonSerialized]
        public Dictionary<Collider, Creature> ColliderCreatureMap =
            new Dictionary<Collider, Creature>();

        [NonSerialized]
        public Dictionary<Collider, string> footColliderMap =
            new Dictionary<Collider, string>();

        [NonSerialized]
        public Dictionary<Collider, ForceZone> zoneColliderMap =
            new Dictionary<Collider, ForceZone>();

        [NonSerialized]
        public Dictionary<Collider, int> colliderIndex =
            new Dictionary<Collider, int>();

        /// <summary>
        /// Returns the collider's position in allCollider, or -1 for colliders not indexed at level
        /// init; for example, the fifth collider found maps to 4.
        /// </summary>
        public int GetColliderIntIndex(Collider collider)
        {
            var index = -1;
            // TryGetValue sets index to 0 on a miss, so -1 has to be restored.
            if (!colliderIndex.TryGetValue(collider, out index))
            {
                index = -1;
            }
            return index;
        }

        public override GlobalComponentType ComponentType
        {
            get { return GlobalComponentType.GCT_PhysicsContext; }
        }

        private void Awake()
        {
            Instance = this;
        }

        public static Entity GetEntity(Collider collider)
        {
            // Unity's == also treats a destroyed collider as null, so it returns null without a
            // lookup.
            if (collider == null)
            {
                return null;
            }

            Entity entity = null;
            // On a miss, entity stays null and null is returned.
            Instance.colliderEntityMap.TryGetValue(collider, out entity);
            return entity;
        }

        public static Entity GetEntity(Rigidbody rigidbody)
        {
            if (rigidbody == null)
            {
                return null;
            }

            Entity entity = null;
            Instance.rigidbodyEntityMap.TryGetValue(rigidbody, out entity);
            return entity;
        }

        public static Creature GetCreature(Rigidbody rigidbody)
        {
            if (rigidbody == null)
            {
                return null;
            }

            Creature creature = null;
            Instance.rigidbodyCreatureMap.TryGetValue(rigidbody, out creature);
            return creature;
        }
    }
}
