using System;
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using DG.Tweening;
using BehaviorDesigner.Runtime;
using SRF;
using UnityEngine.SceneManagement;
using System.Linq;
using System.Threading.Tasks;
using Biped.Lobby;

#if WEGAME_LOBBY
namespace Biped.Lobby
{
    public class WeGameLobby : ILobby
    {
        // set to the game's id on the platform
        private const ulong WeGameAppId = 0ul;

        private bool initialized_ = false;
        static private GameObject stopObject = new GameObject();
        static private bool isRunning = false;
        private rail.IRailFactory factory_;
        static private rail.RailID remoteId = new rail.RailID();
        static byte[] rpackBuffer = new byte[32 << 10];
        static private rail.RailID localPeer = new rail.RailID(0);
        static public WeGameRoom curRoom = null;
        public async Task<bool> Start()
        {

            rail.RailGameID gameid = new rail.RailGameID(WeGameAppId);
            String[] extraArgs = { "" };
            if (rail.rail_api.RailNeedRestartAppForCheckingEnvironment(gameid, 1, extraArgs))
            {
                Logger.LogError("RailNeedRestartAppForCheckingEnvironment return true!", null);
                return await Task.Run(()=> { return false; });
            }


          

            initialized_ = rail.rail_api.RailInitialize();
            if (!initialized_)
            {
                Logger.LogError("RailInitialize failed!", null);
                return await Task.Run(() => { return false; });
            }

         
            factory_ = rail.rail_api.RailFactory();

            InitCallBack();
            // asyn load local user info
            local_ = new rail.RailID(factory_.RailPlayer().GetRailID().id_);
            curState_ = rail.RailSystemState.kSystemStatePlatformOnline;
            isRunning = true;

            userFetch.Clear();
            userFetch.Add(local_);

            userHelper.AsyncGetUsersInfo(userFetch, "");
            Logger.LogInfo("RailInitialize sucess! UserID:" + LocalUID(), null);

            return await Task.Run(() => { return true; });
        }


        private rail.RailSystemState curState_;

        void InitCallBack()
        {
            roomHelper = factory_.RailRoomHelper();
            userHelper = factory_.RailUsersHelper();
            friendHelper = factory_.RailFriends();

            rail.RailCallBackHelper.Instance.RegisterCallback(rail.RAILEventID.kRailEventSystemStateChanged, OnRailSystemStateChangeEvent);

            rail.RailCallBackHelper.Instance.RegisterCallback(rail.RAILEventID.kRailEventUsersGetUsersInfo, OnGetUserInfoCB);
            rail.RailCallBackHelper.Instance.RegisterCallback(rail.RAILEventID.kRailEventUsersRespondInvitation, OnJoinRequestResponse);
            rail.RailCallBackHelper.Instance.RegisterCallback(rail.RAILEventID.kRailPlatformNotifyEventJoinGameByUser, OnJoinFriendRoomResponse);

        }
        public void Stop()
        {
            if (initialized_)
            {
                lock (stopObject)
                {
                    rail.RailCallBackHelper.Instance.UnregisterAllCallback();
                    rail.rail_api.RailFinalize();
                    isRunning = false;
                }
            }

        }

        public static IWeGameTask curTask;
        //WeGame中的房主即建1即入的房间里人
        public void CreateRoom(BipedLobbyType type,bool isFromLevelEditor = false)
        {
            if (!GameState.CanCreate())
            {
                Logger.LogError("cur state can create room " + GameState.CurState().ToString());
                return;
            }


            if (curRoom != null && !curRoom.isPlayerIn(local_))
            {
                curRoom.Release();
                curRoom = null;
            }

            if (curRoom == null && curTask == null)
            {

                curTask = new CreateRoomTask(roomHelper, friendHelper, type == BipedLobbyType.FriendOnly, 20);

            }

        }


        public bool WorksWithPublicRooms
        {
            get
            {
                return false;
            }
        }
        public void GetPublicRoomsAsync(System.Action<List<LobbyRoomInfo>> onReveiceRoomInfoList)
        {
            var roomInfoList = new List<LobbyRoomInfo>();
        }

