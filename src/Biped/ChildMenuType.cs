namespace Biped
{
    /// <summary>
    /// Child panels of the menu nodes. The numbers are sent between screens as the int parameter of
    /// GameMenuManager.SendMenuEvent: the level list opens its item list on 1 and hides the unlock
    /// tip on 4.
    /// </summary>
    public enum ChildMenuType
    {
        ChildMenu_Pause_MainPanel,
        ChildMenu_LevelList_LevelItemList = 1,
        ChildMenu_LevelList_LevelDropList = 2,
        ChildMenu_LevelList_LevelSelection = 3,
        ChildMenu_LevelList_UnlockLevel = 4,
        ChildMenu_LevelList_PlayMode = 5,
        ChildMenu_Pause_ComfirmPanel,
        ChildMenu_Pause_LoadSavePoint,
        ChildMenu_FaceBook_Main_Panel,
        ChildMenu_FaceBook_Select_Level,
        ChildMenu_FaceBook_Credit,
        ChildMenu_ModeSelectionPanel,
        ChildMenu_1Player,
        ChildMenu_2Player,
        ChildMenu_AddPlayer,
        ChildMenu_Access,
        ChildMenu_OnlineModePanel,
        ChildMenu_NewLobbyModePanel,
        ChildMenu_OnlinePlayerList,
        ChildMenu_PlayerWaiting,
        ChildMenu_PopUp_RoomId,
        ChildMenu_RegionPanel,
        ChildMenu_Popup_Dialog,
        ChildMenu_Popup_Hint,
        ChildMenu_Popup_Edit,
        ChildMenu_SocialPopup,
        ChildMenu_FriendList,
        ChildMenu_ReportUserPopup,
        ChildMenu_BlockUserPopup,
        ChildMenu_ExitButton,
        ChildMenu_EpicGamesButton,
        ChildMenu_Workshop,
        ChildMenu_WorkshopBrowser,
        ChildMenu_WorkshopGameModeSelection,
        ChildMenu_WorkshopLevelList_PlayMode,
        ChildMenu_WorkshopPopUp_RoomId,
    }

    /// <summary>
    /// Int parameters of button events sent to the pause menu (PauseLevelUINode.HandleEventMessage):
    /// cancel goes back to the main panel, advanceClose also closes the report popup (sent as 33 by
    /// ReportingUINode) and advanceClose2 the block popup.
    /// </summary>
    public enum SpecialActionType
    {
        cancel = 32,
        advanceClose = 33,
        advanceClose2 = 34,
    }

    public static class PauseEventMessage
    {
        public const int Evt_Click_Exit_LoadSaveSelect = (int)SpecialActionType.cancel;
    }

    public enum ButtonIndex
    {
        Button_Cancel = (int)SpecialActionType.advanceClose2,
    }

    /// <summary>
    /// Index into the per-direction arrays of the UI axis buttons.
    /// </summary>
    public enum UIAxisButtonType
    {
        Up,
        Down,
        Left,
        Right,
    }

    /// <summary>
    /// Kept in the high 16 bits of a dialog handler id; starts at 1 so an id is never 0.
    /// </summary>
    public enum DialogType
    {
        Ovelay = 1,
        Hint,
        Object,
    }

    /// <summary>
    /// BTN_LEFT is another name of LEFT_BUTTON.
    /// </summary>
    public enum LevelButtonItemType
    {
        LEFT_BUTTON,
        RIGHT_BUTTON,
        BTN_LEFT = LEFT_BUTTON,
    }

    public enum LevelButtonItemState
    {
        BTN_BLACK,
        BTN_GRAY,
        BTN_DISABLE,
    }

    public enum DeadTimesValueType
    {
        DEAD_TIME_VALUE_EMPTY,
        DEAD_TIME_VALUE_NEW,
        DEAD_TIME_VALUE_NORMAL,
    }

    public enum GameTimeValueType
    {
        GAME_TIME_VALUE_EMPTY,
        GAME_TIME_VALUE_NEW,
        GAME_TIME_VALUE_NORMAL,
    }

    /// <summary>
    /// Index into LevelMatchValuePanel.arrMatchObj.
    /// </summary>
    public enum MatchValueType
    {
        MATCH_VALUE_NONE,
        MATCH_VALUE_MEDIUM,
        MATCH_VALUE_LARGE,
        MATCH_VALUE_FULL,
    }

    public enum StarValueType
    {
        STAR_VALUE_NORMAL,
        STAR_VALUE_MAX,
    }
}
