/*
 * Drives the in-game pause menu. It switches between a main panel, a confirmation panel, a
 * load-save-point panel and the block and report popups, and routes controller input to whichever
 * panel is visible. _confirmType records which action the confirmation panel stands for, and
 * OnClickConfirmExit acts on it. HandleDataSettingEvent stores a chosen level and save point
 * before opening that panel. SyncMenu lets the side with authority publish its selections through
 * GlobalSyncUI while the other side mirrors them behind inSyncMask. InitShowMenu and DisposeMenu
 * set and clear the shared pause flags, and on a client they publish a GAME_PAUSE_BY_CLIENT player
 * property.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

using Photon.Realtime;
using Biped.Multiplayer.Photon;
using ExitGames.Client.Photon;

namespace Biped
{
    /// <summary>
    /// 暂停菜单
    /// </summary>
    public class PauseLevelUINode : GameUIBaseNode
    {
        /// <summary>
        /// Action the confirmation panel will perform. SyncMenu writes its integer value to
        /// GlobalSyncUI.PauseConfirmType and the mirroring side casts it back, so the numeric
        /// values are part of what is synced.
        /// </summary>
        private enum EConfirmType
        {
            NONE = 0,
            BACK_MAIN_MENU = 1,
            BACK_TO_LOBBY = 2,
            RELOAD_LEVEL = 3,
        }

        /// <summary>
        /// Reset to NONE whenever the main panel is shown again. OpenConfirmPanel returns early
        /// when asked for the type already set, so a stale value would stop that panel from
        /// reopening.
        /// </summary>
        private EConfirmType _confirmType = EConfirmType.NONE;

        /// <summary>
        /// Activated on the side without authority in SyncMenu; hidden on the side with authority
        /// and whenever InitShowMenu runs.
        /// </summary>
        public GameObject inSyncMask;
        /// <summary>
        /// Joystick hint that SyncMenu shows only on the side with authority.
        /// </summary>
        public JoystickHint hint;

        /// <summary>
        /// Hidden for clients in InitShowMenu, which is why the client's main-panel indices in
        /// FireInputEvent skip the save-point entry.
        /// </summary>
        public GameObject buttonLoadSavePoint;
        /// <summary>
        /// Deactivated by InitShowMenu each time the menu opens.
        /// </summary>
        public GameObject buttonBlockPlayer;

        /// <summary>
        /// Set by BlockPlatformFriend. OnBlockConfirmed kicks when this is null and otherwise
        /// chooses its action by master-client status.
        /// </summary>
        private Player blockedUser;
        /// <summary>
        /// Last GlobalSyncUI.LoadSaveOpen value seen by the mirroring side, so the load-save panel
        /// is switched in only when that flag changes from false to true.
        /// </summary>
        private bool lastLoadSavePoint;

        public override GameMenuType menuType
        {
            get { return GameMenuType.Game_Menu_Gaming_Pause; }
        }

        /// <summary>
        /// Level and save point picked in the load-save panel, with -1 meaning none.
        /// OnClickConfirmExit loads only when both are 0 or more, and resets both to -1 afterwards.
        /// </summary>
        private int nReloadLv = -1;
        private int nSvpoint = -1;

        /// <summary>
        /// Handles one input per call in the order cancel, submit, up, down, and returns true once
        /// the input is consumed; anything else falls through to the base class. Main-panel submit
        /// indices depend on Game.isClient: a non-client has continue, exit, save point and block
        /// (0 to 3), while a client has continue, exit and block (0 to 2).
        /// </summary>
        protected override bool FireInputEvent()
        {
            if (BipedInputControl.isCancel)
            {
                // Cancel during a confirmation returns to the main panel, even for RELOAD_LEVEL,
                // unlike OnClickConfirmCancel. Cancel on the main panel leaves the pause menu by
                // setting the gaming idle node state.
                if (_confirmType != EConfirmType.NONE)
                {
                    ShowChildNodeByChildType(ChildMenuType.ChildMenu_Pause_MainPanel);
                    HideChildNodeByChildType(ChildMenuType.ChildMenu_Pause_ComfirmPanel);
                    _confirmType = EConfirmType.NONE;
                }
                else
                {
                    GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_Gaming_Idle, true);
                }
                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Cancel", this.gameObject);
                return true;
            }

            if (BipedInputControl.isSubmit)
            {
                GameUIChildNode uiNode = null;
                // The main panel is checked first and its branch always returns, so the confirm
                // panel is only considered when the main panel is hidden.
                if (GetChildNodeByChildType(ChildMenuType.ChildMenu_Pause_MainPanel).IsVisible())
                {
                    uiNode = GetChildNodeByChildType(ChildMenuType.ChildMenu_Pause_MainPanel);

                    if (uiNode)
                    {
                        int selectNum = uiNode.GetComponent<ButtonGroup>().selectNum;

                        // 0 -- continue
                        if (selectNum == 0)
                        {
                            OnBtnContinue();
                        }

                        // 1 -- exit
                        if (selectNum == 1)
                        {
                            OnBtnMainMenu();
                        }

                        if (!Game.isClient)
                        {
                            // 2 -- 保存点重玩
                            if (selectNum == 2)
                            {
                                OnClickStartFromLastSavePoint();
                            }
                            // 3 -- 玩家屏蔽
                            if (selectNum == 3)
                            {
                                BlockOtherPlayer();
                            }

                        }
                        else
                        {
                            // 2 -- 屏蔽
                            if (selectNum == 2)
                            {
                                BlockOtherPlayer();
                            }
                        }
                        // The confirm sound plays for any main-panel index, including indices that
                        // trigger no action.
                        MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", this.gameObject);
                    }
                    return true;
                }

                if (GetChildNodeByChildType(ChildMenuType.ChildMenu_Pause_ComfirmPanel).IsVisible())
                {
                    uiNode = GetChildNodeByChildType(ChildMenuType.ChildMenu_Pause_ComfirmPanel);
                    if (uiNode)
                    {
                        int selectNum = uiNode.GetComponent<ButtonGroup>().selectNum;
                        // Index 0 confirms and index 1 cancels. Any other index does nothing but
                        // still consumes the input.
                        if (selectNum == 0)
                        {
                            OnClickConfirmExit();
                        }
                        else if (selectNum == 1)
                        {
                            OnClickConfirmCancel();
                        }
                    }
                    return true;
                }
            }

            if (BipedInputControl.isUp)
            {
                GameUIChildNode uiNode = null;
                if (GetChildNodeByChildType(ChildMenuType.ChildMenu_Pause_MainPanel).IsVisible())
                {
                    uiNode = GetChildNodeByChildType(ChildMenuType.ChildMenu_Pause_MainPanel);
                }

                // If both panels were visible, the confirm panel wins because it is checked
                // second.
                if (GetChildNodeByChildType(ChildMenuType.ChildMenu_Pause_ComfirmPanel).IsVisible())
                {
                    uiNode = GetChildNodeByChildType(ChildMenuType.ChildMenu_Pause_ComfirmPanel);
                }

                if (uiNode)
                {
                    uiNode.GetComponent<ButtonGroup>().SelectUp();
                }
                // Returns true even when neither panel is visible, so up input never reaches the
                // base handler while this menu is active.
                return true;
            }

            if (BipedInputControl.isDown)
            {
                GameUIChildNode uiNode = null;
                if (GetChildNodeByChildType(ChildMenuType.ChildMenu_Pause_MainPanel).IsVisible())
                {
                    uiNode = GetChildNodeByChildType(ChildMenuType.ChildMenu_Pause_MainPanel);
                }

                if (GetChildNodeByChildType(ChildMenuType.ChildMenu_Pause_ComfirmPanel).IsVisible())
                {
                    uiNode = GetChildNodeByChildType(ChildMenuType.ChildMenu_Pause_ComfirmPanel);
                }

                if (uiNode)
                {
                    uiNode.GetComponent<ButtonGroup>().SelectDown();
                }
                // Returns true even when neither panel is visible, so down input never reaches the
                // base handler while this menu is active.
                return true;
            }

            return base.FireInputEvent();
        }

        /// <summary>
        /// Swaps the pause panels for the block-user popup. The advanceClose2 case in
        /// HandleEventMessage reverses this.
        /// </summary>
        private void BlockOtherPlayer()
        {
            HideChildNodeByChildType(ChildMenuType.ChildMenu_Pause_LoadSavePoint);
            HideChildNodeByChildType(ChildMenuType.ChildMenu_Pause_MainPanel);
            ShowChildNodeByChildType(ChildMenuType.ChildMenu_BlockUserPopup);
        }

        /// <summary>
        /// Stores the player for OnBlockConfirmed. When the player's Platform property is PS, only
        /// the PS_ACCOUNT_ID property is logged; any other platform gets the block popup.
        /// </summary>
        private void BlockPlatformFriend(Player player)
        {
            Debug.Log("#BZ# :: PauseLevelUINode :: BlockPlatformFriend : " + player.NickName);
            blockedUser = player;
            if ((Platform)player.CustomProperties["Platform"] == Platform.PS)
            {
                string PS_ID = (string)player.CustomProperties["PS_ACCOUNT_ID"];
                Debug.Log("#BZ# :: PauseLevelUINode :: PS_ACCOUNT_ID is : " + PS_ID);
                if (!string.IsNullOrEmpty(PS_ID))
                {
                    Debug.Log("#BZ# :: PauseLevelUINode :: BlockOtherPlayer :: PS_ACCOUNT_ID: " + PS_ID);
                }
            }
            else
            {
                HideChildNodeByChildType(ChildMenuType.ChildMenu_Pause_LoadSavePoint);
                HideChildNodeByChildType(ChildMenuType.ChildMenu_Pause_MainPanel);
                ShowChildNodeByChildType(ChildMenuType.ChildMenu_BlockUserPopup);
            }
        }

        /// <summary>
        /// Installed as PS5WebAPI.OnNotificationEvent in InitShowMenu and cleared in
        /// ExitToMainMenu. The id argument is not read. With no blockedUser it calls KickPlayer
        /// with Kick.Game. Otherwise the master client calls KickPlayer, and any other player
        /// leaves the level.
        /// </summary>
        private void OnBlockConfirmed(string blockedUserOnlineId)
        {
            if (blockedUser == null)
            {
                Debug.Log("PauseLevelUINode :: OnBlockConfirmed");
                PhotonClient.Instance.KickPlayer(PS5WebAPI.Kick.Game);
            }
            else
            {
                Debug.Log("Blocked NickName : " + blockedUser.NickName);

                if (PhotonClient.Instance.Client.LocalPlayer.IsMasterClient)
                {
                    PhotonClient.Instance.KickPlayer(PS5WebAPI.Kick.Game);
                }
                else
                {
                    ExitToMainMenu();
                }
            }
        }

        /// <summary>
        /// Same panel swap as BlockOtherPlayer, but for the report popup, which the advanceClose
        /// case in HandleEventMessage hides.
        /// </summary>
        private void ReportOtherPlayer()
        {
            HideChildNodeByChildType(ChildMenuType.ChildMenu_Pause_LoadSavePoint);
            HideChildNodeByChildType(ChildMenuType.ChildMenu_Pause_MainPanel);
            ShowChildNodeByChildType(ChildMenuType.ChildMenu_ReportUserPopup);
        }

        protected override void UpdateMenu()
        {
            base.UpdateMenu();
        }

        /// <summary>
        /// The authority side writes the main selection, confirm selection, confirm type and
        /// load-save visibility into GlobalSyncUI, then hides the mask and shows the hint. The
        /// other side shows the mask, hides the hint and rebuilds its panels from those values.
        /// </summary>
        protected void SyncMenu()
        {
            if (Game.hasAuthority)
            {
                GameUIChildNode uiNode = GetChildNodeByChildType(ChildMenuType.ChildMenu_Pause_MainPanel);
                if (uiNode.IsVisible())
                {
                    // A selection is written only while its panel is visible, so the last synced
                    // value remains after that panel hides.
                    GlobalSyncUI.PauseMenuSelect = uiNode.GetComponent<ButtonGroup>().selectNum;
                }

                GameUIChildNode confirmNode = GetChildNodeByChildType(ChildMenuType.ChildMenu_Pause_ComfirmPanel);
                if (confirmNode.IsVisible())
                {
                    GlobalSyncUI.PauseConfirmSelect = confirmNode.GetComponent<ButtonGroup>().selectNum;
                }
                GlobalSyncUI.PauseConfirmType = (int)_confirmType;

                GlobalSyncUI.LoadSaveOpen = GetChildNodeByChildType(ChildMenuType.ChildMenu_Pause_LoadSavePoint).IsVisible();
                if (inSyncMask.gameObject.activeInHierarchy)
                {
                    inSyncMask.gameObject.SetActive(false);
                }

                if (!hint.gameObject.activeInHierarchy)
                {
                    hint.gameObject.SetActive(true);
                }
            }
            else
            {
                if (!inSyncMask.gameObject.activeInHierarchy)
                {
                    inSyncMask.gameObject.SetActive(true);
                }

                if (hint.gameObject.activeInHierarchy)
                {
                    hint.gameObject.SetActive(false);
                }

                if (GlobalSyncUI.LoadSaveOpen)
                {
                    // Acts only on a false-to-true change, so the panels are not reset on every
                    // call while the load-save panel stays open.
                    if (GlobalSyncUI.LoadSaveOpen != lastLoadSavePoint)
                    {
                        HideChildNodeByChildType(ChildMenuType.ChildMenu_Pause_MainPanel);
                        HideChildNodeByChildType(ChildMenuType.ChildMenu_Pause_ComfirmPanel);
                        ShowChildNodeByChildType(ChildMenuType.ChildMenu_Pause_LoadSavePoint);
                    }
                }
                else
                {
                    // Cast back from the integer written by the authority side.
                    EConfirmType confirmType = (EConfirmType)GlobalSyncUI.PauseConfirmType;
                    if (confirmType != EConfirmType.NONE)
                    {
                        // OpenConfirmPanel returns early when the type is unchanged, so repeated
                        // calls only resync the highlighted button.
                        OpenConfirmPanel(confirmType);
                        GetChildNodeByChildType(ChildMenuType.ChildMenu_Pause_ComfirmPanel).GetComponent<ButtonGroup>().SyncSelect(GlobalSyncUI.PauseConfirmSelect);
                    }
                    else
                    {
                        // Panels are switched only when the main panel is not already showing; the
                        // selection is resynced on every call.
                        if (!GetChildNodeByChildType(ChildMenuType.ChildMenu_Pause_MainPanel).IsVisible())
                        {
                            ShowChildNodeByChildType(ChildMenuType.ChildMenu_Pause_MainPanel);
                            HideChildNodeByChildType(ChildMenuType.ChildMenu_Pause_ComfirmPanel);
                            HideChildNodeByChildType(ChildMenuType.ChildMenu_Pause_LoadSavePoint);
                        }

                        GetChildNodeByChildType(ChildMenuType.ChildMenu_Pause_MainPanel).GetComponent<ButtonGroup>().SyncSelect(GlobalSyncUI.PauseMenuSelect);
                        _confirmType = EConfirmType.NONE;
                    }
                }

                lastLoadSavePoint = GlobalSyncUI.LoadSaveOpen;
            }
        }

        /// <summary>
        /// Resets the menu to the main panel with no pending confirmation. It clears the mirroring
        /// state, registers HandleEventMessage for button-down events and installs OnBlockConfirmed
        /// as the notification callback.
        /// </summary>
        public override void InitShowMenu()
        {
            base.InitShowMenu();

            buttonBlockPlayer.SetActive(false);
            buttonLoadSavePoint.gameObject.SetActive(!Game.isClient);

            ShowChildNodeByChildType(ChildMenuType.ChildMenu_Pause_MainPanel);
            HideChildNodeByChildType(ChildMenuType.ChildMenu_Pause_ComfirmPanel);
            HideChildNodeByChildType(ChildMenuType.ChildMenu_Pause_LoadSavePoint);

            int cliIndex = GameUIDataUtil.GetInstance().GetPausedByPlayerIndex();
            _confirmType = EConfirmType.NONE;
            lastLoadSavePoint = false;
            inSyncMask.gameObject.SetActive(false);

            RegisterMenuEvent(MenuEventType.Evt_Button_Down, HandleEventMessage);

            PS5WebAPI.OnNotificationEvent = OnBlockConfirmed;

            // The shared pause state is written only when ECS.Current exists and this side has
            // authority; the selection starts at the first item.
            if (ECS.Current != null)
            {
                if(Game.hasAuthority)
                {
                    GlobalSyncUI.PauseLevelOpen = true;
                    GlobalSyncUI.PauseMenuSelect = 0;
                }
            }

            // On a client, the paused flag is also published as a string custom property on the
            // local Photon player: "True" here and "False" in DisposeMenu.
            if (Game.isClient)
            {
                GlobalSyncUI.GamePausedByClient = true;

                Player player = PhotonClient.Instance.Client.LocalPlayer;
                // Returns without publishing when there is no local player. GamePausedByClient has
                // already been set by then.
                if (player == null)
                    return;
                Hashtable props = new Hashtable
                {
                    { "GAME_PAUSE_BY_CLIENT", GlobalSyncUI.GamePausedByClient.ToString() }
                };
                player.SetCustomProperties(props);
            }
        }

        /// <summary>
        /// Mirrors InitShowMenu: it hides the load-save panel, clears the shared pause state when
        /// this side has authority, and publishes the client pause flag as false.
        /// </summary>
        public override void DisposeMenu()
        {
            base.DisposeMenu();

            HideChildNodeByChildType(ChildMenuType.ChildMenu_Pause_LoadSavePoint);

            if (ECS.Current != null)
            {
                if (Game.hasAuthority)
                {
                    GlobalSyncUI.PauseLevelOpen = false;
                    GlobalSyncUI.PauseMenuSelect = 0;
                }
            }

            if(Game.isClient)
            {
                GlobalSyncUI.GamePausedByClient = false;

                Player player = PhotonClient.Instance.Client.LocalPlayer;
                if (player == null)
                    return;
                Hashtable props = new Hashtable
                {
                    { "GAME_PAUSE_BY_CLIENT", GlobalSyncUI.GamePausedByClient.ToString() }
                };
                player.SetCustomProperties(props);
            }
        }

        /// <summary>
        /// Pops the top node state from the menu manager to resume play.
        /// </summary>
        public void OnBtnContinue()
        {
            GameMenuManager.GetInstance().PopTopNodeState();
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", this.gameObject);
        }

        public void OnBtnReload()
        {
            GameUIDataUtil.GetInstance().ReLoadLevel();
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", this.gameObject);
        }

        /// <summary>
        /// The server confirms a return to the lobby and anyone else confirms a return to the main
        /// menu. Both confirmations end in ExitToMainMenu.
        /// </summary>
        public void OnBtnMainMenu()
        {
            if (Game.isServer)
            {
                OpenConfirmPanel(EConfirmType.BACK_TO_LOBBY);
            }
            else
            {
                OpenConfirmPanel(EConfirmType.BACK_MAIN_MENU);
            }
        }

        /// <summary>
        /// In a network game only the server opens the load-save panel, so the call does nothing on
        /// a non-server. Offline it always opens.
        /// </summary>
        public void OnClickStartFromLastSavePoint()
        {
            if(Game.isNetGame)
            {
                if(Game.isServer)
                {
                    HideChildNodeByChildType(ChildMenuType.ChildMenu_Pause_MainPanel);
                    ShowChildNodeByChildType(ChildMenuType.ChildMenu_Pause_LoadSavePoint);
                }
            }
            else
            {
                HideChildNodeByChildType(ChildMenuType.ChildMenu_Pause_MainPanel);
                ShowChildNodeByChildType(ChildMenuType.ChildMenu_Pause_LoadSavePoint);
            }
        }

        /// <summary>
        /// Cancelling a RELOAD_LEVEL confirmation drops the chosen level and save point and returns
        /// to the load-save panel. Any other cancel returns to the main panel.
        /// </summary>
        public void OnClickConfirmCancel()
        {
            if (_confirmType == EConfirmType.RELOAD_LEVEL)
            {
                nSvpoint = -1;
                nReloadLv = -1;
                HideChildNodeByChildType(ChildMenuType.ChildMenu_Pause_MainPanel);
                HideChildNodeByChildType(ChildMenuType.ChildMenu_Pause_ComfirmPanel);
                ShowChildNodeByChildType(ChildMenuType.ChildMenu_Pause_LoadSavePoint);
            }
            else
            {
                ShowChildNodeByChildType(ChildMenuType.ChildMenu_Pause_MainPanel);
                HideChildNodeByChildType(ChildMenuType.ChildMenu_Pause_ComfirmPanel);
                HideChildNodeByChildType(ChildMenuType.ChildMenu_Pause_LoadSavePoint);
            }

            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", this.gameObject);
            _confirmType = EConfirmType.NONE;
        }

        /// <summary>
        /// Returns early if the same type is already pending, so panels are not re-shown and the
        /// title is not reset. A type with no matching branch gets an empty title key.
        /// </summary>
        private void OpenConfirmPanel(EConfirmType confirmType)
        {
            if (confirmType == _confirmType)
                return;

            HideChildNodeByChildType(ChildMenuType.ChildMenu_Pause_LoadSavePoint);
            HideChildNodeByChildType(ChildMenuType.ChildMenu_Pause_MainPanel);
            ShowChildNodeByChildType(ChildMenuType.ChildMenu_Pause_ComfirmPanel);
            _confirmType = confirmType;

            PauseConfirmPanelNode titleNode = GetChildNodeByChildType(ChildMenuType.ChildMenu_Pause_ComfirmPanel) as PauseConfirmPanelNode;
            string titleTextKey = "";
            if (confirmType == EConfirmType.BACK_MAIN_MENU)
            {
                titleTextKey = "Pause_Confirm_MainMenu";
            }
            else if (confirmType == EConfirmType.RELOAD_LEVEL)
            {
                // A non-null rhythm mode selects the restart title; otherwise the load-last-save
                // title is used.
                if (GameUIDataUtil.GetInstance().GetRhythmMode() != null)
                {
                    titleTextKey = "Pause_Confirm_Restart";
                }
                else
                {
                    titleTextKey = "Pause_Confirm_LoadLast";
                }
            }
            else if (confirmType == EConfirmType.BACK_TO_LOBBY)
            {
                titleTextKey = "Pause_Confirm_Lobby";
            }

            titleNode.SetTitleTextKey(titleTextKey);
        }

        public void OnClickConfirmExit()
        {
            if (_confirmType == EConfirmType.BACK_MAIN_MENU)
            {
                ExitToMainMenu();
            }
            else if (_confirmType == EConfirmType.RELOAD_LEVEL)
            {
                HideChildNodeByChildType(ChildMenuType.ChildMenu_Pause_ComfirmPanel);
                HideChildNodeByChildType(ChildMenuType.ChildMenu_Pause_LoadSavePoint);

                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", this.gameObject, 2);
                // Example: with level 3 and save point 1, music stops, the save point loads and
                // the menu state switches to loading. If either value is still -1, the panels hide
                // and the state resets but nothing loads.
                if (nReloadLv >= 0 && nSvpoint >= 0)
                {
                    MonoSingleton<SoundManager>.GetInstance().StopLevelMusic();
                    GameUIDataUtil.GetInstance().LoadSavepoint((uint)nReloadLv, (uint)nSvpoint);
                    GameMenuManager.GetInstance().SetGameMenuState(GameMenuStateType.Game_MenuState_Loading);
                }

                nReloadLv = -1;
                nSvpoint = -1;
                _confirmType = EConfirmType.NONE;
            }
            else if (_confirmType == EConfirmType.BACK_TO_LOBBY)
            {
                ExitToMainMenu();
            }
        }

        /// <summary>
        /// Clears the block callback before sending ELeaveGameOp with LevelAbort, so
        /// OnBlockConfirmed is no longer invoked after this menu is left.
        /// </summary>
        private void ExitToMainMenu()
        {
            MonoSingleton<SoundManager>.GetInstance().StopLevelMusic();
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", this.gameObject, 2);
            PS5WebAPI.OnNotificationEvent = null;
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELeaveGameOp, ELeaveReason.LevelAbort);
        }

        /// <summary>
        /// nParam is the level and strParam is the save point as text. For example, nParam 2 and
        /// "4" give level 2 and save point 4. int.TryParse sets its output to 0 on failure, so
        /// unparsable text yields save point 0 rather than -1.
        /// </summary>
        public override void HandleDataSettingEvent(MenuEventType evtType, int nParam, string strParam)
        {
            int nSetting = -1;
            int.TryParse(strParam, out nSetting);

            nReloadLv = nParam;
            nSvpoint = nSetting;
            OpenConfirmPanel(EConfirmType.RELOAD_LEVEL);
        }

        /// <summary>
        /// nParam carries a SpecialActionType. Each of the three cases returns to the main panel
        /// with no pending confirmation; advanceClose also hides the report popup, and
        /// advanceClose2 also hides the block popup.
        /// </summary>
        public void HandleEventMessage(MenuEventType type, int nParam, string strParam)
        {
            if(nParam == (int)SpecialActionType.cancel)
            {
                ShowChildNodeByChildType(ChildMenuType.ChildMenu_Pause_MainPanel);
                HideChildNodeByChildType(ChildMenuType.ChildMenu_Pause_LoadSavePoint);
                HideChildNodeByChildType(ChildMenuType.ChildMenu_Pause_ComfirmPanel);
                _confirmType = EConfirmType.NONE;
            }

            if(nParam == (int)SpecialActionType.advanceClose)
            {
                ShowChildNodeByChildType(ChildMenuType.ChildMenu_Pause_MainPanel);
                HideChildNodeByChildType(ChildMenuType.ChildMenu_Pause_LoadSavePoint);
                HideChildNodeByChildType(ChildMenuType.ChildMenu_Pause_ComfirmPanel);
                HideChildNodeByChildType(ChildMenuType.ChildMenu_ReportUserPopup);
                _confirmType = EConfirmType.NONE;
            }

            if(nParam == (int)SpecialActionType.advanceClose2)
            {
                ShowChildNodeByChildType(ChildMenuType.ChildMenu_Pause_MainPanel);
                HideChildNodeByChildType(ChildMenuType.ChildMenu_Pause_LoadSavePoint);
                HideChildNodeByChildType(ChildMenuType.ChildMenu_Pause_ComfirmPanel);
                HideChildNodeByChildType(ChildMenuType.ChildMenu_BlockUserPopup);
                _confirmType = EConfirmType.NONE;
            }
        }
    }
}
