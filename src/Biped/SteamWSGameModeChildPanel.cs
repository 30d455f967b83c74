/*
 * Lets the player choose how to play a workshop level that the browser has handed over: local
 * co-op, online co-op or single play. FireInputEvent moves the selection in the button group, or
 * sends the chosen entry to HandleButtons. The local and single branches point Level at the item's
 * text file in its install folder and read its metadata. They then set the selected level and
 * scene, show the loading screen, and send create-room, change-level and start-game events in that
 * order before switching the menu state and player mode. The online branch needs a lobby login; it
 * only prepares the level and swaps to the online panel. ItemArgs must be set before any option is
 * submitted.
 */
namespace Biped
{
    using System;
    using System.IO;
    using UnityEngine;

    public class SteamWSGameModeChildPanel : GameUIChildNode
    {
        public override ChildMenuType menuType
        {
            get { return ChildMenuType.ChildMenu_WorkshopGameModeSelection; }
        }

        /// <summary>
        /// Set by the workshop browser panel when its play button is clicked. Every option reads
        /// the install folder and item name from it, so it must be assigned before a submit
        /// arrives.
        /// </summary>
        public ELDAVEL.Steam.Data.WorkshopItemEventArgs ItemArgs { get; internal set; }

        private ButtonGroup btnGroup;
        /// <summary>
        /// Swallows the first input after the panel opens, so the press that opened it is not taken
        /// as a choice here. OnDisable sets it back to true.
        /// </summary>
        private bool firstTimeSubmit = true;
        public JoystickHint hint;
        public MouseButton backButton;

        public override void InitShowMenu()
        {
            base.InitShowMenu();

            // The button group is looked up again on each show and its selection reset to the
            // first entry, so reopening the panel always starts at position 0.
            btnGroup = GetComponent<ButtonGroup>();
            if (btnGroup != null)
            {
                btnGroup.selectNum = 0;
                btnGroup.MarkDirty();
                btnGroup.Refresh();
            }

            hint.gameObject.SetActive(true);
            // The label and icon arrays are matched by position: B exits and A selects.
            hint.SetHint(new[]
            {
                "Button_Exit",
                "Button_Select"
            }, new JoystickIcon[]
            {
                JoystickIcon.ButtonB,
                JoystickIcon.ButtonA
            });
            backButton.display = true;
        }

        void OnDisable()
        {
            firstTimeSubmit = true;
        }

        /// <summary>
        /// Returns true when the input was used. With no button group, every input falls through to
        /// the base class. Checks run in order: first-frame swallow, submit, up, down, cancel.
        /// </summary>
        protected override bool FireInputEvent()
        {
            if (btnGroup != null)
            {
                if (firstTimeSubmit)
                {
                    firstTimeSubmit = false;
                    return true;
                }

                int nLength = btnGroup.GetButtonsLength();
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
                    return true;
                }
            }
            return base.FireInputEvent();
        }

