/*
 * Two rail-based lobby tasks. JoinRoomTask opens a room, reads its data, and checks the Version
 * value against the game before joining. It then publishes the room as WeGameLobby.curRoom and
 * sends ELobbyEnter with the outcome. InvitationJoinTask reads a friend's CUR_ROOM metadata and
 * sends ELobbyJoinRequest when it holds a nonzero id. Both register rail callbacks in their
 * constructors and tag each async call with their taskID string so that results for other tasks
 * are ignored; FinishTask, reached on success, failure and timeout, unregisters them.
 */
using rail;
using System.Collections.Generic;
using Biped.Lobby;

namespace Biped.Lobby
{
    using EventBase = rail.EventBase;

    public partial class JoinRoomTask : IWeGameTask
    {
        private IRailRoomHelper roomHelper;
        private IRailFriends friendHelper;
        private WeGameRoom curRoom = null;
        /// <summary>
        /// Id given to the constructor; JoinNotify puts it in every event it sends.
        /// </summary>
        private ulong roomId_ = 0;

        public JoinRoomTask(IRailRoomHelper roomHelper_, IRailFriends friends_, ulong roomID):base(10.0f)
        {
            RailCallBackHelper.Instance.RegisterCallback(RAILEventID.kOpenRoomCallback, OnRoomOpen);
            RailCallBackHelper.Instance.RegisterCallback(RAILEventID.kGetRoomData, OnRoomData);
            RailCallBackHelper.Instance.RegisterCallback(RAILEventID.kJoinRoomCallback, OnJoinRoom);
            roomId_ = roomID;

            roomHelper = roomHelper_;
            friendHelper = friends_;
            // The taskID string is the user data that OnRoomData and OnJoinRoom compare against.
            curRoom = new WeGameRoom(roomHelper.AsyncOpenRoom(roomID, taskID.ToString()));
        }

        private void OnRoomData(RAILEventID id, EventBase data_)
        {
            GetAllRoomDataResult ret = data_ as GetAllRoomDataResult;
            // Results tagged for another task are dropped.
            if (ret.user_data != taskID.ToString())
                return;

            // Keeps the room's key-value pairs so that SEQ can be read after joining.
            curRoom.metaValues.AddRange(ret.room_info.room_kvs);

            // A version mismatch ends the task and reports GameVersionMatchFail without joining.
            if (GetRoomValue(ret.room_info, "Version") == Game.gameVersion.Version)
            {
                curRoom.room.AsyncJoinRoom("", taskID.ToString());
            }
            else
            {
                FinishTask();
                JoinNotify(EnterResponse.k_EChatRoomGameVersionMatchFail, roomId_, 0, "");
            }
        }

        private void OnJoinRoom(RAILEventID id, EventBase data_)
        {
            JoinRoomResult ret = data_ as JoinRoomResult;
            if (ret.user_data != taskID.ToString())
                return;
            if(ret.result == RailResult.kSuccess)
            {
                // curRoom is handed to WeGameLobby and nulled before FinishTask, so FinishTask
                // does not release the room that was just joined.
                WeGameLobby.curRoom = curRoom;
                UpdateCurrentMeta(friendHelper, WeGameLobby.curRoom.RoomId().ToString());
                curRoom = null;
                FinishTask();
                // On success the event carries the joined room's owner and its SEQ value.
                JoinNotify(EnterResponse.k_EChatRoomEnterResponseSuccess, WeGameLobby.curRoom.RoomId(),
                    WeGameLobby.curRoom.room.GetOwnerID().id_, 
                    WeGameLobby.curRoom.GetMetaValue("SEQ"));
            }
            else
            {
                FinishTask();
                EnterResponse response = EnterResponse.k_EChatRoomEnterResponseError;
                // Full and invalid-id errors map to their own responses, and any other rail error
                // becomes the generic error.
                switch(ret.result)
                {
                    case RailResult.kErrorRoomFull:
                        response = EnterResponse.k_EChatRoomEnterResponseFull;
                        break;
                    case RailResult.kErrorRoomIdInvaild:
                        response = EnterResponse.k_EChatRoomEnterResponseDoesntExist;
                        break;
                    default:
                        response = EnterResponse.k_EChatRoomEnterResponseError;
                        break;
                }
                JoinNotify(response, 0, 0, "");
            }
        }

