/*
 * Declares support pad states, with ACTIVATING and DEACTIVATING placed between the two steady
 * states.
 */
namespace Biped
{
    public enum SupportPadState
    {
        DEACTIVATE,
        ACTIVATING,
        ACTIVATE,
        DEACTIVATING
    }
}
