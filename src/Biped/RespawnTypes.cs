/*
 * TryRespawn takes a tick id and answers Wait, Err or Succ; the other enums name respawn steps and
 * kinds.
 */
namespace Biped
{
    public interface IRespawnTask
    {
        RespawnStatus TryRespawn(int tickID);
    }

    public enum RespawnStatus
    {
        Wait,
        Err,
        Succ,
    }

    public enum RespawnStep
    {
        Idle,
        Delay,
        Prepare,
    }

    public enum RespawnType
    {
        Entity,
        Creature,
        VehicleRespawn,
    }
}
