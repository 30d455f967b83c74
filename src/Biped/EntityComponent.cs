/*
 * Base for behaviours attached to an Entity. It stores the entity id and the ticks at which the
 * component was set up and removed, and provides empty virtual hooks for ticks, authority ticks,
 * rendering and network state. By default RecvLerpState forwards only the end state to RecvState.
 * The Creature variants also fetch the entity's Creature component from ECS.Current during Init,
 * so that component must already be registered there.
 */
using System;
using UnityEngine;

namespace Biped
{
    [RequireComponent(typeof(Entity))]
    public abstract class EntityComponent : MonoBehaviour
    {
        [NonSerialized] public EntityID entityID;
        public bool NetLocalAuthority = false;
        public bool AuthorityTickOnly = false;
        /// <summary>
        /// A value of -1 means not yet initialized; IsInit tests for a value of zero or more.
        /// </summary>
        [NonSerialized] public int initTick = -1;
        [NonSerialized] public int removeTick = -1;

        public bool aoiActive = true;
        [NonSerialized] public int componentIdx = -1;

        public bool aoiFlag = true;
        public abstract EntityComponentType ComponentType { get; }

        public bool IsInit()
        {
            return initTick >= 0;
        }

        private Transform _transformCashed;
        protected bool gameAuthority = true;

        public Transform TransformCashed
        {
            get
            {
                // Unity's null check also treats a destroyed Transform as null, so the cache is
                // then fetched again.
                if (_transformCashed != null)
                {
                    return _transformCashed;
                }
                return _transformCashed = transform;
            }
        }

        /// <summary>
        /// True only once at least two ticks have passed since Init. For example, with initTick 10,
        /// tick 11 returns false and tick 12 returns true.
        /// </summary>
        public bool HasInit(int tickID)
        {
            return IsInit() && tickID - initTick > 1;
        }

        public virtual void Init(EntityID id, int tickID)
        {
            entityID = id;
            initTick = tickID;
            // Takes a snapshot at Init time; later changes to Game.hasAuthority are not seen by
            // this component.
            gameAuthority = Game.hasAuthority;
        }

        public virtual  void Remove(int tickID)
        {
            removeTick = tickID;
        }

        public virtual void Tick(int tickID)
        {

        }

        public virtual void AuthorityTick(int tickID)
        {

        }

        public virtual void Render(float deltaTime, float mix)
        {

        }

        /// <summary>
        /// Components whose aoiFlag is false ignore the call and keep their current aoiActive.
        /// </summary>
        public virtual void UpdateAOIFlag(bool flag)
        {
            if(aoiFlag == false)
                return;

            aoiActive = flag;
        }

        /// <summary>
        /// The default ignores begin, beginTick and mix, and applies the end state as if it arrived
        /// at endTick.
        /// </summary>
        public virtual void RecvLerpState(INetState begin, INetState end, int beginTick, int endTick, float mix)
        {
            RecvState(end, endTick);
        }

        public virtual void RecvState(INetState state, int remoteTick)
        {

        }
    }


    public abstract class EntityLogicComponent : EntityComponent
    {}


    public abstract class EntityBehaviourComponent :  EntityComponent
    {
    }


    [RequireComponent(typeof(Biped.Creature))]
    public abstract class CreatureLogicComponent : EntityLogicComponent
    {
        [ReadOnly] public Biped.Creature creature;

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);

            // The lookup goes by entity id through ECS.Current rather than through GetComponent.
            // The cast throws InvalidCastException if the stored component is not a Creature, and
            // a null result stays null.
            Biped.EntityComponent c = Biped.ECS.Current.GetEntityComponent(id, Biped.EntityComponentType.ECT_Creature);
            creature = (Biped.Creature)c;
        }
    }

    [RequireComponent(typeof(Biped.Creature))]
    public abstract class CreatureBehaviourComponent : EntityBehaviourComponent
    {
        [ReadOnly] public Biped.Creature creature;

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);

            creature = (Biped.Creature)ECS.Current.GetEntityComponent(id, EntityComponentType.ECT_Creature);
        }

    }


}