        public void JoinRoom(ulong roomID, bool isInvitee)
        {
            if(curRoom ==null && curTask ==null)
            {
                curTask = new JoinRoomTask(roomHelper, friendHelper, roomID);
            }
        }


        public void LeaveRoom()
        {
            if (curRoom != null)
            {
                Logger.LogInfo("leave wegame room:" + curRoom.RoomId());
                metaValue.Clear();
                rail.RailKeyValue cur = new rail.RailKeyValue();
                cur.key = "CUR_ROOM";
                cur.value = "";
                metaValue.Add(cur);

                friendHelper.AsyncSetMyMetadata(metaValue, "");
              
                
                curRoom.Release();
                curRoom = null;
            }
        }

        public ulong LocalUID()
        {
            if (local_ != null)
            {
                return local_.id_;
            }

            return 0;
        }
        static rail.RailID local_;

        public void Update()
        {
            if (initialized_)
            {
                rail.rail_api.RailFireEvents();
                if (curTask != null)
                {
                    if (curTask.isTimeOut())
                    {
                        curTask.OnTimeOut();
                    }
                }
            }
        }



        rail.IRailRoomHelper roomHelper;
        rail.IRailUsersHelper userHelper;
        rail.IRailFriends friendHelper;

        //显示WeGame邀请好友页面

        private List<rail.RailID> userFetch = new List<rail.RailID>();

        public void InviteFriend(ulong friend)
        {


            friendHelper.AsyncSetInviteCommandLine(curRoom.RoomId().ToString(), "");

            factory_.RailFloatingWindow().AsyncShowRailFloatingWindow(rail.EnumRailWindowType.kRailWindowFriendList, "");

        }

        public bool IsLoggedIn()
        {
            return curState_ == rail.RailSystemState.kSystemStatePlatformOnline;
        }

        private string NextSeq = "";

        public void HandleConnectionLost()
        {

        }

      private List< rail.RailKeyValue> metaValue = new List<rail.RailKeyValue>();
        public void PrivateRoom()
        {
            if (curRoom != null)
            {

                curRoom.SetRoomJoinable(false);
            }
        }

        public void PublicRoom()
        {
            if (curRoom != null)
            {
                curRoom.SetRoomJoinable(true);
            }
        }

        Dictionary<ulong, rail.PlayerPersonalInfo> cachedInfo = new Dictionary<ulong, rail.PlayerPersonalInfo>();
        Dictionary<ulong, float> pendingFechUser = new Dictionary<ulong, float>();
        public FriendInfo GetUserInfo(ulong friendID)
        {
            FriendInfo ret = new FriendInfo();
            ret.friendID = friendID;
            ret.friendName = "Player";
            ret.avatarHanlde = -1;
            rail.PlayerPersonalInfo cur;
           
            if (cachedInfo.TryGetValue(friendID, out cur))
            {
                ret.friendName = cur.rail_name;
                ret.avatarHanlde = MonoSingleton<ImageCache>.Instance.GetTextureIdx(cur.avatar_url);
            }
            else 
            {
                float fetching_time = 0f;
                if(!pendingFechUser.TryGetValue(friendID,out fetching_time) || fetching_time + 10f < Timestamp.curRealTime)
                {
                    pendingFechUser[friendID] = Timestamp.curRealTime;
                    userFetch.Clear();
                    userFetch.Add(new rail.RailID(friendID));
                    userHelper.AsyncGetUsersInfo(userFetch, "");
                }

            }

            return ret;
        }

        public bool IsFriendsWithLocalPlayer(ulong friendId)
        {
            List<rail.RailFriendInfo> friends = new List<rail.RailFriendInfo>();
            friendHelper.GetFriendsList(friends);
            bool isfrirend = false;
            foreach (var friend in friends)
            {
                if (friend.friend_rail_id.id_ == friendId && friend.friend_type == rail.EnumRailFriendType.kRailFriendTypeTwoWay) 
                {
                    isfrirend = true;
                    break;
                }
            }
            return isfrirend;
        }

