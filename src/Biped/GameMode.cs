/*
 * Four session modes; None is 0 and so is the unset default.
 */
namespace Biped
{
    public enum GameMode
    {
        None,
        LocalRoom,
        NetMatch,
        NetRoom
    }
}
