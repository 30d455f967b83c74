/*
 * Drives the play mode selection panel inside the Facebook menu, offering local co-op, online
 * co-op and single play through a ButtonGroup. Showing the panel resets the selection to the first
 * button, sets the joystick hint and clears the game mode. Submit maps the selected button to a
 * mode handler, which sets Game.CurrentGameMode and then either moves to the level list or swaps
 * to the online lobby panel. Cancel swaps back to the main Facebook panel.
 */
using Biped;
using Biped.Multiplayer.Photon;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

namespace Biped
{
    public class ModelSelectionPanelNode: GameUIChildNode
    {
        public override ChildMenuType menuType
        {
            get
            {
                return ChildMenuType.ChildMenu_ModeSelectionPanel;
            }
        }

        ButtonGroup btnGroup;
        public JoystickHint hint;
        public MouseButton backButton;

        // 防止快速点击在线创建房间
        private bool wait = false;
        /// <summary>
        /// While true, FireInputEvent consumes every input without acting on it; InitShowMenu
        /// resets it on each show.
        /// </summary>
        private bool _stopFireInput = false;

        public override void InitShowMenu()
        {
            this._stopFireInput = false;
            base.InitShowMenu();
            btnGroup = GetComponent<ButtonGroup>();
            if (btnGroup != null)
            {
                // Each show starts on the first button.
                btnGroup.selectNum = 0;
                btnGroup.MarkDirty();
                btnGroup.Refresh();
            }

            hint.gameObject.SetActive(true);
            hint.SetHint(new string[] { "Button_Exit", "Button_Select" }, new JoystickIcon[] { JoystickIcon.ButtonB, JoystickIcon.ButtonA });
            backButton.display = true;
            // The mode stays NONE until one of the handlers below sets it.
            MonoSingleton<Game>.Instance.CurrentGameMode = Game.GameMode.NONE;
        }

        /// <summary>
        /// Checks submit, then up, then down, then cancel, so only one acts per call. The first
        /// three return true; cancel hides the panel and still passes on to the base handler.
        /// </summary>
        protected override bool FireInputEvent()
        {
            if(_stopFireInput)
            {
                return true;
            }
            if (btnGroup != null)
            {
                int count = btnGroup.GetButtonsLength();
                if (BipedInputControl.isSubmit)
                {
                    HandleButtons();
                    return true;
                }
                else if (BipedInputControl.isUp)
                {
                    btnGroup.SelectUp();
                    return true;
                }
                else if (BipedInputControl.isDown)
                {
                    btnGroup.SelectDown();
                    return true;
                }
                else if (BipedInputControl.isCancel)
                {
                    HideModelSelectionPanelMenu();
                }
            }
            return base.FireInputEvent();
        }

        private void HandleButtons()
        {
            if (btnGroup != null)
            {
                // GetButtonIndex turns the selection slot into a button index: 0 is local co-op, 1
                // is online co-op and 2 is single play; any other value does nothing.
                int index = btnGroup.GetButtonIndex(btnGroup.selectNum);
                switch (index)
                {
                    case 0:
                        LocalCoop();
                        break;
                    case 1:
                        OnlineCoop();
                        break;
                    case 2:
                        SinglePlay();
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Both local handlers send ECreateLocalOp and switch the node state to the level list
        /// before EnterCoopMode or EnterSoloMode sets the mode and sends the level list event.
        /// </summary>
        private void LocalCoop()
        {
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", this.gameObject);

            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ECreateLocalOp, null);

            GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_LevelList);
            EnterCoopMode();
        }
        /// <summary>
        /// Sets the game mode and the level list player mode first, then sends the level list event
        /// with value 1; EnterSoloMode follows the same order with solo values.
        /// </summary>
        public void EnterCoopMode()
        {
            MonoSingleton<Game>.Instance.CurrentGameMode = Game.GameMode.LOCAL_COOP;
            GameMenuManager.GetInstance().SetPlayerMode(LevelListPlayMode.Level_Coop_Mode);
            GameMenuManager.GetInstance().SendMenuEvent(GameMenuType.Game_Menu_Level_List, MenuEventType.Evt_Button_Down, 1, "");
        }
        public void EnterSoloMode()
        {
            MonoSingleton<Game>.Instance.CurrentGameMode = Game.GameMode.SOLO;
            GameMenuManager.GetInstance().SetPlayerMode(LevelListPlayMode.Level_Solo_Mode);
            GameMenuManager.GetInstance().SendMenuEvent(GameMenuType.Game_Menu_Level_List, MenuEventType.Evt_Button_Down, 1, "");
        }

        /// <summary>
        /// Returns at once while wait is true. ONLINE_COOP is set before the connection checks, so
        /// the mode stays set even when the lobby is not shown. Logged in and connected opens the
        /// lobby; logged in but disconnected shows the reconnect popup; not logged in raises a
        /// sign-in failure notice.
        /// </summary>
        public void OnlineCoop()
        {
            Logger.LogInfo("OnlineCoop :: START :: wait : " + wait.ToString(), null);
            if (wait)
            {
                return;
            }

            MonoSingleton<Game>.Instance.CurrentGameMode = Game.GameMode.ONLINE_COOP;

            if (LobbySystem.GetInstance().IsLoggedIn())
            {
                if (PhotonClient.Instance.IsPeerConnected)
                {
                    ShowLobby();
                }
                else
                {
                    TryingReconnectPopup.Instance.Show();
                }
            }
            else
            {
                Debug.LogError($"OnlineCoop :: NOT LoggedIn");
                SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.EUINotify, new UINoitfyParam(UINotifyType.UI_LOBBY_SINGNIN_FAIL, null, null, null));
            }
        }

        /// <summary>
        /// Swaps this panel for the new lobby mode panel within the Facebook menu.
        /// </summary>
        private void ShowLobby()
        {
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", this.gameObject);
            GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_ModeSelectionPanel);
            GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_NewLobbyModePanel);
        }

        private void SinglePlay()
        {
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ECreateLocalOp, null);

            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", this.gameObject);
            GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_LevelList);
            EnterSoloMode();
        }

        /// <summary>
        /// Cancel path: returns from this panel to the Facebook main panel.
        /// </summary>
        private void HideModelSelectionPanelMenu()
        {
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Cancel", this.gameObject);
            GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_ModeSelectionPanel);
            GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_FaceBook_Main_Panel);
        }

        public override void ExitHideMenu()
        {
            base.ExitHideMenu();
        }
    }
}