        public void SearchRoom(string roomSeq, bool isFromLevelEditor = false)
        {
            if (curRoom == null && curTask == null)
            {
                curTask = new SearchRoomTask(roomHelper,friendHelper,roomSeq);
            }
        }



        public void UpdateRoomData(string key, string value)
        {
            if (curRoom != null)
            {
                curRoom.UpdateMeta(key, value);
            }
        }


        public string GetRoomData(string key)
        {

            if (curRoom != null)
            {
                return curRoom.GetMetaValue(key);
            }

            return "";
        }

        public static void ReadP2PPackageMultiThread(rail.IRailNetwork network, List<NetWorkEvent> ev, MessageDecoder decoder_)
        {

            while (isRunning)
            {
                uint outPackSize = 0;
                lock (stopObject)
                {


                    if (network.IsDataReady(localPeer, ref outPackSize))
                    {
                        if (network.ReadData(localPeer, remoteId, rpackBuffer, outPackSize) == rail.RailResult.kSuccess
                            && localPeer.id_ == local_.id_)
                        {
                            NetWorkEvent cur = new NetWorkEvent(NetEventType.NewMsg, remoteId.id_, 0, outPackSize);
                            cur.data = decoder_.DeCodeMessage(ref rpackBuffer, (int)outPackSize);
                            ev.Add(cur);
                        }
                    }
                    else
                    {
                        break;
                    }

                }

            }


        }

        public static void ReadP2PPackage(rail.IRailNetwork network, List<NetWorkEvent> ev, MessageDecoder decoder_)
        {

            uint outPackSize = 0;
            while (isRunning  && network.IsDataReady(localPeer, ref outPackSize) && ev.Count < 20)
            {

                if (network.ReadData(localPeer, remoteId, rpackBuffer, outPackSize) == rail.RailResult.kSuccess
                    && localPeer.id_ == local_.id_)
                {
                    NetWorkEvent cur = new NetWorkEvent(NetEventType.NewMsg, remoteId.id_, 0, outPackSize);
                    cur.data = decoder_.DeCodeMessage(ref rpackBuffer, (int)outPackSize);
                    ev.Add(cur);
                }

            }
     


        }

        void OnRailSystemStateChangeEvent(rail.RAILEventID id, rail.EventBase data)
        {
            if (data.result != rail.RailResult.kSuccess)
                return;
            if (rail.RAILEventID.kRailEventSystemStateChanged == id)
            {
                rail.RailSystemStateChanged eventData = (rail.RailSystemStateChanged)data;
                curState_ = eventData.state;

            }
        }

        //加入房间流程发生变化
        //1.邀请
        //2.平台命令行
        //3.查到房间ID加入

        void OnJoinRequestResponse(rail.RAILEventID id, rail.EventBase data)
        {
            var refuse_data = (data as rail.RailUsersRespondInvitation);
            if (refuse_data.response == rail.EnumRailUsersInviteResponseType.kRailInviteResponseTypeAccepted)
            {
                if (curRoom == null && curTask == null)
                {
                    curTask = new InvitationJoinTask(friendHelper, refuse_data.inviter_id);
                }
            }
        }

        void OnJoinFriendRoomResponse(rail.RAILEventID id, rail.EventBase data)
        {
            var refuse_data = (data as rail.RailPlatformNotifyEventJoinGameByUser);
            if (curRoom == null && curTask == null)
            {
                curTask = new InvitationJoinTask(friendHelper, refuse_data.rail_id_to_join);
            }

        }

        public void FromDelayInvite(ulong friend)
        {
            if (curRoom == null && curTask == null)
            {
                curTask =new InvitationJoinTask(friendHelper, new rail.RailID(friend));
            }

        }



        void OnGetUserInfoCB(rail.RAILEventID id, rail.EventBase data)
        {
            var data_ = data as rail.RailUsersInfoData;
            for(int i =0;i <data_.user_info_list.Count;i++)
            {
                cachedInfo[data_.user_info_list[i].rail_id.id_] = data_.user_info_list[i];
                MonoSingleton<ImageCache>.Instance.AsyncTextureIdx(data_.user_info_list[i].avatar_url, OnAsyncTextureCB);
            }
            SimpleSingleton<EventManager>.GetInstance().SendEvent(EEvent.ELobbyUpdateUserInfo);

        }

