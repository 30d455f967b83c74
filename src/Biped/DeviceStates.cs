namespace Biped
{
    /// <summary>
    /// Indexed into Balloon's four frame counters; DEAD sorts last and has no counter.
    /// </summary>
    public enum BalloonState
    {
        DEACTIVATE,
        INFLATE,
        LEAK,
        DEFLATE,
        DEAD,
    }

    public enum BeaconState
    {
        DEACTIVATE,
        ACTIVATE,
    }

    public enum BreakPlatformState
    {
        SLEEP,
        PENNDING,
        APPEAR,
    }

    public enum BrokenRollerState
    {
        TILT,
        RESET,
    }

    /// <summary>
    /// Four values from 0, one timer slot each in Bubble.
    /// </summary>
    public enum BubbleDialogState
    {
        HIDE,
        APPEAR,
        SHOW,
        DISAPPEAR,
    }

    public enum CoinBotState
    {
        IDLE,
        OPEN,
        CLOSE,
    }

    public enum CoinContainerState
    {
        CLOSE,
        OPEN,
    }

    public enum ColorBlockClusterState
    {
        ASLEEP,
        APPEAR,
        AWAKE,
        PREVANISH,
        VANISH,
    }

    /// <summary>
    /// Six values, one frame counter each.
    /// </summary>
    public enum ColorVanishObjectState
    {
        ASLEEP,
        APPEAR,
        AWAKE,
        PREVANISH,
        VANISH,
        PRECHALLENGE,
    }

    public enum ConveyorBeltType
    {
        LINEAR,
        TURN,
    }

    public enum CreatureLimbNumberMatchTriggerState
    {
        SLEEP,
        AWAKE,
    }

    public enum CreatureLimbNumberMatchTriggerStatus
    {
        NONE,
        MATCH,
        CONFLICT,
    }

    /// <summary>
    /// Which body of a detachable joint the force acts on.
    /// </summary>
    public enum DetachableJointForceType
    {
        ACTION,
        REACTION,
    }

    public enum DetachableJointState
    {
        IDLE,
        ACCUMULATE,
        BREAK,
    }

    public enum DoubleLeashLeverState
    {
        PUSH,
        SNAP,
    }

    /// <summary>
    /// A package senses parts while ACTIVE, so SENSED is the same value.
    /// </summary>
    public enum ESparepartPackageState
    {
        INACTIVE,
        ACTIVE,
        SENSED = ACTIVE,
    }

    public enum PopChatContentType
    {
        EXP_TYPE_EMOJI,
        EXP_TYPE_TEXT,
        EXP_TYPE_MAT,
        EXP_TYPE_NUM,
        CT_TEXT = EXP_TYPE_TEXT,
    }

    public enum PopChatShakeMode
    {
        SM_POS,
        SM_SCALE,
        SM_ROTATE,
    }

    /// <summary>
    /// Flags: the surfaces a physic material stands for. ALL is every surface, the default.
    /// </summary>
    [System.Flags]
    public enum BipedMaterialState
    {
        GRASS = 1 << 0,
        MUD = 1 << 1,
        SAND = 1 << 2,
        STEEL = 1 << 3,
        WOODS = 1 << 4,
        SNOW = 1 << 5,
        STONE = 1 << 6,
        GLASS = 1 << 7,
        BOAT = 1 << 8,
        ALL = GRASS | MUD | SAND | STEEL | WOODS | SNOW | STONE | GLASS | BOAT,
    }
}
