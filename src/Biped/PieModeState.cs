/*
 * Same four states and values as HockeyModeState, with Out_Of_Play fixed at 0.
 */
namespace Biped
{
    public enum PieModeState
    {
        Out_Of_Play = 0,
        In_Play,
        Before_Play,
        End_Play,
    }
}
