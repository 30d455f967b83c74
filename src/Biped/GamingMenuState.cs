/*
 * In-game menu state that opens or closes the pause menu on each Update. When
 * IsNeedToCheckOnlineState returns true, the local option input toggles pause, and a completed
 * level forces pause closed. Otherwise pause follows the shared GlobalSyncUI flag and acts only
 * when it differs from the last value seen. ExitState hides the HUD timer and clears in-game
 * notices.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Biped
{
    public class GamingMenuState : GameMenuState
    {
        public override GameMenuStateType mainMenuState
        {
            get
            {
                return GameMenuStateType.Game_MenuState_Gaming;
            }
        }

        public override void Update()
        {
            base.Update();

            if (GameUIDataUtil.GetInstance().IsNeedToCheckOnlineState())
            {
                // A completed level takes priority: an open pause menu is closed once no
                // transition is running, and the option input is not read at all on that call.
                if (Level.CurLevel && Level.CurLevel.IsLevelComplete)
                {
                    if (GameMenuManager.GetInstance().IsMenuShow(GameMenuType.Game_Menu_Gaming_Pause) && GameMenuManager.GetInstance().GetCurrentTransition() == null)
                    {
                        MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Cancel");
                        GameMenuManager.GetInstance().RemoveNodeState(MenuUINodeState.Game_NodeState_Gaming_Pause, true);
                    }
                    return;
                }
                if (BipedInputControl.isOption)//Can't Open in LevelFinish UI
                {
                    if (!GameMenuManager.GetInstance().IsMenuShow(GameMenuType.Game_Menu_Gaming_Pause))
                    {
                        // Pause only opens when no menu transition is running and the level-finish
                        // menu is not shown. A press during either is dropped, not queued.
                        if (GameMenuManager.GetInstance().GetCurrentTransition() == null && !GameMenuManager.GetInstance().IsMenuShow(GameMenuType.Game_Menu_Gaming_LevelFinish))
                        {
                            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm");
                            GameMenuManager.GetInstance().AddMenuNodeState(MenuUINodeState.Game_NodeState_Gaming_Pause, true);
                        }
                    }
                    else
                    {
                        GameUIChildNode pauseLoadSavePointChildNode = GameMenuManager.GetInstance().GetUINode(GameMenuType.Game_Menu_Gaming_Pause).GetChildNodeByChildType(ChildMenuType.ChildMenu_Pause_LoadSavePoint);
                        // While the pause menu's load-save-point child is visible, the option
                        // input does not close pause.
                        if (pauseLoadSavePointChildNode && pauseLoadSavePointChildNode.IsVisible())
                        {
                            return;
                        }

                        MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Cancel");
                        GameMenuManager.GetInstance().RemoveNodeState(MenuUINodeState.Game_NodeState_Gaming_Pause, true);
                    }
                }
            }
            else
            {
                // Acts only when the shared flag changes. LastPauseLevelOpen is updated after both
                // branches, so a flag that turns on while the level-finish menu is shown is
                // consumed without opening pause and is not retried.
                if (GlobalSyncUI.PauseLevelOpen != GlobalSyncUI.LastPauseLevelOpen)
                {
                    if (GlobalSyncUI.PauseLevelOpen)
                    {
                        if (!GameMenuManager.GetInstance().IsMenuShow(GameMenuType.Game_Menu_Gaming_LevelFinish))
                        {
                            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm");
                            GameMenuManager.GetInstance().AddMenuNodeState(MenuUINodeState.Game_NodeState_Gaming_Pause, true);
                        }
                    }
                    else
                    {
                        MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Cancel");
                        GameMenuManager.GetInstance().RemoveNodeState(MenuUINodeState.Game_NodeState_Gaming_Pause, true);
                    }

                    GlobalSyncUI.LastPauseLevelOpen = GlobalSyncUI.PauseLevelOpen;
                }
            }
        }

        public override void ExitState()
        {
            base.ExitState();
            
            // The HUD node is fetched with as and tested, so a missing node or one of another type
            // skips the timer hide. Notices are cleared either way.
            InGameHudNode node = GameMenuManager.GetInstance().GetUINode(GameMenuType.Game_Menu_Gaming_Idle) as InGameHudNode;
            if (node)
            {
                node.DoHideTimer();
            }

            GameUIDataUtil.GetInstance().ClearIngameNotice();
        }
    } 
}