        private void HandleButtons()
        {
            if (btnGroup != null)
            {
                // selectNum is a position in the group, and GetButtonIndex maps it to the button's
                // index, which picks the mode: 0 local co-op, 1 online co-op, 2 single play. Any
                // other index does nothing.
                int btnIndex = btnGroup.GetButtonIndex(btnGroup.selectNum);

                switch (btnIndex)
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
                    default: break;
                }
            }
        }

        /// <summary>
        /// Starts a local co-op game on the workshop level straight away, without any room setup
        /// screen.
        /// </summary>
        private void LocalCoop()
        {
            var strIFolder = "\n";
            // Any exception from Directory.GetFiles, such as a missing folder, is caught and only
            // appends text, so the launch below goes ahead either way.
            try
            {
                String[] files = Directory.GetFiles(ItemArgs.Item.InstalledLocalFolder);
                foreach (var file in files)
                {
                    strIFolder += file + "\n";
                }
            }
            catch (System.Exception)
            {
                strIFolder += "not found!";
            }

            // The level file is named after the item inside its install folder. For example,
            // folder "D:\Items\A" and name "Castle" give "D:\Items\A\Castle.txt".
            Level.LevelName = ItemArgs.Item.InstalledLocalFolder + "\\" + ItemArgs.Item.Name + ".txt";

            var x = new EditorLevelLoader();
            x.LoadMetaData(Level.LevelName);

            // The co-op workshop branch stores 32 here, and the change-level and start-game events
            // below read this value back from GameRoomInfo. The scene is the co-op base scene.
            SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected = 32u;
            Level.SceneName = "LevelBaseCoop";

            // Shows the loading menu and puts the item name in its title. The cast expects the
            // loading node to be a LoadingViewUI.
            GameMenuManager.GetInstance().ShowMenu(GameMenuType.Game_Menu_Loading);
            (GameMenuManager.GetInstance().GetUINode(GameMenuType.Game_Menu_Loading) as LoadingViewUI).LevelName.text = ItemArgs.Item.Name;
            //start create room
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ECreateLocalOp);
            //change select level
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", this.gameObject);
            // The room must be created before the level is changed, and the level must be changed
            // before the game starts; both events carry the value stored above.
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.EChangeLevelOp, SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected);
            //start game
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.EStartGameOp, SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected);

            //start nodestate
            GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_Gaming_Idle);
            // Once the game has started, the menu moves to the gaming idle state and cinematic
            // node state 0, and the player mode is set last.
            GameMenuManager.GetInstance().ChangeToGamingMenuStateAndCinematicNodeState(0);

            EnterCoopMode();
        }

        public void EnterCoopMode()
        {
            GameMenuManager.GetInstance().SetPlayerMode(LevelListPlayMode.Level_Coop_Mode);
        }

        /// <summary>
        /// Online co-op prepares the same level path, level value and scene as local co-op, but
        /// loads no metadata and starts nothing. It hides the browser and this panel and shows the
        /// online mode panel. Without a lobby login it only sends a sign-in failure notification.
        /// </summary>
        private void OnlineCoop()
        {
            if (SimpleSingleton<LobbySystem>.GetInstance().IsLoggedIn())
            {
                SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected = 32u;
                Level.LevelName = ItemArgs.Item.InstalledLocalFolder + "\\" + ItemArgs.Item.Name + ".txt";
                Level.SceneName = "LevelBaseCoop";
                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", this.gameObject);
                GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser, ChildMenuType.ChildMenu_WorkshopBrowser);
                GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser, ChildMenuType.ChildMenu_WorkshopGameModeSelection);
                GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser, ChildMenuType.ChildMenu_OnlineModePanel);
            }
            else
            {
                SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.EUINotify, new UINoitfyParam(UINotifyType.UI_LOBBY_SINGNIN_FAIL, null, null, null));
            }
        }

        /// <summary>
        /// Same sequence as LocalCoop, except that it stores 31, uses the single-player base scene
        /// and ends in solo mode.
        /// </summary>
        private void SinglePlay()
        {
            var strIFolder = "\n";
            try
            {
                String[] files = Directory.GetFiles(ItemArgs.Item.InstalledLocalFolder);
                foreach (var file in files)
                {
                    strIFolder += file + "\n";
                }
            }
            catch (System.Exception)
            {
                strIFolder += "not found!";
            }

            Level.LevelName = ItemArgs.Item.InstalledLocalFolder + "\\" + ItemArgs.Item.Name + ".txt";

            // check integrity
            var x = new EditorLevelLoader();
            x.LoadMetaData(Level.LevelName);

            SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected = 31u;
            Level.SceneName = "LevelBaseSingle";

            GameMenuManager.GetInstance().ShowMenu(GameMenuType.Game_Menu_Loading);
            (GameMenuManager.GetInstance().GetUINode(GameMenuType.Game_Menu_Loading) as LoadingViewUI).LevelName.text = ItemArgs.Item.Name;
            //start create room
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ECreateLocalOp);
            //change select level
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", this.gameObject);
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.EChangeLevelOp, SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected);
            //start game
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.EStartGameOp, SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected);
            //start nodestate
            GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_Gaming_Idle);
            GameMenuManager.GetInstance().ChangeToGamingMenuStateAndCinematicNodeState(0);

            EnterSoloMode();
        }

        public void EnterSoloMode()
        {
            // here change play mode
            GameMenuManager.GetInstance().SetPlayerMode(LevelListPlayMode.Level_Solo_Mode);
        }

        /// <summary>
        /// Cancel plays the cancel sound, hides this panel and brings the workshop browser back.
        /// </summary>
        private void HideModelSelectionPanelMenu()
        {
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Cancel", this.gameObject);
            GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser, ChildMenuType.ChildMenu_WorkshopGameModeSelection);
            GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser, ChildMenuType.ChildMenu_WorkshopBrowser);
        }

        public override void ExitHideMenu()
        {
            base.ExitHideMenu();
        }
    }
}
