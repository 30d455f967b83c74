/*
 * Base class for per-creature behaviours that must sit on the same GameObject as a Creature. Init
 * records the entity id and tick, caches the Creature and the game authority flag, and on the
 * first call from any subclass fills the shared static profileName table. Tick and the lifecycle
 * hooks are empty virtual methods that subclasses override.
 */
using UnityEngine;

namespace Biped
{

    [RequireComponent(typeof(Creature))]
    public abstract class CreatureComponent : MonoBehaviour
    {
        #region Properties

        public abstract CreatureComponentType ComponentType { get; }

        [System.NonSerialized] [HideInInspector]
        public Creature creature;

        /// <summary>
        /// initTickID is -1 until Init runs.
        /// </summary>
        [ReadOnly] public int initTickID = -1;
        
        public EntityID entityID;

        protected bool gameAuthority = true;
        
        public static string[] profileName = null; 
        
        #endregion

        #region Unity Methods

        public virtual void Init(EntityID id, int tickID)
        {
            entityID = id;
            initTickID = tickID;
            creature = GetComponent<Creature>();

            gameAuthority = Game.hasAuthority;
        
            // profileName is static and shared by all components, so it is built once with one
            // name per CreatureComponentType value below CCT_Num.
            if(profileName == null)
            {
                profileName = new string[(int)CreatureComponentType.CCT_Num];
                for (int i = 0; i < profileName.Length; i++)
                {
                    profileName[i] = ((CreatureComponentType)i).ToString();
                }
            }
        }

        #endregion

        public virtual void Tick(int tickID)
        {
        }

        public virtual void OnReset()
        {
        }

        public virtual void OnDie()
        {
        }

        public virtual void OnRespawn()
        {
        }

        public virtual void OnReborn()
        {
        }

        public virtual void UpdateAOIFlag(bool flag)
        {
        }
    }
}
