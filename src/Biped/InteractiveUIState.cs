/*
 * Five UI states numbered 0 to 4, with NONE first and the default.
 */
namespace Biped
{
    public enum InteractiveUIState
    {
        NONE,
        ATTRACTION,
        INTERACTION,
        ATTACH,
        DONE,
    };
}
