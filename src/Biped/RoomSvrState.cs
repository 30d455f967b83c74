/*
 * Hosts a lobby room. Enter registers the room-level handlers, including the base class's
 * OnOtherEnter and OnCheckVaild, which admit joiners and answer their hellos. It also starts the
 * peer-to-peer server, claims RoomOwner for the local user and recalculates the collection and
 * unlock data that joiners receive. Leave unregisters the handlers, resets snapshots and clears
 * every ready flag. The host's own roster entry is added only once the server reports it is
 * listening. From here the host starts the game through LoadGame with GameSvr as target, cancels
 * back to Idle or switches to a local room.
 */
namespace Biped
{
    [GameMessageSink]
    public class RoomSvrState : GameState
    {
        private static RoomSvrState instance_;

        protected override void Enter()
        {
            instance_ = this;
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ECreateLocalOp, OnCreateLocal);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELeaveRoomOp, OnLeaveRoom);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EForInviteFriends, ForInviteFriends);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EStartGameOp, OnStartGame);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EChangeLevelOp, OnLevelChange);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELobbyReadyOp, OnReady);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELobbyOtherEnter, OnOtherEnter);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELobbyOtherLeave, OnOtherLeave);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EGameVaildCheck, OnCheckVaild);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ESteamLogout, OnSteamLogOut);

            GameNetWorkSystem.StartServer(OnP2PServerListen);
            // Overwrites whatever the lobby event stored, so ownership follows the local user
            // while hosting.
            GameState.RoomOwner = SimpleSingleton<LobbySystem>.Instance.LocalUID();

            // GameIdx goes to 0 while nextGameIdx keeps counting, so each start in this session
            // still gets a fresh index.
            GameState.GameIdx = 0;
            // Recomputed here because OnCheckVaild sends these values to every joiner.
            GlobalCollectItem.CalcUniqueTaken();
            SimpleSingleton<LevelUnlockMgr>.Instance.CalcUnlockFlag();
            GameState.isReConnect = false;
            GameState.isLevelComplete = false;

            // If the Photon client is not connected, the room is left at once through the same
            // path as a logout notice.
            if (!MonoSingleton<Biped.Multiplayer.Photon.PhotonClient>.Instance.IsConnected)
            {
                OnSteamLogOut(null);
            }
        }

        private void ForInviteFriends(object ev)
        {
            // Opens the invite UI and gives up hosting by returning to Idle, whose Enter leaves
            // the lobby room.
            MonoSingleton<Game>.Instance.EnterFacebookUI("");
            GameState.ChangeState(EGameState.Idle);
        }

        protected override void Leave()
        {
            instance_ = null;
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ECreateLocalOp, OnCreateLocal);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELeaveRoomOp, OnLeaveRoom);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.EForInviteFriends, ForInviteFriends);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.EStartGameOp, OnStartGame);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.EChangeLevelOp, OnLevelChange);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELobbyReadyOp, OnReady);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELobbyOtherEnter, OnOtherEnter);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELobbyOtherLeave, OnOtherLeave);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.EGameVaildCheck, OnCheckVaild);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ESteamLogout, OnSteamLogOut);
            SimpleSingleton<SnapShotMgr>.Instance.Reset();

            // Clearing every flag means a later visit to the room starts with nobody ready.
            for (int i = 0; i < SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count; ++i)
            {
                SimpleSingleton<GameRoomInfo>.Instance.creatureInfos[i].ready = false;
            }
        }

        private void OnReady(object ev)
        {
            // Applies the same flip-and-broadcast as GameState.OnPlayerReady, but to the local uid
            // and without a network round trip.
            CreatureInfo infoReady = SimpleSingleton<GameRoomInfo>.Instance.GetCreatureByUID(SimpleSingleton<LobbySystem>.Instance.LocalUID());
            infoReady.ready = !infoReady.ready;
            S2CReady retmsg = Message.CreateMessage(NetMsgId.S2CReady, true) as S2CReady;
            retmsg.ReadyUID = infoReady.userID;
            retmsg.ReadyFlag = infoReady.ready;
            GameNetWorkSystem.BroadcastMessage(retmsg);
        }


        private void OnSteamLogOut(object ev)
        {
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.EUINotify, new UINoitfyParam(UINotifyType.UI_InRoom_SteamLogOut, null, null, null));
            SimpleSingleton<LobbySystem>.Instance.LeaveRoom();
        }

        /// <summary>
        /// For a known remote user, this clears the host's own ready flag. It shows P2PFail if the
        /// user never bound a connection (left before their hello was answered) or PlayerLeave
        /// otherwise, then drops their creature. The peer-removal event is sent for every leave,
        /// including unknown users and the local uid.
        /// </summary>
        private void OnOtherLeave(object ev)
        {
            LobbyRoomLeaveEvent param = ev as LobbyRoomLeaveEvent;

            CreatureInfo info = SimpleSingleton<GameRoomInfo>.Instance.GetCreatureByUID(param.UserPlatformIDWhoLeftTheRoom);
            if (null != info && param.UserPlatformIDWhoLeftTheRoom != SimpleSingleton<LobbySystem>.Instance.LocalUID())
            {
                // when have creature. leave it
                SimpleSingleton<GameRoomInfo>.Instance.GetCreatureByUID(SimpleSingleton<LobbySystem>.Instance.LocalUID()).ready = false;
                if (info.p2pConnectIdx == -1)
                {
                    Logger.LogInfo("lobbysvr notify other player " + param.UserPlatformIDWhoLeftTheRoom.ToString() + " leave");
                    // show a ui
                    SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.EUINotify, new UINoitfyParam(UINotifyType.UI_NetLobby_P2PFail, null, null, null));
                }
                else
                {
                    Logger.LogInfo("lobbysvr notify other player " + param.UserPlatformIDWhoLeftTheRoom.ToString() + " leave");
                    SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.EUINotify, new UINoitfyParam(UINotifyType.UI_NetLobby_PlayerLeave, null, null, null));
                }
                SimpleSingleton<GameRoomInfo>.Instance.RemoveCreatureInfoByUID(param.UserPlatformIDWhoLeftTheRoom);
            }
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ERemovePeer, param.UserPlatformIDWhoLeftTheRoom);
        }

        /// <summary>
        /// Runs when the server is up or has failed. On success the host's creature is added with
        /// the boy outfit id and ELobbyHostSucc is raised; on failure the state returns to Idle.
        /// </summary>
        private void OnP2PServerListen(string error)
        {
            if(string.IsNullOrEmpty(error))
            {
                UnityEngine.Debug.Log("start roomsvr p2p network");
                FriendInfo userInfo = SimpleSingleton<LobbySystem>.Instance.GetUserInfo(GameState.RoomOwner);
                CreatureInfo info = new CreatureInfo(GameState.RoomOwner, userInfo.friendName, ArchiveManager.data.GetGenderOutfitID(PlayerGender.PG_Boy));
                SimpleSingleton<GameRoomInfo>.Instance.AppendCreature(info);
                SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELobbyHostSucc, null);
            }
            else
            {
                GameState.ChangeState(EGameState.Idle);
            }
        }

        private void OnLevelChange(object ev)
        {
            // Recomputed so the broadcast carries current collection data together with the newly
            // selected level.
            GlobalCollectItem.CalcUniqueTaken();
            S2CChangeLevel msg = Message.CreateMessage(NetMsgId.ChangeLevel, true) as S2CChangeLevel;
            msg.level = SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected;
            msg.uniqueTaken = GlobalCollectItem.GetUniqueTakenInit();
            GameNetWorkSystem.BroadcastMessage(msg);
        }

        private void OnLeaveRoom(object msg)
        {
            // Clients are told the room is cancelled before the switch, so the broadcast goes out
            // before Idle's Enter stops the network.
            RoomOwnerCancelMessage cancelMsg = Message.CreateMessage(NetMsgId.RoomCancel, true) as RoomOwnerCancelMessage;
            GameNetWorkSystem.BroadcastMessage(cancelMsg);
            GameState.ChangeState(EGameState.Idle);
        }

        private void OnStartGame(object ev)
        {
            // Uses a post-increment: with nextGameIdx at 3, this game gets 3 and the next one 4.
            // Clients receive the start message before the host switches into loading with save id
            // 0 and target GameSvr.
            GameState.GameIdx = GameState.nextGameIdx++;
            Logger.LogInfo("svr start game notify!!!");
            StartGameMessage msg = Message.CreateMessage(NetMsgId.StartGame, true) as StartGameMessage;
            msg.gameIdx = GameState.GameIdx;
            msg.isReconnect = false;
            GameNetWorkSystem.BroadcastMessage(msg);
            LoadGame(SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected,0, EGameState.GameSvr);
        }

        private void OnCreateLocal(object ev)
        {
            GameState.ChangeState(EGameState.LocalRoom);
        }
    }
}