        void OnAsyncTextureCB(string url, int idx)
        {
            SimpleSingleton<EventManager>.GetInstance().SendEvent(EEvent.ELobbyUpdateUserInfo);
        }



    }
  


    public class WeGameRoom
    {
        public rail.IRailRoom room = null;
        private List<string> currentKey = new List<string>();
        public List<rail.RailKeyValue> metaValues = new List<rail.RailKeyValue>();

        public WeGameRoom(rail.IRailRoom room_)
        {
            this.room = room_;

            rail.RailCallBackHelper.Instance.RegisterCallback(rail.RAILEventID.kRailEventRoomNotifyMetadataChanged, OnMetaChangeNotify);
            rail.RailCallBackHelper.Instance.RegisterCallback(rail.RAILEventID.kRailEventRoomGetRoomMetadataResult, OnGetMeta);
            rail.RailCallBackHelper.Instance.RegisterCallback(rail.RAILEventID.kRailEventRoomNotifyMemberChanged, OnMemeberChange);
        }

        void OnMetaChangeNotify(rail.RAILEventID id, rail.EventBase data)
        {
            var cmkd = data as rail.NotifyMetadataChange;
            Logger.LogInfo("metachange notfiy room:" + cmkd.room_id);
            if (cmkd.room_id == room.GetRoomID())
            {
                currentKey.Clear();
                foreach (var kw in metaValues)
                {
                    Logger.LogInfo("try asyn get meta key:" + kw.key);
                    currentKey.Add(kw.key);
                }

                room.AsyncGetRoomMetadata(currentKey, "");
            }
        }

        void OnGetMeta(rail.RAILEventID id, rail.EventBase data)
        {
            var cmkd = data as rail.GetRoomMetadataResult;
            Logger.LogInfo("meta get callback room:" + cmkd.room_id + " ret:" + cmkd.result);
            if (cmkd.room_id == room.GetRoomID() && cmkd.result == rail.RailResult.kSuccess)
            {
                metaValues.Clear();
                foreach (var kw in cmkd.key_value)
                {
                    Logger.LogInfo("meta callback room:" + cmkd.room_id + " key:" + kw.key + " value:" + kw.value);
                }
                metaValues.AddRange(cmkd.key_value);

            }
        }

