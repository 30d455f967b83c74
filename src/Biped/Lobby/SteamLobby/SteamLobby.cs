/*
 * Implements the lobby interface on Steam. Start brings up the Steam platform layer and registers
 * Steamworks callbacks, after which Update must be called regularly to pump the platform and
 * expire the pending task. Creating and joining rooms run as at most one pending SteamTask in the
 * static currentTask, and the entered lobby is kept in the static currentRoom. Steam callbacks
 * hand results to that task, leave lobbies nobody is waiting for, or become EventManager events.
 * P2P packets are read into one shared static buffer, and Stop takes the threaded reader's lock
 * before clearing the running flag.
 */
using Biped.Lobby;
using Biped.PlatformInterface.Steam;
using Steamworks;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Biped.Lobby.SteamLobby
{
    public class SteamLobby : ILobby
    {
        //Active Lobby
        internal static SteamTask currentTask;
        /// <summary>
        /// Lobby the player is in. An m_SteamID of 0 means none; CreateRoom and JoinRoom require
        /// that before starting a task, and LeaveRoom restores it.
        /// </summary>
        internal static CSteamID currentRoom;
        /// <summary>
        /// Set by Start. While it is false, Stop returns at once, skipping both the lobby leave and
        /// the platform shutdown.
        /// </summary>
        bool initResult = false;
        /// <summary>
        /// Checked on every iteration of both P2P read loops. Start sets it, and Stop clears it
        /// under mStopObject.
        /// </summary>
        private static bool mIsRunning;
        public async Task<bool> Start()
        {
            // Returns false before registering any callback when the platform fails to start or
            // Steam is restarting the app.
            initResult = await mSteamPlatformInterface.Start();
            if (!initResult || mSteamPlatformInterface.IsRestartingApp)
            {
                return false;
            }
            Logger.LogInfo("SteamAPPInit " + SteamUtils.GetAppID() + " Sucess!");
            RegisterCallback();
            mIsRunning = true;
            // Resolves to true once the callbacks are registered and the running flag is set.
            return await Task.Run<bool>(() =>
            {
                return true;
            });
        }

        public void Stop()
        {
            if (!initResult)
            {
                return;
            }
            // Leaving happens while the platform layer is still running, before it is stopped
            // below.
            if (currentRoom.m_SteamID > 0)
            {
                LeaveRoom();
            }                

            // The threaded reader holds this lock for its whole batch, so Stop waits for a batch
            // in progress to end, and no packet is read once the flag is false.
            lock (mStopObject)
            {
                mIsRunning = false;
            }
            mSteamPlatformInterface.Stop();
        }

        public bool IsLoggedIn()
        {
            return mSteamPlatformInterface.IsLoggedIn();
        }

        public ulong LocalUID()
        {
            return mSteamPlatformInterface.LocalUID();
        }

        public bool WorksWithPublicRooms => false;

        public void GetPublicRoomsAsync(Action<List<LobbyRoomInfo>> onReveiceRoomInfoList)
        {
            List<LobbyRoomInfo> roomList = new List<LobbyRoomInfo>();
        }

        public void Update()
        {
            mSteamPlatformInterface.Update();

            // OnTimeOut fires on every Update while the task stays set and past its deadline.
            // Clearing currentTask, as SteamTask.FinishTask does, stops it.
            if (currentTask != null && currentTask.isTimeOut())
            {
                currentTask.OnTimeOut();
            }
        }

        //P2P消息异步接收，注意线程安全
        public static void ReadP2PPackageMultiThread(List<NetWorkEvent> ev, MessageDecoder decoder_)
        {
            // Each call adds packets until none is waiting, the running flag is cleared, or ev
            // holds 20 entries including any it already had. For example, with 15 events passed
            // in, at most 5 more are read.
            lock (mStopObject)
            {
                while (mIsRunning && SteamNetworking.IsP2PPacketAvailable(out uint PackSize) && ev.Count < 20)
                {
                    uint MsgSize = 0;
                    // Every packet is read into the one static rpackBuffer, which the next read
                    // overwrites. The decoder receives the buffer by ref together with the message
                    // size to build e.data.
                    if (SteamNetworking.ReadP2PPacket(rpackBuffer, (uint)rpackBuffer.Length, out MsgSize, out var sendID))
                    {
                        NetWorkEvent e = new NetWorkEvent(NetEventType.NewMsg, sendID.m_SteamID, 0, MsgSize);
                        e.data = decoder_.DeCodeMessage(ref rpackBuffer, (int)MsgSize);
                        ev.Add(e);
                    }
                }
            }
        }

        public static void ReadP2PPackage(List<NetWorkEvent> ev, MessageDecoder decoder_)
        {
            // Same loop and 20-entry cap as the threaded reader, but without the lock, and it logs
            // each waiting packet size.
            while (mIsRunning && SteamNetworking.IsP2PPacketAvailable(out uint PackSize) && ev.Count < 20)
            {
                Logger.LogInfo("read package:" + PackSize);
                uint MsgSize = 0;
                if (SteamNetworking.ReadP2PPacket(rpackBuffer, (uint)rpackBuffer.Length, out MsgSize, out var sendID))
                {
                    NetWorkEvent e = new NetWorkEvent(NetEventType.NewMsg, sendID.m_SteamID, 0, MsgSize);
                    e.data = decoder_.DeCodeMessage(ref rpackBuffer, (int)MsgSize);
                        
                    ev.Add(e);
                }
            }
        }

        public void HandleConnectionLost()
        {
        }

        public void CreateRoom(BipedLobbyType type, bool isLevelEditor = false)
        {
            // Refused when GameState forbids creation. Otherwise a create task starts only if no
            // task is pending and no room is held, and its result arrives through OnLobbyCreate.
            if (!GameState.CanCreate())
            {
                Logger.LogError("cur state can't create room " + GameState.CurState());
                return;
            }
            if(currentTask == null && currentRoom.m_SteamID == 0)
            {
                // FriendOnly passes true to the task's boolean argument, and every other lobby
                // type passes false.
                currentTask = new SteamCreateRoomTask(LobbySystem.GenerateNextSeq(), type == BipedLobbyType.FriendOnly);
            }
            else
            {
                Logger.LogInfo("busy cur exist other task");
            }
            
        }

        public void InviteFriend(ulong friend)
        {
            var id = SteamMatchmaking.GetLobbyOwner(currentRoom);
            // Opens the Steam overlay invite dialog for the current lobby, where the player picks
            // whom to invite.
            SteamFriends.ActivateGameOverlayInviteDialog(currentRoom);
        }

        public FriendInfo GetUserInfo(ulong friend)
        {
            return mSteamPlatformInterface.GetFriendInfo(friend);
        }

        public bool IsFriendsWithLocalPlayer(ulong friendId)
        {
            return mSteamPlatformInterface.IsMyFriend(friendId);
        }

        public void JoinRoom(ulong roomUID, bool isInvitee)
        {
            // Same single-task rule as CreateRoom. The outcome reaches the join task through
            // OnLobbyEnter and OnLobbyDataUpdate.
            if (currentTask == null && currentRoom.m_SteamID == 0)
            {
                currentTask = new SteamJoinRoomTask(roomUID, isInvitee);
            }
            else
            {
                Logger.LogInfo("busy cur exist other task");
            }
        }

        public void LeaveRoom()
        {
            // Resetting the id to 0 is what lets CreateRoom and JoinRoom start a new task
            // afterwards.
            if (currentRoom.IsValid() && currentRoom.IsLobby())
            {
                SteamMatchmaking.LeaveLobby(currentRoom);
                currentRoom.m_SteamID = 0u;
            }
        }

        public void SearchRoom(string roomSeq, bool isFromLevelEditor = false)
        {
            string searchStr = roomSeq.Trim();
            if (!string.IsNullOrEmpty(roomSeq))
            {
                // The filters apply to the next RequestLobbyList: SEQ equal to the trimmed input,
                // P2P equal to this client's type, any distance, and at most 50 results. The list
                // comes back through OnSearchResult.
                Logger.LogInfo("SearchLobby StringFilter:" + searchStr);
                SteamMatchmaking.AddRequestLobbyListStringFilter("SEQ", searchStr, ELobbyComparison.k_ELobbyComparisonEqual);
                SteamMatchmaking.AddRequestLobbyListStringFilter("P2P", GameNetWorkSystem.curP2PType.ToString(), ELobbyComparison.k_ELobbyComparisonEqual);
                SteamMatchmaking.AddRequestLobbyListDistanceFilter(ELobbyDistanceFilter.k_ELobbyDistanceFilterWorldwide);
                SteamMatchmaking.AddRequestLobbyListResultCountFilter(50);
                SteamMatchmaking.RequestLobbyList();
            }
        }

        public void UpdateRoomData(string key, string value)
        {
            // UpdateRoomData and GetRoomData both act on currentRoom.
            SteamMatchmaking.SetLobbyData(currentRoom, key, value);
        }

        public string GetRoomData(string key)
        {
            return SteamMatchmaking.GetLobbyData(currentRoom, key);
        }

        public void PrivateRoom()
        {
            SteamMatchmaking.SetLobbyType(currentRoom, ELobbyType.k_ELobbyTypePrivate);
        }

        public void PublicRoom()
        {
            SteamMatchmaking.SetLobbyType(currentRoom, ELobbyType.k_ELobbyTypePublic);
        }

        public void KickPlayer(ulong userID)
        {
        }

        private void RegisterCallback()
        {
            // Each Callback object is kept in mCallbacks; Steamworks.NET stops dispatching to a
            // callback once its object has been collected.
            mCallbacks.Add(Callback<LobbyCreated_t>.Create(OnLobbyCreate));
            mCallbacks.Add(Callback<LobbyEnter_t>.Create(OnLobbyEnter));
            mCallbacks.Add(Callback<LobbyMatchList_t>.Create(OnSearchResult));
            mCallbacks.Add(Callback<LobbyChatUpdate_t>.Create(OnChatUpdate));
            mCallbacks.Add(Callback<GameLobbyJoinRequested_t>.Create(OnLobbyJoinRequest));
            mCallbacks.Add(Callback<P2PSessionConnectFail_t>.Create(OnP2PSessionConnect));
            mCallbacks.Add(Callback<P2PSessionRequest_t>.Create(OnP2PSessionRequest));
            mCallbacks.Add(Callback<UserStatsReceived_t>.Create(OnUserStateCallBack));
            mCallbacks.Add(Callback<LobbyDataUpdate_t>.Create(OnLobbyDataUpdate));
        }

        private void OnSearchResult(LobbyMatchList_t roomList)
        {
            Logger.LogInfo("SearchLobby CallBack Count:" + roomList.m_nLobbiesMatching);
            LobbyRoomSearchResult retResult = new LobbyRoomSearchResult();
            retResult.ret_ = SearchRet.NotFound;
            // Only the first listed lobby is judged, because every path through the loop body ends
            // in break. The checks run in order: P2P type, version, C1 with owner friendship, then
            // member count, and the first failure sets the result. For example, a lobby with the
            // right P2P type and version, C1 "0" and 2 members gives NoSlot.
            if (roomList.m_nLobbiesMatching > 0)
            {
                for(int i=0;i<roomList.m_nLobbiesMatching;i ++)
                {
                    CSteamID lobbyID = SteamMatchmaking.GetLobbyByIndex(i);
                    string version = SteamMatchmaking.GetLobbyData(lobbyID, "Version");
                    string seq = SteamMatchmaking.GetLobbyData(lobbyID, "SEQ");
                    string timestampStr = SteamMatchmaking.GetLobbyData(lobbyID, "Time");
                    string gameStateStr = SteamMatchmaking.GetLobbyData(lobbyID, "C1");
                    string p2pType = SteamMatchmaking.GetLobbyData(lobbyID, "P2P");
                    string ownerID = SteamMatchmaking.GetLobbyData(lobbyID, "OWNER");
                    string createTime = SteamMatchmaking.GetLobbyData(lobbyID, "Time");
                    int playNum = SteamMatchmaking.GetNumLobbyMembers(lobbyID);
                    long start = 0;
                    if (!string.IsNullOrEmpty(timestampStr))
                    {
                        // Time since the lobby's Time value in Timestamp units; it is only logged.
                        start = Timestamp.Current - long.Parse(timestampStr);
                    }
                        

                    Logger.LogInfo("SearchLobby CallBack ID:" + lobbyID.m_SteamID + " version:" + version + " seq:" + seq + " createtime:" + start + " curNum:" + playNum);
                    // A missing P2P value counts as a different region, and a non-numeric one
                    // throws from int.Parse.
                    if(string.IsNullOrEmpty(p2pType) || int.Parse(p2pType) != GameNetWorkSystem.curP2PType)
                    {
                        retResult.ret_ = SearchRet.DiffRegion;
                        break;
                    }
                    if (version != Game.gameVersion.Version)
                    {
                        retResult.ret_ = SearchRet.VersionMatchFail;
                        Logger.LogInfo("SearchLobby CallBack ID:" + lobbyID.m_SteamID + " versionMatchFail " + version + " " + Game.gameVersion.Version);
                        break;
                    }
                    int state = 0;
                    if (!string.IsNullOrEmpty(gameStateStr))
                    {
                        state = int.Parse(gameStateStr);
                    }
                    // When C1 parses above zero, OWNER must parse as a ulong and belong to a
                    // friend of the local user, or the result is FriendOnly.
                    if (state > 0)
                    {
                        ulong ownerUID = ulong.Parse(ownerID);
                        if (!mSteamPlatformInterface.IsMyFriend(ownerUID))
                        {
                            retResult.ret_ = SearchRet.FriendOnly;
                            Logger.LogInfo("SearchLobby CallBack ID:" + lobbyID.m_SteamID + "can't join friend only");
                            break;
                        }
                    }
                    retResult.playerNum = SteamMatchmaking.GetNumLobbyMembers(lobbyID);
                    // Two or more members means no free slot.
                    if (retResult.playerNum >= 2)
                    {
                        retResult.ret_ = SearchRet.NoSlot;
                        break;
                    }
                    retResult.roomSeq = seq;
                    retResult.roomID = lobbyID.m_SteamID;
                    retResult.gameversion = version;
                    retResult.ret_ = SearchRet.SearchSucc;
                    break;
                }
            }
            // The event is sent even when nothing matched, carrying NotFound.
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELobbySearch, retResult);
        }

        private void OnLobbyCreate(LobbyCreated_t createdT)
        {
            Logger.LogInfo("LobbyCreate ret " + createdT.m_eResult);
            // A lobby that is created while no create task is pending is left again right away.
            if(currentTask != null && (currentTask is SteamCreateRoomTask))
            {
                (currentTask as SteamCreateRoomTask).OnLobbyCreate(createdT);
            }
            else
            {
                if (createdT.m_eResult == EResult.k_EResultOK)
                {
                    SteamMatchmaking.LeaveLobby(new CSteamID(createdT.m_ulSteamIDLobby));
                }
            }
        }

        private void OnLobbyEnter(LobbyEnter_t enterCb)
        {
            Logger.LogInfo("OnLobbyEnter ret " + enterCb.m_EChatRoomEnterResponse);
            // With no join task pending, a successful entry into a lobby owned by someone else is
            // left again, and an entry into the local player's own lobby is kept.
            if (currentTask != null && (currentTask is SteamJoinRoomTask))
            {
                (currentTask as SteamJoinRoomTask).OnLobbyEnter(enterCb);
            }
            else
            {
                //after lost
                if(enterCb.m_EChatRoomEnterResponse == (uint)EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess)
                {
                    CSteamID roomId = new CSteamID(enterCb.m_ulSteamIDLobby);
                    var ownerFromCb = SteamMatchmaking.GetLobbyOwner(roomId);
                    if (ownerFromCb.m_SteamID != LocalUID())
                    {
                        SteamMatchmaking.LeaveLobby(roomId);
                    }
                }
            }
        }

        private void OnLobbyDataUpdate(LobbyDataUpdate_t data)
        {
            // Lobby data updates are passed on only to a pending join task.
            if (currentTask != null && (currentTask is SteamJoinRoomTask))
            {
                (currentTask as SteamJoinRoomTask).LobbyDataUpdate(data);
            }
        }

        private void OnChatUpdate(LobbyChatUpdate_t chatUpdate)
        {
            // The state change is a bit set, so a change that carries Left or Disconnected
            // together with Entered is reported as a leave. Both events carry the lobby's current
            // owner as Steam reports it.
            if ((chatUpdate.m_rgfChatMemberStateChange & (uint)EChatMemberStateChange.k_EChatMemberStateChangeDisconnected) > 0
                || (chatUpdate.m_rgfChatMemberStateChange & (uint)EChatMemberStateChange.k_EChatMemberStateChangeLeft) > 0)
            {
                LobbyRoomLeaveEvent leaveEvent = new LobbyRoomLeaveEvent();
                leaveEvent.RoomID = chatUpdate.m_ulSteamIDLobby;
                leaveEvent.UserPlatformIDWhoLeftTheRoom = chatUpdate.m_ulSteamIDUserChanged;
                leaveEvent.ownerID = SteamMatchmaking.GetLobbyOwner(new CSteamID(chatUpdate.m_ulSteamIDLobby)).m_SteamID;
                SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELobbyOtherLeave, leaveEvent);
            }
            else if ((chatUpdate.m_rgfChatMemberStateChange & (uint)EChatMemberStateChange.k_EChatMemberStateChangeEntered) > 0)
            {
                LobbyRoomEnterEvent enter = new LobbyRoomEnterEvent();
                enter.response = EnterResponse.k_EChatRoomEnterResponseSuccess;
                enter.RoomID = chatUpdate.m_ulSteamIDLobby;
                enter.OwnerID = SteamMatchmaking.GetLobbyOwner(new CSteamID(chatUpdate.m_ulSteamIDLobby)).m_SteamID;
                enter.UserPlatformIDWhoEntersInTheRoom = chatUpdate.m_ulSteamIDUserChanged;
                SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELobbyOtherEnter, enter);
            }
            else
            {
                LobbyRoomMemberChange locationChange = new LobbyRoomMemberChange();
                locationChange.RoomID = chatUpdate.m_ulSteamIDLobby;
                locationChange.OwnerID = SteamMatchmaking.GetLobbyOwner(new CSteamID(chatUpdate.m_ulSteamIDLobby)).m_SteamID;
                locationChange.TriggerID = chatUpdate.m_ulSteamIDUserChanged;
            }
        }

        private void OnLobbyJoinRequest(GameLobbyJoinRequested_t request)
        {
            // Forwards the friend and lobby ids of a Steam join request as ELobbyJoinRequest.
            LobbyJoinRequest evt = new LobbyJoinRequest();
            evt.m_IDFriend = request.m_steamIDFriend.m_SteamID;
            evt.m_LobbyID = request.m_steamIDLobby.m_SteamID;
            Logger.LogInfo("recv join request from friend:"+ evt.m_IDFriend.ToString() + " lobby:" + evt.m_LobbyID.ToString());
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELobbyJoinRequest, evt);
        }

        private void OnP2PSessionRequest(P2PSessionRequest_t request)
        {
            // Only the remote id is forwarded as ESteamP2PRequest; no session is accepted here.
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ESteamP2PRequest, request.m_steamIDRemote.m_SteamID);
        }
        
        private void OnP2PSessionConnect(P2PSessionConnectFail_t fail)
        {
            Logger.LogInfo("steam p2p session connect fail remote:" + fail.m_steamIDRemote + " err:" + fail.m_eP2PSessionError);
        }

        //收到steam成就服务器发送回来的成就数据之后，注册成就
        private void OnUserStateCallBack(UserStatsReceived_t stat)
        {
            // Stats for other users, or results other than OK, are ignored.
            if (stat.m_steamIDUser.m_SteamID == LocalUID() && stat.m_eResult == EResult.k_EResultOK)
            {
                SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ESteamTrophyRegister, null);
            }
        }

        /// <summary>
        /// The Steam platform layer that Start, Stop, Update and the friend and login queries all
        /// go through.
        /// </summary>
        private readonly SteamPlatformInterface mSteamPlatformInterface = new SteamPlatformInterface();

        /// <summary>
        /// Static so the static packet readers and the instance Stop share one lock.
        /// </summary>
        private static object mStopObject = new object();

        private readonly List<object> mCallbacks = new List<object>();

        /// <summary>
        /// 32 * 1024 = 32768 bytes, shared by both readers and passed as the maximum size to
        /// ReadP2PPacket.
        /// </summary>
        private static byte[] rpackBuffer = new byte[32 * 1024];
    }
}
