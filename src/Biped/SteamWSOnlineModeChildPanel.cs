/*
 * Drives the workshop browser's online-mode panel, where the player either creates an online room
 * or searches for one by id. Showing the panel subscribes to the lobby-create and lobby-search
 * events and sends a leave-room event, and hiding it removes both handlers. Joystick input moves a
 * button group. Submit opens the access popup for create or the room-id popup for search.
 * Confirming that popup asks LobbySystem to search, and the result event either joins the room or
 * shows a localized reason. A create event stores the room id and switches the visible child menus
 * by player count.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Biped
{
    public class SteamWSOnlineModeChildPanel : GameUIChildNode
    {
        public JoystickHint hint;
        public MouseButton backButton;
        public MouseButton okButton;
        /// <summary>
        /// Fetched from this GameObject on the first show and reused after that. Every use checks
        /// it for null, because the component may be absent.
        /// </summary>
        private ButtonGroup btnGroup;

        public override ChildMenuType menuType
        {
            get { return ChildMenuType.ChildMenu_OnlineModePanel; }
        }

        public override void InitShowMenu()
        {
            base.InitShowMenu();
            // Cleared on every show, so a search still pending when the panel was last hidden does
            // not block new searches.
            inSearching = false;
            if (btnGroup == null)
            {
                btnGroup = GetComponent<ButtonGroup>();
            }

            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELobbyCreate, OnLobbyCreate, true);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELobbySearch, OnSearchResult, true);
            // Sent with no payload each time the panel opens, before the player picks create or
            // search.
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELeaveRoomOp, null);
            // Labels and icons pair up by index, B with exit and A with select. These match the
            // cancel and submit handling in FireInputEvent.
            hint.SetHint(new [] {"Button_Exit","Button_Select"}, new[] {JoystickIcon.ButtonB, JoystickIcon.ButtonA});
            backButton.display = true;
        }

        public override void ExitHideMenu()
        {
            base.ExitHideMenu();

            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELobbyCreate, OnLobbyCreate);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELobbySearch, OnSearchResult);
        }

        /// <summary>
        /// Handles input only while both the room-id popup and the access popup exist and are
        /// hidden. This keeps navigation from acting behind an open popup. If either node is
        /// missing or of another type, every input goes to the base handler.
        /// </summary>
        protected override bool FireInputEvent()
        {
            GameUIBaseNode uiNode = GameMenuManager.GetInstance().GetUINode(GameMenuType.Game_Menu_WorkshopBrowser);

            if (uiNode != null)
            {
                var rnode = uiNode.GetChildNodeByChildType(ChildMenuType.ChildMenu_WorkshopPopUp_RoomId) as
                    SteamWorkshopPopupRoomIdDialogNode;
                var anode = uiNode.GetChildNodeByChildType(ChildMenuType.ChildMenu_Access) as
                    SteamWorkshopPopupAccessChildNode;
                if (rnode != null && rnode.IsVisible() == false && anode != null && anode.IsVisible() == false)
                {
                    if (btnGroup != null)
                    {
                        // Up and down only move the selection and do not return, so
                        // base.FireInputEvent still runs after them. Submit and cancel consume the
                        // input by returning true.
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
                            MonoSingleton<SoundManager>.GetInstance().
                                PlaySoundEffect("Play_UI_Cancel", gameObject);
                            HideOnlinePanel();
                            return true;
                        }
                    }               
                }
            }
            return base.FireInputEvent();
        }

        /// <summary>
        /// The selected index decides the action: 0 is create and 1 is search. Any other index does
        /// nothing.
        /// </summary>
        void HandleButtons()
        {
            if (btnGroup != null)
            {
                switch (btnGroup.selectNum)
                {
                    case 0: //create
                        PopupAccessOptionPanel();
                        break;
                    case 1: //search
                        SearchOLGameRoom();
                        break;
                }
            }
        }

        void PopupAccessOptionPanel()
        {
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", gameObject);
            GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser,
                ChildMenuType.ChildMenu_Access);
        }

        /// <summary>
        /// Leaves the online flow by hiding the play-mode list and this panel, then showing the
        /// browser and the game-mode selection again.
        /// </summary>
        void HideOnlinePanel()
        {
            GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser,
                ChildMenuType.ChildMenu_WorkshopLevelList_PlayMode);
            GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser,
                ChildMenuType.ChildMenu_OnlineModePanel);
            GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser,
                ChildMenuType.ChildMenu_WorkshopBrowser);
            GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser,
                ChildMenuType.ChildMenu_WorkshopGameModeSelection);
        }

        /// <summary>
        /// Shows the room-id popup before looking it up, then wires its confirm and cancel buttons
        /// to this panel. The title is cleared so no old search message remains.
        /// </summary>
        void SearchOLGameRoom()
        {
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", gameObject);
            GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser,
                ChildMenuType.ChildMenu_WorkshopPopUp_RoomId);
            GameUIBaseNode uiNode = GameMenuManager.GetInstance().GetUINode(GameMenuType.Game_Menu_WorkshopBrowser);

            if (uiNode != null)
            {
                var roomIdNode = uiNode.GetChildNodeByChildType(ChildMenuType.ChildMenu_WorkshopPopUp_RoomId) as
                    SteamWorkshopPopupRoomIdDialogNode;
                roomIdNode.SetPopupComfirmRoomidCallBack(OnSearchRoom);
                roomIdNode.SetPopupCancelRoomidCallBack(OnCancelOLGame);
                roomIdNode.SetTitleText("");
            }
        }

        /// <summary>
        /// Confirm callback of the room-id popup. It reads the browser's popup input text. Empty or
        /// null text shows the cannot-find message and starts no search.
        /// </summary>
        private void OnSearchRoom()
        {
            if (inSearching == true)
            {
                return;
            }
            var search_string = GameMenuManager.GetInstance().BrowserGetPopUpInputFieldText();
            if (string.IsNullOrEmpty(search_string) == false)
            {
                // Set before the lookups below and cleared only by OnSearchResult or the next
                // InitShowMenu. Repeated confirms are ignored until then.
                inSearching = true;
                var uiNode = GameMenuManager.GetInstance().GetUINode(GameMenuType.Game_Menu_WorkshopBrowser);
                if (uiNode != null)
                {
                    var rnode = uiNode.GetChildNodeByChildType(ChildMenuType.ChildMenu_WorkshopLevelList_PlayMode);
                    // The search request goes to LobbySystem only when the play-mode list child
                    // node exists.
                    if (rnode != null && rnode.gameObject != null)
                    {
                        SimpleSingleton<LobbySystem>.Instance.SearchRoom(search_string, true);
                    }

                    if (btnGroup != null)
                    {
                        // Selection is kept on the search button (index 1), so focus stays on
                        // search when the popup closes.
                        btnGroup.selectNum = 1;
                        btnGroup.Refresh();
                    }

                    // Shows a searching message until the search event answers.
                    SetPopupRoomIdTitleText(
                        SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Connect_Searching_Room"));
                }
            }
            else
            {
                SetPopupRoomIdTitleText(
                    SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Connect_Cannot_Find"));
            }
            
        }
        /// <summary>
        /// Cancel callback of the room-id popup. It keeps the search button selected and hides the
        /// popup.
        /// </summary>
        private void OnCancelOLGame()
        {
            if (btnGroup != null)
            {
                btnGroup.selectNum = 1;
                btnGroup.Refresh();
            }

            GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser,
                ChildMenuType.ChildMenu_WorkshopPopUp_RoomId);
        }

        protected override void UpdateMenu()
        {
            base.UpdateMenu();
        }

        /// <summary>
        /// True from a confirmed non-empty search until its result event arrives.
        /// </summary>
        private bool inSearching = false;

        private void OnSearchResult(object evt)
        {
            // Cleared before anything else, so any result, success or failure, allows a new
            // search.
            inSearching = false;

            var retEvent = evt as LobbyRoomSearchResult;
            if (retEvent.ret_ == SearchRet.SearchSucc)
            {
                // On success the found roomID is joined straight away, and the popup text is left
                // as it is.
                SimpleSingleton<LobbySystem>.Instance.JoinRoom(retEvent.roomID, false);
            }
            else
            {
                // The title is cleared first, so a result code without a case below leaves the
                // popup with an empty title.
                SetPopupRoomIdTitleText("");
                switch (retEvent.ret_)
                {
                    case SearchRet.DiffRegion:
                        SetPopupRoomIdTitleText(
                            SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Online_Wrong_Area"));
                        break;
                    
                    case SearchRet.NoSlot:
                        SetPopupRoomIdTitleText(
                            SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Room_Full"));
                        break;
                    case SearchRet.FriendOnly:
                        SetPopupRoomIdTitleText(
                            SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Room_Not_Available"));
                        break;
                    case SearchRet.NotFound:
                        SetPopupRoomIdTitleText(
                            SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Connect_Cannot_Find"));
                        break;
                    case SearchRet.VersionMatchFail:
                        SetPopupRoomIdTitleText(
                            SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Connect_Check_Version"));
                        break;

                }
            }
        }

        /// <summary>
        /// Handles the lobby-create event. The outcome is first reported to the access popup when
        /// it exists. On success, evt.Seq is stored as the online room id, and the access,
        /// online-mode and player-waiting menus are hidden. On failure, the access popup shows a
        /// failure title and an empty room id is stored.
        /// </summary>
        private void OnLobbyCreate(object ev)
        {
            Debug.Log("steam workshop OnLobbyCreate");
            var evt = ev as LobbyRoomCreateEvent;
            var uiNode = GameMenuManager.GetInstance().GetUINode(GameMenuType.Game_Menu_WorkshopBrowser);
            SteamWorkshopPopupAccessChildNode anode = null;
            if (uiNode)
            {
                anode = uiNode.GetChildNodeByChildType(ChildMenuType.ChildMenu_Access) as SteamWorkshopPopupAccessChildNode;
                if (anode)
                {
                    anode.SetCreateStatus(evt.response == CreateResponse.k_EResultOK);
                }

            }
            if (evt.response == CreateResponse.k_EResultOK)
            {
                GameUIDataUtil.GetInstance().SetOnlineRoomId(evt.Seq);
                GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser, ChildMenuType.ChildMenu_Access);
                GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser, ChildMenuType.ChildMenu_OnlineModePanel);
                GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser, ChildMenuType.ChildMenu_PlayerWaiting);
                // The player count picks the layout. With 1 player, the 1Player slot and AddPlayer
                // are shown and 2Player is hidden. With 2 players, both slots are shown and
                // AddPlayer is hidden. Any other count leaves only the menus hidden above.
                if (SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count == 1)
                {
                    GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser, ChildMenuType.ChildMenu_WorkshopLevelList_PlayMode);
                    // The ok button is turned off in both layouts.
                    okButton.gameObject.SetActive(false);
                    GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser, ChildMenuType.ChildMenu_1Player);
                    GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser, ChildMenuType.ChildMenu_2Player);
                    GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser, ChildMenuType.ChildMenu_AddPlayer);
                }
                else if (SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count == 2)
                {
                    GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser, ChildMenuType.ChildMenu_WorkshopLevelList_PlayMode);
                    okButton.gameObject.SetActive(false);
                    GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser, ChildMenuType.ChildMenu_1Player);
                    GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser, ChildMenuType.ChildMenu_2Player);
                    GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser, ChildMenuType.ChildMenu_AddPlayer);
                }

                Debug.Log("Successfully");
            }
            else
            {
                if (anode)
                {
                    anode.SetTitleText(SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Online_Create_Failed"));
                }

                GameUIDataUtil.GetInstance().SetOnlineRoomId("");
            }
        }

        /// <summary>
        /// Shows the room-id popup before setting its title, so every message here, including
        /// failed-search reasons, also makes the popup visible. Missing nodes are skipped without
        /// error.
        /// </summary>
        void SetPopupRoomIdTitleText(string titleText)
        {
            GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser,
               ChildMenuType.ChildMenu_WorkshopPopUp_RoomId);
            GameUIBaseNode uiNode = GameMenuManager.GetInstance().GetUINode(GameMenuType.Game_Menu_WorkshopBrowser);

            if (uiNode != null)
            {
                var roomIdNode = uiNode.GetChildNodeByChildType(ChildMenuType.ChildMenu_WorkshopPopUp_RoomId) as
                    SteamWorkshopPopupRoomIdDialogNode;
                if (roomIdNode != null)
                {
                    roomIdNode.SetTitleText(titleText);
                }
            }
        }

    }
}