        private void JoinNotify(EnterResponse response, ulong RoomID, ulong RoomOwner, string roomSeq)
        {
            // The entering user is the local player in every case, while the owner and SEQ come
            // from the arguments.
            var e = new LobbyRoomEnterEvent();
            e.response = response;
            e.RoomID = roomId_;
            e.UserPlatformIDWhoEntersInTheRoom = SimpleSingleton<LobbySystem>.GetInstance().LocalUID();
            e.OwnerID = RoomOwner;
            e.roomSeq = roomSeq;
            SimpleSingleton<EventManager>.GetInstance().SendEvent(EEvent.ELobbyEnter, e);
        }

        public override void FinishTask()
        {
            base.FinishTask();
            // A room still held here was opened but never joined, so it is released.
            if (curRoom != null)
            {
                curRoom.Release();
                curRoom = null;
            }
            // Unregistering stops later rail callbacks from reaching this finished task.
            RailCallBackHelper.Instance.UnregisterCallback(RAILEventID.kOpenRoomCallback, OnRoomOpen);
            RailCallBackHelper.Instance.UnregisterCallback(RAILEventID.kGetRoomData, OnRoomData);
            RailCallBackHelper.Instance.UnregisterCallback(RAILEventID.kJoinRoomCallback, OnJoinRoom);
        }

        public override void OnTimeOut()
        {
            base.OnTimeOut();
            // The task ends first, then a connection failure is reported.
            FinishTask();
            JoinNotify(EnterResponse.k_EChatRoomEnterConnFail, 0, 0, "");
        }
    }

    public class InvitationJoinTask : IWeGameTask
    {
        private IRailFriends friendHelper;
        /// <summary>
        /// Only the CUR_ROOM key is requested from the friend.
        /// </summary>
        List<string> metaKey = new List<string>();
        RailID target_;
        public InvitationJoinTask(IRailFriends friendHelper_, RailID targetFriend) :base(10.0f)
        {
            RailCallBackHelper.Instance.RegisterCallback(RAILEventID.kFriendsGetFriendMetadataCompleted, OnGetFriendMeta);
            metaKey.Add("CUR_ROOM");
            Logger.LogInfo("recv join request from friend try get friends meta " + targetFriend);
            target_ = targetFriend;
            friendHelper = friendHelper_;
            // The taskID string tags the request so that OnGetFriendMeta can skip results meant
            // for other tasks.
            friendHelper.AsyncGetFriendMetadata(targetFriend, metaKey, taskID.ToString());
        }

        public override void FinishTask()
        {
            base.FinishTask();
            RailCallBackHelper.Instance.UnregisterCallback(RAILEventID.kFriendsGetFriendMetadataCompleted, OnGetFriendMeta);
        }

        private void NotifyInviete(ulong friend, ulong lobbyID)
        {
            LobbyJoinRequest evt = new LobbyJoinRequest();
            evt.m_IDFriend = friend;
            evt.m_LobbyID = lobbyID;
            Logger.LogInfo("recv join request from friend:" + evt.m_IDFriend.ToString() + " lobby:" + evt.m_LobbyID.ToString());
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELobbyJoinRequest, evt);
        }

        private void OnGetFriendMeta(RAILEventID id, EventBase data_)
        {
            RailFriendsGetMetadataResult ret = data_ as RailFriendsGetMetadataResult;

            Logger.LogInfo("recv join request from friend meta callback " + ret.result);
            if (ret.user_data != taskID.ToString())
                return;
            // Finishing before the values are read means the callback is already unregistered if
            // ulong.Parse throws on a bad value.
            FinishTask();

            foreach (RailKeyValueResult p in ret.friend_kvs)
            {
                // Only the first nonempty CUR_ROOM entry counts. For example, "12345" parses to
                // 12345 and raises a join request for that lobby, while "0" stops without one.
                if (p.key == "CUR_ROOM" &&
                !string.IsNullOrEmpty(p.value))
                {
                    ulong lobbyID = 0;
                    lobbyID = ulong.Parse(p.value);
                    if (lobbyID <= 0)
                        break;
                    NotifyInviete(ret.friend_id.id_, lobbyID);
                    break;
                }
            }
        }

        public override void OnTimeOut()
        {
            base.OnTimeOut();
            // A timeout ends the task without sending any event.
            FinishTask();
        }
    }

}
