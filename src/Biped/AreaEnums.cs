namespace Biped
{
    /// <summary>
    /// Kind of an Area. AreaSensor keeps one list per value (17 slots) and sets bit (1 &lt;&lt; value)
    /// of its AreaMask, so values stay below 17; SAVEPOINT is 5.
    /// </summary>
    public enum AreaType
    {
        CHECKPOINT = 0,
        DEAD = 1,
        SAFE = 2,
        ITEM = 3,
        VEHICLE = 4,
        SAVEPOINT = 5,
        WIND = 6,
        EXPLOSIVE = 7,
        CHALLENGE = 8,
        LIMBHINT = 9,
        BOOST = 10,
        DRAG = 11,
        FREEZE = 12,
        HEALTH = 13,
    }

    /// <summary>
    /// Bit (1 &lt;&lt; AreaType) for each area type a sensor is inside.
    /// </summary>
    [System.Flags]
    public enum AreaMask
    {
        NONE = 0,
    }

    /// <summary>
    /// A birth point places players at their gender offset; other checkpoints keep the body position.
    /// </summary>
    public enum CheckPointType
    {
        CHECK_POINT,
        BIRTH_POINT,
    }

    [System.Flags]
    public enum CheckPointAreaAccessMode
    {
        PLAYER_BOY = 1 << 0,
        PLAYER_GIRL = 1 << 1,
        NPC = 1 << 2,
        VEHICLE = 1 << 3,
        ENTITY = 1 << 4,
    }

    /// <summary>
    /// ALL: the checkpoint fires for every creature of an accepted kind; otherwise only for the
    /// listed ones.
    /// </summary>
    public enum CheckPointAreaTriggerMode
    {
        ALL,
        LIST,
    }

    [System.Flags]
    public enum CreatureCountCheckerAccessMode
    {
        PLAYER = 1 << 0,
        NPC = 1 << 1,
    }

    public enum DeadType
    {
    }

    [System.Flags]
    public enum DeadTriggerType
    {
        EnterDeadArea = 1 << 0,
        LeaveSafeArea = 1 << 1,
    }

    /// <summary>
    /// Sent as an int in the challenge net state.
    /// </summary>
    public enum ChallengeState
    {
        CS_NULL,
        CS_IDEL = CS_NULL,
        CS_START,
        CS_COMPLETE,
    }

    public enum ChallengeArchType
    {
        ArchNone,
        ArchNow,
    }

    /// <summary>
    /// Sent in the high 16 bits of a challenge area's status.
    /// </summary>
    public enum ChallengeAreaState
    {
        ChallengeArea_Idle,
        ChallengeArea_Complete,
    }

    public enum ChallengeAreaType
    {
        Challenge_Start_Area,
        Challenge_End_Area,
    }

    public enum CreatureAreaState
    {
        Creature_OutArea,
    }

    public enum CreatureChallengeState
    {
    }

    /// <summary>
    /// Comparison of a value (left) with a reference (right).
    /// </summary>
    public enum BipedCompareTag
    {
        Equal,
        GreatThan,
        GreatEqualThan,
        LessThan,
        LessEqualThan,
    }

    /// <summary>
    /// Condition of a counter switch: the count compared with its target.
    /// </summary>
    public enum CondType
    {
        CondEQ,
        CondLess,
        CondLessEq,
        CondMore,
        CondMoreEq,
    }
}
