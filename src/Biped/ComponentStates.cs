/*
 * Collects the small state enums used by individual components. Each is a plain int-backed enum
 * numbered by declaration order from 0, so moving a member renumbers every member after it.
 */
namespace Biped
{
    public enum HockeyModeState
    {
        /// <summary>
        /// Out_Of_Play is fixed at 0, so a field that is never set reads as Out_Of_Play; the rest
        /// follow as 1 to 3.
        /// </summary>
        Out_Of_Play = 0,
        In_Play,
        Before_Play,
        End_Play,
    }

    public enum JointCoverState
    {
        OPENING,
        CLOSING,
        CLOSED,
        OPEN,
    }

    /// <summary>
    /// The five comparison choices, numbered 0 to 4 in the order equal, less, more, less-or-equal,
    /// more-or-equal.
    /// </summary>
    public enum LimbMatchCond
    {
        CondEq,
        CondLess,
        CondMore,
        CondLessEq,
        CondMoreEq,
    }

    public enum NiceBoatState
    {
        DEACTIVATE,
        ACTIVATE,
        PORTED,
        DEAD,
    }

    public enum NodeType
    {
        Normal,
        Head,
        Tail,
    }

    public enum PointType
    {
        PreConfig,
        Active,
    }

    public enum RollingRockState
    {
        ALIVE,
        DEAD,
    }

    public enum SawState
    {
        FREE,
        GRAB,
        RECOVER,
    }

    public enum SealedRollerCoverState
    {
        OPEN,
        CLOSE,
    }

    public enum SealedRollerState
    {
        CONNECTED,
        DISCONNECTING,
        DISCONNECTED,
    }

    public enum ShrinkNumberPanelState
    {
        EXPANDED,
        EXPAND,
        SHRINKED,
        SHRINK,
        HOLD,
        PRECHALLENGE,
    }

    public enum SimpleDoubleLeashMode
    {
        COOPERATIVE,
        PASSIVE,
        PROACTIVE,
    }

    public enum SimpleDoubleLeashState
    {
        CONNECT,
        DISCONNECT,
    }
}
