/*
 * Passes each respawn step on to the entity's RopeLeash component, after the empty base hooks:
 * Delay calls OnDie, Prepare calls BeforeRespawn and Idle calls DoRespawn.
 */
namespace Biped
{
    public class LeashRespawn : Respawn
    {
        [System.NonSerialized] public RopeLeash leash;

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            var ent = ECS.Current.GetEntity(id);
            // The `as` cast leaves leash null when the component is missing or is not a RopeLeash.
            leash = ent.GetEntityComponent(EntityComponentType.ECT_LeashRope) as RopeLeash;
        }

        public void SaveRespawnPoint()
        {
            leash.SaveRespawnPoint();
        }

        public override void OnDelay()
        {
            base.OnDelay();
            leash.OnDie();
        }

        public override void OnPrepare()
        {
            base.OnPrepare();
            leash.BeforeRespawn();
        }

        public override void OnIdle()
        {
            base.OnIdle();
            leash.DoRespawn();
        }
    }
}
