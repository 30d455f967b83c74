/*
 * Four controller slots, P1 to P4, numbered 0 to 3; PLAYER_CONTROLLER_NUM is 4.
 */
namespace Biped
{
    /// <summary>
    /// PlayerController Type
    /// </summary>
    public enum PlayerControllerType
    {
        PLAYER_CONTROLLER_P1,
        PLAYER_CONTROLLER_P2,
        PLAYER_CONTROLLER_P3,
        PLAYER_CONTROLLER_P4,

        PLAYER_CONTROLLER_NUM
    }
}
