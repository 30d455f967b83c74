/*
 * Pop chat enums; PopChatDisplayState starts at 1, so a zero value matches neither DISPLAY nor
 * SLEEP.
 */
namespace Biped
{
    public enum PopChatType
    {
        PopChatType_Overlay,            // overlay
        PopChatType_WorldSpace,         // world space
    }

    public enum PopChatDisplayState
    {
        DISPLAY = 1,
        SLEEP = 2,
    }

    public enum SimpleBubblePopChatPlayMode
    {
        NONE,
        LOOP,
        ONCE,
    }
}
