/*
 * Runs the online-mode child panel of the Facebook menu, where the player either creates a room or
 * searches for one by id. Showing the panel subscribes OnLobbyCreate and OnSearchResult to lobby
 * events, sends a leave-room event and sets the joystick hints; hiding it removes both
 * subscriptions. FireInputEvent acts only while the room-id popup and the access popup both exist
 * and are hidden: up and down move the button group, submit opens one of those popups, and cancel
 * goes back to mode selection. A confirm in the room-id popup starts a lobby search guarded by
 * inSearching, and OnSearchResult either joins the room or writes a message into the popup title.
 * OnLobbyCreate reports the create result to the access popup and, on success, stores the room id
 * and swaps the visible child menus.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Biped
{
public class OnlineModelPanelNode : GameUIChildNode
{
    /// <summary>
    /// Set in InitShowMenu to pair the exit text with the B button and the select text with the A
    /// button.
    /// </summary>
    public JoystickHint hint;

    public override ChildMenuType menuType
    {
       get { return ChildMenuType.ChildMenu_OnlineModePanel; }
    }

    public MouseButton backButton;
    /// <summary>
    /// Looked up on the same GameObject on the first show and kept after that; HandleButtons reads
    /// its selectNum, with 0 meaning create and 1 meaning search.
    /// </summary>
    ButtonGroup btnGroup;

    /// <summary>
    /// True from the moment a search request goes out until OnSearchResult runs, so repeated
    /// confirms in between are ignored.
    /// </summary>
    bool inSearching = false;

    public override void InitShowMenu()
    {
        base.InitShowMenu();

        // Reset on every show, so a search left pending by an earlier visit does not block a new
        // one.
        inSearching = false;

        if (btnGroup == null)
        {
            btnGroup = GetComponent<ButtonGroup>();
        }

        // Paired with the RemoveEvent calls in ExitHideMenu; the two methods must stay balanced or
        // the handlers are registered twice.
        SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELobbyCreate, OnLobbyCreate, true);
        SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELobbySearch, OnSearchResult, true);

        // Sent with no payload each time the panel opens.
        SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELeaveRoomOp, null);

        // The two arrays are parallel: entry 0 of the text array goes with entry 0 of the icon
        // array.
        hint.SetHint(new string[] { "Button_Exit", "Button_Select" }, new JoystickIcon[] { JoystickIcon.ButtonB, JoystickIcon.ButtonA });

        backButton.display = true;
    }

    public override void ExitHideMenu()
    {
        base.ExitHideMenu();

        SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELobbyCreate, OnLobbyCreate);
        SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELobbySearch, OnSearchResult);
    }

    protected override bool FireInputEvent()
    {
        // The sibling popups are looked up again on every input call rather than cached.
        GameUIBaseNode tempNode = GameMenuManager.GetInstance().GetUINode(GameMenuType.Game_Menu_Facebook);
        if (tempNode != null)
        {
            PopupRoomIdDialogNode popupRoomID = tempNode.GetChildNodeByChildType(ChildMenuType.ChildMenu_PopUp_RoomId) as PopupRoomIdDialogNode;
            PopupAccessChildNode createRoomNode = tempNode.GetChildNodeByChildType(ChildMenuType.ChildMenu_Access) as PopupAccessChildNode;

            // If either popup is missing or visible, this panel ignores the input and only
            // base.FireInputEvent sees it, so keys meant for an open popup do not also move this
            // panel.
            if (popupRoomID != null && !popupRoomID.IsVisible() && createRoomNode != null && !createRoomNode.IsVisible())
            {
                if (btnGroup != null)
                {
                    // Only the first flag that is set is handled; up and down still fall through
                    // to base.FireInputEvent afterwards.
                    if (BipedInputControl.isUp == true)
                    {
                        btnGroup.SelectUp();
                    }
                    else if (BipedInputControl.isDown == true)
                    {
                        btnGroup.SelectDown();
                    }
                    else if (BipedInputControl.isSubmit == true)
                    {
                        // Submit and cancel return true at once and skip base.FireInputEvent.
                        HandleButtons();
                        return true;
                    }
                    else if (BipedInputControl.isCancel == true)
                    {
                        MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Cancel", gameObject);
                        HideOnlinePanel();
                        return true;
                    }
                }
            }
        }

        return base.FireInputEvent();
    }

    void HandleButtons()
    {
        if (btnGroup != null)
        {
            // Any selectNum other than 0 or 1 does nothing.
            switch (btnGroup.selectNum)
            {
                case 0:
                    PopupAccessOptionPanel();
                    break;
                case 1:
                    SearchOLGameRoom();
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// The panel is only shown here; the create result comes back later through the ELobbyCreate
    /// event, which OnLobbyCreate handles.
    /// </summary>
    void PopupAccessOptionPanel()
    {
        MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", gameObject);

        GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_Access);
    }

    /// <summary>
    /// Hides this panel first and then shows the mode-selection panel in its place.
    /// </summary>
    void HideOnlinePanel()
    {
        GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_OnlineModePanel);
        GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_ModeSelectionPanel);
    }

    void SearchOLGameRoom()
    {
        MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", gameObject);

        // The popup is shown before it is looked up, so its callbacks and title are set on a
        // visible node.
        GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_PopUp_RoomId);

        GameUIBaseNode tempNode = GameMenuManager.GetInstance().GetUINode(GameMenuType.Game_Menu_Facebook);
        if (tempNode != null)
        {
            PopupRoomIdDialogNode popupRoomID = tempNode.GetChildNodeByChildType(ChildMenuType.ChildMenu_PopUp_RoomId) as PopupRoomIdDialogNode;
            // Both callbacks are set again on each open, so whichever panel opened the popup last
            // receives its confirm and cancel.
            popupRoomID.SetPopupComfirmRoomidCallBack(this.OnSearchRoom);
            popupRoomID.SetPopupCancelRoomidCallBack(this.OnCancelOLGame);

            // Clears any result message left from an earlier search.
            popupRoomID.SetTitleText("");
        }
    }

    void OnSearchRoom()
    {
        if (inSearching)
        {
            return;
        }

        // The room id is read from the popup input field through GameMenuManager, not from the
        // popup node itself.
        string searchRoomID = GameMenuManager.GetInstance().GetPopUpInputFieldText();

        // Empty input shows the cannot-find message right away, sends no request and leaves
        // inSearching false.
        if (!string.IsNullOrEmpty(searchRoomID))
        {
            inSearching = true;

            GameUIBaseNode tempNode = GameMenuManager.GetInstance().GetUINode(GameMenuType.Game_Menu_Facebook);
            if (tempNode != null)
            {
                GameUIChildNode levelListNode = tempNode.GetChildNodeByChildType(ChildMenuType.ChildMenu_LevelList_PlayMode);

                // The search request goes out only when the level-list child node is found.
                if (levelListNode != null && levelListNode.gameObject != null)
                {
                    SimpleSingleton<LobbySystem>.Instance.SearchRoom(searchRoomID, false);
                }

                if (btnGroup != null)
                {
                    // Keeps the search button selected so the panel is back on it when the popup
                    // closes.
                    btnGroup.selectNum = 1;
                    btnGroup.Refresh();
                }

                // This searching message stays until OnSearchResult replaces it.
                SetPopupRoomIdTitleText(SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Connect_Searching_Room"));
            }
        }
        else
        {
            SetPopupRoomIdTitleText(SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Connect_Cannot_Find"));
        }
    }

    /// <summary>
    /// Puts the selection back on the search button, then closes the room-id popup.
    /// </summary>
    void OnCancelOLGame()
    {
        if (btnGroup != null)
        {
            btnGroup.selectNum = 1;
            btnGroup.Refresh();
        }

        GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_PopUp_RoomId);
    }

    protected override void UpdateMenu()
    {
        base.UpdateMenu();
    }

    /// <summary>
    /// Any result clears inSearching, so a later confirm can search again; a SearchSucc joins the room
    /// straight away with no message.
    /// </summary>
    void OnSearchResult(object evt)
    {
        inSearching = false;
        LobbyRoomSearchResult srchRsl = evt as LobbyRoomSearchResult;

        if (srchRsl.ret_ == SearchRet.SearchSucc)
        {
            SimpleSingleton<LobbySystem>.Instance.JoinRoom(srchRsl.roomID, false);
        }
        else
        {
            // The title is cleared first, so result codes without a case below leave it empty.
            SetPopupRoomIdTitleText("");

            switch (srchRsl.ret_)
            {
                // Each failure code maps to one localized key: for example, a NoSlot result shows
                // the "Room_Full" text.
                case SearchRet.DiffRegion:
                    SetPopupRoomIdTitleText(SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Online_Wrong_Area"));
                    break;
                case SearchRet.FriendOnly:
                    SetPopupRoomIdTitleText(SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Room_Not_Available"));
                    break;
                case SearchRet.NoSlot:
                    SetPopupRoomIdTitleText(SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Room_Full"));
                    break;
                case SearchRet.NotFound:
                    SetPopupRoomIdTitleText(SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Connect_Cannot_Find"));
                    break;
                case SearchRet.VersionMatchFail:
                    SetPopupRoomIdTitleText(SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Connect_Check_Version"));
                    break;
                default:
                    break;
            }
        }
    }

    private void OnLobbyCreate(object ev)
    {
        Debug.Log("OnlineModelPanelNode :: OnLobbyCreate");

        LobbyRoomCreateEvent room_create_evt = ev as LobbyRoomCreateEvent;
        GameUIBaseNode tempNode = GameMenuManager.GetInstance().GetUINode(GameMenuType.Game_Menu_Facebook);
        PopupAccessChildNode createRoomNode = null;

        if (tempNode)
        {
            createRoomNode = tempNode.GetChildNodeByChildType(ChildMenuType.ChildMenu_Access) as PopupAccessChildNode;
            if (createRoomNode)
            {
                // The access popup gets true only for k_EResultOK; every other response counts as
                // a failure.
                createRoomNode.SetCreateStatus(room_create_evt.response == CreateResponse.k_EResultOK);
            }
        }

        if (room_create_evt.response == CreateResponse.k_EResultOK)
        {
            // The Seq of the create event is stored as the online room id.
            GameUIDataUtil.GetInstance().SetOnlineRoomId(room_create_evt.Seq);

            GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_Access);
            GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_OnlineModePanel);
            // The access, online-mode and waiting panels are hidden before the room panels are
            // shown.
            GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_PlayerWaiting);

            // The one-player panel is shown only when the room already lists at least one
            // creature; otherwise it is hidden.
            if (SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count > 0)
            {
                GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_1Player);
            }
            else
            {
                GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_1Player);
            }

            GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_2Player);
            GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_LevelList_PlayMode);
            GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_AddPlayer);

            Debug.Log("Successfully");
        }
        else
        {
            if (createRoomNode)
            {
                // The failure message is written only when the access popup was found above.
                createRoomNode.SetTitleText(SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Online_Create_Failed"));
            }
            // A failed create also clears the stored room id.
            GameUIDataUtil.GetInstance().SetOnlineRoomId("");
        }
    }

    /// <summary>
    /// Shows the room-id popup before setting its title, so a search result is seen even if the
    /// popup was closed in the meantime.
    /// </summary>
    void SetPopupRoomIdTitleText(string titleText)
    {
        GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_PopUp_RoomId);

        GameUIBaseNode tempNode = GameMenuManager.GetInstance().GetUINode(GameMenuType.Game_Menu_Facebook);
        if (tempNode != null)
        {
            PopupRoomIdDialogNode popupRoomID = tempNode.GetChildNodeByChildType(ChildMenuType.ChildMenu_PopUp_RoomId) as PopupRoomIdDialogNode;
            if (popupRoomID != null)
            {
                popupRoomID.SetTitleText(titleText);
            }
        }
    }
}
}
