/*
 * Shows the loading screen while a level reloads, keeping it up for at least minLoadingTime
 * seconds. EnterState fills in the level name and location, shows the loading menu and starts the
 * timer. Update then advances the timer each frame and calls Process to size the progress bar.
 * Once the minimum time has passed, it enters the level if the reload came from gameplay.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Video;

namespace Biped
{
    public class ReloadLevelMenuState : GameMenuState
    {
        float fTime = 0.0f;
        /// <summary>
        /// Minimum seconds the loading screen stays up; Process also uses it as the span of the
        /// time-based progress.
        /// </summary>
        float minLoadingTime = 5.0f;
        bool bStartLoading = false;
        /// <summary>
        /// State passed to EnterState. Only Game_MenuState_Gaming leads to EnterLevel once loading
        /// finishes.
        /// </summary>
        GameMenuStateType preState;

        LoadingViewUI viewUI = null;
        LevelDataTableItem viewData = null;
        public override GameMenuStateType  mainMenuState
        {
            get { return GameMenuStateType.Game_MenuState_Reloading; }
        }

        public override void Update()
        {
            if (bStartLoading)
            {
                fTime += Time.deltaTime;
                Process();

                // Runs once, because bStartLoading is cleared right after. The cinematic plays
                // only if the sheet enables it and this is not a save-load.
                if (fTime > minLoadingTime)
                {
                    if (preState == GameMenuStateType.Game_MenuState_Gaming)
                    {
                        LevelDataTableItem datas = GameUIDataUtil.GetInstance().GetCurrentLevelSheetData();
                        GameMenuManager.GetInstance().EnterLevel(datas.bShowCinematic&&!GameUIDataUtil.GetInstance().IsSaveLoadGame(), datas.fMovieStayTime);
                    }
                    bStartLoading = false;
                }

            }
        }

        public override void EnterState(GameMenuStateType state)
        {
            GameUIBaseNode viewNode = GameMenuManager.GetInstance().GetUINode(GameMenuType.Game_Menu_Loading);
            viewUI = viewNode as LoadingViewUI;

            // The level id stays 0 unless the state entered from is gameplay.
            uint nLv = 0;
            if(state == GameMenuStateType.Game_MenuState_Gaming)
            {
                nLv = SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected;
            }

            viewData = GameUIDataUtil.GetInstance().GetLevelSheetDataByLevelId((int)nLv);
            fTime = 0.0f;
            GameMenuManager.GetInstance().ShowMenu(GameMenuType.Game_Menu_Loading);

            bStartLoading = true;
            preState = state;

            if (viewData != null)
            {
                if (viewUI.LevelName)
                {
                    viewUI.LevelName.text = viewData.levelName;
                }

                if (viewUI.LevelNameGlow)
                {
                    viewUI.LevelNameGlow.text = viewData.levelName;
                }

                if (viewUI.LevelLocation)
                {
                    viewUI.LevelLocation.text = SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString(viewData.levelLocation);
                }
            }
        }

        public override void ExitState()
        {
            GameMenuManager.GetInstance().HideMenu(GameMenuType.Game_Menu_Loading);
        }

        /// <summary>
        /// During the first half of minLoadingTime the bar follows elapsed time; for example, 1 s
        /// of 5 gives 0.2. After that the bar keeps the time-based value while real progress is
        /// ahead of it or still 0. Otherwise the bar holds at the larger of its current size and
        /// real progress. For example, at 3 s real progress 0.9 gives 0.6, and real progress 0.4
        /// keeps the previous size.
        /// </summary>
        private void Process()
        {
            float fRealProcess = GameUIDataUtil.GetInstance().GetCurrentLevelLoadingOrUnloadingProcess();

            if (fTime < minLoadingTime/2.0f)
            {
                viewUI.txLoadProcess.size = Mathf.Lerp(0.0f, 1.0f, fTime / minLoadingTime);
            }
            else
            {
               if (fRealProcess > fTime / minLoadingTime)
                {
               
                    viewUI.txLoadProcess.size = Mathf.Lerp(0.0f, 1.0f, fTime / minLoadingTime);
                }
                else if (fRealProcess == 0.0f)
                {
                    viewUI.txLoadProcess.size = Mathf.Lerp(0.0f, 1.0f, fTime / minLoadingTime);
                }
                else
                {
                    viewUI.txLoadProcess.size = Mathf.Max(viewUI.txLoadProcess.size, fRealProcess);
                }
            }
        }
    }
}
