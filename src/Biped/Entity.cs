/*
 * Gathers the EntityComponent behaviours on one GameObject into an array indexed by their
 * component type, so each type fills at most one slot and can be found by type. Init must run
 * first, because it creates the array that AOIUpdate, GetEntityComponent, _AddEntityComponent and
 * _RemoveEntityComponent all use. The aoi fields hold an active state that Init copies into
 * flagged components and AOIUpdate later pushes to them. DoDisable and DoEnable switch the enabled
 * state of this entity and of every Entity and EntityComponent below it.
 */
using UnityEngine;

namespace Biped
{
    [DisallowMultipleComponent]
    public class Entity : MonoBehaviour
    {
        [ReadOnly] public EntityID entityID;
        /// <summary>
        /// Indexed by the integer value of EntityComponentType, with null meaning that type is
        /// absent; the array itself stays null until Init runs.
        /// </summary>
        private EntityComponent[] components;

        /// <summary>
        /// These are not serialized, so every loaded instance starts at -1.
        /// </summary>
        [System.NonSerialized] public int aoiSection = -1;
        [System.NonSerialized] public int aoiAttachTo = -1;
        /// <summary>
        /// When false, Init leaves each component's own aoiActive as it is instead of copying this
        /// entity's value.
        /// </summary>
        public bool aoiFlag = true;
        public bool aoiActive = true;

        public int initTickID;

        public bool disabled = false;

        [ReadOnly]
        public bool dynamicAOI;

        /// <summary>
        /// Does nothing before Init, and in that case aoiActive is left unchanged as well.
        /// </summary>
        public void AOIUpdate(bool flag)
        {
            if(components == null) return;
            aoiActive = flag;
            for (int i = 0; i < components.Length; i++)
            {
                // The Unity bool conversion also skips components that have been destroyed, not
                // only empty slots.
                if (components[i] && components[i].aoiFlag)
                {
                    components[i].UpdateAOIFlag(flag);
                }
            }
        }

        public string name => gameObject.name;

        [SwitchSynchronizeMethod]
        public void DoDisable()
        {
            enabled = false;
            // GetComponentsInChildren also returns components on this GameObject, and by default
            // it skips inactive children, so those children keep their current enabled state.
            foreach (var e in GetComponentsInChildren<Entity>())
            {
                e.enabled = false;
            }
            foreach (var e in GetComponentsInChildren<EntityComponent>())
            {
                e.enabled = false;
            }
        }

        [SwitchSynchronizeMethod]
        public void DoEnable()
        {
            enabled = true;
            foreach (var e in GetComponentsInChildren<Entity>())
            {
                e.enabled = true;
            }
            foreach (var e in GetComponentsInChildren<EntityComponent>())
            {
                e.enabled = true;
            }
        }

        /// <summary>
        /// Rebuilds the slots from scratch using only this GameObject's own components, not its
        /// children's. A second call discards the earlier slots, including any added through
        /// _AddEntityComponent.
        /// </summary>
        public void Init(EntityID id, int tickID)
        {
            entityID = id;
            initTickID = tickID;

            // Every EntityComponentType value used here must be below 174, or indexing throws
            // IndexOutOfRangeException.
            components = new EntityComponent[174];

            EntityComponent[] comps = GetComponents<EntityComponent>();
            for (int i = 0; i < comps.Length; i++)
            {
                EntityComponentType componentID = comps[i].ComponentType;
                int idx = (int) componentID;
                // When two components share a type, the assertion is raised and the later one then
                // takes the slot.
                if (components[idx] != null)
                {
                    Logger.Assert(components[idx] == null, "GameObj:" + gameObject.name + "has multi |Component:"  + componentID.ToString(), gameObject);
                }

                components[idx] = comps[i];

                // A component inherits aoiActive only when both its own aoiFlag and the entity's
                // aoiFlag are true.
                if (components[idx].aoiFlag)
                {
                    if (aoiFlag)
                    {
                        components[idx].aoiActive = aoiActive;
                    }
                }
            }

            // Slots are filled before the GameObject is deactivated, so lookups still work on a
            // disabled entity.
            if (disabled)
            {
                gameObject.SetActive(false);
                return;
            }
        }

        /// <summary>
        /// Throws NullReferenceException if called before Init, because the array does not exist
        /// yet.
        /// </summary>
        public EntityComponent GetEntityComponent(EntityComponentType componentType)
        {
            return components[(int) componentType];
        }


        /// <summary>
        /// Returns null if the type already has a slot. Otherwise ECS supplies the concrete class,
        /// which is added to the GameObject and stored; the new component's Init is not called
        /// here.
        /// </summary>
        public EntityComponent _AddEntityComponent(EntityComponentType componentType)
        {
            if(GetEntityComponent(componentType) != null)
            {
                return null;
            }

            System.Type componentRawType = ECS.GetComponentType(componentType);

            EntityComponent c = gameObject.AddComponent(componentRawType) as EntityComponent;
            components[(int)componentType] = c;
            return c;
        }

        /// <summary>
        /// The slot is cleared at once, but Unity's Destroy takes effect only at the end of the
        /// frame, so the component object lives briefly even though lookups no longer find it.
        /// </summary>
        public bool _RemoveEntityComponent(EntityComponentType componentType)
        {
            if(GetEntityComponent(componentType) == null)
                return false;

            int idx = (int) componentType;
            var c = components[(int)componentType];
            components[idx] = null;
            Destroy(c);
            return true;
        }


        public void Destory()
        {
            //do nothing here!!!! life cycle manage by ecs
        }
    }
}
