/*
 * Declares four tracking states, running from Idle through Prepare and Track to Taken.
 */
namespace Biped
{
    public enum TrackState
    {
        Idle,
        Prepare,
        Track,
        Taken
    }
}
