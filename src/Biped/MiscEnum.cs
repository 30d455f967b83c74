/*
 * Small enums for player kind and gender, mirror bit flags, hit directions and chat message kinds.
 */
namespace Biped
{
    public enum PlayerType
    {
        PT_Player = 0,
        PT_NPC = 1,
    }

    public enum PlayerGender
    {
        PG_Null,
        PG_Boy,
        PG_Girl,
    }

    /// <summary>
    /// Each member is a single bit, so members combine with |; for example, MIRROR_SWITCH |
    /// MIRROR_N_LEFT_X is 1 + 8 = 9.
    /// </summary>
    [System.Flags]
    public enum MirrorAction
    {
        MIRROR_SWITCH = 1 << 0,
        MIRROR_N_RIGHT_X = 1 << 1,
        MIRROR_N_RIGHT_Z = 1 << 2,
        MIRROR_N_LEFT_X = 1 << 3,
        MIRROR_N_LEFT_Z = 1 << 4,
    }

    public enum HitDirection
    {
        HIT_DIRECTION_NONE = 0,
        HIT_DIRECTION_TOP,
        HIT_DIRECTION_BOTTOM,
        HIT_DIRECTION_FORWARD,
        HIT_DIRECTION_BACK,
        HIT_DIRECTION_LEFT,
        HIT_DIRECTION_RIGHT,
    }

    /// <summary>
    /// Values are pinned explicitly at -1 and 4 to 7, so reordering the lines leaves them
    /// unchanged.
    /// </summary>
    public enum MessageChatType
    {
        None = -1,
        Like = 4,
        Unhappy = 5,
        Angry = 6,
        Happy = 7,
    }
}
