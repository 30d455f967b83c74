using System;
using System.Collections.Generic;
using Biped.Lobby;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Biped.Multiplayer.Photon
{
    /// <summary>
    /// The game's connection to Photon: one LoadBalancingClient, serviced every frame. It signs in
    /// with the nickname "name#platformId", keeps the lobby joined while on the master server, and
    /// turns room creation, joins and searches into the response structs and LobbyRoomInfo lists
    /// the lobby code takes. The local player publishes "Platform" and "PLATFORM_ID".
    /// </summary>
    public class PhotonClient : MonoSingleton<PhotonClient>, IConnectionCallbacks, ILobbyCallbacks, IMatchmakingCallbacks, IInRoomCallbacks, IOnEventCallback
    {
        /// <summary>
        /// Event code of a kick; the place the kicked player goes back to rides along.
        /// </summary>
        public const byte KICK_EVENT = 2;
        const string CHINESE_REGION = "cn";

        /// <summary>
        /// Raised once each time the lobby is joined. Someone waits for the lobby while it has a
        /// handler, see IsAwaitJoiningLobby.
        /// </summary>
        public static Action OnJoinLobby;

        public static bool IsAwaitJoiningLobby
        {
            get { return OnJoinLobby != null; }
        }

        public static bool IsChineseRegion()
        {
            var prefs = ArchiveManager.data.UserPref;
            return prefs.Count > 0 && prefs[0].ChineseRegion;
        }

        public event Action PlayerPropertiesUpdated;
        public event Action<Player, Room> OtherPlayerEnteredRoom;
        public event Action<Player, Room> OtherPlayerLeftRoom;

        public LoadBalancingClient Client { get; } = new LoadBalancingClient();

        /// <summary>
        /// While false the client is not serviced, so no answer or event arrives.
        /// </summary>
        public bool AwaitServiceLoop { get; set; } = true;

        public ClientState CurrentPhotonState
        {
            get { return Client.State; }
        }

        /// <summary>
        /// Connected to a Photon server and not between servers.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                var state = Client.State;
                return Client.IsConnected && state != ClientState.ConnectingToMasterServer && state != ClientState.Disconnecting;
            }
        }

        public bool IsInRoom
        {
            get { return Client.InRoom; }
        }

        /// <summary>
        /// In a room together with another player.
        /// </summary>
        public bool IsPeerConnected
        {
            get { return Client.InRoom && Client.CurrentRoom.PlayerCount > 1; }
        }

        private TypedLobby mLobby = new TypedLobby(null, LobbyType.Default);
        private Action<CreateRoomResponse> mCreateCallback;
        private Action<JoinRoomResponse> mJoinCallback;
        private readonly Queue<Action<List<LobbyRoomInfo>>> mRoomListCallbacks = new Queue<Action<List<LobbyRoomInfo>>>();

        public override void Init()
        {
            base.Init();
            Client.AddCallbackTarget(this);
            DontDestroyOnLoad(gameObject);
        }

        void Update()
        {
            if (AwaitServiceLoop)
            {
                Client.Service();
            }
        }

        public bool GetIsLoggedIn()
        {
            return IsConnected;
        }

        public void SetNickname(string nickname)
        {
            Client.NickName = nickname;
        }

        /// <summary>
        /// The platform id is the Photon user id too, so players are found by it.
        /// </summary>
        public void SetPlatformId(ulong platformId)
        {
            Client.UserId = platformId.ToString();
            Client.LocalPlayer.SetCustomProperties(new Hashtable { { PhotonLobby.PLAYER_PLATFORM_ID_KEY, platformId.ToString() } });
        }

        public void SetPlatform(Platform platform)
        {
            Client.LocalPlayer.SetCustomProperties(new Hashtable { { "Platform", platform } });
        }

        /// <summary>
        /// Connects to the saved region: "cn" when the Chinese region is chosen, otherwise the
        /// region picked in the region panel (empty: the best one).
        /// </summary>
        public void Connect()
        {
            string region = string.Empty;
            if (IsChineseRegion())
            {
                region = CHINESE_REGION;
            }
            else if (ArchiveManager.data.UserPref.Count > 0)
            {
                region = ArchiveManager.data.UserPref[0].PhotonRegion ?? string.Empty;
            }
            ConnectToPhotonRegion(region);
        }

        public void ConnectToPhotonRegion(string region)
        {
            Logger.LogInfo("PhotonClient :: connect to region '" + region + "'");
            if (Client.IsConnected)
            {
                Client.Disconnect();
            }
            Client.ConnectToRegionMaster(region);
        }

        public void Disconnect()
        {
            Client.Disconnect();
        }

        public void CreateRoom(EnterRoomParams enterRoomParams, Action<CreateRoomResponse> callback)
        {
            mLobby = enterRoomParams.Lobby ?? mLobby;
            if (!Client.OpCreateRoom(enterRoomParams))
            {
                callback?.Invoke(new CreateRoomResponse(EResult.k_EResultFail));
                return;
            }
            mCreateCallback = callback;
        }

        public void JoinRoom(EnterRoomParams enterRoomParams, Action<JoinRoomResponse> callback)
        {
            mLobby = enterRoomParams.Lobby ?? mLobby;
            if (!Client.OpJoinRoom(enterRoomParams))
            {
                callback?.Invoke(new JoinRoomResponse(EResult.k_EResultFail));
                return;
            }
            mJoinCallback = callback;
        }

        /// <summary>
        /// Lists the rooms of the lobby that pass the SQL filter; off the master server the list is
        /// empty.
        /// </summary>
        public void GetRooms(TypedLobby lobby, string sqlLobbyFilter, Action<List<LobbyRoomInfo>> callback)
        {
            if (!Client.OpGetGameList(lobby, sqlLobbyFilter))
            {
                callback?.Invoke(new List<LobbyRoomInfo>());
                return;
            }
            mRoomListCallbacks.Enqueue(callback);
        }

        public void LeaveRoom()
        {
            Client.OpLeaveRoom(false);
        }

        public void SetCustomRoomProperties(Hashtable properties)
        {
            Client.CurrentRoom?.SetCustomProperties(properties);
        }

        /// <summary>
        /// Null outside a room.
        /// </summary>
        public Hashtable GetCustomRoomProperties()
        {
            return Client.CurrentRoom?.CustomProperties;
        }

        /// <summary>
        /// The room's players in joining order; null when there is no such player.
        /// </summary>
        public Player GetPlayer(int index)
        {
            if (Client.CurrentRoom == null)
                return null;
            var players = new List<Player>(Client.CurrentRoom.Players.Values);
            players.Sort((a, b) => a.ActorNumber.CompareTo(b.ActorNumber));
            return index >= 0 && index < players.Count ? players[index] : null;
        }

        /// <summary>
        /// The player with this user (platform) id: one in the room, or else the local player.
        /// </summary>
        public Player GetPlayer(string userId)
        {
            if (Client.CurrentRoom != null)
            {
                foreach (var player in Client.CurrentRoom.Players.Values)
                {
                    if (player.UserId == userId)
                        return player;
                }
            }
            return Client.LocalPlayer.UserId == userId ? Client.LocalPlayer : null;
        }

        /// <summary>
        /// The master client sends the other players out of the room, back to the given place.
        /// </summary>
        public void KickPlayer(PS5WebAPI.Kick kick)
        {
            if (!Client.InRoom || !Client.LocalPlayer.IsMasterClient)
                return;
            Client.OpRaiseEvent(KICK_EVENT, (int)kick, new RaiseEventOptions { Receivers = ReceiverGroup.Others }, SendOptions.SendReliable);
        }

        #region Photon callbacks
        public void OnConnectedToMaster()
        {
            Client.OpJoinLobby(mLobby);
        }

        public void OnDisconnected(DisconnectCause cause)
        {
            Logger.LogInfo("PhotonClient :: disconnected: " + cause);
        }

        public void OnJoinedLobby()
        {
            OnJoinLobby?.Invoke();
        }

        public void OnLeftLobby()
        {
        }

        public void OnRoomListUpdate(List<RoomInfo> roomList)
        {
            if (mRoomListCallbacks.Count == 0)
                return;
            var rooms = new List<LobbyRoomInfo>();
            foreach (var info in roomList)
            {
                var props = info.CustomProperties;
                rooms.Add(new LobbyRoomInfo
                {
                    RoomInfo = info,
                    RoomId = info.Name,
                    RoomName = info.Name,
                    RoomSeq = props["C0"] as string,
                    ServerId = props["OWNER"] as string,
                    PlayerNick = props[PhotonLobby.USER_NICK] as string,
                    isFromLevelEditor = (props[PhotonLobby.VERSION] as string) == "1",
                    platform = props[PhotonLobby.USER_PLATFORM] is Platform p ? p : Platform.PC
                });
            }
            mRoomListCallbacks.Dequeue()?.Invoke(rooms);
        }

        public void OnCreatedRoom()
        {
        }

        public void OnCreateRoomFailed(short returnCode, string message)
        {
            Logger.LogError("PhotonClient :: create room failed " + returnCode + ": " + message);
            var callback = mCreateCallback;
            mCreateCallback = null;
            callback?.Invoke(new CreateRoomResponse(EResult.k_EResultFail));
        }

        /// <summary>
        /// Answers the pending create, or else the pending join.
        /// </summary>
        public void OnJoinedRoom()
        {
            if (mCreateCallback != null)
            {
                var callback = mCreateCallback;
                mCreateCallback = null;
                callback(new CreateRoomResponse(EResult.k_EResultOK, Client.CurrentRoom));
            }
            else if (mJoinCallback != null)
            {
                var callback = mJoinCallback;
                mJoinCallback = null;
                callback(new JoinRoomResponse(EResult.k_EResultOK, Client.CurrentRoom));
            }
        }

        public void OnJoinRoomFailed(short returnCode, string message)
        {
            Logger.LogError("PhotonClient :: join room failed " + returnCode + ": " + message);
            var callback = mJoinCallback;
            mJoinCallback = null;
            callback?.Invoke(new JoinRoomResponse(EResult.k_EResultFail));
        }

        public void OnLeftRoom()
        {
        }

        public void OnPlayerEnteredRoom(Player newPlayer)
        {
            OtherPlayerEnteredRoom?.Invoke(newPlayer, Client.CurrentRoom);
        }

        public void OnPlayerLeftRoom(Player otherPlayer)
        {
            OtherPlayerLeftRoom?.Invoke(otherPlayer, Client.CurrentRoom);
        }

        public void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
        {
        }

        public void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps)
        {
            PlayerPropertiesUpdated?.Invoke();
        }

        public void OnMasterClientSwitched(Player newMasterClient)
        {
        }

        public void OnEvent(EventData photonEvent)
        {
            if (photonEvent.Code == KICK_EVENT)
            {
                Logger.LogInfo("PhotonClient :: kicked to " + (PS5WebAPI.Kick)(int)photonEvent.CustomData);
                LeaveRoom();
            }
        }
        #endregion
    }
}
