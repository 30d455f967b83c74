/*
 * Game state that unloads the current level scene, frees unused assets, then either loads the next
 * level or routes the player to a menu state, as chosen by the static target fields that Leave
 * resets. Enter unloads first when a level is loaded, otherwise it loads after a short timer.
 * Unloading runs UnloadSceneAsync, then a timer poll of Resources.UnloadUnusedAssets, then
 * UnLoadLevelCb; loading runs LoadSceneAsync, then LoadLevelComplete. Network games then poll
 * CheckNetGameLoadFinish, which trades load-finish messages through the static instance reference
 * until every player is done.
 */
using dorbero;
using System;
using Biped;
using UnityEngine;
namespace Biped
{
	[GameMessageSinkAttribute]
	public class LevelLoadingState : GameState
	{
		/// <summary>
		/// Level index to load; -1 means none, so an unload ends in menu routing instead of a load.
		/// </summary>
		public static int targetLevel = -1;
		/// <summary>
		/// Save point to resume; 0 starts fresh through SaveLoadSystem.Reset.
		/// </summary>
		public static uint targetSave = 0;
		/// <summary>
		/// State to switch to once loading ends; the GameSvr and GameClient values start the
		/// load-finish polling.
		/// </summary>
		public static EGameState targetState = EGameState.Idle;
		public static EGameState fromState = EGameState.Idle;
		/// <summary>
		/// Picks the menu route in UnLoadLevelCb when no target level is set; Leave does not reset
		/// it.
		/// </summary>
		public static ELeaveReason leaveReason = ELeaveReason.LevelFinish;
		public static float process = 0.0f;

		private bool _snapInited = false;

		private int mLoadLevelTimerID = -1;

		/// <summary>
		/// Set in Enter and cleared in Leave so the static network handler reaches only the active
		/// state.
		/// </summary>
		private static LevelLoadingState instance = null;

		// 是否关卡初始化完成
		public bool SnapInited
		{
			get
			{
				return _snapInited;
			}

			private set
			{
				_snapInited = value;
			}
		}

		private bool _levelStarted = false;
		public bool LevelStarted
		{
			get
			{
				return _levelStarted;
			}

			private set
			{
				_levelStarted = value;
			}
		}

		private void LoadTask()
		{
			if (!string.IsNullOrEmpty(GameState.strCurLevel))
			{
				UnLoadLevel();
			}
			else
			{
				if(targetLevel >= 0)
				{
					DoLoadLevel();
				}
			}
		}

