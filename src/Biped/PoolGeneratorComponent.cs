/*
 * Keeps a capped pool of entities spawned from one prefab. Create spawns new entities until maxCnt
 * are held, then reuses the oldest one, places the entity at the given pose and runs the optional
 * reset callback. Tick does nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Biped
{
    public class PoolGeneratorComponent : EntityLogicComponent
    {
        /// <summary>
        /// Entity IDs in reuse order, with the oldest at the head.
        /// </summary>
        Queue<EntityID> poolObjQueue = new Queue<EntityID>();

        public int maxCnt;
        public GameObject poolObjPrefab = null;
        public UnityEngine.Events.UnityAction<Entity> onResetCb_ = null;

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
        }

        public override EntityComponentType ComponentType
        {
            get { return EntityComponentType.ECT_PoolGenerator; }
        }

        public override void Tick(int tickID)
        {

        }

        public Entity Create(Vector3 pos, Quaternion rot)
        {
            Entity entity = null;
            // With maxCnt 3, the first three calls spawn entities and the fourth reuses the first
            // one.
            if (poolObjQueue.Count >= maxCnt)
            {
                // The reused entity is dequeued here and queued again at the queue's tail.
                EntityID reusedID = poolObjQueue.Dequeue();
                poolObjQueue.Enqueue(reusedID);
                entity = ECS.Current.GetEntity(reusedID);
            }
            else
            {
                entity = EntitySpawnSystem.CreateEntity(poolObjPrefab);
                poolObjQueue.Enqueue(entity.entityID);
            }

            entity.gameObject.transform.position = pos;
            entity.gameObject.transform.rotation = rot;
            // The callback runs after the pose is applied, so it sees the new position and
            // rotation.
            if (onResetCb_ != null)
            {
                onResetCb_(entity);
            }

            return entity;
        }
    }
    
}
