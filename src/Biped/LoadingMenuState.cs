/*
 * Loading-screen menu state that follows a scene load through SceneLoadState and hands over to
 * gameplay. Update starts the sequence when LoadSceneManager reports a real load while the state
 * is idle or ended. Process then reads the loading percentage, moves to Inprocess above 50 and to
 * Finish at 100, and sizes the progress bar. After Finish the game is held paused for
 * nDelayCount+1 frames. Then, once the level logic runs, the game is resumed and
 * ChangeGameMenuState enters the level, a client waiting until a snapshot has been applied.
 * ChangeGameMenuState sets End, so the next load can start again.
 */
namespace Biped
{
    public class LoadingMenuState : GameMenuState
    {
        private enum SceneLoadState
        {
            LoadState_None = 0,
            LoadState_Start = 1,
            LoadState_Inprocess = 2,
            LoadState_Finish = 3,
            LoadState_End = 4,
        }
        /// <summary>
        /// Starts at LoadState_None.
        /// </summary>
        private LoadingMenuState.SceneLoadState processState;
        private GameMenuStateType preState;
        private LoadingViewUI viewUI;
        /// <summary>
        /// Frames to hold after Finish; EnterState replaces the default of 5 with
        /// LoadingViewUI.DelayCount when that view exists.
        /// </summary>
        private int nDelayCount = 5;
        private int nDelayFrame;

        public override GameMenuStateType mainMenuState
        {
            get
            {
                return GameMenuStateType.Game_MenuState_Loading;
            }
        }

        public override void Update()
        {
            // A real load restarts the sequence only from None or End, so a load already being
            // tracked is not reset partway.
            if(MonoSingleton<LoadSceneManager>.Instance.IsRealLoading())
            {
                if (processState == SceneLoadState.LoadState_None || processState == SceneLoadState.LoadState_End)
                {
                    processState = SceneLoadState.LoadState_Start;
                    nDelayFrame = 0;
                }
            }
            if (processState == SceneLoadState.LoadState_Start
                || processState == SceneLoadState.LoadState_Inprocess
                || processState == SceneLoadState.LoadState_Finish)
            {
                Process();
                if (processState == SceneLoadState.LoadState_Finish)
                {
                    // Example: with nDelayCount 5, the frames where nDelayFrame is 0 through 5
                    // pause the game, and the seventh Finish frame, with nDelayFrame 6, moves on.
                    if (nDelayFrame > nDelayCount)
                    {
                        // If the level logic is not running yet, the state stays at Finish and
                        // this check repeats every frame. A client also needs
                        // SnapShotSystem.hasApplied before switching, and only then tells
                        // StartOptimization, if present, to exit its state.
                        if (Level.CurLevel != null && Level.CurLevel.LogicIsRunning)
                        {
                            GameUIDataUtil.GetInstance().RecoverGame();
                            if (Game.isClient)
                            {
                                if (SnapShotSystem.hasApplied())
                                {
                                    ChangeGameMenuState();
                                    StartOptimization.instance?.ExitState(null);
                                }
                            }
                            else
                            {
                                ChangeGameMenuState();
                            }
                        }
                    }
                    else
                    {
                        GameUIDataUtil.GetInstance().PauseGame();
                        nDelayFrame++;
                    }
                }
            }
        }

