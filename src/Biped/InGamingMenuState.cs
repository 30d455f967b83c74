/*
 * Node state for the in-game HUD. EnterState switches audio from the UI listener and music to the
 * level ones, opens the level camera, shows the HUD and resets the saving and beacon node
 * transforms. Each Update moves to the finish node once the level is complete, and shows or hides
 * the HUD when the coop state changes. It also drives a distance warning and a one-time tutorial
 * from per-call counters. ExitState hides both HUD menus.
 */
using UnityEngine;

namespace Biped
{
    public class InGamingMenuState : GameUINodeState
    {
        private int lastSubLevelCompleteIndex = -1;
        private RhythmControllerState lastRhythmState = RhythmControllerState.END;
        /// <summary>
        /// Coop state seen on the previous Update. It starts at the enum's default value, so a
        /// first state equal to that default does not count as a change.
        /// </summary>
        private CoopMode.State lastState;
        private int curBeat = -1;
        private int curCombo = 0;
        private int curScore = 0;
        private bool bPreInStartState = false;
        private bool bPreInEndState = false;
        /// <summary>
        /// Number of consecutive Update calls with the creatures out of range while the HUD is
        /// active. It goes back to 0 on any call that fails that test.
        /// </summary>
        private int iLongDistanceFrame = 0;
        /// <summary>
        /// Number of Update calls since EnterState. It is reset on entry and exit and keeps the
        /// distance tutorial from starting during the first 300 calls.
        /// </summary>
        private int iEnterProtectedFrame = 0;

        public override MenuUINodeState menuNodeState
        {
            get
            {
                return MenuUINodeState.Game_NodeState_Gaming_Idle;
            }
        }

        public override GameMenuType mainMenuType
        {
            get
            {
                return GameMenuType.Game_Menu_Gaming_Idle;
            }
        }

        public override void Update()
        {
            base.Update();

            iEnterProtectedFrame++;

            // Switches to the finish node once the level is complete, but not while the anim menu
            // is shown. The top-node check stops SetNodeState from repeating on every later call.
            if (GameUIDataUtil.GetInstance().IsLevelComplete() && !GameMenuManager.GetInstance().IsMenuShow(GameMenuType.Game_Menu_Anim) && GameMenuManager.GetInstance().GetTopNodeState() != MenuUINodeState.Game_NodeState_Gaming_Finish)
            {
                GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_Gaming_Finish);
            }

            CoopMode coopMode = GameUIDataUtil.GetInstance().GetCoopMode();
            if (coopMode != null)
            {
                // HUD visibility changes only on a state transition: LevelStart hides it and
                // LevelGaming shows it, and other states leave it as it is.
                if (lastState != coopMode.state)
                {
                    switch (coopMode.state)
                    {
                        case CoopMode.State.LevelStart:
                            {
                                GameMenuManager.GetInstance().HideMenu(GameMenuType.Game_Menu_Gaming_Idle);
                                break;
                            }
                        case CoopMode.State.LevelGaming:
                            {
                                GameMenuManager.GetInstance().ShowMenu(GameMenuType.Game_Menu_Gaming_Idle);
                                break;
                            }
                        default:
                            break;
                    }
                }
                lastState = coopMode.state;

                // The result is used without a null check, so whenever coop mode exists the
                // Gaming_Idle node must be an InGameHudNode.
                InGameHudNode hud = GameMenuManager.GetInstance().GetUINode(GameMenuType.Game_Menu_Gaming_Idle) as InGameHudNode;

                // A ratio above zero counts as out of range only while hud.inHUD is true. Example:
                // after 45 straight out-of-range calls, the warning shows and its sound plays
                // once. The counter keeps growing, so later calls only recheck whether the menu is
                // shown.
                if (GameUIDataUtil.GetInstance().GetCreatureDistanceRatio() > 0.0f && hud.inHUD)
                {
                    iLongDistanceFrame++;
                    if (iLongDistanceFrame >= 45)
                    {
                        if (!GameMenuManager.GetInstance().IsMenuShow(GameMenuType.Game_Menu_RangeWarning))
                        {
                            GameMenuManager.GetInstance().ShowMenu(GameMenuType.Game_Menu_RangeWarning);

                            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_HUD_Distance_Warning");
                        }

                        // The tutorial starts only after more than 300 calls since entry, only
                        // outside a net game, and only while the archive flag is set. Clearing the
                        // flag and saving makes it appear once.
                        if (iEnterProtectedFrame > 300)
                        {
                            if (ArchiveManager.data.isTutorialDistanceMax && !Game.isNetGame)
                            {
                                SimpleSingleton<TutorialManager>.GetInstance().StartTutorial(0);
                                ArchiveManager.data.isTutorialDistanceMax = false;
                                SimpleSingleton<ArchiveManager>.GetInstance().Save();
                            }
                        }
                    }
                }
                else
                {
                    // Any call that is in range or outside the HUD restarts the 45-call count and
                    // hides the warning.
                    iLongDistanceFrame = 0;

                    GameMenuManager.GetInstance().HideMenu(GameMenuType.Game_Menu_RangeWarning);
                }
            }
        }

        public override void EnterState()
        {
            // Audio handover from menu to level: UI music stops and the UI listener is disabled
            // before the level listener and level music resume.
            MonoSingleton<SoundManager>.GetInstance().StopUIMusic();
            MonoSingleton<SoundManager>.GetInstance().DisableUIListener();
            MonoSingleton<SoundManager>.GetInstance().EnableLevelListener();
            MonoSingleton<SoundManager>.GetInstance().ResumeLevelMusic();

            GameUIDataUtil.GetInstance().OpenLevelCamera();

            GameMenuManager.GetInstance().ShowMenu(GameMenuType.Game_Menu_Gaming_Idle);

            // Both casts below are used without null checks, so the saving and beacon nodes must
            // exist with exactly these types.
            SavingNode saveNode = GameMenuManager.GetInstance().GetUINode(GameMenuType.Game_Menu_Gaming_Saving) as SavingNode;
            saveNode.ResetTransform();

            BeaconNode beaconNode = GameMenuManager.GetInstance().GetUINode(GameMenuType.Game_Menu_Gaming_Beacon) as BeaconNode;
            beaconNode.ResetTransform();

            iEnterProtectedFrame = 0;
        }

        public override void ExitState()
        {
            GameMenuManager.GetInstance().HideMenu(GameMenuType.Game_Menu_Gaming_Idle);
            GameMenuManager.GetInstance().HideMenu(GameMenuType.Game_Menu_Gaming_Idle_Rhythm);

            iEnterProtectedFrame = 0;
        }
    }
}