		protected override void Enter()
		{
			base.Enter();
			// These flags gate CheckNetGameLoadFinish, so they must start false on each entry.
			readySend = false;
			removeUnUseAssetsTimerId = -1;
			SnapInited = false;
			LevelStarted = false;

			// The level start and snapshot init events set LevelStarted and SnapInited.
			SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELevelStart, OnLevelStart, false);
			SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELevelSnapInit, OnSnapInit, false);
			SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELobbyOtherLeave, OnOtherLeave, false);

			instance = this;

			svrLeaveGameFlag = false;

			if (!string.IsNullOrEmpty(GameState.strCurLevel))
			{
				UnLoadLevel();
			}
			else
			{
				if (targetLevel >= 0)
				{
					// The id is kept so Leave can cancel a load that has not started yet.
					mLoadLevelTimerID = SimpleSingleton<Timer>.Instance.AddTimer(DoLoadLevel, 0.1f, 0);
				}
			}
		}

		protected override void Leave()
		{
			base.Leave();

			// 清空目标关卡
			targetLevel = -1;
			targetSave = 0;
			targetState = EGameState.Idle;
			fromState = EGameState.Idle;
			process = 0;

			SnapInited = false;
			LevelStarted = false;
			readySend = false;
			// Cancelling both timers and the poll keeps their callbacks from running after the
			// state has left.
			SimpleSingleton<Timer>.Instance.CancelTimer(mLoadLevelTimerID);
			SimpleSingleton<Timer>.Instance.CancelTimer(removeUnUseAssetsTimerId);
			StopNetGameLoadFinishCheck();
			// 移除事件注册
			SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELevelStart, OnLevelStart);
			SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELevelSnapInit, OnSnapInit);
			SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELobbyOtherLeave, OnOtherLeave);

			instance = null;

			svrLeaveGameFlag = false;

			// Clears each player's load-finish flag so the next network load starts with nobody
			// counted as finished.
			for(int i=0; i<SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count; ++i)
			{
				SimpleSingleton<GameRoomInfo>.Instance.creatureInfos[i].loadFinish = false; ;
			}
		}

		private void UnLoadLevel()
		{
			// 走正常退出不能调用卸载，incremental时会报错,异步卸载
			
			MonoSingleton<LoadSceneManager>.Instance.UnloadSceneAsync(GameState.strCurLevel, UnLoadLevelComplete);
		}

		private string unloadLevel = "";

		private int removeUnUseAssetsTimerId = -1;

		private void UnLoadLevelComplete(string level, bool isDone)
		{
			// strCurLevel is cleared whatever isDone reports.
			GameState.strCurLevel = "";
				
			unloadLevel = level;

			/// 移除无用内存
			assetsRemvoe_AsynOp_ = Resources.UnloadUnusedAssets();
			/// 轮询方式检查 Remove释放结束
			removeUnUseAssetsTimerId = SimpleSingleton<Timer>.Instance.AddTimer(UnloadUnusedAssetsCallBack, 0.1f, -1);
			
		}

		private void UnLoadLevelCb()
		{
			// After an unload a set targetLevel is loaded next; otherwise the first matching case
			// wins: BackToMenu, a room target with Photon disconnected, a room target, LostConn,
			// then the default of targetState plus credits, workshop browser or level select.
			SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELevelUnLoadFinish, unloadLevel);
			if (targetLevel >= 0)
			{
				DoLoadLevel();
			}
			else
			{
				if (leaveReason == ELeaveReason.BackToMenu)
				{
					GameState.ChangeState(EGameState.Idle);
					MonoSingleton<Game>.Instance.EnterFacebookUI("");
				}
				else if(isUnLoadNetGame() && !MonoSingleton<Biped.Multiplayer.Photon.PhotonClient>.Instance.IsPeerConnected)
				{
					SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.EUINotify, new UINoitfyParam(UINotifyType.UI_NetGame_LoadingDisConnect));
					MonoSingleton<Game>.Instance.EnterFacebookUI("");
					GameState.ChangeState(EGameState.Idle);
				}
				else if (isUnLoadNetGame())
				{
					if(Level.IsLevelOfLevelEditor)
                    {
                        GameMenuManager.GetInstance().SetGameMenuState(GameMenuStateType.Game_MenuState_MainMenu);
                        GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_WorkshopBrowser);
                    }
					else
					{
						MonoSingleton<Game>.Instance.EnterRoomLobbyReadyUI();
					}
					GameState.ChangeState(targetState);
				}
				else if (ELeaveReason.LostConn == leaveReason)
				{
					MonoSingleton<Game>.Instance.EnterFacebookUI("");
					GameState.ChangeState(targetState);
				}
				else
				{
					GameState.ChangeState(targetState);
					if (SimpleSingleton<LevelUnlockMgr>.GetInstance().isAllMainlineLevelFinished)
                    {
                        MonoSingleton<Game>.Instance.EnterCreditUI();
                    }
					else
					{
						if (Level.IsLevelOfLevelEditor)
						{
							// BackFromLevelEditor is used once: when set it is cleared and the
							// menu is left as it is.
							if(Level.BackFromLevelEditor)
							{
								Level.BackFromLevelEditor = false;
							}
							else
							{
								GameMenuManager.GetInstance().SetGameMenuState(GameMenuStateType.Game_MenuState_MainMenu);
								GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_WorkshopBrowser);
							}
						}
						else
						{
							MonoSingleton<Game>.Instance.EnterSelectUI();
						}
					}
				}
			}
		}


		private AsyncOperation assetsRemvoe_AsynOp_ = null;
		void UnloadUnusedAssetsCallBack()
		{
			// Does nothing until the asset unload reports done; the poll is cancelled before GC
			// and routing so routing runs once.
			if(assetsRemvoe_AsynOp_.isDone)
			{
				SimpleSingleton<Timer>.Instance.CancelTimer(removeUnUseAssetsTimerId);
				removeUnUseAssetsTimerId = -1;

				GC.Collect();
				UnLoadLevelCb();
			}
		}

		private bool DisconnectWhileLoading()
		{
			return (GameNetWorkSystem.svr_ == null && GameNetWorkSystem.clients.Count == 0 ) || (!MonoSingleton<Biped.Multiplayer.Photon.PhotonClient>.Instance.IsPeerConnected);
		}

		private bool isUnLoadNetGame()
		{
			return targetState == EGameState.RoomSvr ||  EGameState.RoomClient  == targetState;
		}

		private bool isLoadNetGame()
		{
			return targetState == EGameState.GameSvr || EGameState.GameClient == targetState;
		}

		public bool svrLeaveGameFlag = false;
		private int NetGameLoadCheckTimerId = -1;
		
		private void StopNetGameLoadFinishCheck()
		{
			// An id of 0 or below counts as no running poll.
			if(NetGameLoadCheckTimerId > 0)
			{ 
				SimpleSingleton<Timer>.Instance.CancelTimer(NetGameLoadCheckTimerId);
				NetGameLoadCheckTimerId = -1;
			}
		}

		private void OnOtherLeave(object ev)
		{
			LobbyRoomLeaveEvent evt = ev as LobbyRoomLeaveEvent;
			CreatureInfo creatureTarget = SimpleSingleton<GameRoomInfo>.Instance.GetCreatureByUID(evt.UserPlatformIDWhoLeftTheRoom);
			// The local ready flag is cleared and the player removed only for a known other
			// player; ERemovePeer below is sent for every leave event.
			if (creatureTarget != null && evt.UserPlatformIDWhoLeftTheRoom != SimpleSingleton<LobbySystem>.Instance.LocalUID())
			{
				SimpleSingleton<GameRoomInfo>.Instance.GetCreatureByUID(SimpleSingleton<LobbySystem>.Instance.LocalUID()).ready = false;
				if (creatureTarget.p2pConnectIdx == -1)
				{
					Logger.LogInfo("lobbysvr notify other player " + evt.UserPlatformIDWhoLeftTheRoom.ToString() + " leave");
				}
				else
				{
					Logger.LogInfo("lobbysvr notify other player " + evt.UserPlatformIDWhoLeftTheRoom.ToString() + " leave");
				}

				SimpleSingleton<GameRoomInfo>.Instance.RemoveCreatureInfoByUID(evt.UserPlatformIDWhoLeftTheRoom);
			}

			SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ERemovePeer, evt.UserPlatformIDWhoLeftTheRoom);
		}

		[GameMessageHandlerAttribute(NetMsgId.S2CLoadFinish)]
		public static void OnLoadFinishNoitfy(NetHost svr_, Message msg)
		{
			SCLoadFinishMessage resp = msg as SCLoadFinishMessage;
			if (resp == null)
			{
				Debug.LogError("Wrong message handler for message of type " + msg.GetType().Name + ".");
				return;
			}

			// With no active loading state the message is dropped.
			if (instance == null) return;

			// A server in RoomClient state has left the game; the next CheckNetGameLoadFinish tick
			// acts on the flag.
			if(resp.svrState_ == (int)EGameState.RoomClient)
			{
				instance.svrLeaveGameFlag = true;
				return;
			}

			// Marks the first player whose userID matches finishUID; an unknown UID changes
			// nothing.
			for (int i = 0; i < SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count; ++i)
			{
				if (SimpleSingleton<GameRoomInfo>.Instance.creatureInfos[i].userID == resp.finishUID)
				{
					SimpleSingleton<GameRoomInfo>.Instance.creatureInfos[i].loadFinish = true;
					
					return;
				}
			}
		}

		private void CheckNetGameLoadFinish()
		{
			// Runs on each poll tick; the abort checks run first in fixed order (server left,
			// Photon disconnected, no network server or clients, level already complete), and only
			// when none applies does this side report its load.
			if(svrLeaveGameFlag)
			{
				targetState = EGameState.RoomClient;
				targetLevel = -1;
				leaveReason = ELeaveReason.LevelAbort;
				StopNetGameLoadFinishCheck();
				UnLoadLevel();
			} 			
			else if (!MonoSingleton<Biped.Multiplayer.Photon.PhotonClient>.Instance.IsConnected)
			{
				StopNetGameLoadFinishCheck();
				MonoSingleton<LoadSceneManager>.Instance.UnloadSceneAsync(GameState.strCurLevel, (level, isDone) =>
				{
					UnLoadLevelComplete(level, isDone);
					GameState.ChangeState(EGameState.Idle);
					MonoSingleton<Game>.Instance.EnterFacebookUI("");
					SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.EUINotify, new UINoitfyParam(UINotifyType.UI_InGame_SteamLogOut));
				});
			}
			else if (GameNetWorkSystem.svr_ == null && GameNetWorkSystem.clients.Count == 0)
			{
				StopNetGameLoadFinishCheck();
				MonoSingleton<LoadSceneManager>.Instance.UnloadSceneAsync(GameState.strCurLevel, (level, isDone) =>
				{
					UnLoadLevelComplete(level, isDone);

					if (Game.isServer)
					{
						targetState = EGameState.RoomSvr;
						GameState.ChangeState(EGameState.RoomSvr);
						MonoSingleton<Game>.Instance.EnterRoomLobbyReadyUI();
					}
					else
					{
						GameState.ChangeState(EGameState.Idle);
						MonoSingleton<Game>.Instance.EnterFacebookUI("");
						SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.EUINotify, new UINoitfyParam(UINotifyType.UI_InGame_SteamLogOut));
					}
				});
			}
			else if (GameState.isLevelComplete)
			{
				targetState = EGameState.RoomClient;
				targetLevel = -1;
				leaveReason = ELeaveReason.LevelFinish;
				StopNetGameLoadFinishCheck();
				UnLoadLevel();
			}
			else if(targetState == EGameState.GameClient)
			{
				// Clients report only after both the level start and the snapshot init; readySend
				// makes the message go once.
				if(LevelStarted && SnapInited && !readySend)
				{
					readySend = true;
					CSLoadFinishMessage msg_ = (CSLoadFinishMessage)Message.CreateMessage(NetMsgId.C2SLoadFinish);
					msg_.finishUID = SimpleSingleton<LobbySystem>.Instance.LocalUID();
					GameNetWorkSystem.SendMessage(msg_);
				}
			}
			else if(targetState == EGameState.GameSvr)
			{
				// The server needs only the level start; it marks itself finished and broadcasts
				// its state, which OnLoadFinishNoitfy reads on clients.
				if (LevelStarted && !readySend)
				{
					readySend = true;
					SimpleSingleton<GameRoomInfo>.Instance.GetCreatureByUID(SimpleSingleton<LobbySystem>.Instance.LocalUID()).loadFinish = true;
					SCLoadFinishMessage msg_ = (SCLoadFinishMessage)Message.CreateMessage(NetMsgId.S2CLoadFinish);
					msg_.svrState_ = (int)GameState.CurState();
					msg_.finishUID = SimpleSingleton<LobbySystem>.Instance.LocalUID();
					GameNetWorkSystem.BroadcastMessage(msg_);
				}
			}

			// Once every player is marked finished the poll stops and the state moves to
			// targetState.
			if(SimpleSingleton<GameRoomInfo>.Instance.allPlayerLoadFinish())
			{
				SimpleSingleton<Timer>.Instance.CancelTimer(NetGameLoadCheckTimerId);
				SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.EAllLoadFinish, null);
				GameState.ChangeState(targetState);
			}
		}

		private bool _readySend = false;
		private bool readySend
		{
			get
			{
				return _readySend;
			}

			set
			{
				_readySend = value;
			}
		}


		private void OnSnapInit(object ev)
		{	
			SnapInited = true;
			Logger.LogInfo("recv Client SnapInitPkg ");
		}

		private void OnLevelStart(object ev)
		{
			LevelStarted = true;
			Logger.LogInfo("localLevelStarted");
		}

		/// <summary>
		/// isDone is the load result. Only network games start the polling check, and other games
		/// switch state at once.
		/// </summary>
		private void LoadLevelComplete(string level, bool isDone)
		{
			Logger.LogInfo("LoadLevelComplete " + level + " " + isDone);
			GC.Collect();
			if (isDone)
			{

				GameState.strCurLevel = level;
				if(isLoadNetGame())
				{
					// Network loads wait for every player; the id lets StopNetGameLoadFinishCheck
					// and Leave cancel the poll.
					NetGameLoadCheckTimerId =  SimpleSingleton<Timer>.Instance.AddTimer(CheckNetGameLoadFinish, 0.1f, -1);
				}
				else
				{
					GameState.ChangeState(targetState);
				}
				
			}
			else
			{
				Logger.LogError("loadLevel fail");
				GameState.ChangeState(EGameState.Idle);
			}
		}

		public void DoLoadLevel()
		{
			SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected = (uint)targetLevel;
			if (targetState == EGameState.LocalGame)
			{

				// A local game rebuilds the player list from the level table: defaultPlayerNum 2
				// gives local players with IDs 1 and 2 named Player_1 and Player_2.
				SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Clear();

				LevelDataTableItem levelData = MonoSingleton<Game>.Instance.GetLevelInfo(SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected);

				if(levelData != null)
				{
					for (int i = 0; i < levelData.defaultPlayerNum;++i)
					{
						CreatureInfo player = new CreatureInfo((ulong)(1 + i), "Player_" + (i + 1), -1);
						player.isLocal = true;
						SimpleSingleton<GameRoomInfo>.Instance.AppendCreature(player);
					}
				}
			}

			if (targetSave > 0)
			{
				// The stored pass ticks and death count are restored only when the save point is
				// found; otherwise just the index is set.
				SaveLoadSystem.TargetLoadIndx = targetSave;

				LevelSavePoint sp = new LevelSavePoint();
				if (SimpleSingleton<ArchiveManager>.Instance.GetSavePoint(targetLevel, (int)targetSave, ref sp))
				{
					SaveLoadSystem.prevTick = sp.passTick;
					SaveLoadSystem.prevDead = sp.deadTimes;
				}
			}
			else
			{
				SaveLoadSystem.Reset();
			}


			// 这里的targetLevel是需要加载的关卡索引
			string LevelScene = MonoSingleton<Game>.Instance.GetLevelScene(targetLevel);

			// An empty scene name starts no load, so LoadLevelComplete never runs and the state
			// does not change.
			if (!LevelScene.Equals(""))
			{
				// Low priority makes Unity spend less time per frame on the async load.
				Application.backgroundLoadingPriority = ThreadPriority.Low;
				MonoSingleton<LoadSceneManager>.Instance.LoadSceneAsync(LevelScene, LoadLevelComplete);
			}
		}
	}
}
