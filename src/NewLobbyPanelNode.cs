/*
 * Drives an online lobby panel that routes directional, submit and cancel input between a button
 * column and a room list. InitShowMenu subscribes to lobby-create, lobby-search and UI-reset
 * events and ExitHideMenu removes the same three, so the two calls must stay paired. The first
 * button opens a room-id popup whose confirm callback, OnSearchRoom, starts a search;
 * OnSearchResult then joins the room or writes a localized reason into that popup. OnLobbyCreate
 * reports success or failure to the access popup and switches which child menus are visible. The
 * selectedList and inSearching flags are shared by these paths.
 */
using UnityEngine;
using Biped;

public class NewLobbyPanelNode : GameUIChildNode
{

    public JoystickHint hint;
    public MouseButton backButton;

    /// <summary>
    /// Fetched lazily from this GameObject in InitShowMenu; HandleButtons maps its selectNum to
    /// actions, and the search and cancel handlers reset it to index 1.
    /// </summary>
    private ButtonGroup btnGroup;

    /// <summary>
    /// Hidden when PhotonClient reports a Chinese region and shown otherwise, on each InitShowMenu.
    /// </summary>
    public GameObject mRegionButton;
    public GameObject mFriendsButton;
    public GameObject mRoomId;

    /// <summary>
    /// Its state is reset on disable, and it is cleared whenever the region panel is opened.
    /// </summary>
    [SerializeField]
    private SimpleLobbyRoomList roomsList;

    /// <summary>
    /// Identifies this node as the new-lobby panel, the same child type HideOnlinePanel hides.
    /// </summary>
    public override ChildMenuType menuType
    {
        get
        {
            return ChildMenuType.ChildMenu_NewLobbyModePanel;
        }
    }


    /// <summary>
    /// True while input goes to the room list instead of the buttons. Left sets it only when the
    /// list has entries; right, cancel inside the list, an empty list, or OnDisable clear it.
    /// </summary>
    private bool selectedList = false;

