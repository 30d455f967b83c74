/*
 * Three game states for networked play, each subscribing its event handlers in Enter and removing
 * the same set in Leave. RoomClientState covers a client waiting in a room, GameSvrState the
 * hosting side during a game, and GameClientState a client during a game. Each keeps a static
 * instance that is set in Enter and cleared in Leave. The static handlers tagged with a NetMsgId
 * check that instance, so a network message is acted on only while its state is current. Incoming
 * messages mostly become local events or state changes, and leaving a game picks the next state
 * from the leave reason.
 */
using UnityEngine;
using Biped.Multiplayer.Photon;
using Peer = Photon.Realtime.Player;
using Room = Photon.Realtime.Room;
using Biped;

using Biped.Multiplayer;
using Steamworks;

namespace Biped
{
    [GameMessageSinkAttribute]
    public class RoomClientState : GameState
    {
        protected override void Enter()
        {
            // Set first so the static message handlers treat this state as active as soon as it is
            // entered.
            instance = this;
            GameIdx = 0;
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ECreateLocalOp, OnCreateLocal, false);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELeaveRoomOp, OnLeaveRoom, false);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EForInviteFriends, ForInviteFriends, false);

            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELostConnect, OnLostConnect, false);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ESvrStartGame, OnGameStart, false);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELobbyReadyOp, OnPlayerReady, false);

            GlobalCollectItem.CalcUniqueTaken();

            // Clears flags that an earlier game may have left set.
            isReConnect = false;
            isLevelComplete = false;

            // If Photon is already disconnected on entry, the logout path runs at once: the UI is
            // notified and the room is left.
            if (!MonoSingleton<PhotonClient>.Instance.IsConnected)
            {
                OnSteamLogOut(null);
            }
        }
        void ForInviteFriends(object ev)
        {
            MonoSingleton<Game>.Instance.EnterFacebookUI();
            GameState.ChangeState(EGameState.Idle);
        }

        /// <summary>
        /// Also called directly from Enter with a null argument, so it does not read ev.
        /// </summary>
        void OnSteamLogOut(object ev)
        {
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.EUINotify, new UINoitfyParam(UINotifyType.UI_InRoom_SteamLogOut));
            SimpleSingleton<LobbySystem>.Instance.LeaveRoom();
        }

        protected override void Leave()
        {
            instance = null;
            SimpleSingleton<SnapShotMgr>.Instance.Reset();

            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ECreateLocalOp, OnCreateLocal);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELeaveRoomOp, OnLeaveRoom);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.EForInviteFriends, ForInviteFriends);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELostConnect, OnLostConnect);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ESvrStartGame, OnGameStart);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELobbyReadyOp, OnPlayerReady);

            // Clears every player's ready flag so nobody is still ready when a room state is
            // entered again.
            for (int i = 0; i < SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count; ++i)
            {
                SimpleSingleton<GameRoomInfo>.Instance.creatureInfos[i].ready = false;
            }
        }

        /// <summary>
        /// Forwards the server's start message as an ESvrStartGame event that carries the message
        /// itself. OnGameStart receives it only while this state has it registered.
        /// </summary>
        [GameMessageHandlerAttribute(NetMsgId.StartGame)]
        public static void OnGameStartMsg(NetHost host, Message msg)
        {
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ESvrStartGame, msg);
        }

        [GameMessageHandlerAttribute(NetMsgId.RoomCancel)]
        public static void OnRoomCancel(NetHost host, Message msg)
        {
            RoomOwnerCancelMessage msgData = msg as RoomOwnerCancelMessage;
            // Acts only while RoomClientState is current and the message has the expected type;
            // otherwise the message is dropped.
            if (instance != null && msgData != null)
            {
                SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.EUINotify, new UINoitfyParam(UINotifyType.UI_NetRoom_OwnerCancel));
                GameState.ChangeState(EGameState.Idle);
            }
        }

        void OnPlayerReady(object ev)
        {
            // Sends the local player's UID to the server in a C2SReady message.
            C2SReady msg = Message.CreateMessage(NetMsgId.C2SReady) as C2SReady;
            msg.ReadyUID = SimpleSingleton<LobbySystem>.Instance.LocalUID();


            GameNetWorkSystem.SendMessage(msg);
        }

        [GameMessageHandlerAttribute(NetMsgId.LobbyInfo)]
        public static void OnLobbyInfo(NetHost svr, Message msg)
        {
            LobbyInfoMessage msgData = msg as LobbyInfoMessage;

            if (instance != null && msgData != null)
            {
                // The room list is replaced, not merged. It is cleared, refilled from the message,
                // and then listeners are told through ELobbyClientRoomInfo.
                SimpleSingleton<GameRoomInfo>.Instance.Clear();
                SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected = msgData.curLevel;

                for (int i = 0; i < msgData.creatureInfos.Count; ++i)
                {
                    CreatureInfo info = new CreatureInfo(msgData.creatureInfos[i]);

                    Logger.LogInfo(" LobbyInfo UiD targetLevel " + info.userID, null);

                    SimpleSingleton<GameRoomInfo>.Instance.AppendCreature(info);
                }

                SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELobbyClientRoomInfo);
            }
        }

        [GameMessageHandlerAttribute(NetMsgId.ChangeLevel)]
        public static void OnChangeLevel(NetHost svr, Message msg)
        {
            S2CChangeLevel msgData = msg as S2CChangeLevel;
            if (instance != null && msgData != null)
            {
                SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected = msgData.level;
                // The local unique-item state is recalculated before the server's uniqueTaken data
                // is passed in.
                GlobalCollectItem.CalcUniqueTaken();
                GlobalCollectItem.UniqueTakenInit(msgData.uniqueTaken);
            }
        }



        void OnGameStart(object ev)
        {
            Logger.LogInfo("recv svr game start !!!!!!", null);

            // The payload is the message forwarded by OnGameStartMsg. GameIdx and the reconnect
            // flag are copied from it before loading starts.
            StartGameMessage msg = ev as StartGameMessage;
            GameState.GameIdx = msg.gameIdx;
            GameState.isReConnect = msg.isReconnect;

            GameMenuManager.GetInstance().HideAllMenu();

            GameMenuManager.GetInstance().SetGameMenuState(GameMenuStateType.Game_MenuState_Loading);
            GameMenuManager.GetInstance().SendMenuEvent(GameMenuType.Game_Menu_Loading, MenuEventType.Evt_Button_Down, (int)SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected);
            
            // Loads the selected level from save index 0 and targets the GameClient state.
            LoadGame(SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected, 0, EGameState.GameClient);
        }

        void OnLeaveRoom(object ev)
        {
            GameState.ChangeState(EGameState.Idle);
        }
        void OnLostConnect(object ev)
        {
            // Clears both ready and loadFinish for every player before dropping to Idle.
            for (int i = 0; i < SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count; ++i)
            {
                SimpleSingleton<GameRoomInfo>.Instance.creatureInfos[i].ready = false;
                SimpleSingleton<GameRoomInfo>.Instance.creatureInfos[i].loadFinish = false;
            }

            GameState.ChangeState(EGameState.Idle);
        }

        void OnCreateLocal(object ev)
        {
            GameState.ChangeState(EGameState.LocalRoom);
        }
        private static RoomClientState instance;
    }

    public partial class GameSvrState : GameState
    {
        /// <summary>
        /// Host side of a running game. It sets instance and subscribes the handlers that Leave
        /// removes again.
        /// </summary>
        protected override void Enter()
        {
            instance = this;
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELeaveGameOp, OnLeaveGame, false);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELeaveRoomOp, OnLeaveRoom, false);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EForInviteFriends, ForInviteFriends, false);

            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELostConnect, OnLostConnect, false);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELobbyOtherEnter, OnOtherEnter, false);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EGameVaildCheck, OnCheckVaild, false);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ESteamLogout, OnSteamLogout, false);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELoadSavePoint, OnLoadSavePoint, false);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELobbyOtherLeave, OnOtherLeave, false);
        }
        /// <summary>
        /// Goes through ELeaveGameOp with BackToMenu, which OnLeaveGame sends to Idle.
        /// </summary>
        void ForInviteFriends(object ev)
        {
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELeaveGameOp, ELeaveReason.BackToMenu);
        }

        protected override void Leave()
        {         
            instance = null;
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELeaveGameOp, OnLeaveGame);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELeaveRoomOp, OnLeaveRoom);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.EForInviteFriends, ForInviteFriends);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELostConnect, OnLostConnect);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELobbyOtherEnter, OnOtherEnter);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.EGameVaildCheck, OnCheckVaild);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ESteamLogout, OnSteamLogout);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELoadSavePoint, OnLoadSavePoint);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELobbyOtherLeave, OnOtherLeave);
        }

        void OnLeaveRoom(object ev)
        {
            GameState.ChangeState(EGameState.Idle);
        }

        void OnIternetLost(object ev)
        {
            MonoSingleton<Game>.Instance.EnterFacebookUI();
            GameState.ChangeState(EGameState.Idle);

            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.EUINotify, new UINoitfyParam(UINotifyType.UI_InGame_SteamLogOut));
        }

        /// <summary>
        /// Tells every client which level and save point to load, then loads the same one locally
        /// as GameSvr. Clients pick this up in GameClientState.OnLoadSavePoint.
        /// </summary>
        void OnLoadSavePoint(object ev)
        {
            EventLoadSavePoint loadSave = ev as EventLoadSavePoint;
            LoadSavePointMessage msg = Message.CreateMessage(NetMsgId.LoadSavePoint) as LoadSavePointMessage;
            msg.targetLevel = loadSave.levelID;
            msg.targetPoint = loadSave.saveIdx;
            GameNetWorkSystem.BroadcastMessage(msg);
            LoadGame(loadSave.levelID, loadSave.saveIdx, EGameState.GameSvr);
        }

        void OnSteamLogout(object ev)
        {
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.EUINotify, new UINoitfyParam(UINotifyType.UI_InGame_SteamLogOut));
        }

        /// <summary>
        /// Removes only the first player whose p2pConnectIdx matches. The break matters because
        /// RemoveAt shifts the later entries down. The direct cast throws if the payload is of
        /// another type.
        /// </summary>
        public void OnLostConnect(object ev)
        {
            UnityEngine.Debug.Log("GameSvrState :: OnLostConnect");
            LostConnectionParams param = (LostConnectionParams)ev;
            for (int i = 0; i < SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count; ++i)
            {
                if (SimpleSingleton<GameRoomInfo>.Instance.creatureInfos[i].p2pConnectIdx == param.ConnectIdx)
                {
                    SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Re-raises the departure as ERemovePeer, carrying the platform ID of the player who left.
        /// </summary>
        void OnOtherLeave(object ev)
        {
            LobbyRoomLeaveEvent args = ev as LobbyRoomLeaveEvent;
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ERemovePeer, args.UserPlatformIDWhoLeftTheRoom);
        }

        /// <summary>
        /// LevelAbort first broadcasts GameCancel to the clients and then falls to the else branch,
        /// returning to RoomSvr. LostConn, LEGame and BackToMenu go to Idle, and every other reason
        /// also returns to RoomSvr.
        /// </summary>
        void OnLeaveGame(object ev)
        {
            ELeaveReason reason = (ELeaveReason)ev;
            if (reason == ELeaveReason.LevelAbort)
            {
                GameNetWorkSystem.BroadcastMessage(Message.CreateMessage(NetMsgId.GameCancel) as GameCancelMessage);
            }
            if (reason == ELeaveReason.LostConn || reason == ELeaveReason.LEGame || reason == ELeaveReason.BackToMenu)
            {
                LeaveGame(EGameState.Idle, reason);
            }
            else
            {
                LeaveGame(EGameState.RoomSvr, reason);
            }
        }

        private static GameSvrState instance;
    }
    /// <summary>
    /// Client side of a running game; its static handlers act only while instance is set.
    /// </summary>
    [GameMessageSinkAttribute]
    public class GameClientState : GameState
    {
        protected override void Enter()
        {
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELeaveGameOp, OnLeaveGame, false);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EForInviteFriends, ForInviteFriends, false);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELeaveRoomOp, OnLeaveRoom, false);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELostConnect, OnLostConnect, false);

            instance = this;
        }

        protected override void Leave()
        {
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELeaveGameOp, OnLeaveGame);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.EForInviteFriends, ForInviteFriends);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELeaveRoomOp, OnLeaveRoom);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELostConnect, OnLostConnect);


            // A positive value is a pending timer id. It is cancelled so it cannot fire after this
            // state is gone, and -1 marks that none is pending.
            if (delayLeaveTimer > 0)
            {
                SimpleSingleton<Timer>.Instance.CancelTimer(delayLeaveTimer);
                delayLeaveTimer = -1;
            }

            instance = null;
        }

        /// <summary>
        /// BackToMenu goes through ELeaveGameOp, and here OnLeaveGame sends it back to RoomClient.
        /// </summary>
        void ForInviteFriends(object ev)
        {
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELeaveGameOp, ELeaveReason.BackToMenu);
        }

        void OnLeaveRoom(object ev)
        {
            GameState.ChangeState(EGameState.Idle);
        }

        /// <summary>
        /// LostConn and LevelAbort both go to Idle and are passed on as LostConn. Every other
        /// reason, BackToMenu included, returns to RoomClient with the reason unchanged.
        /// </summary>
        void OnLeaveGame(object ev)
        {
            ELeaveReason reason = (ELeaveReason)ev;
            if (reason == ELeaveReason.LostConn || reason == ELeaveReason.LevelAbort)
            {
                LeaveGame(EGameState.Idle, ELeaveReason.LostConn);
            }
            else
            {
                LeaveGame(EGameState.RoomClient, reason);
            }
        }


        void OnLostConnect(object ev)
        {
            GameState.ChangeState(EGameState.Idle);
        }

        /// <summary>
        /// The host broadcasts this when it leaves with LevelAbort. The client shows the abort
        /// notice and returns to RoomClient with LevelAbort.
        /// </summary>
        [GameMessageHandlerAttribute(NetMsgId.GameCancel)]
        public static void OnGameCancel(NetHost host, Message msg)
        {
            GameCancelMessage msgData = msg as GameCancelMessage;
            if (instance != null && msgData != null)
            {
                SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.EUINotify, new UINoitfyParam(UINotifyType.UI_NetGame_OwnerAbort));
                instance.LeaveGame(EGameState.RoomClient, ELeaveReason.LevelAbort);
            }
        }

        /// <summary>
        /// Mirrors the host's broadcast from GameSvrState.OnLoadSavePoint. Level music stops, the
        /// loading menu shows, and the same level and save point load as GameClient.
        /// </summary>
        [GameMessageHandlerAttribute(NetMsgId.LoadSavePoint)]
        public static void OnLoadSavePoint(NetHost svr, Message msg)
        {
            LoadSavePointMessage msgData = msg as LoadSavePointMessage;
            if (instance != null && msgData != null)
            {
                MonoSingleton<SoundManager>.GetInstance().StopLevelMusic();

                GameMenuManager.GetInstance().SetGameMenuState(GameMenuStateType.Game_MenuState_Loading);

                instance.LoadGame(msgData.targetLevel, msgData.targetPoint, EGameState.GameClient);
            }
        }
        private static GameClientState instance;
        /// <summary>
        /// -1 means no pending leave timer; Leave cancels any positive id.
        /// </summary>
        private int delayLeaveTimer = -1;
    }
}
