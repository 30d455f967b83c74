/*
 * Drives the loading menu. A button-down menu event carries a level number: the view fills in the
 * level name, location and a random loading animation at once, and sends the change-level and
 * start-game events a few menu updates later. UpdateMenu counts nDelayCount down and resets the
 * level number to its sentinel after sending. OnEnable and OnDisable reset the progress bar.
 * DisposeMenu sets up the sub-level background music and asks the sub-level system to update.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Biped {
    public class LoadingViewUI : GameUIBaseNode
    {
        public int DelayCount = 5;
        public Scrollbar txLoadProcess;
        public TMPro.TextMeshProUGUI LevelLocation;
        public TMPro.TextMeshProUGUI LevelName;
        public TMPro.TextMeshProUGUI LevelNameGlow;
        public Animator LoadingAnim;

        bool LoadingView;
        /// <summary>
        /// -1 means idle. HandleButtonDownEvent sets it to nDelayFrames, and UpdateMenu acts when
        /// it reaches 0.
        /// </summary>
        int nDelayCount = -1;

        /// <summary>
        /// 9999, equal to nMaxLevelNum, is the no-level sentinel; only values below it are
        /// displayed or sent.
        /// </summary>
        uint nLevelNum= 9999;
        const int nDelayFrames = 3;
        const uint nMaxLevelNum = 9999;

        void OnEnable()
        {
            if(!txLoadProcess)
            {
                txLoadProcess= GetComponentInChildren<Scrollbar>(true);
            }
            // Resets the bar on every enable. If no Scrollbar is assigned, the first one among the
            // children, inactive ones included, is used.
            txLoadProcess.size = 0f;
        }

        void OnDisable()
        {
            if(txLoadProcess)
            {
                txLoadProcess.size = 0f;
            }
        }

        public override GameMenuType menuType { 
        	get{ 
	        	return GameMenuType.Game_Menu_Loading; 
        	}
        }

        public override void InitShowMenu()
        {
            base.InitShowMenu();
            // Without this registration HandleButtonDownEvent is never called, so no level would
            // start from this view.
            RegisterMenuEvent(MenuEventType.Evt_Button_Down, HandleButtonDownEvent);
        }

        void TickDelayCount()
        {
            nDelayCount = nDelayFrames;
        }

        /// <summary>
        /// Example: after an event sets the counter to 3, the next three calls lower it to 0. The
        /// fourth call sends the level events and sets both -1 and the sentinel. Later calls do
        /// nothing until another event arrives.
        /// </summary>
        protected override void UpdateMenu()
        {
            if (nDelayCount>0)
            {
                nDelayCount--;
            }
            else if (nDelayCount == 0)
            {
                DoDelayThings();
                nDelayCount--;
                nLevelNum = nMaxLevelNum;
            }
        }

        void DoDelayThings()
        {
            if(nLevelNum < nMaxLevelNum)
            {
                // Stores the level on GameRoomInfo first, so both events carry that value;
                // change-level is sent before start-game.
                SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected = nLevelNum;
                SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.EChangeLevelOp, SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected);
                SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.EStartGameOp, SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected);
            }
        }

        public void HandleButtonDownEvent(MenuEventType evtType, int nParam, string strParam)
        {
            // Negative values are ignored and anything from 0 up is cast to uint. Values of 9999
            // or more still restart the countdown but neither fill the view nor send events.
            if (nParam >= 0)
            {
                nLevelNum = (uint)nParam;
                TickDelayCount();
                UpdateLoadViewData();
            }
        }

        void UpdateLoadViewData()
        {
            if (nLevelNum < nMaxLevelNum)
            {
                LevelDataTableItem levelSheetData = GameUIDataUtil.GetInstance().GetLevelSheetDataByLevelId((int)nLevelNum);
                if (levelSheetData != null)
                {
                    if (LevelName)
                    {
                        LevelName.text = SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString(levelSheetData.levelName);
                    }

                    if (LevelNameGlow)
                    {
                        LevelNameGlow.text = SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString(levelSheetData.levelName);
                    }

                    if (LevelLocation)
                    {
                        LevelLocation.text = SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString(levelSheetData.levelLocation);
                    }

                    if (LoadingAnim)
                    {
                        // Random.Range with int bounds excludes the upper bound, so exactly one of
                        // the five controllers is picked and loaded from Resources under
                        // Animation/Loading.
                        string[] AnimNames = new string[] { "Leash_Anim", "Number_Anim", "Balance_Anim", "Back_Anim", "Ballet_Anim" };
                        String AnimSelected = AnimNames[UnityEngine.Random.Range(0, AnimNames.Length)];
                        LoadingAnim.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Animation/Loading/" + AnimSelected);
                    }
                }
            }
        }

        void SetLoadingViewActive(bool bActive)
        {
            // Toggles every direct child and records the state in LoadingView.
            LoadingView = bActive;
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(bActive);
            }
        }

        public override void DisposeMenu()
        {
            base.DisposeMenu();

            // Runs only when an ECS world exists and has a sub-level system. Background music is
            // initialized for fresh starts and skipped when loading from a save; the update flag
            // is set in both cases.
            if (ECS.Current != null)
            {
                SubLevelSystem sublvlSys = (SubLevelSystem)ECS.Current.GetEntitySystem(EntitySystemType.EST_SubLevelSystem);
                if (sublvlSys != null)
                {   
                    if (!SaveLoadSystem.isLoadFromSave)
                    {
                        sublvlSys.InitLevelBGM();
                    }
                    sublvlSys.SetNeedUpdateFlag();
                }
            }
        }
    }
}
