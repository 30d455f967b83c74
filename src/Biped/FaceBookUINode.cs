/*
 * Runs the Facebook menu node. On show, it registers for the UI-reset event, plays an entry sound
 * and chooses which child panels are visible from level progress and the previous top node state.
 * On dispose, it unregisters and hides every child panel it manages. While shown, UpdateMenu polls
 * the room's creature list each call and, once exactly two creatures are all ready, moves to the
 * level list in coop mode. OnUIReset returns to the welcome node, and HandleDataSettingEvent
 * forwards data events to children by GameObject name.
 */
using UnityEngine;
using TMPro;

namespace Biped
{
    public class FaceBookUINode : GameUIBaseNode
    {
        public override GameMenuType menuType
        {
            get
            {
                return GameMenuType.Game_Menu_Facebook;
            }
        }

        public override void InitShowMenu()
        {
            base.InitShowMenu();

            // DisposeMenu removes this handler by passing a new delegate for the same method, and
            // delegate equality on target and method lets that removal match. The handler is
            // therefore only live between show and dispose.
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EUIReset, new OnEventDelegate(OnUIReset), true);

            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Ani_Second_Menu");

            LevelDataUtils levelDataUtils = SimpleSingleton<LevelDataUtils>.GetInstance();
            // The credit panel appears only once at least one main level is finished. The finished
            // count is taken against the number of rows in the level group table.
            int index = levelDataUtils.GetFinishedMainLevelCnt(ExcelDataManager.GetInstance().GetLevelGroupDataTableReader().GetSheetDataLength());

            if (index >= 1)
            {
                ShowChildNodeByChildType(ChildMenuType.ChildMenu_FaceBook_Credit);
            }
            else
            {
                HideChildNodeByChildType(ChildMenuType.ChildMenu_FaceBook_Credit);
            }

            // Coming back from the level list or a cut scene opens straight into mode selection
            // instead of the main panel, and any other previous node shows the main panel. Both
            // branches hide the lobby and play-mode panels, so neither is left visible from an
            // earlier visit.
            if (GameMenuManager.GetInstance().GetPreTopMenuUiNodeType() == MenuUINodeState.Game_NodeState_LevelList
                || GameMenuManager.GetInstance().GetPreTopMenuUiNodeType() == MenuUINodeState.Game_NodeState_CutScene)
            {
                HideChildNodeByChildType(ChildMenuType.ChildMenu_FaceBook_Main_Panel);
                ShowChildNodeByChildType(ChildMenuType.ChildMenu_ModeSelectionPanel);
                HideChildNodeByChildType(ChildMenuType.ChildMenu_NewLobbyModePanel);
                HideChildNodeByChildType(ChildMenuType.ChildMenu_LevelList_PlayMode);
            }
            else
            {
                ShowChildNodeByChildType(ChildMenuType.ChildMenu_FaceBook_Main_Panel);
                HideChildNodeByChildType(ChildMenuType.ChildMenu_ModeSelectionPanel);
                HideChildNodeByChildType(ChildMenuType.ChildMenu_NewLobbyModePanel);
                HideChildNodeByChildType(ChildMenuType.ChildMenu_LevelList_PlayMode);
            }
        }

        public void OnClickConfirmExit()
        {
            // The quick-game event is sent before quitting is requested. Application.Quit is
            // ignored when running in the Unity editor.
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.EQuickGame, null);
            Application.Quit();
        }

        public override void DisposeMenu()
        {
            base.DisposeMenu();

            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.EUIReset, new OnEventDelegate(OnUIReset));

            // Hides every child panel this node handles, including the social and region popups
            // that InitShowMenu never opens, so the next show starts with none of them visible.
            HideChildNodeByChildType(ChildMenuType.ChildMenu_FaceBook_Credit);
            HideChildNodeByChildType(ChildMenuType.ChildMenu_FaceBook_Main_Panel);
            HideChildNodeByChildType(ChildMenuType.ChildMenu_ModeSelectionPanel);
            HideChildNodeByChildType(ChildMenuType.ChildMenu_NewLobbyModePanel);
            HideChildNodeByChildType(ChildMenuType.ChildMenu_LevelList_PlayMode);
            HideChildNodeByChildType(ChildMenuType.ChildMenu_SocialPopup);
            HideChildNodeByChildType(ChildMenuType.ChildMenu_RegionPanel);
        }

        private void OnUIReset(object ev)
        {
            // A null payload is ignored, and a non-null payload must be a boxed bool or the cast
            // throws. Only true resets the menus to the welcome node of the main menu state; false
            // does nothing here.
            if (ev == null)
            {
                return;
            }

            bool bIsOnlineGame = (bool)ev;
            if (bIsOnlineGame)
            {
                GameMenuManager.GetInstance().RefreshUINode();
                GameMenuManager.GetInstance().SetGameMenuState(GameMenuStateType.Game_MenuState_MainMenu);
                GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_Welcome);
            }
        }

        protected override void UpdateMenu()
        {
            base.UpdateMenu();

            // Starts true, so an empty creature list counts as all ready, and the Count == 2 check
            // below then blocks that case. Example: with two creatures whose ready flags are true
            // and false, the loop breaks at index 1 and nothing happens.
            bool bCanGoToLevelSelectUI = true;

            for (int i = 0; i < SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count; ++i)
            {
                if (!SimpleSingleton<GameRoomInfo>.Instance.creatureInfos[i].ready)
                {
                    bCanGoToLevelSelectUI = false;
                    break;
                }
            }

            // This check runs on every UpdateMenu call, so the level-list switch is requested
            // again on each call for as long as both creatures stay ready.
            if (bCanGoToLevelSelectUI && SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count == 2)
            {
                GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_LevelList);
                GameMenuManager.GetInstance().SetPlayerMode(LevelListPlayMode.Level_Coop_Mode);
                GameMenuManager.GetInstance().SendMenuEvent(GameMenuType.Game_Menu_Level_List, MenuEventType.Evt_Button_Down, 1, "");
            }
        }

        public override void HandleDataSettingEvent(MenuEventType evtType, int nParam, string strParam)
        {
            // Forwards to every child whose GameObject name equals strParam, not just the first.
            // Null children and null objects are skipped, and with no match the event is dropped.
            for (int i = 0; i < listUiChildNodes.Count; ++i)
            {
                if (listUiChildNodes[i] != null && listUiChildNodes[i].gameObject != null && listUiChildNodes[i].gameObject.name == strParam)
                {
                    listUiChildNodes[i].SendMenuEvent(evtType, nParam, strParam);
                }
            }
        }
    }
}
