/*
 * Declares the menu event callback shape, which passes an event kind, an int and a string. Also
 * holds navigation and popup enums and the IPopup contract: Popup with data, Close, and a bool
 * AcceptClose query.
 */
namespace Biped
{
    public delegate void HandleEventMessage(MenuEventType type, int nParam, string strParam);

    public enum MenuEventType
    {
        Evt_Button_Down,
        Evt_Button_Up,
        Evt_AnimState_Exit,
        Evt_AnimState_Init,
        Evt_Data_Setting,
    }

    public enum NavigationType
    {
        None,
        Left,
        Right,
        Contine,
        Cancel,
        Square,
    }

    public interface IPopup
    {
        void Popup(PopupData data);
        void Close();
        bool AcceptClose();
    }

    public enum PopupIconType
    {
        Unlock,
        None,
    }

    public enum PopupType
    {
        Dialog,
        Hint,
        RoomId,
    }
}
