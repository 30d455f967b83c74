/*
 * Declares the spare-part anchor states and a two-value alive-or-dead state.
 */
namespace Biped
{
    public enum SparepartAnchorState
    {
        ASSEMBLE,
        LOAD,
        SAW
    }
    public enum SparepartState
    {
        ALIVE,
        DEAD
    }

}
