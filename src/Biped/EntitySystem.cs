/*
 * Base class for systems driven by ECS. Init stores the owning ECS and a snapshot of the authority
 * flag; the remaining hooks cover the level lifecycle, entity registration, batches of pending or
 * destroyed components, ticks, and two render passes, and all of them are empty by default. The
 * logic and behaviour subclasses add nothing, so they only sort systems into two kinds.
 */
using System.Collections.Generic;

namespace Biped
{
    public abstract class EntitySystem
    {
        /// <summary>
        /// This field is static and shared by every system, so the most recent Init call sets it
        /// for all of them.
        /// </summary>
        protected static bool gameAuthority = true;

        protected ECS ecs;
        public abstract EntitySystemType GetEntitySystemType();

        public virtual void Init(ECS _ecs)
        {
            ecs = _ecs;
            gameAuthority = Game.hasAuthority;
        }

        public virtual void LevelInit(Level level)
        {
        }

        public virtual void LevelPause(Level level)
        {
        }

        public virtual void LevelDestory(Level level)
        {
        }

        public virtual void RegisterEntities(List<Entity> entities)
        {
        }

        /// <summary>
        /// Each array element is a SortedDictionary keyed by EntityID, so iterating it visits
        /// entries in the ascending order given by EntityID.CompareTo.
        /// </summary>
        public virtual void OnPendingComment(SortedDictionary<EntityID, EntityComponent>[] pendingComoents)
        {
        }

        public virtual void OnDestroyComponents(SortedDictionary<EntityID, EntityComponent>[] pendingComoents)
        {
        }

        public virtual void Tick(int tickID)
        {
        }

        public virtual void Render(float deltaTime, float mix)
        {
        }

        public virtual void LateRender(float deltaTime, float mix)
        {
        }
    }


    public abstract class EntityLogicSystem : EntitySystem
    {
    }


    public abstract class EntityBehaviourSystem : EntitySystem
    {
    }
}
