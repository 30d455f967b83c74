/*
 * Declares three leash states, with DISCONNECTING between connected and disconnected.
 */
namespace Biped
{
    public enum SimpleSingleLeashState
    {
        CONNECT,
        DISCONNECTING,
        DISCONNECT
    }
}