        void OnMemeberChange(rail.RAILEventID id, rail.EventBase data)
        {
            var cmkd = data as rail.NotifyRoomMemberChange;
            if (cmkd.room_id == room.GetRoomID())
            {
                Logger.LogInfo("member change notify uid:" + cmkd.id_for_making_change.id_ + "  event:"+cmkd.state_change);
                if (cmkd.state_change == rail.EnumRoomMemberActionStatus.kMemberEnteredRoom)
                {
                    LobbyRoomEnterEvent cur = new LobbyRoomEnterEvent();
                    cur.response = EnterResponse.k_EChatRoomEnterResponseSuccess;
                    cur.RoomID = cmkd.room_id;
                    cur.OwnerID = room.GetOwnerID().id_;
                    cur.UserPlatformIDWhoEntersInTheRoom = cmkd.id_for_making_change.id_;
                    SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELobbyOtherEnter, cur);
                }
                else if(cmkd.state_change == rail.EnumRoomMemberActionStatus.kMemberLeftRoom)
                {
                    LobbyRoomLeaveEvent cur = new LobbyRoomLeaveEvent();
                    cur.RoomID = RoomId();
                    cur.UserPlatformIDWhoLeftTheRoom = cmkd.id_for_making_change.id_;
                    cur.ownerID = room.GetOwnerID().id_;
                    SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELobbyOtherLeave, cur);
                }
               
            }
        }

        public bool isPlayerIn(rail.RailID id)
        {
            return room.IsUserInRoom(id);
        }

        public UInt64 RoomId()
        {
            return room.GetRoomID();
        }

        public void Leave()
        {
            room.Leave();
        }

        public void Release()
        {

            rail.RailCallBackHelper.Instance.UnregisterCallback(rail.RAILEventID.kRailEventRoomNotifyMetadataChanged, OnMetaChangeNotify);
            rail.RailCallBackHelper.Instance.UnregisterCallback(rail.RAILEventID.kRailEventRoomGetRoomMetadataResult, OnGetMeta);
            rail.RailCallBackHelper.Instance.UnregisterCallback(rail.RAILEventID.kRailEventRoomNotifyMemberChanged, OnMemeberChange);
            room.Leave();
            room.Release();
            room = null;
        }

        public void UpdateMeta(string key, string value)
        {
            Logger.LogInfo("update meta key:" + key + " value:" + value);
            bool exist = false;
            foreach (var m in metaValues)
            {
                if (m.key == key)
                {
                    m.value = value;
                    exist = true;
                    break;
                }
            }

            if (!exist)
            {
                rail.RailKeyValue new_pair = new rail.RailKeyValue();
                new_pair.key = key;
                new_pair.value = value;
                metaValues.Add(new_pair);
            }
            room.AsyncSetRoomMetadata(metaValues, "");
        }

        public string GetMetaValue(string key)
        {
            foreach (var m in metaValues)
            {
                if (m.key == key)
                {
                    return m.value;

                }
            }

            return "";
        }


        public void SetRoomJoinable(bool joinable)
        {
            room.SetRoomJoinable(joinable);
        }

    }

    public class IWeGameTask
    {
        static int nextTaskId = 1;
        public float StartTime;
        public int taskID;
        public List<rail.RailKeyValue> metaValue = new List<rail.RailKeyValue>();
        public float Timeout = 20;
        public IWeGameTask(float timeout_ = 10)
        {
            StartTime = Timestamp.curRealTime;
            Timeout = timeout_;
            taskID = ++nextTaskId;
        }
        public bool isTimeOut()
        {
            return StartTime + Timeout < Timestamp.curRealTime;
        }

        public virtual void FinishTask()
        {
            WeGameLobby.curTask = null;
        }

        public virtual void OnTimeOut()
        {
            Logger.LogInfo("task timeout:" + taskID);
        }

        public void AddMetaValue(string key, string value)
        {
            rail.RailKeyValue MemberGuidV = new rail.RailKeyValue();

            MemberGuidV.key = key;
            MemberGuidV.value = value;
            metaValue.Add(MemberGuidV);
        }

        public void UpdateCurrentMeta(rail.IRailFriends friend,string current)
        {
            metaValue.Clear();

            rail.RailKeyValue cur = new rail.RailKeyValue();
            cur.key = "CUR_ROOM";
            cur.value = current;
            metaValue.Add(cur);

            friend.AsyncSetMyMetadata(metaValue,"");

        }

        //获得当前房间信息
        public string GetRoomValue(rail.RoomInfo room_, string key)
        {

            foreach (rail.RailKeyValue kw in room_.room_kvs)
            {
                if (kw.key == key)
                {
                    return kw.value;
                }
            }
            return "";
        }
    }

    public class CreateRoomTask : IWeGameTask
    {
        private bool isFriendOnly = false;
        private rail.IRailRoomHelper roomHelper;
        private rail.IRailFriends friendHelper;
        private string roomSeq;
        public CreateRoomTask(rail.IRailRoomHelper helper_, rail.IRailFriends friendHelper_, bool friendOnly, float timeOut) : base(timeOut)
        {
            roomHelper = helper_;
            friendHelper = friendHelper_;
            isFriendOnly = friendOnly;

            roomSeq = LobbySystem.GenerateNextSeq();
            rail.RailCallBackHelper.Instance.RegisterCallback(rail.RAILEventID.kRailEventRoomCreated, OnRoomCreated);
            rail.RailCallBackHelper.Instance.RegisterCallback(rail.RAILEventID.kRailEventRoomSetRoomMetadataResult, OnMetaUpdate);

            rail.RoomOptions new_room_options = new rail.RoomOptions();
            new_room_options.type = rail.EnumRoomType.kRailRoomTypePublic;
            new_room_options.max_members = 2;

            createdRoom_ = roomHelper.AsyncCreateRoom(new_room_options, roomSeq, taskID.ToString());
        }
        private rail.IRailRoom createdRoom_;

        void OnRoomCreated(rail.RAILEventID id, rail.EventBase data)
        {
            var cmkd = data as rail.CreateRoomResult;

            if (cmkd.user_data == taskID.ToString())
            {
                if (cmkd.result != rail.RailResult.kSuccess)
                {
                    Logger.LogError("create room task ret:" + cmkd.result.ToString());
                    FinishTask();
                    NotifyResult(CreateResponse.k_EResultFail);
                    return;
                }
                AddMetaValue("SEQ", roomSeq);
                AddMetaValue("Version", Game.gameVersion.Version);
                AddMetaValue("C1", isFriendOnly ? "1" : "0");
                AddMetaValue("ALLOWCONNECT", "0");

                createdRoom_.AsyncSetRoomMetadata(metaValue, taskID.ToString());
            }

        }
     
        void OnMetaUpdate(rail.RAILEventID id, rail.EventBase data)
        {
            var cmkd = data as rail.SetRoomMetadataResult;
            if (data.user_data == taskID.ToString() && cmkd.room_id == createdRoom_.GetRoomID())
            {
                WeGameLobby.curRoom = new WeGameRoom(createdRoom_);
                WeGameLobby.curRoom.metaValues.AddRange(metaValue);
                createdRoom_ = null;
                UpdateCurrentMeta(friendHelper, cmkd.room_id.ToString());

                friendHelper.AsyncSetInviteCommandLine(cmkd.room_id.ToString(), "");

                FinishTask();
                NotifyResult(CreateResponse.k_EResultOK, WeGameLobby.curRoom.RoomId(), WeGameLobby.curRoom.room.GetOwnerID().id_);
            }
        }

        public void NotifyResult(CreateResponse response, ulong RoomID = 0, ulong OwnerID = 0)
        {
            LobbyRoomCreateEvent cur = new LobbyRoomCreateEvent();
            cur.response = response;
            if (cur.response == CreateResponse.k_EResultOK)
            {
                cur.response = CreateResponse.k_EResultOK;
                cur.RoomID = RoomID;
                cur.RoomOwner = OwnerID;
                cur.Seq = roomSeq;
               
            }
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELobbyCreate, cur);
        }

        public override void FinishTask()
        {
            base.FinishTask();
            rail.RailCallBackHelper.Instance.UnregisterCallback(rail.RAILEventID.kRailEventRoomCreated, OnRoomCreated);
            rail.RailCallBackHelper.Instance.UnregisterCallback(rail.RAILEventID.kRailEventRoomSetRoomMetadataResult, OnMetaUpdate);

            if (createdRoom_ != null)
            {
                createdRoom_.Release();
                createdRoom_ = null;
            }
        }

        public override void OnTimeOut()
        {
            base.OnTimeOut();
            FinishTask();
            NotifyResult(CreateResponse.k_EResultTimeout);
        }

    }

    public class SearchRoomTask : IWeGameTask
    {

        private rail.IRailRoomHelper roomHelper;
        private rail.IRailFriends friends_;

        public string targetSeq;
        List<rail.RailFriendInfo> friendList = new List<rail.RailFriendInfo>();
        public SearchRoomTask(rail.IRailRoomHelper roomHelper_, rail.IRailFriends freindHelper_, string roomSeq, float timeOut = 10)
            : base(timeOut)
        {
            roomHelper = roomHelper_;
            friends_ = freindHelper_;
            targetSeq = roomSeq;

            rail.RailCallBackHelper.Instance.RegisterCallback(rail.RAILEventID.kRailEventRoomGetRoomListResult, OnSearchResult);


            {
                rail.RoomInfoListFilterKey filterkey = new rail.RoomInfoListFilterKey();
                filterkey.comparison_type = rail.EnumRailComparisonType.kRailComparisonTypeEqual;
                filterkey.key_name = "SEQ";
                filterkey.filter_value = roomSeq;
                filterkey.value_type = rail.EnumRailPropertyValueType.kRailPropertyValueTypeString;


                rail.RoomInfoListFilter dummyFilter = new rail.RoomInfoListFilter();
                dummyFilter.key_filters.Add(filterkey);
                dummyFilter.filter_password = rail.EnumRailOptionalValue.kRailOptionalValueAny;
                dummyFilter.filter_friends_owned = rail.EnumRailOptionalValue.kRailOptionalValueAny;
                dummyFilter.filter_friends_in_room = rail.EnumRailOptionalValue.kRailOptionalValueAny;
                filters.Add(dummyFilter);

                Logger.LogInfo("user "+SimpleSingleton<LobbySystem>.Instance.LocalUID() + " try async roomList:" + filterkey.key_name + " "+ filterkey.filter_value + " taskID:"+ taskID);
                roomHelper.AsyncGetRoomList(0, 5, sorter, filters, taskID.ToString());

            }

        }

        List<rail.RoomInfoListSorter> sorter = new List<rail.RoomInfoListSorter>();
        List<rail.RoomInfoListFilter> filters = new List<rail.RoomInfoListFilter>();

        void OnSearchResult(rail.RAILEventID id, rail.EventBase data)
        {

            var list_result = data as rail.GetRoomListResult;
            Logger.LogInfo("user "+ SimpleSingleton<LobbySystem>.Instance.LocalUID()+" userData "+ list_result.user_data + " aysnc list roomCB Count:" + list_result.room_infos.Count);

            if (list_result.user_data == taskID.ToString())
            {
                FinishTask();
                ulong targetRoomID = 0;
                SearchRet ret = SearchRet.NotFound;
                if (list_result.result == rail.RailResult.kSuccess && list_result.room_infos.Count > 0)
                {
                    ret = CheckRoom(list_result.room_infos[0]);
                    if(ret == SearchRet.SearchSucc)
                        targetRoomID = list_result.room_infos[0].room_id;
                }

                SearchNotify(ret, targetRoomID);
            }
        }
      

        SearchRet CheckRoom(rail.RoomInfo room)
        {
            string isfriendonly = GetRoomValue(room, "C1");

            string versionStr = GetRoomValue(room, "Version");

            if (versionStr != Game.gameVersion.Version)
            {
                Logger.LogInfo("SearchLobby CallBack ID:" + room.room_id + " versionMatchFail " + versionStr + " " + Game.gameVersion.Version);
                return SearchRet.VersionMatchFail;
            }


            int friendOnly = 0;
            if (!string.IsNullOrEmpty(isfriendonly))
            {
                friendOnly = int.Parse(isfriendonly);
            }

            if (friendOnly > 0)
            {
                friendList.Clear();
                friends_.GetFriendsList(friendList);
                bool isfriend = false;
                foreach (rail.RailFriendInfo f in friendList)
                {
                    if (f.friend_rail_id == room.owner_id && f.friend_type == rail.EnumRailFriendType.kRailFriendTypeTwoWay)
                    {
                        isfriend = true;
                    }
                }

                if (!isfriend)
                {
                    Logger.LogInfo("SearchLobby CallBack ID:" + room.room_id + "can't join friend only");
                    return SearchRet.FriendOnly;
                }
            }

            if (room.current_members >= 2)
            {
                return SearchRet.NoSlot;
            }

            return SearchRet.SearchSucc;
        }


        void SearchNotify(SearchRet ret, ulong roomID)
        {
            LobbyRoomSearchResult cur = new LobbyRoomSearchResult();
            cur.ret_ = ret;
            cur.roomID = roomID;
            SimpleSingleton<EventManager>.GetInstance().SendEvent(EEvent.ELobbySearch, cur);
        }



        public override void FinishTask()
        {
            base.FinishTask();
            rail.RailCallBackHelper.Instance.UnregisterCallback(rail.RAILEventID.kRailEventRoomGetRoomListResult, OnSearchResult);
        }
        public override void OnTimeOut()
        {
            base.OnTimeOut();
            FinishTask();
            SearchNotify(SearchRet.NotFound, 0);
        }
    }


}

#endif