    public override void InitShowMenu()
    {
        if (Biped.Multiplayer.Photon.PhotonClient.IsChineseRegion())
        {
            mRegionButton.SetActive(false);
        }
        else
        {
            mRegionButton.SetActive(true);
        }

        // inSearching is reset on every show, so a search left pending by an earlier showing
        // cannot block OnSearchRoom.
        base.InitShowMenu();
        inSearching = false;

        if (btnGroup == null)
        {
            btnGroup = GetComponent<ButtonGroup>();
        }

        SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELobbyCreate, new OnEventDelegate(OnLobbyCreate), true);
        SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELobbySearch, new OnEventDelegate(OnSearchResult), true);
        SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EUIReset, new OnEventDelegate(OnUIReset), true);
        // An ELeaveRoomOp event with no payload is sent each time the panel is shown.
        SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELeaveRoomOp, null);

        // Labels and icons pair by index: Button_Exit with ButtonB and Button_Select with ButtonA.
        hint.SetHint(new string[] { "Button_Exit", "Button_Select" }, new JoystickIcon[] { JoystickIcon.ButtonB, JoystickIcon.ButtonA });

        backButton.display = true;

        GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_Access);
        // Sets online co-op mode while the panel is up; HideOnlinePanel sets it back to NONE.
        Game.Instance.CurrentGameMode = Game.GameMode.ONLINE_COOP;
        PS5Manager.PremiumZone = false;
    }

    /// <summary>
    /// Removes the three handlers that InitShowMenu registered, so each show and hide pairs one
    /// registration with one removal.
    /// </summary>
    public override void ExitHideMenu()
    {
        base.ExitHideMenu();

        SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELobbyCreate, new OnEventDelegate(OnLobbyCreate));
        SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELobbySearch, new OnEventDelegate(OnSearchResult));
        SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.EUIReset, new OnEventDelegate(OnUIReset));
    }

    /// <summary>
    /// Any UI reset event while registered closes this panel and returns to the main panel.
    /// </summary>
    void OnUIReset(object ev)
    {
        HideOnlinePanel();
    }

    /// <summary>
    /// Resets focus and contents so the next showing starts on the buttons with an empty room list.
    /// </summary>
    void OnDisable()
    {
        selectedList = false;
        roomsList.SetUnSelected();
        roomsList.ClearRoomsList();

    }

    /// <summary>
    /// Input is handled here only if the Facebook menu node exists and all six listed popups are
    /// found and hidden. If any popup is missing or visible, control falls through to the base
    /// class. Returns true when this panel consumed the input.
    /// </summary>
    protected override bool FireInputEvent()
    {
        var ternimalmenu = GameMenuManager.GetInstance().GetUINode(GameMenuType.Game_Menu_Facebook);
        if (ternimalmenu != null)
        {
            var popUpRoomId = ternimalmenu.GetChildNodeByChildType(ChildMenuType.ChildMenu_PopUp_RoomId) as PopupRoomIdDialogNode;
            var popUpAccess = ternimalmenu.GetChildNodeByChildType(ChildMenuType.ChildMenu_Access) as PopupAccessChildNode;
            var levelMode = ternimalmenu.GetChildNodeByChildType(ChildMenuType.ChildMenu_LevelList_PlayMode) as LevelListPlayModeChildNode;
            var popUpSocial = ternimalmenu.GetChildNodeByChildType(ChildMenuType.ChildMenu_SocialPopup) as SocialPanelUINode;
            var friendList = ternimalmenu.GetChildNodeByChildType(ChildMenuType.ChildMenu_FriendList) as FriendList;
            var popRegion = ternimalmenu.GetChildNodeByChildType(ChildMenuType.ChildMenu_RegionPanel) as RegionPanel;


            if (popUpRoomId != null && popUpRoomId.IsVisible() == false
                    && popUpAccess != null && popUpAccess.IsVisible() == false
                    && levelMode != null && levelMode.IsVisible() == false
                    && popUpSocial != null && popUpSocial.IsVisible() == false
                    && friendList != null && friendList.IsVisible() == false
                    && popRegion != null && popRegion.IsVisible() == false)
            {
                // An empty list always sends focus back to the buttons, even when the list was
                // focused before.
                if (!roomsList.NotEmpty())
                {
                    selectedList = false;
                }
                // Left moves focus into the list, but only if it has rooms. Right always returns
                // focus to the buttons and also moves the button selection up by one.
                if (BipedInputControl.isLeft)
                {
                    if (roomsList.NotEmpty())
                    {
                        roomsList.SetSelected();
                        selectedList = true;
                    }
                }
                else if (BipedInputControl.isRight)
                {
                    roomsList.SetUnSelected();
                    selectedList = false;
                    btnGroup.SelectUp();
                }

                // With the list focused, HandleListInput's result is returned as is, so an
                // unrecognised input returns false without reaching the base class.
                if (selectedList)
                {
                    return HandleListInput();
                }
                else
                {
                    // Up and down only move the button selection and do not return, so they still
                    // fall through to base.FireInputEvent.
                    if (BipedInputControl.isUp)
                    {
                        btnGroup.SelectUp();
                    }
                    else if (BipedInputControl.isDown)
                    {
                        btnGroup.SelectDown();
                    }


                    else if (BipedInputControl.isSubmit)
                    {
                        HandleButtons();
                        return true;
                    }
                    else if (BipedInputControl.isCancel)
                    {
                        // Cancel on the buttons plays the cancel sound and leaves the lobby for
                        // the main panel.
                        MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Cancel", gameObject);
                        HideOnlinePanel();
                        return true;
                    }
                }
            }
        }

        return base.FireInputEvent();
    }

    /// <summary>
    /// Up and down move within the room list, submit activates the selected room entry, and cancel
    /// hands focus back to the buttons without closing the panel. Each of these returns true; any
    /// other input returns false.
    /// </summary>
    bool HandleListInput()
    {
        if (BipedInputControl.isUp)
        {
            roomsList.SelectUp();
            return true;
        }
        else if (BipedInputControl.isDown)
        {
            roomsList.SelectDown();
            return true;
        }
        else if (BipedInputControl.isSubmit)
        {
            roomsList.HandleButtons();
            return true;
        }
        else if (BipedInputControl.isCancel)
        {
            selectedList = false;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Maps button indices to actions: 0 searches by room id, 1 opens the access options, and 2 and
    /// 3 both open the region panel. Any other index is only logged, and nothing happens when no
    /// ButtonGroup was found.
    /// </summary>
    void HandleButtons()
    {
        if (btnGroup != null)
        {
            switch (btnGroup.selectNum)
            {
                case 0:
                    SearchOLGameRoom();
                    break;
                case 1:
                    PopupAccessOptionPanel();
                    break;
                case 2:
                    OpenRegionPanel();
                    break;
                case 3:
                    OpenRegionPanel();
                    break;
                default:
                    Debug.Log("Button " + btnGroup.selectNum);
                    break;
            }
        }
    }

    /// <summary>
    /// Plays the confirm sound and shows the social popup child menu.
    /// </summary>
    void OpenBlockedUsersPanel()
    {
        MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", gameObject);
        GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_SocialPopup);
    }

    /// <summary>
    /// The room list is cleared before the region panel opens.
    /// </summary>
    void OpenRegionPanel()
    {
        MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", gameObject);
        roomsList.ClearRoomsList();
        GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_RegionPanel);
    }

    void PopupAccessOptionPanel()
    {
        MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", gameObject);
        GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_Access);
    }

    /// <summary>
    /// Hides this panel, shows the main Facebook panel, and resets the game mode that InitShowMenu
    /// set to ONLINE_COOP.
    /// </summary>
    void HideOnlinePanel()
    {
        GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_NewLobbyModePanel);
        GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_FaceBook_Main_Panel);
        Game.Instance.CurrentGameMode = Game.GameMode.NONE;
    }

    /// <summary>
    /// Shows the room-id popup first, then looks it up to attach the confirm and cancel callbacks
    /// and to clear its title.
    /// </summary>
    void SearchOLGameRoom()
    {
        MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", gameObject);

        GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_PopUp_RoomId);

        var ternimalmenu = GameMenuManager.GetInstance().GetUINode(GameMenuType.Game_Menu_Facebook);
        if (ternimalmenu != null)
        {
            var popUpRoomId = ternimalmenu.GetChildNodeByChildType(ChildMenuType.ChildMenu_PopUp_RoomId) as PopupRoomIdDialogNode;
            popUpRoomId.SetPopupComfirmRoomidCallBack(OnSearchRoom);
            popUpRoomId.SetPopupCancelRoomidCallBack(OnCancelOLGame);
            popUpRoomId.SetTitleText("");
        }
    }

    /// <summary>
    /// Set while a search is pending, so repeated confirms are ignored. OnSearchResult and
    /// InitShowMenu clear it.
    /// </summary>
    bool inSearching = false;
    void OnSearchRoom()
    {
        Debug.Log("#### " + GetType().Name + " ::On SearchRoom is seraching " + inSearching);
        if (inSearching == true)
            return;

        // The room id is read from the popup's input field through GameMenuManager.
        string inputRoomId = GameMenuManager.GetInstance().GetPopUpInputFieldText();

        // A null or empty id starts no search and shows the cannot-find message instead.
        if (!string.IsNullOrEmpty(inputRoomId))
        {
            inSearching = true;
            GameUIBaseNode terminalmenu = GameMenuManager.GetInstance().GetUINode(GameMenuType.Game_Menu_Facebook);
            if (terminalmenu != null)
            {
                GameUIChildNode levelInfo = terminalmenu.GetChildNodeByChildType(ChildMenuType.ChildMenu_LevelList_PlayMode);
                // The search is sent only when the level-list play-mode child node exists.
                if (levelInfo != null && levelInfo.gameObject != null)
                {
                    SimpleSingleton<LobbySystem>.Instance.SearchRoom(inputRoomId, false);
                }
                if (btnGroup != null)
                {
                    // The button selection is reset to index 1, the access options button in
                    // HandleButtons, and redrawn.
                    btnGroup.selectNum = 1;
                    btnGroup.Refresh();
                }
                // A searching message is shown in the popup until OnSearchResult replaces it.
                SetPopupRoomIdTitleText(SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Connect_Searching_Room"));
            }
        }
        else
        {
            SetPopupRoomIdTitleText(SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Connect_Cannot_Find"));
        }
    }

    /// <summary>
    /// Sets the button selection to index 1 and closes the room-id popup.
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
    /// Clears inSearching before reading the result, so a new search is allowed after any outcome.
    /// SearchSucc joins the returned room id. Blocked opens a dialog, and every other listed result
    /// writes its localized message into the room-id popup. A result value not listed here leaves
    /// the popup as it was.
    /// </summary>
    private void OnSearchResult(object evt)
    {
        inSearching = false;

        LobbyRoomSearchResult searchResult = evt as LobbyRoomSearchResult;
        if (searchResult.ret_ == SearchRet.SearchSucc)
        {
            SimpleSingleton<LobbySystem>.Instance.JoinRoom(searchResult.roomID, false);
        }
        else if (searchResult.ret_ == SearchRet.DiffRegion)
        {
            SetPopupRoomIdTitleText(SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Online_Wrong_Area"));
        }
        else if (searchResult.ret_ == SearchRet.FriendOnly)
        {
            SetPopupRoomIdTitleText(SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Room_Not_Available"));
        }
        else if (searchResult.ret_ == SearchRet.Blocked)
        {
            string title = SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("CantPlayWithThisUser");

            // The action and label arrays pair by index, so the single Yes button runs
            // HideOnlinePanel. The icon array has one element holding the enum's default value.
            GameMenuManager.GetInstance().Popup(PopupType.Dialog, "", title, new System.Action[] { HideOnlinePanel }, new string[] { "Button_Yes" }, new JoystickIcon[1]);
        }

        else if (searchResult.ret_ == SearchRet.NoSlot)
        {
            SetPopupRoomIdTitleText(SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Room_Full"));
        }
        else if (searchResult.ret_ == SearchRet.NotFound)
        {
            SetPopupRoomIdTitleText(SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Connect_Cannot_Find"));
        }
        else if (searchResult.ret_ == SearchRet.VersionMatchFail)
        {
            SetPopupRoomIdTitleText(SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Connect_Check_Version"));
        }
    }

    /// <summary>
    /// Passes the create result to the access popup if it exists. On k_EResultOK it stores Seq as
    /// the online room id, hides the access, online-mode, region and waiting panels, and shows the
    /// 1-player slot only when GameRoomInfo holds at least one creature. It then hides the 2-player
    /// slot and shows the level list and add-player menus. On any other result it shows a failure
    /// title and sets the stored room id to an empty string.
    /// </summary>
    void OnLobbyCreate(object ev)
    {
        Debug.Log("<color=yellow>OnLobbyCreate</color>");
        var response = ev as LobbyRoomCreateEvent;
        GameUIBaseNode mainMenu = GameMenuManager.GetInstance().GetUINode(GameMenuType.Game_Menu_Facebook);
        PopupAccessChildNode popAccess = null;
        if (mainMenu)
        {
            popAccess = mainMenu.GetChildNodeByChildType(ChildMenuType.ChildMenu_Access) as PopupAccessChildNode;
            if (popAccess)
            {
                popAccess.SetCreateStatus(response.response == CreateResponse.k_EResultOK);
            }
        }

        if (response.response == CreateResponse.k_EResultOK)
        {
            GameUIDataUtil.GetInstance().SetOnlineRoomId(response.Seq);

            GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_Access);
            GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_OnlineModePanel);
            GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_RegionPanel);
            GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_PlayerWaiting);

            // For example, one entry in creatureInfos shows the 1-player menu, while zero entries
            // hide it.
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
        }
        else
        {
            if (popAccess)
            {
                popAccess.SetTitleText(SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Online_Create_Failed"));
            }
            GameUIDataUtil.GetInstance().SetOnlineRoomId("");
        }
    }

    /// <summary>
    /// Used for every status message. It makes sure the popup is visible, re-binds the confirm and
    /// cancel callbacks to this panel, then sets the title, so a message still appears if the popup
    /// had been closed.
    /// </summary>
    void SetPopupRoomIdTitleText(string titleText)
    {
        GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_PopUp_RoomId);

        var ternimalmenu = GameMenuManager.GetInstance().GetUINode(GameMenuType.Game_Menu_Facebook);
        if (ternimalmenu != null)
        {
            var popUpRoomId = ternimalmenu.GetChildNodeByChildType(ChildMenuType.ChildMenu_PopUp_RoomId) as PopupRoomIdDialogNode;
            if (popUpRoomId != null)
            {
                popUpRoomId.SetPopupComfirmRoomidCallBack(OnSearchRoom);
                popUpRoomId.SetPopupCancelRoomidCallBack(OnCancelOLGame);
                popUpRoomId.SetTitleText(titleText);
            }
        }
    }
}
