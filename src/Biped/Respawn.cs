/*
 * Base respawn component that holds the spawn pose and three empty hooks. EntityStatus calls
 * OnDelay from Die, OnPrepare from Hatch and OnIdle from Respawn, and subclasses override the
 * hooks to move or reset their entity.
 */
using UnityEngine;

namespace Biped
{
    public class Respawn : EntityLogicComponent
    {
        public static Vector3 OFFSET_GLOBAL = new Vector3(0.0f, 2f, 0.0f);
        
        [System.NonSerialized] public Vector3 respawnPos = Vector3.zero;

        [System.NonSerialized] public Quaternion respawnRot = Quaternion.identity;

        public override EntityComponentType ComponentType
        {
            get => EntityComponentType.ECT_EntityRespawn;
        }

        public virtual void OnDelay()
        {
        }

        public virtual void OnPrepare()
        {
        }

        public virtual void OnIdle()
        {
        }
    }
}
