/*
 * Internal menu input events. INPUT_EVENT_NONE is fixed at 0, the four axis directions take 1 to
 * 4, the eight buttons take 5 to 12, and INPUT_EVENT_COUNT is 13.
 */
using Rewired;

namespace Biped
{
    /// <summary>
    /// Player Input Event Type
    /// </summary>
    internal enum MenuInputEventType
    {
        INPUT_EVENT_NONE = 0,

        INPUT_EVENT_AXIS_UP,
        INPUT_EVENT_AXIS_DOWN,
        INPUT_EVENT_AXIS_LEFT,
        INPUT_EVENT_AXIS_RIGHT,

        INPUT_EVENT_BUTTON_UP,
        INPUT_EVENT_BUTTON_DOWN,
        INPUT_EVENT_BUTTON_LEFT,
        INPUT_EVENT_BUTTON_RIGHT,
        INPUT_EVENT_BUTTON_SUBMIT,
        INPUT_EVENT_BUTTON_OPTION,
        INPUT_EVENT_BUTTON_CANCEL,
        INPUT_EVENT_BUTTON_CONTINUE,

        INPUT_EVENT_COUNT
    };
}