        /// <summary>
        /// Picks the next menu from the state that opened the loading screen. From the main menu it
        /// goes to the rhythm-note state when a rhythm mode is set, and otherwise enters the level
        /// and shows the saving and beacon menus. From gaming it only enters the level. The
        /// cinematic plays only if the level sheet asks for it and this is not a save-load. Any
        /// other preState enters nothing but still sets End.
        /// </summary>
        private void ChangeGameMenuState()
        {
            LevelDataTableItem current = GameUIDataUtil.GetInstance().GetCurrentLevelSheetData();
            if (this.preState == GameMenuStateType.Game_MenuState_MainMenu)
            {
                if (GameUIDataUtil.GetInstance().GetRhythmMode() != null)
                {
                    GameMenuManager.GetInstance().SetGameMenuState(GameMenuStateType.Game_MenuState_Rhythm_Note);
                }
                else
                {
                    GameMenuManager.GetInstance().EnterLevel(
                        current.bShowCinematic && !GameUIDataUtil.GetInstance().IsSaveLoadGame(),
                        current.fMovieStayTime);
                    GameMenuManager.GetInstance().ShowMenu(GameMenuType.Game_Menu_Gaming_Saving);
                    GameMenuManager.GetInstance().ShowMenu(GameMenuType.Game_Menu_Gaming_Beacon);
                }
            }
            else if(this.preState == GameMenuStateType.Game_MenuState_Gaming)
            {
                GameMenuManager.GetInstance().EnterLevel(
                    current.bShowCinematic && !GameUIDataUtil.GetInstance().IsSaveLoadGame(),
                    current.fMovieStayTime);
            }
            processState = SceneLoadState.LoadState_End;
        }

        /// <summary>
        /// Records the calling state for ChangeGameMenuState, takes the delay count from the
        /// loading view, stops the UI music and shows the loading menu. processState is not touched
        /// here; Update starts it when a real load is detected.
        /// </summary>
        public override void EnterState(GameMenuStateType state)
        {
            GameUIBaseNode node = GameMenuManager.GetInstance().GetUINode(GameMenuType.Game_Menu_Loading);
            viewUI = node as LoadingViewUI;
            if (viewUI != null)
            {
                nDelayCount = viewUI.DelayCount;
            }
            MonoSingleton<SoundManager>.GetInstance().StopUIMusic();
            if (state == GameMenuStateType.Game_MenuState_MainMenu)
            {
                var level = SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected;
            }

            nDelayFrame = 0;
            GameMenuManager.GetInstance().ShowMenu(GameMenuType.Game_Menu_Loading);
            preState = state;
        }

        /// <summary>
        /// Resumes the game, so a pause from the delay frames in Update does not last beyond this
        /// state.
        /// </summary>
        public override void ExitState()
        {
            GameUIDataUtil.GetInstance().RecoverGame();
            GameMenuManager.GetInstance().HideMenu(GameMenuType.Game_Menu_Loading);
        }

        /// <summary>
        /// fPer is treated as a percentage. Example: 30 keeps Start and sets the bar to 0.3; 75
        /// moves to Inprocess and sets 0.75; 100, compared with Mathf.Approximately, moves to
        /// Finish and fills the bar to 1. Finish is reached only from Inprocess, but a reading of
        /// 100 passes the first check as well, so both steps can happen in one call.
        /// </summary>
        private void Process()
        {
            float fPer = GameUIDataUtil.GetInstance().GetCurrentLevelLoadingOrUnloadingProcess();
            if (fPer > 50.0f && fPer <= 100.0f)
            {
                processState = SceneLoadState.LoadState_Inprocess;
            }

            if (processState == SceneLoadState.LoadState_Inprocess
                && UnityEngine.Mathf.Approximately(fPer, 100.0f))
            {
                processState = SceneLoadState.LoadState_Finish;
            }

            if (processState == SceneLoadState.LoadState_Start
                || processState == SceneLoadState.LoadState_Inprocess)
            {
                if (fPer < 100.0f)
                {
                    if (viewUI != null
                        && viewUI.txLoadProcess != null)
                    {
                        // Lerp from 0 to 1 clamps fPer/100 into the 0 to 1 range of the bar size.
                        viewUI.txLoadProcess.size = UnityEngine.Mathf.Lerp(0, 1, fPer / 100.0f);
                    }
                }
            }

            if (processState == SceneLoadState.LoadState_Finish)
            {
                if (viewUI != null
                    && viewUI.txLoadProcess != null)
                {
                    viewUI.txLoadProcess.size = UnityEngine.Mathf.Lerp(0, 1, 1.0f);
                }
            }
        }
    }
}
