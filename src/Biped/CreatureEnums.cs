namespace Biped
{
    /// <summary>
    /// Slot of a CreatureComponent in Creature.creatureComponents; Creature inits and ticks the
    /// components in this order. CCT_Num and MAX are the number of slots.
    /// </summary>
    public enum CreatureComponentType
    {
        CCT_InputRecord,
        CCT_SimpleAI,
        CCT_PathAI,
        CCT_GoodInputAI,
        CCT_GoodBehaviourAI,
        CCT_Npc,
        CCT_Dog,
        CCT_Sensor,
        CCT_Detector,
        CCT_LandRaycast,
        CCT_DefaultMotion,
        CCT_GoodMotion,
        CCT_UniversalMotion,
        CCT_VelocityController,
        CCT_Boost,
        CCT_DefaultAttach,
        CCT_GoodAttach,
        CCT_StickableControl,
        CCT_Hit,
        CCT_Aim,
        CCT_LookAt,
        CCT_Expression,
        CCT_Chat,
        CCT_LimbHint,
        CCT_Clap,
        CCT_FX,
        CCT_Particle,
        CCT_Trail,
        CCT_FootEffect,
        CCT_LandDecal,
        CCT_LandSoundEffect,
        CCT_LandVibration,
        CCT_SkateVibration,
        CCT_AttachViration,
        CCT_Num,
        MAX = CCT_Num,
    }

    /// <summary>
    /// The five ragdoll parts, in ragdoll part index order.
    /// </summary>
    public enum ECreaturePartId
    {
        ECPI_CORE,
        ECPI_LEFT_LEG,
        ECPI_LEFT_FOOT,
        ECPI_RIGHT_LEG,
        ECPI_RIGHT_FOOT,
    }

    /// <summary>
    /// Body state of CreatureGoodMotion. STEPLEFT and STEPRIGHT double as limb indices and IDLE
    /// sorts below them (it has no frame counter); SQUAT is the last of the three counted states.
    /// </summary>
    public enum CreatureGoodMotionState
    {
        IDLE = -1,
        STEPLEFT = 0,
        STEPRIGHT = 1,
        SQUAT = 2,
    }

    /// <summary>
    /// INVALID is no state a limb takes; CreatureAttachJoint tests against it.
    /// </summary>
    public enum CreatureLimbGoodMotionState
    {
        INVALID = -1,
        INACTIVE = 0,
        ACTIVE = 1,
    }

    public enum CreatureLimbDefaultMotionState
    {
        IDLE,
        REACH,
        FASTEN,
        GRAB,
    }

    /// <summary>
    /// NONE, REACH (the foot grabs) and SUPPORT (the foot stands on the material) have frame
    /// counters (three slots). The limb hints name standing FEET and grabbing LIFT; None is NONE.
    /// </summary>
    public enum CreatureLimbAttachState
    {
        NONE = 0,
        REACH = 1,
        SUPPORT = 2,
        None = NONE,
        LIFT = REACH,
        FEET = SUPPORT,
    }

    /// <summary>
    /// NONE is 0, the default a limb starts with.
    /// </summary>
    public enum CreatureLimbMoveType
    {
        NONE,
        MOVE,
        SWING,
    }

    public enum CreatureLimbAIState
    {
        IDLE,
    }

    /// <summary>
    /// Flags: GetMotionInfo ORs the motions found, so SQUAT and SLIDE can come together.
    /// </summary>
    [System.Flags]
    public enum CreatureMotionInfo
    {
        NONE = 0,
        IDLE = 1 << 0,
        STEP = 1 << 1,
        SQUAT = 1 << 2,
        SLIDE = 1 << 3,
    }

    /// <summary>
    /// Flags: the body states in which a skate material lets the foot slide.
    /// </summary>
    [System.Flags]
    public enum CreatureMotionSkateMaterialType
    {
        IDLE = 1 << 0,
        SQUAT = 1 << 1,
        STEP = 1 << 2,
    }

    /// <summary>
    /// Flags: the attach code reads the REACH (grab) and SUPPORT (stand on) bits; NORMAL allows
    /// both and BASE only support. The other kinds are marks without an attach bit.
    /// </summary>
    [System.Flags]
    public enum CreatureAttachMaterialType
    {
        NONE = 0,
        REACH = 1 << 0,
        SUPPORT = 1 << 1,
        NORMAL = REACH | SUPPORT,
        REPEL = 1 << 2,
        BASE = SUPPORT | 1 << 3,
        Stay = 1 << 4,
        EnableBitForAttach_1 = REACH,
        Bad = 1 << 5,
    }

    /// <summary>
    /// Sent as an int in the status net state. NONE (no special status) is NORMAL.
    /// </summary>
    public enum CreaturePlayStatus
    {
        NORMAL = 0,
        STUNNED = 1,
        NONE = NORMAL,
    }

    public enum CreatureHitType
    {
        SWING,
        BUMP,
        THROW,
    }

    public enum CreatureLookAtState
    {
        INSIDE_FOV,
        OUT_OF_FOV,
    }

    public enum CreatureBehaviourType
    {
        LookAt,
        Flee,
        Seek,
        Spin,
    }

    /// <summary>
    /// Five states, one frame counter each.
    /// </summary>
    public enum CreatureSimpleAIState
    {
        IDLE,
        WALK,
        POINT,
        SLIDE,
        SPIN,
    }

    public enum AIMoveType
    {
        AMT_IDLE,
        AMT_MOVE,
        AMT_SPIN,
        AMT_FACE_TO,
        AMT_STEP,
        AMT_STEP_FACE_TO,
        AMT_STEP_SPIN,
        AMT_LEFT_POINT_TO,
        AMT_RIGHT_POINT_TO,
        AMT_LEFT_SPIN,
        AMT_RIGHT_SPIN,
    }

    /// <summary>
    /// The creature's ragdoll parts; CP_NUM is their count.
    /// </summary>
    public enum CreaturePart
    {
        CP_CORE,
        CP_LEFT_LEG,
        CP_LEFT_FOOT,
        CP_RIGHT_LEG,
        CP_RIGHT_FOOT,
        CP_NUM,
    }

    /// <summary>
    /// Bone index of a creature part; CORE is 0.
    /// </summary>
    public enum CreatureBone
    {
        CORE,
    }
}
