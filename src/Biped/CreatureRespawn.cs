/*
 * Returns a creature to a stored spawn position as it moves through the respawn steps. Init
 * records the core ragdoll part's position. On Delay the avatar is switched off, and on Prepare
 * the creature is warned of the move. On Idle the ragdoll's motion is cleared, the body is
 * teleported, the avatar is switched back on and a stun is applied.
 */
using Biped;
using UnityEngine;

namespace Biped
{
    public class CreatureRespawn : Respawn
    {
        [System.NonSerialized] public Creature creature;

        /// <summary>
        /// Number of frames passed to the stun on Idle. It is not serialized, so it stays at 60
        /// unless code sets it.
        /// </summary>
        [System.NonSerialized] public int stunFrame = 60;

        [ReadOnly] 
        public CheckPointArea respawnArea;

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            var ent = ECS.Current.GetEntity(id);
            creature = (Creature) ent.GetEntityComponent(EntityComponentType.ECT_Creature);
            // Only the position is captured here, so respawnRot keeps the base value of identity
            // unless something else assigns it.
            this.respawnPos = creature.localRagdoll.GetPart(Creature.ID_CORE).rigidbody.position;
        }

        public override void OnDelay()
        {
            base.OnDelay();
            if (creature.avatar_)
            {
                creature.avatar_.DisableAvatar();
            }
        }

        public override void OnPrepare()
        {
            creature.BeforeQuickMove(this.respawnPos);
        }

        public override void OnIdle()
        {
            // Motion is cleared before the teleport so the body does not keep falling or spinning
            // once it reaches the respawn point.
            creature.localRagdoll.Velocity = Vector3.zero;
            creature.localRagdoll.AngularVelocity = Vector3.zero;
            creature.Teleport2Postion(this.respawnPos, this.respawnRot);
            if (creature.avatar_)
            {
                creature.avatar_.EnableAvatar();
            }
            creature.creatureStatus.Stun(stunFrame);
        }
    }
}
