/*
 * Hands out entity ids from five static counters, each starting at its own begin value, and
 * rewinds all of them when a level is destroyed. Static ids are chosen by the entity's components
 * and dynamic ids by the method called. isDynamic classifies an id by comparing it with the
 * dynamic begin value.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Biped
{
    public class IDGeneratorSystem : EntityLogicSystem
    {
        /// <summary>
        /// Bands: NPCs from 17, synced statics from 64, local statics from 1000, dynamic from 3000,
        /// dynamic local from 200000. Nothing bounds the counters, so a band stays distinct only
        /// while its counter stays below the next begin value.
        /// </summary>
        private static readonly uint DynamicIDBegin = 3000;
        private static readonly uint StaticLocalBegin = 1000;
        private static readonly uint DynaimcLocalBegin = 200000;
        private static readonly uint StaticBegin = 64;
        private static readonly uint NpcBegin = 17;
        
        private static uint nextStaticLocalId = StaticLocalBegin;
        private static uint nextStaticSyncId = StaticBegin;
        private static uint nextStaticNpcID = NpcBegin;
        private static uint nextDynamicID = DynamicIDBegin;
        private static uint nextDynamicLocalID = DynaimcLocalBegin;

        public override void Init(ECS eCS)
        {
            base.Init(eCS);
        }

        public override void LevelInit(Level level) 
        {
            base.LevelInit(level);
        }

        public override void LevelDestory(Level level) 
        {
            base.LevelDestory(level);
            // Resetting after teardown makes the next level's ids start again from the begin
            // values.
            Reset();
        }

        public override void Tick(int tickID)
        {
        }

        public override EntitySystemType GetEntitySystemType()
        {
            return EntitySystemType.EST_IDGeneratorSystem;
        }

        /// <summary>
        /// Any id of 3000 or above counts as dynamic, including dynamic local ids from 200000
        /// upward.
        /// </summary>
        public static bool isDynamic(EntityID entityId )
        {
            return entityId.id >= DynamicIDBegin;
        }

        public void Reset()
        {
            nextStaticLocalId = StaticLocalBegin;
            nextStaticSyncId = StaticBegin;
            nextStaticNpcID = NpcBegin;
            nextDynamicID = DynamicIDBegin;
            nextDynamicLocalID = DynaimcLocalBegin;
        }
        
        public static uint NextStaticID(Entity entity)
        {
            // This check runs first, so an NPC that also has a network component still draws from
            // the NPC band.
            if (entity.gameObject.GetComponent<CreatureNPC>())
                return nextStaticNpcID++;

            if (entity.gameObject.GetComponent<INetComponent>() != null)
                return nextStaticSyncId++;

            return nextStaticLocalId++;
        }

        public static uint NextDynamicID()
        {
            return nextDynamicID++;
        }

        public static uint NextLocalID() 
        {
            return nextDynamicLocalID++;
        }
    }
}
