/*
 * Singleton front for lobby work: Init builds a Steam platform interface and a PhotonLobby over
 * it, and the other members forward to that lobby, so Init must run before them. Room creation and
 * joining check the login first and otherwise raise a UI notice. Delayed invites wait on a timer
 * until login, then raise a join request event. Room codes are four random characters, and the
 * string constants name room data keys used with UpdateRoomData and GetRoomData.
 */
using Biped.Lobby.SteamLobby;
using Steamworks;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Security.Cryptography;
using UnityEngine;
using Biped.Lobby;
using Biped.PlatformInterface;

namespace Biped
{
    public class FriendInfo
    {
        public UInt64 friendID;
        public string friendName;
        public int avatarHanlde;
    }

    public class LobbySystem : SimpleSingleton<LobbySystem>
    {
        public static int MaxLobbyMembers = 2;
        /// <summary>
        /// Keys for per-room data written through UpdateRoomData and read with GetRoomData.
        /// </summary>
        public const string ALLOW_CONN = "ALLOWCONNECT";
        public const string ROOM_SEQ = "SEQ";
        public const string GAME_VERSION = "Version";
        public const string PRIVATE_ROOM = "C1";
        public const string ROOM_NAME = "ROOM NAME";
        public const string CUR_ROOM = "CUR_ROOM";
        public const string OWNER = "OWNER";
        public const string TIME = "Time";
        public const string P2P = "P2P";
        public const string FRIEND_ONLY = "FRIEND_ONLY";
        public PhotonLobby Lobby
        {
            get
            {
                return mLobbyImpl;
            }
        }
        public IPlatformInterface platformInterface { get; private set; }

        PhotonLobby mLobbyImpl;

        public override void Init()
        {
            platformInterface = new Biped.PlatformInterface.Steam.SteamPlatformInterface();
            mLobbyImpl = new PhotonLobby(platformInterface);
        }

        public async System.Threading.Tasks.Task<bool> Start()
        {
            return await mLobbyImpl.Start();
        }

        public void Stop()
        {
            mLobbyImpl.Stop();
        }

        public void GetPublicRoomsAsync(Action<List<LobbyRoomInfo>> onReveiceRoomInfoList)
        {
            mLobbyImpl.GetPublicRoomsAsync(onReveiceRoomInfoList);
        }

        public void CreateRoom(BipedLobbyType type_ = BipedLobbyType.Public, bool isFromLevelEditor = false)
        {
            // Without a login no room is created and only a sign-in failure notice is sent.
            if (mLobbyImpl.IsLoggedIn())
            {
                Debug.Log("#### " + GetType().Name + " :: CreateRoom() :: Player is logged in.");
                mLobbyImpl.CreateRoom(type_, isFromLevelEditor);
            }
            else
            {
                Debug.LogError("#### " + GetType().Name + " :: CreateRoom() :: Player is not logged in!");
                SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.EUINotify, new UINoitfyParam(UINotifyType.UI_LOBBY_SINGNIN_FAIL));
            }
        }

        public void HandleConnectionLost()
        {
            if (mLobbyImpl.IsLoggedIn())
            {
                mLobbyImpl.HandleConnectionLost();
            }
        }

        public void JoinRoom(ulong roomID, bool isInvitee = false)
        {
            // Joining needs both a login and a state that allows it; a blocked state is only
            // logged, while no login sends a logout notice.
            if (mLobbyImpl.IsLoggedIn())
            {
                if (GameState.CanJoin())
                {
                    Debug.Log(string.Format("Player is logged in. Joining room {0}", roomID));
                    mLobbyImpl.JoinRoom(roomID, isInvitee);
                }
                else
                {
                    Debug.LogError("player cur can't join now : " + GameState.CurState());
                }
            }
            else
            {
                SimpleSingleton<EventManager>.GetInstance().SendEvent(EEvent.EUINotify, new UINoitfyParam(UINotifyType.UI_InRoom_SteamLogOut));
            }
        }

        public void LeaveRoom()
        {
            // Does nothing when the Photon client is in no room; otherwise ELeaveRoomOp is sent
            // before the lobby leaves.
            if (MonoSingleton<Biped.Multiplayer.Photon.PhotonClient>.Instance.Client.CurrentRoom != null)
            {
                Debug.Log("------ LeaveRoom ---------");
                SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELeaveRoomOp, null);
                mLobbyImpl.LeaveRoom();
            }
        }

        public UInt64 LocalUID()
        {
            return mLobbyImpl.LocalUID();
        }

        public void Update()
        {
            mLobbyImpl.Update();
        }

        public void InviteFriend(UInt64 friendID)
        {
            mLobbyImpl.InviteFriend(friendID);
        }

        public void UpdateRoomData(string key, string value)
        {
            mLobbyImpl.UpdateRoomData(key, value);
        }

        public string GetRoomData(string key)
        {
            return mLobbyImpl.GetRoomData(key);
        }


        public FriendInfo GetUserInfo(UInt64 friend)
        {
            return mLobbyImpl.GetUserInfo(friend);
        }

        public void SearchRoom(string roomSeq, bool isFromLevelEditor = false)
        {
            // Upper-casing lets a typed lower-case code match the upper-case codes from
            // GenerateNextSeq.
            mLobbyImpl.SearchRoom(roomSeq.ToUpper(), isFromLevelEditor);
        }

        private int inviteeTimerId = -1;
        private UInt64 delayInviteLobbyID = 0;

        public void DelayInvite(UInt64 lobbyID)
        {
            // A later call replaces both the stored lobby ID and the timer id.
            delayInviteLobbyID = lobbyID;

            inviteeTimerId = SimpleSingleton<Timer>.Instance.AddTimer(DoDelayInvite, 1.0f, 20);
        }

        private void DoDelayInvite()
        {
            // Each tick does nothing until the player is logged in; then the timer is cancelled
            // and a join request for the stored lobby is raised.
            if (IsLoggedIn())
            {
                SimpleSingleton<Timer>.Instance.CancelTimer(inviteeTimerId);
                LobbyJoinRequest evt = new LobbyJoinRequest();

                evt.m_IDFriend = 1;
                evt.m_LobbyID = delayInviteLobbyID;
                Logger.LogInfo(string.Format("Delay join request from friend:{0} lobby:{1}", evt.m_IDFriend, evt.m_LobbyID));

                SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELobbyJoinRequest, evt);

                // Cleared after the event so the stored lobby is not requested again.
                delayInviteLobbyID = 0;
            }
        }

        public bool IsLoggedIn()
        {
            return mLobbyImpl.IsLoggedIn();
        }

        static public string GenerateNextSeq()
        {
            // Random.Range with ints excludes the upper bound, so each pick is 0 to 19; four picks
            // give 20^4 = 160000 codes, and repeats are possible.
            char[] table = { '1', '2', '3', '4', '6', '7', '8', '9', 'A', 'C', 'D', 'E', 'F', 'H', 'M', 'N', 'L', 'K', 'U', 'X' };
            string roomKey = "";
            for (int i = 0; i < 4; ++i)
            {
                roomKey += table[UnityEngine.Random.Range(0, table.Length)];
            }

            return roomKey;
        }
    }
}
