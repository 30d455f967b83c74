/*
 * A lazily created singleton that the game UI queries for level, player, save and archive data,
 * and that also queues in-game notices. Notices are built by the Add...Notice methods or by the
 * GameNotice network handler, and kept in a list with the newest at index 0. The UI reads that
 * list through GetInGameNotice and discards entries with PopupIngameNotice. Training and
 * expression notices are added locally on the authoritative side, and the server also broadcasts
 * them as GameNoticeMessage so that ONGameNotice adds the same notice on receivers. Getters look
 * up a system or global component on ECS.Current, level table rows through the Excel data manager,
 * or finished-level stats in ArchiveManager.data, and several fall back to 0, -1 or null when the
 * source is absent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;



namespace Biped
{	
	[GameMessageSink]
	public class GameUIDataUtil
	{
		/// <summary>
		/// Values arrive as plain ints in GameNoticeMessage.TrainNoticeType and are cast straight
		/// to this enum; TRAINNING_NUM follows the last explicit value, so it equals 24.
		/// </summary>
		public enum NoticeTrainningType 
		{
			TRAINNING_NONE = 0,
			TRAINNING_FOOT = 1,
			TRAINNING_SKATING = 2,
			TRAINNING_GRAPPING = 3,
			TRAINNING_FOOT_1 = 4,
			TRAINNING_FOOT_2 = 5,
			RHYTHMNOTE_1 = 6,
			RHYTHMNOTE_2 = 7,
			RHYTHMNOTE_3 = 8,
			CLIMBING_01 = 9,
			CLIMBING_02 = 10,
			CLIMBING_03 = 11,
			BALANCE_01 = 12,
            TRAINING_01 = 13,
            TRAINING_02 = 14,
            TRAINING_03 = 15,

			Color_2P_ColorBoard = 16,
			Color_2P_MovingBoard = 17,
			Balance_2P_Bigball = 18,
			Number_2P_FeetPlatform = 19,
			Number_2P_RescueNPC = 20,
			Color_1P_Password = 21,
			Number_1P_RescueNPC = 22,
			Number_1P_BadBiped = 23,

			TRAINNING_NUM,
		}

		/// <summary>
		/// EXPRESS_NONE is 0, which ONGameNotice treats as "no expression" through its &gt; 0
		/// checks; EXPRESS_CRY through EXPRESS_THINKING take 1 to 7, so EXPRESS_NUM equals 8.
		/// </summary>
		public enum NoticeExpressType
		{
			EXPRESS_NONE = 0,
			EXPRESS_CRY,	            //哭
			EXPRESS_HAPPY,		        //愉悦
			EXPRESS_SURPRISE,		    //惊吓
			EXPRESS_SAD,                //伤心
			EXPRESS_EXCITED,		    //侥幸
			EXPRESS_JUMPING,	        //跳舞
			EXPRESS_THINKING,			//思考

			EXPRESS_NUM,

		}

		/// <summary>
		/// INGAME_NOTICE_NONE is the default value, so a freshly created IngameNotice such as
		/// noticeIngameNone reports no notice.
		/// </summary>
		public enum IngameNoticeState
		{
			INGAME_NOTICE_NONE = 0,
			INGAME_NOTICE_TRAINNING,
			INGAME_NOTICE_EXPRESSION,
			INGAME_NOTICE_VIDEO,
            INGAME_NOTICE_BEACON,
        }
        /// <summary>
        /// Only AddBeaconNotice fills this in; for other notice states it keeps its defaults of
        /// false and 0.
        /// </summary>
        public struct InGameBeaconNotice
        {
            public bool reach;
            public float seconds;
        }
		/// <summary>
		/// Which fields matter depends on noticeState: trainningType for training notices,
		/// arrPlyNoticeExp for expression notices and beaconData for beacon notices.
		/// </summary>
		public class IngameNotice
		{
			public IngameNoticeState noticeState;
			public NoticeTrainningType trainningType;
            public InGameBeaconNotice beaconData;
			/// <summary>
			/// Two slots, matching Express1 and Express2 of the network message; AddExpressNotice
			/// and ONGameNotice replace this default array with their own.
			/// </summary>
			public NoticeExpressType[] arrPlyNoticeExp = new NoticeExpressType[2];
		}

		/// <summary>
		/// Set by SetLevelMode and read back only through the typed casts in GetCoopMode and
		/// GetRhythmMode.
		/// </summary>
		private LevelMode levelMode;
		/// <summary>
		/// Update adds TimeCounter.DeltaTime to this each call, and ResetTime sets it back to 0.
		/// </summary>
		private float fLevelTime;
		private int pausedByPlayerIndex;
		/// <summary>
		/// Guards LoadLevelUIScene; only InitializeUIScene sets it, and nothing here clears it.
		/// </summary>
		private bool isInitialize;
		/// <summary>
		/// Changed only together with Time.timeScale, inside PauseGame and RecoverGame.
		/// </summary>
		private bool paused;
		
		/// <summary>
		/// The first call creates the instance and runs Init once; later calls, including those
		/// from the static network handler, return the same object.
		/// </summary>
		public static GameUIDataUtil GetInstance()
		{
			if (dataUtil == null)
			{
                dataUtil = new GameUIDataUtil();
                dataUtil.Init();
			}
			return dataUtil;
		}

		public void Init()
		{
		}


		public void SetPausedByPlayerIndex(int index)
		{
			pausedByPlayerIndex = index;
		}

		public int GetPausedByPlayerIndex()
		{
			return pausedByPlayerIndex;
		}


		public void SetLevelMode(LevelMode mode)
		{
			levelMode = mode;
		}

		public void ResetTime()
		{
			fLevelTime = 0f;
		}

		public void Update()
		{
			fLevelTime += TimeCounter.DeltaTime;
		}

		/// <summary>
		/// Receives the broadcasts sent by AddTrainningNotice and AddExpressNotice. A positive
		/// TrainNoticeType wins and the expression fields are then ignored; a message whose three
		/// values are all 0 or below adds nothing.
		/// </summary>
		[GameMessageHandler(NetMsgId.GameNotice)]
		public static void ONGameNotice(NetHost svr_, Message msg)
		{
			GameNoticeMessage gm = msg as GameNoticeMessage;

			if (gm.TrainNoticeType > 0)
			{
				IngameNotice trainNotice = new IngameNotice();
				trainNotice.noticeState = IngameNoticeState.INGAME_NOTICE_TRAINNING;
				trainNotice.trainningType = (NoticeTrainningType)gm.TrainNoticeType;
				GameUIDataUtil.GetInstance().AddIngameNotice(trainNotice);
			}
			else if (gm.Express1 > 0 || gm.Express2 > 0)
			{
				// Slot 0 takes Express1 and slot 1 takes Express2, the same order in which
				// AddExpressNotice sends them.
				exparr[0] = (NoticeExpressType)gm.Express1;
				exparr[1] = (NoticeExpressType)gm.Express2;
				IngameNotice expressNotice = new IngameNotice();
				expressNotice.noticeState = IngameNoticeState.INGAME_NOTICE_EXPRESSION;
				expressNotice.arrPlyNoticeExp = exparr;
				GameUIDataUtil.GetInstance().AddIngameNotice(expressNotice);
			}
		}

		/// <summary>
		/// A caller without authority does nothing. With authority the notice is queued locally,
		/// and only the server also broadcasts it, so other peers receive it through ONGameNotice.
		/// </summary>
		public void AddTrainningNotice(NoticeTrainningType trainType)
		{
			if (Game.hasAuthority)
			{
				IngameNotice notice = new IngameNotice();
				notice.noticeState = IngameNoticeState.INGAME_NOTICE_TRAINNING;
				notice.trainningType = trainType;
				AddIngameNotice(notice);

				if (Game.isServer)
				{
					GameNoticeMessage msg = Message.CreateMessage(NetMsgId.GameNotice, true) as GameNoticeMessage;
					msg.Reset();
					// Only TrainNoticeType is filled in, so receivers take the training branch of
					// ONGameNotice.
					msg.TrainNoticeType = (int)trainType;
					GameNetWorkSystem.BroadcastMessage(msg);
				}
			}
		}


		/// <summary>
		/// arrExp needs at least two entries because indexes 0 and 1 are sent, and the local notice
		/// holds the caller's array reference rather than a copy. Two EXPRESS_NONE values still
		/// queue a local notice, but receivers drop it, since neither value is above 0.
		/// </summary>
		public void AddExpressNotice(NoticeExpressType[] arrExp)
		{
			if (Game.hasAuthority)
			{
				IngameNotice notice = new IngameNotice();
				notice.noticeState = IngameNoticeState.INGAME_NOTICE_EXPRESSION;
				notice.arrPlyNoticeExp = arrExp;
				AddIngameNotice(notice);
				
				if (Game.isServer)
				{
					GameNoticeMessage msg = Message.CreateMessage(NetMsgId.GameNotice, true) as GameNoticeMessage;
					msg.Reset();
					msg.Express1 = (int)arrExp[0];
					msg.Express2 = (int)arrExp[1];
					GameNetWorkSystem.BroadcastMessage(msg);
				}
			}
		}

        /// <summary>
        /// Unlike the other Add methods, this one has no authority check and no broadcast, so the
        /// beacon notice exists only on the calling side.
        /// </summary>
        public void AddBeaconNotice(bool reached, float seconds)
        {
            IngameNotice notice = new IngameNotice();
            notice.noticeState = IngameNoticeState.INGAME_NOTICE_BEACON;

            InGameBeaconNotice ign;
            ign.reach = reached;
            ign.seconds = seconds;
            notice.beaconData = ign;
            AddIngameNotice(notice);
        }

        /// <summary>
        /// Inserting at index 0 keeps the newest notice first, so reads and pops are last-in
        /// first-out: adding A then B gives [B, A], and one pop leaves [A].
        /// </summary>
        private void AddIngameNotice(IngameNotice notice)
		{
			listNotice.Insert(0, notice);
		}

		/// <summary>
		/// Returns null when no mode has been set or the mode is not a CoopMode; GetRhythmMode
		/// behaves the same way for RhythmMode.
		/// </summary>
		public CoopMode GetCoopMode()
		{
            return levelMode as CoopMode;
		}

        public RhythmMode GetRhythmMode()
        {
            return levelMode as RhythmMode;
        }

		public bool IsPaused()
		{
			return paused;
		}

		/// <summary>
		/// Acts only while time is running. A second call while timeScale is 0 changes nothing and
		/// does not call LevelPause again, and the ECS level is notified only when both ECS.Current
		/// and Level.CurLevel exist.
		/// </summary>
		public void PauseGame()
		{
			if (Time.timeScale > 0f)
			{
				Time.timeScale = 0f;
				paused = true;
				if (ECS.Current != null && Level.CurLevel != null)
				{
					ECS.Current.LevelPause(Level.CurLevel);
				}
			}
		}

		/// <summary>
		/// Any scale below 1, for example 0.5, is set to exactly 1 and clears paused; a scale of 1
		/// or more is left alone.
		/// </summary>
		public void RecoverGame()
		{
			if (Time.timeScale < 1f)
			{
				Time.timeScale = 1f;
				paused = false;
			}
		}

		/// <summary>
		/// Disables the first camera in the CameraConfig list; nothing happens when ECS, the config
		/// or that camera is missing, or when the list is empty. OpenLevelCamera mirrors this to
		/// enable it.
		/// </summary>
		public void CloseLevelCamera()
		{
			if (ECS.Current != null)
			{
				CameraConfig cfg = ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_CameraConfig) as CameraConfig;
				if (cfg && cfg.cameras.Count > 0)
				{
					Camera main = cfg.cameras[0].thisCamera;
					if (main)
						main.enabled = false;
				}
			}
		}

		public void OpenLevelCamera()
		{
			if (ECS.Current != null)
			{
				CameraConfig cfg = ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_CameraConfig) as CameraConfig;
				if (cfg && cfg.cameras.Count > 0)
				{
					Camera main = cfg.cameras[0].thisCamera;
					if (main)
						main.enabled = true;
				}
			}
		}

		/// <summary>
		/// Converts ticks to seconds at 60 ticks per second. A completed level reports its finish
		/// tick, so 5400 ticks gives 90 seconds; otherwise the last tick counted so far is used.
		/// Level.CurLevel is read whenever ECS.Current exists.
		/// </summary>
		public float GetLevelTime()
		{
			if (ECS.Current != null)
			{
				if(Level.CurLevel.IsLevelComplete)
				{
					return Level.CurLevel.FinishUseTick * (1.0f / 60.0f);
				}
				return (float)TimeCounter.LastTick * (1.0f / 60.0f);
			}
			return 0f;
		}


		/// <summary>
		/// -1 signals that no ECS or item collect system was available, which keeps it apart from a
		/// real maximum of 0.
		/// </summary>
		public int GetItemMax(ItemType type)
		{
			if (ECS.Current != null)
			{
				ItemCollectSystem sys = ECS.Current.GetEntitySystem(EntitySystemType.EST_ItemCollectSystem) as ItemCollectSystem;
				if (sys != null)
				{
					return sys.GetItemMax(type);
				}
			}
			return -1;
		}

		/// <summary>
		/// Reads global counters rather than per-level data: Item_Type_Moon maps to MetalCnt, and
		/// every other type maps to CoinCnt.
		/// </summary>
		public int GetItemSum(ItemType type)
		{
            if (type == ItemType.Item_Type_Moon)
                return (int)GlobalCollectItem.MetalCnt;

            return (int)GlobalCollectItem.CoinCnt;
		}

        public int GetLevelBadgeNum(int levelId)
        {
            return ArchiveManager.data.collectData.GetLevelUniqueCollectCount(levelId);
        }

		/// <summary>
		/// The numeric value of the controller type is the index into the registered players list.
		/// The first item record of the requested type gives the count, and 0 is returned when the
		/// slot, the player or the record is absent.
		/// </summary>
		public int GetPlayerItemSum(PlayerControllerType ctrlType, ItemType type)
		{
			if (ECS.Current != null)
			{
				CreatureRegister reg = ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_CreatureRegister) as CreatureRegister;
				int index = (int)ctrlType;
				if (index < reg.players.Count)
				{
					Creature plyCrea = reg.players[index];
					if (plyCrea != null && plyCrea.IsPlayer)
					{
						for (int i = 0; i < plyCrea.listItem.Count; ++i)
						{
							CollectData data = plyCrea.listItem[i];
							if (data.type.Equals(type))
							{
								return data.collectCount;
							}
						}
					}
				}	
			}

			return 0;
		}

		/// <summary>
		/// Every missing case gives 0: no ECS, an index beyond the player list, or a slot that is
		/// empty or not a player.
		/// </summary>
		public int GetPlayerDeadTimes(PlayerControllerType ctrlType)
		{
			if (ECS.Current != null)
			{
				CreatureRegister reg = ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_CreatureRegister) as CreatureRegister;
				int index = (int)ctrlType;
				if (index < reg.players.Count)
				{
					Creature plyCrea = reg.players[index];
					if (plyCrea != null && plyCrea.IsPlayer)
					{
						return plyCrea.creatureStatus.GetDeadTimes();
					}
				}
				else
				{
					return 0;
				}
			}

			return 0;
		}

		/// <summary>
		/// Clients read the count held on the current level object, while other peers take it from
		/// the CreatureRegister component.
		/// </summary>
		public int GetToTalDeadTimes()
		{
			if (ECS.Current != null)
			{
				if (Game.isClient)
				{
					return Level.CurLevel.DeadCount;
				}
				CreatureRegister reg = ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_CreatureRegister) as CreatureRegister;
				return reg.deadCount;
			}

			return 0;
		}

		/// <summary>
		/// These sub-level lookups dereference ECS.Current directly, so they need a live ECS. They
		/// fall back to null, or -1 for the level number, only when the sub-level system itself is
		/// missing.
		/// </summary>
		private SubLevelPlayerInfo GetSubLevelPlayerInfo(PlayerControllerType plyType, int nSubLevelNo)
		{
			SubLevelSystem sys = ECS.Current.GetEntitySystem(EntitySystemType.EST_SubLevelSystem) as SubLevelSystem;
			if (sys != null)
			{
                return sys.GetSubLevelPlayerInfo(plyType, nSubLevelNo);
			}
            return null;
		}


		public SubLevelPlayerInfo GetCurrentSubLevelInfo(PlayerControllerType plyType)
		{
			SubLevelSystem sys = ECS.Current.GetEntitySystem(EntitySystemType.EST_SubLevelSystem) as SubLevelSystem;
			if (sys != null)
			{
				return sys.GetCurrentSubLevelInfo(plyType);
			}
			return null;
		}

		public int GetCurrentSubLevelNo(PlayerControllerType plyType)
		{
            SubLevelSystem sys = ECS.Current.GetEntitySystem(EntitySystemType.EST_SubLevelSystem) as SubLevelSystem;
			if (sys != null)
			{
				return sys.GetCurrentSubLevelNo(plyType);
			}
			return -1;
		}

        /// <summary>
        /// This parameterless overload goes to a static on SubLevelSystem and needs neither ECS nor
        /// a player type.
        /// </summary>
        public int GetCurrentSubLevelNo()
        {
            return SubLevelSystem.GetCurrentSubLevelNo();
        }


        /// <summary>
        /// This method, the two loaders below it and ReLoadLevel all send the same ELoadSavePoint
        /// event and differ only in where the level id and save index come from. This one pairs the
        /// selected level with SaveLoadSystem.lastSaveIdx.
        /// </summary>
        public void LoadLastSavePoint()
        {
            EventLoadSavePoint evt = new EventLoadSavePoint(EEvent.ELoadSavePoint);
            evt.levelID = SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected;
            evt.saveIdx = (uint)SaveLoadSystem.lastSaveIdx;
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELoadSavePoint, evt);
        }

        public void LoadSavepoint(uint nLevelId, uint index)
        {
            EventLoadSavePoint evt = new EventLoadSavePoint(EEvent.ELoadSavePoint);
            evt.levelID = nLevelId;
            evt.saveIdx = index;
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELoadSavePoint, evt);
        }

        public void LoadSavepointByIndex(uint index)
        {
            EventLoadSavePoint evt = new EventLoadSavePoint(EEvent.ELoadSavePoint);
            evt.levelID = SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected;
            evt.saveIdx = index;
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELoadSavePoint, evt);
        }

		//新玩家轨迹车第一次播出
		public bool IsTrainingLevelFirstComplete()
		{
			return Level.CurLevel && Level.CurLevel.IsTrainingLevelComplete;
		}

		//主线场景轨迹车第一次播出
		public bool IsMainLevelJustComplete()
		{
			return Level.CurLevel && Level.CurLevel.IsMainLevelComplete;
		}


		/// <summary>
		/// Returns false when ECS or the sub-level system is absent. IsLevelCompleteOrToBeComplete
		/// also returns true when IsStayToEnd reports true.
		/// </summary>
		public bool IsLevelComplete()
		{
			bool bLevelComplte = false;

			if (ECS.Current != null)
			{
				SubLevelSystem sys = ECS.Current.GetEntitySystem(EntitySystemType.EST_SubLevelSystem) as SubLevelSystem;
				if (sys != null)
				{
					bLevelComplte = sys.IsLevelComplete();
				}
			}
			return bLevelComplte;
		}

        public bool IsLevelCompleteOrToBeComplete()
        {
            bool levelCompleted = false;

            if (ECS.Current != null)
            {
                SubLevelSystem sys = ECS.Current.GetEntitySystem(EntitySystemType.EST_SubLevelSystem) as SubLevelSystem;
                if (sys != null)
                {
                    levelCompleted = sys.IsLevelComplete()||sys.IsStayToEnd();
                }
            }
            return levelCompleted;
        }

		/// <summary>
		/// Scales the 0–1 progress to a percentage, stretches it by 1.11 and caps it at 100, so the
		/// bar fills early: 0.5 gives 55.5, 0.9 gives 99.9, and anything above about 0.901 gives
		/// 100.
		/// </summary>
		public float GetCurrentLevelLoadingOrUnloadingProcess()
		{
			return Mathf.Min( Game.GetInstance().GetLevelLoadingOrUnloadingProcess() * 100f * 1.11f, 100f);
		}

		/// <summary>
		/// A level counts as locked only when its config marks it locked and LevelUnlockMgr has not
		/// unlocked it.
		/// </summary>
		public bool IsLevelLock(int lvIndex)
		{
			return Game.Instance.IsLevelConfigLock(lvIndex) && !SimpleSingleton<LevelUnlockMgr>.Instance.isLevelUnlock(lvIndex);
		}


        /// <summary>
        /// Counts every unique collectible entry whose LevelID matches, with the id widened to
        /// ulong for the comparison; GetStarCountByLevelId counts the same way.
        /// </summary>
        public int GetBadgeNumByLevelId(int lvId)
        {
            int badgeCount = 0;
            for (int j = 0; j < ArchiveManager.data.collectData.uniqueList.Count; j++)
            {
                if (ArchiveManager.data.collectData.uniqueList[j].LevelID == (ulong)lvId)
                {
                    badgeCount++;
                }
            }
            return badgeCount;
        }

        /// <summary>
        /// When several finish records share the id, the last one in the list wins, and 0 is
        /// returned when none match. GetDeadTimesByLevelId, GetLevelTimeByLevelId and
        /// GetMatchValueByLevelId scan the same way but default to -1, -1 and 0.
        /// </summary>
        public int GetLevelEnterCountByLevelId(int lvId)
        {
            int count = 0;

            for (int i = 0; i < ArchiveManager.data.levelFinishStat.Count; i++)
            {
                if (ArchiveManager.data.levelFinishStat[i].LevelID == lvId)
                {
                    count = ArchiveManager.data.levelFinishStat[i].EnterCount;
                }
            }

            return count;
        }

		public bool IsNewPlayerComing()
		{
			return ArchiveManager.data.isNewGame;
		}

		/// <summary>
		/// Never returns null: an empty queue yields the shared noticeIngameNone, whose state is
		/// INGAME_NOTICE_NONE. Because the same object comes back every time, callers must not
		/// modify it.
		/// </summary>
		public IngameNotice GetInGameNotice()
		{
            IngameNotice gn = null;      
            if (GetIngameNoticeNum() > 0)
            {
                gn = GetTopIngameNotice();
            }

            if(gn == null)
            {
                gn = noticeIngameNone;
            }
            
			return gn;
		}
		
		/// <summary>
		/// Removes the newest notice and does nothing on an empty list.
		/// </summary>
		public void PopupIngameNotice()
		{
			if (listNotice.Count > 0)
			{
				listNotice.RemoveAt(0);
			}
		}

        public void ClearIngameNotice()
        {
            listNotice.Clear();
        }
		
		public int GetIngameNoticeNum()
		{
			return listNotice.Count;
		}

        public IngameNotice GetTopIngameNotice()
        {
            if (listNotice.Count > 0)
            {
                return listNotice[0];
            }
            return null;
        }


		//搜索Load菜单里的某一个具体的Elem
		public LoadingViewDataTableItem GetLoadingViewDataByLevelId(int levelId)
		{
			LoadingViewDataTableReader tb = Game.GetExcelDataManager().GetLoadingViewDataTableReader();
			if (tb != null)
			{
				return tb.GetLoadingViewData_byID(levelId);
			}

			return null;
		}


        /// <summary>
        /// The level id comes from GameRoomInfo.curLevelSelected cast to int, and an empty string
        /// is returned when the reader or the row is missing.
        /// </summary>
        public string GetCurrentActiveLevelSceneName()
        {
            string name = "";

            LevelDataTableReader reader = Game.GetExcelDataManager().GetLevelDataTableReader();

			if (reader != null)
			{
				LevelDataTableItem item = reader.GetLevelSheetData_byID((int)SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected);
				if (item != null)
				{
                    name = item.strLevelSceneName;
				}
			}
            return name;
        }

		/// <summary>
		/// Same lookup as the scene name, but returns the whole row, or null when the reader or the
		/// row is missing.
		/// </summary>
		public LevelDataTableItem GetCurrentLevelSheetData()
		{
            LevelDataTableItem item = null;

			LevelDataTableReader reader = Game.GetExcelDataManager().GetLevelDataTableReader();
			if (reader != null)
			{
				item = reader.GetLevelSheetData_byID((int)SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected);
			}
            return item;  
		}

        public LevelDataTableItem GetLevelSheetDataByLevelId(int levelId)
        {
            LevelDataTableItem item = null;

            LevelDataTableReader reader = Game.GetExcelDataManager().GetLevelDataTableReader();
            if (reader != null)
            {
                item = reader.GetLevelSheetData_byID(levelId);
            }
            return item;
        }

        public LevelDataTableItem GetLevelSheetDataByLevelIndex(int index)
        {
            LevelDataTableItem item = null;

            LevelDataTableReader reader = Game.GetExcelDataManager().GetLevelDataTableReader();
            if (reader != null )
            {
                item = reader.GetLevelSheetData_byIndex(index);
            }
            return item;
        }

		public LevelDataTableItem GetDisplayLevelSheetDataByIndex(int index)
		{
			LevelDataTableItem item = null;
			
			LevelDataTableReader reader = Game.GetExcelDataManager().GetLevelDataTableReader();
			if (reader != null )
			{
				item = reader.GetDiplayLevelData_ByIndex(index);
			}
			return item;
		}

		/// <summary>
		/// Sends the save-point load event for the selected level with save index 0.
		/// </summary>
		public void ReLoadLevel()
        {
            EventLoadSavePoint evt = new EventLoadSavePoint(EEvent.ELoadSavePoint);
            evt.levelID = SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected;
            evt.saveIdx = 0;
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELoadSavePoint, evt);
        } 

		private bool IsUnloadComplete()
		{
			return (GameState.CurState() == EGameState.Idle);
		}

		public float GetCreatureMaxLegalDistance()
		{
			return (ECS.Current.GetEntitySystem(EntitySystemType.EST_KeepInDistanceSystem) as KeepInDistanceSystem).distanceRange.FloatValue;
		}

		public float GetCreatureWarningDistance()
		{
			return (ECS.Current.GetEntitySystem(EntitySystemType.EST_KeepInDistanceSystem) as KeepInDistanceSystem).warningRange.FloatValue;
		}

		public float GetCreatureDistanceRatio()
		{
            return (ECS.Current.GetEntitySystem(EntitySystemType.EST_KeepInDistanceSystem) as KeepInDistanceSystem).GetPlayerDistanceRatio();
		}

		/// <summary>
		/// Last save index seen by EnterNewSavePointArea, starting at 0.
		/// </summary>
		private int prevSaveIdx = 0;
		//当玩家存储节点变化的时候
		public bool EnterNewSavePointArea()
		{
			// An edge detector meant to be polled, returning true once each time lastSaveIdx
			// changes to a nonzero value. From prev 0 and last 3 it returns true and stores 3, and
			// the next call returns false. A move to 0 returns false but stores 0, so a later
			// return to 3 is reported again.
			if (prevSaveIdx != SaveLoadSystem.lastSaveIdx && SaveLoadSystem.lastSaveIdx != 0)
			{
                prevSaveIdx = SaveLoadSystem.lastSaveIdx;
				return true;
			}
            prevSaveIdx = SaveLoadSystem.lastSaveIdx;
			return false;
		}

		/// <summary>
		/// Returns null when the register system is missing or has no creature for that controller
		/// type.
		/// </summary>
		private Creature GetCreatureByPlayerType(PlayerControllerType type)
		{
			CreatureRegisterSystem mgr = ECS.Current.GetEntitySystem(EntitySystemType.EST_CreatureRegisterSystem) as CreatureRegisterSystem;
			Creature crea = null;

			if (mgr != null)
			{
				crea = mgr.GetCreatureByControllerType(type);
			}

			return crea;
		}

		/// <summary>
		/// Clients take the average stored on the current level, while other peers compute it from
		/// the challenge area system.
		/// </summary>
		public int GetAverageChallengeScore()
		{
			if (Game.isClient)
			{
				return Level.CurLevel.AvgMatch;
			}
			return(ECS.Current.GetEntitySystem(EntitySystemType.EST_ChallengeAreaSystem) as ChallengeAreaSystem).CalcAverageScore();
		}

		public bool IsUISceneInitialized()
		{
			return isInitialize;
		}

        public void InitializeUIScene()
        {
            isInitialize = true;
        }

		/// <summary>
		/// Loads the UI scene additively on top of the level. The guard only holds once
		/// InitializeUIScene has set the flag, so each call made before that loads the scene.
		/// </summary>
		public void LoadLevelUIScene()
		{
			if (!isInitialize)
			{
                SceneManager.LoadScene("BipedGameUI", LoadSceneMode.Additive);
			}
		}

        /// <summary>
        /// Skips the cinematic menu state when the level row is missing or when IsSaveLoadGame
        /// reports a restore from a save.
        /// </summary>
        public void LoadLevelUISceneStart(int nlevelid)
        {
            GameMenuManager.GetInstance().RefreshUINode();
            LevelDataTableItem item = ExcelDataManager.GetInstance().GetLevelDataTableReader().GetLevelSheetData_byID(nlevelid);
            if (item != null && !GetInstance().IsSaveLoadGame())
            {
                GameMenuManager.GetInstance().ChangeToGamingMenuStateAndCinematicNodeState(item.fMovieStayTime);
            }
		}

		public Challenge GetCurrentChallenge()
		{
			return ChallengeAreaSystem.currentChallenge;
		}

		public int GetDeadTimesByLevelId(int levelId)
		{
			int count = -1;

			for (int i = 0; i < ArchiveManager.data.levelFinishStat.Count; i++)
			{
				if (ArchiveManager.data.levelFinishStat[i].LevelID == levelId)
				{
					count = ArchiveManager.data.levelFinishStat[i].DeadTimes;
				}
			}
			
			return count;
		}

		public float GetLevelTimeByLevelId(int levelId)
		{
			float fTime = -1f;
			
			for (int i = 0; i < ArchiveManager.data.levelFinishStat.Count; i++)
			{
				if (ArchiveManager.data.levelFinishStat[i].LevelID == levelId)
				{
					fTime =ArchiveManager.data.levelFinishStat[i].UseTime;
				}
			}
			
			return fTime;
		}

		public int GetStarCountByLevelId(int levelId)
		{			
			int starCount = 0;
			for (int j = 0; j < ArchiveManager.data.collectData.uniqueList.Count; j++)
			{
				if (ArchiveManager.data.collectData.uniqueList[j].LevelID == (ulong)levelId)
				{
					starCount++;
				}
			}
			
			return starCount;
		}

		public float GetMatchValueByLevelId(int levelId)
		{
			float fScore = 0f;
			for (int i = 0; i < ArchiveManager.data.levelFinishStat.Count; i++)
			{
				if (ArchiveManager.data.levelFinishStat[i].LevelID == levelId)
				{
					fScore = ArchiveManager.data.levelFinishStat[i].MatchValue;
				}
			}
			
			return fScore;
		}

        /// <summary>
        /// True when the loading target names both a level and a save above 0, or when
        /// SaveLoadSystem reports a load from save.
        /// </summary>
        public bool IsSaveLoadGame()
        {
            return (LevelLoadingState.targetLevel > 0 && LevelLoadingState.targetSave > 0) || SaveLoadSystem.isLoadFromSave;
		}

        public void SetOnlineRoomId(string id)
        {
            onlineData.ulCurrenRoomId = id;
        }

        public string GetOnlineRoomId()
        {
            return onlineData.ulCurrenRoomId;
        }
        
        public void ComfirmPlayer1Coming(bool bComfirm)
        {
            onlineData.bComfirmPlayer1 = bComfirm;
        }
        
        public void ComfirmPlayer2Coming(bool bComfirm)
        {
            onlineData.bComfirmPlayer2 = bComfirm;
        }

        public bool GetComfirmPlayer1()
        {
            return onlineData.bComfirmPlayer1;
        }

        public bool GetComfirmPlayer2()
        {
            return onlineData.bComfirmPlayer2;
        }
        
        /// <summary>
        /// Clears both player confirmations and the room id together.
        /// </summary>
        public void ResetOnlineData()
        {
            onlineData.bComfirmPlayer1 = false;
            onlineData.bComfirmPlayer2 = false;
            onlineData.ulCurrenRoomId = "";
        }

        /// <summary>
        /// True for a local room, for the room owner and for any client.
        /// </summary>
        public bool IsNeedToCheckOnlineState()
        {
            return GameState.IsLocalRoom() || GameState.IsRoomOwner || Game.isClient;
        }

		/// <summary>
		/// Notice queue with the newest entry at index 0.
		/// </summary>
		private List<IngameNotice> listNotice = new List<IngameNotice>();
        private IngameNotice noticeIngameNone = new IngameNotice();

		/// <summary>
		/// The single shared instance, created by GetInstance.
		/// </summary>
		private static GameUIDataUtil dataUtil = null;

		private static NoticeExpressType[] exparr = new NoticeExpressType[2];	//for expression notice , fit for reference type, may reuse it
        private OnlineGameRoomData onlineData = new OnlineGameRoomData();
		
        /// <summary>
        /// A plain holder for the room id and the two confirmations set through the online methods
        /// above.
        /// </summary>
        public class OnlineGameRoomData
        {
			public bool bComfirmPlayer1;
			public bool bComfirmPlayer2;
			public string ulCurrenRoomId = "";
        }

	}
}
