/*
 * Bridges the game's lobby interface onto a Photon realtime client and a platform layer (Steam or
 * other) that supplies the local user's ID, nickname and friends. Start brings up the platform
 * layer, stamps the Photon player with "nickname#uid", connects, and subscribes to room events
 * that are turned into game events on the EventManager. Room creation, joining and searching hand
 * requests to the PhotonClient singleton and get results back through callbacks that cache the
 * room name and sequence and raise ELobbyCreate, ELobbyEnter or ELobbySearch. SetUp must run
 * before any room call, because it creates the TypedLobby those calls pass along, and TearDown
 * undoes its subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ExitGames.Client.Photon;
using Biped.Multiplayer.Photon;
using Biped.PlatformInterface;
using Biped.PlatformInterface.Steam;
using Photon.Realtime;
using Steamworks;
using UnityEngine;
using EResult = Biped.Multiplayer.Photon.EResult;

namespace Biped.Lobby
{
    public class PhotonLobby : ILobby
    {
        /// <summary>
        /// Used throughout without a null check, so a real instance must be passed in even though
        /// the constructor parameter defaults to null.
        /// </summary>
        private readonly IPlatformInterface m_PlatformInterface;

        public const string PLAYER_PLATFORM_ID_KEY = "PLATFORM_ID";
        /// <summary>
        /// Holds the room sequence; it is the key the lobby SQL filter in SearchRoom matches on, so
        /// it must stay among the lobby-visible properties set in CreateRoom.
        /// </summary>
        const string SEQ_KEY = "C0";
        /// <summary>
        /// Property holding the protocol version; the public room filter keeps only rooms whose
        /// value is "2", and level-editor rooms store "1" here instead.
        /// </summary>
        public const string VERSION = "C2";
        public const string USER_PLATFORM = "C3";
        public const string USER_NICK = "C4";
        public const string BLOCKED_USERS = "BU";
        
        public const string PROTOCOL_VERSION = "2";

        /// <summary>
        /// An SQL lobby lets GetRooms filter rooms with a query string over lobby-visible custom
        /// properties, which both GetPublicRoomsAsync and SearchRoom rely on.
        /// </summary>
        const LobbyType LOBBY_TYPE = LobbyType.SqlLobby;
        readonly System.Random mRandom = new System.Random();
        
        /// <summary>
        /// Set only after SetUp reaches its end; it makes SetUp return early when already done and
        /// makes TearDown a no-op when nothing was set up.
        /// </summary>
        bool mIsInitialized;
        /// <summary>
        /// Decimal string of the 64-bit room ID, or "" when not in a room; TearDown, InviteFriend
        /// and the invite payload all read it.
        /// </summary>
        string mCachedRoomName;
        string mCachedRoomSeq;
        /// <summary>
        /// Gates Update, GetUserInfo and IsFriendsWithLocalPlayer so they never query a platform
        /// layer whose Start returned false.
        /// </summary>
        bool mDidSpecificPlatformInterfaceSuccessfullyInitialize = false;
        Action OnJoinedRoomCalback;

        public string RoomID
        {
            get { return mCachedRoomName; }
        }

        /// <summary>
        /// Only stores the platform layer; nothing connects until Start.
        /// </summary>
        public PhotonLobby(IPlatformInterface platformInterface = null)
        {
            m_PlatformInterface = platformInterface;
        }

        public async Task<bool> Start()
        {
            Logger.LogInfo($"#### {GetType().Name} :: Start()");

            return await SetUp();
        }

        public void Stop()
        {
            // The platform layer is stopped before TearDown, so TearDown itself must not rely on
            // it.
            m_PlatformInterface.Stop();
            
            Logger.LogInfo($"#### {GetType().Name} :: Stop()");
            TearDown();
        }

        /// <summary>
        /// Returns false only when Steam is relaunching the app; that path leaves mIsInitialized
        /// unset and never connects to Photon.
        /// </summary>
        async Task<bool> SetUp()
        {
            if (mIsInitialized)
            {
                return true;
            }

            Logger.LogInfo($"#### {GetType().Name} :: SetUp()");

            // The result is kept even when false, because the connection below still goes ahead
            // without platform identity.
            mDidSpecificPlatformInterfaceSuccessfullyInitialize =  await m_PlatformInterface.Start();
            if (m_PlatformInterface is SteamPlatformInterface && ((SteamPlatformInterface) m_PlatformInterface).IsRestartingApp)
            {
                return false;
            }

            if (mDidSpecificPlatformInterfaceSuccessfullyInitialize)
            {
                // The "nick#uid" form is what OnOtherPlayerEnteredRoom and OnOtherPlayerLeftRoom
                // split on the last '#' to recover the peer's ID.
                MonoSingleton<PhotonClient>.Instance.SetNickname(m_PlatformInterface.GetNickname() + "#" + m_PlatformInterface.LocalUID());
                MonoSingleton<PhotonClient>.Instance.SetPlatformId(m_PlatformInterface.LocalUID());
                MonoSingleton<PhotonClient>.Instance.SetPlatform(GetPlatform());
            }
            
            // Connect happens whether or not the platform layer started, so Photon use does not
            // depend on platform login.
            MonoSingleton<PhotonClient>.Instance.Connect();

            // Handlers are attached here and removed in TearDown; since SetUp returns early once
            // initialized, they are not attached twice.
            MonoSingleton<PhotonClient>.Instance.PlayerPropertiesUpdated += OnPlayerPropertiesUpdated;
            MonoSingleton<PhotonClient>.Instance.OtherPlayerEnteredRoom += OnOtherPlayerEnteredRoom;
            MonoSingleton<PhotonClient>.Instance.OtherPlayerLeftRoom += OnOtherPlayerLeftRoom;

            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EQuickGame, OnQuitGame, false);

            mIsInitialized = true;
            // Created last, so any room call made before a successful SetUp passes a null lobby.
            lobby = new TypedLobby("bipedLobby", LOBBY_TYPE);

            return true;
        }

        /// <summary>
        /// Detaches what SetUp attached, then leaves the room only when the cached name parses as a
        /// nonzero ulong, so an empty name sends no leave request.
        /// </summary>
        void TearDown()
        {
            if (!mIsInitialized)
            {
                return;
            }

            // The singleton may already be gone during shutdown, in which case only the flag is
            // reset.
            var instance = MonoSingleton<PhotonClient>.Instance;
            
            if (instance != null)
            {
                instance.PlayerPropertiesUpdated -= OnPlayerPropertiesUpdated;
                instance.OtherPlayerEnteredRoom -= OnOtherPlayerEnteredRoom;
                instance.OtherPlayerLeftRoom -= OnOtherPlayerLeftRoom;
                SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.EQuickGame, OnQuitGame);

                if (!string.IsNullOrEmpty(mCachedRoomName) && ulong.TryParse(mCachedRoomName, out ulong roomId) && roomId > 0)
                {
                    LeaveRoom();
                }
            }

            mIsInitialized = false;
        }

        /// <summary>
        /// Bound to the EQuickGame event in SetUp, so that event fully tears the lobby down.
        /// </summary>
        void OnQuitGame(object ev)
        {
            TearDown();
        }

        public bool WorksWithPublicRooms => true;

        /// <summary>
        /// Asks for public rooms on the current protocol: the filter reads C1 = "0" AND C2 = "2",
        /// so a friend-only room (C1 "1") or a level-editor room (C2 "1") is left out.
        /// </summary>
        public void GetPublicRoomsAsync(Action<List<LobbyRoomInfo>> onReveiceRoomInfoList)
        {
            string sqlLobbyFilter = string.Format("{0} = \"0\" AND {1} = \"2\"", "C1", VERSION);
            MonoSingleton<PhotonClient>.Instance.GetRooms(lobby, sqlLobbyFilter, onReveiceRoomInfoList);
        }

        /// <summary>
        /// Fills eight random bytes and reads them as one ulong, giving a room ID across the full
        /// 64-bit range; its decimal string becomes the Photon room name.
        /// </summary>
        ulong GenerateRoomId()
        {
            byte[] buf = new byte[8];
            mRandom.NextBytes(buf);
            return BitConverter.ToUInt64(buf,0);
        }

        /// <summary>
        /// Builds the room's properties and starts an asynchronous create; the outcome arrives in
        /// OnCreateRoomResponse, which raises ELobbyCreate.
        /// </summary>
        public void CreateRoom(BipedLobbyType type, bool isFromLevelEditor)
        {
            Logger.LogInfo($"#### {GetType().Name} :: CreateRoom(type: {type.ToString()})");

            // Checked again in OnCreateRoomResponse, since the game state can change while the
            // request is in flight.
            if (!GameState.CanCreate())
            {
                Logger.LogError($"Can't create room from current state ({GameState.CurState().ToString()}).");
                return;
            }

            // mIsCreatingRoom blocks a second create until the response arrives or
            // HandleConnectionLost clears it.
            if (mIsCreatingRoom || MonoSingleton<PhotonClient>.Instance.IsInRoom)
            {
                Logger.LogInfo("Is already in room or creating one.");
                return;
            }

            // The sequence is stored under both "C0" and "SEQ": only C0 is visible to lobby
            // queries, while the callbacks read SEQ from the joined room.
            var roomSeq = LobbySystem.GenerateNextSeq();
            var isFriendOnly = (type == BipedLobbyType.FriendOnly);
            var roomId = GenerateRoomId().ToString();
            var userNick = m_PlatformInterface.GetNickname();
            Logger.LogInfo("### roomSeq: " + roomSeq);
            Logger.LogInfo("### roomId: " + roomId);

            var blockedUsers = string.Empty;

            // Only keys listed in CustomRoomPropertiesForLobby can be seen by GetRooms filters;
            // "SEQ" and "Version" stay visible only inside the room.
            var enterRoomParams = new EnterRoomParams()
            {
                RoomName = roomId,
                Lobby = lobby,
                RoomOptions = new RoomOptions()
                {
                    MaxPlayers = (byte) LobbySystem.MaxLobbyMembers,
                    PublishUserId = true,
                    CustomRoomProperties = new Hashtable()
                    {
                        { USER_NICK , userNick },
                        { SEQ_KEY , roomSeq },
                        { "SEQ", roomSeq },
                        {VERSION , isFromLevelEditor? "1" : PROTOCOL_VERSION},

                        { "Version", Game.gameVersion.Version},
                        { "P2P", GameNetWorkSystem.curP2PType.ToString()},
                        { "OWNER", LocalUID().ToString() },

                        
                        { "C1", isFriendOnly ? "1" : "0"}, // Is friend only room
                        { USER_PLATFORM, GetPlatform()},
                        { BLOCKED_USERS, blockedUsers}
                    },
                    CustomRoomPropertiesForLobby = new string[]
                    {
                        SEQ_KEY,
                        "P2P",
                        VERSION,
                        "C1",
                        USER_PLATFORM,
                        USER_NICK,
                        "OWNER",
                        BLOCKED_USERS
                    }
                }
            };

            // Set just before the request so the guard above covers the whole wait for the
            // response.
            mIsCreatingRoom = true;
            MonoSingleton<PhotonClient>.Instance.CreateRoom(enterRoomParams, OnCreateRoomResponse);
        }

        /// <summary>
        /// Always PC here; the value is published in room properties and the Photon player setup.
        /// </summary>
        Platform GetPlatform()
        {
            return Platform.PC;
        }
        
        bool mIsCreatingRoom = false;

        /// <summary>
        /// Clears the in-progress flag, then caches the room and sends ELobbyCreate with either the
        /// full room data or only the result code.
        /// </summary>
        void OnCreateRoomResponse(CreateRoomResponse response)
        {
            Logger.LogInfo($"#### {GetType().Name} :: OnCreateRoomResponse({response.ResultCode.ToString()})");
            mIsCreatingRoom = false;
            LobbyRoomCreateEvent e;
            if (response.ResultCode == EResult.k_EResultOK)
            {
                // If the game state no longer allows it, the freshly made room is left and no
                // ELobbyCreate event is sent.
                if (!GameState.CanCreate())
                {
                    Logger.LogError($"Can't create room from current state ({GameState.CurState().ToString()}).");
                    SimpleSingleton<LobbySystem>.Instance.LeaveRoom();
                    return;
                }
                mCachedRoomName = response.Room.Name;
                mCachedRoomSeq = (string) response.Room.CustomProperties["SEQ"];

                // Room name and OWNER are parsed back to ulongs, so they must hold the decimal
                // strings written in CreateRoom.
                e = new LobbyRoomCreateEvent()
                {
                    response = (CreateResponse) response.ResultCode,
                    RoomID = ulong.Parse(response.Room.Name),
                    Seq = (string) response.Room.CustomProperties["SEQ"],
                    RoomOwner = ulong.Parse((string)response.Room.CustomProperties["OWNER"])
                };

                Logger.LogInfo($"### mCachedRoomName: {mCachedRoomName}");
                Logger.LogInfo($"### mCachedRoomSeq: {mCachedRoomSeq}");
                // The invite payload is the room name, the same string JoinRoom expects back as a
                // ulong.
                EOSFriends.SetInvitePayload(mCachedRoomName);
            }
            else
            {
                // On failure the cache is reset to "", which TearDown and LeaveRoom treat as "not
                // in a room".
                mCachedRoomName = "";
                mCachedRoomSeq = "";
                e = new LobbyRoomCreateEvent()
                {
                    response = (CreateResponse) response.ResultCode,
                };
            }
            
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELobbyCreate, e);
        }

        /// <summary>
        /// Requests entry into the room whose name is the decimal ID; the reply is handled in
        /// OnJoinRoomResponse.
        /// </summary>
        public void JoinRoom(ulong roomID, bool isInvitee)
        {
            Logger.LogInfo($"#### {GetType().Name} :: JoinRoom(roomId: {roomID}, isInvitee: {isInvitee})");
            var enterRoomParams = new EnterRoomParams
            {
                RoomName = roomID.ToString(),
                Lobby = lobby,
                RoomOptions =
                    new RoomOptions
                    {
                        MaxPlayers = (byte) LobbySystem.MaxLobbyMembers,
                        PublishUserId = true
                    }
            };

            MonoSingleton<PhotonClient>.Instance.JoinRoom(enterRoomParams, OnJoinRoomResponse);
        }

        /// <summary>
        /// Mirrors OnCreateRoomResponse: on success it caches the room and fills an ELobbyEnter
        /// event from room properties, otherwise it clears the cache and reports only the code.
        /// </summary>
        void OnJoinRoomResponse(JoinRoomResponse response)
        {
            Logger.LogInfo($"#### {GetType().Name} :: OnJoinRoomResponse({response.ResultCode.ToString()})");

            LobbyRoomEnterEvent e;

            if (response.ResultCode == EResult.k_EResultOK)
            {
                // A join that lands in a disallowed game state is undone by leaving, with no
                // ELobbyEnter event sent.
                if (!GameState.CanCreate())
                {
                    Logger.LogError($"Current state {GameState.CurState().ToString()} can't join room.");
                    SimpleSingleton<LobbySystem>.Instance.LeaveRoom();
                    return;
                }
                mCachedRoomName = response.Room.Name;
                mCachedRoomSeq = (string) response.Room.CustomProperties["SEQ"];

                // PlatformID comes from the room's USER_PLATFORM, the value the room's creator
                // wrote, not from the joining player.
                e = new LobbyRoomEnterEvent()
                {
                    response = (EnterResponse) response.ResultCode,
                    RoomID = ulong.Parse(response.Room.Name),
                    UserPlatformIDWhoEntersInTheRoom = LocalUID(),
                    roomSeq = (string) response.Room.CustomProperties["SEQ"],
                    OwnerID = ulong.Parse((string)response.Room.CustomProperties["OWNER"]),
                    userPlatformNick = m_PlatformInterface.GetNickname(),
                    PlatformID = (Platform)response.Room.CustomProperties[USER_PLATFORM]
                };
            }
            else
            {
                mCachedRoomName = "";
                mCachedRoomSeq = "";

                e = new LobbyRoomEnterEvent()
                {
                    response = (EnterResponse) response.ResultCode
                };
            }

            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELobbyEnter, e);
        }

        #region Search Room

        /// <summary>
        /// Looks up a room by the sequence a player typed; an empty or null sequence sends no query
        /// and raises no event.
        /// </summary>
        public void SearchRoom(string roomSeq, bool isFromLevelEditor = false)
        {
            Debug.Log($"#### {GetType().Name} :: SearchRoom(roomSeq: {roomSeq})");
            if (!string.IsNullOrEmpty(roomSeq))
            {
                roomSeq = roomSeq.Trim();
                // Double quotes are doubled inside the quoted literal, so an input of ab"c becomes
                // the filter C0 in ("ab""c").
                string sqlLobbyFilter = "C0 in (\"" + roomSeq.Replace("\"", "\"\"") + "\")";
                Logger.LogInfo("Query: " + sqlLobbyFilter);
                MonoSingleton<PhotonClient>.Instance.GetRooms(lobby, sqlLobbyFilter, OnRoomsObtained);
            }
        }

        /// <summary>
        /// Only the first match is examined; the cached room is cleared either way, because
        /// searching does not put the player in a room.
        /// </summary>
        void OnRoomsObtained(List<LobbyRoomInfo> obj)
        {
            Logger.LogInfo($"#### {GetType().Name} :: RoomInfo (size: {obj.Count})");

            if (obj.Count > 0)
            {
                mCachedRoomName = "";
                mCachedRoomSeq = "";

                // Kept in a field so NotifyLobbyRoomSearchResult can send the same result again
                // later.
                mLobbyRoomSearchResult = GetLobbyRoomSearchResult(obj[0].RoomInfo);
                SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELobbySearch, mLobbyRoomSearchResult);
            }
            else
            {
                mCachedRoomName = "";
                mCachedRoomSeq = "";
                LobbyRoomSearchResult result = new LobbyRoomSearchResult()
                {
                    ret_ = SearchRet.NotFound
                };
                SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELobbySearch, result);
            }
        }

        /// <summary>
        /// Checks the room in order, region, then capacity, returning at the first failure, so a
        /// full room in another region reports DiffRegion.
        /// </summary>
        LobbyRoomSearchResult GetLobbyRoomSearchResult(RoomInfo room)
        {
            LobbyRoomSearchResult result = new LobbyRoomSearchResult();
            result.ret_ = SearchRet.NotFound;
            var cps = room.CustomProperties;
            // A missing P2P value counts as another region; a string value such as "1" against a
            // current type of 0 also does, while a non-string value passes.
            if (!cps.TryGetValue("P2P", out var p2p) || p2p is string && int.Parse((string)p2p) != GameNetWorkSystem.curP2PType)
            {
                result.ret_ = SearchRet.DiffRegion;
                return result;
            }
            result.playerNum = room.PlayerCount;

            // With a limit of 4, a room holding 4 players is reported as NoSlot.
            if (result.playerNum >= LobbySystem.MaxLobbyMembers)
            {
                result.ret_ = SearchRet.NoSlot;
                return result;
            }

            if (cps.TryGetValue(SEQ_KEY, out var value) && value is string)
            {
                result.roomSeq = (string)value;
            }

            result.roomID = ulong.Parse(room.Name);
            // Reports the local game version, not one read from the room.
            result.gameversion = Game.gameVersion.Version;
            result.ret_ = SearchRet.SearchSucc;
            Logger.LogInfo($"#### {GetType().Name} :: success search result {result.ret_.ToString()}");
            return result;
        }

        /// <summary>
        /// Polls every 0.16 seconds until the client reports JoinedLobby, then resends the last
        /// stored search result.
        /// </summary>
        async Task NotifyLobbyRoomSearchResult()
        {
            Logger.LogInfo($"#### {GetType().Name} :: NOTIFY");
            
            while(MonoSingleton<PhotonClient>.Instance.CurrentPhotonState != ClientState.JoinedLobby)
            {
                Logger.LogInfo($"#### {GetType().Name} :: WAIT JOINED LOBBY");
                await new WaitForSeconds(0.16f);
            }
            
            Logger.LogInfo($"#### {GetType().Name} :: SEND RESULT");
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELobbySearch, mLobbyRoomSearchResult);
        }

        #endregion

        #region Update Room Info

        /// <summary>
        /// Update room data with specific key and value.
        /// </summary>
        /// <param name="key">Key of the data</param>
        /// <param name="value">Value of the data</param>
        public void UpdateRoomData(string key, string value)
        {
            Logger.LogInfo($"#### {GetType().Name} :: UpdateRoomData(key: {key}, value: {value})");
            MonoSingleton<PhotonClient>.Instance.SetCustomRoomProperties(new Hashtable()
            {
                {key, value}
            });
        }

        /// <summary>
        /// Get data based on key.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string GetRoomData(string key)
        {
            Logger.LogInfo($"#### {GetType().Name} :: GetRoomData(key: {key})");
            var room = MonoSingleton<PhotonClient>.Instance.GetCustomRoomProperties();
            if (room == null)
            {
                return "";
            }
            else
            {
                if (room.TryGetValue(key, out var data) && data is string)
                {
                    return (string) data;
                }
            }

            return "";
        }

        #endregion

        /// <summary>
        /// Leave the room.
        /// </summary>
        public void LeaveRoom()
        {
            Logger.LogInfo($"#### {GetType().Name} :: LeaveRoom()");
            mCachedRoomName = "";
            mCachedRoomSeq = "";
            MonoSingleton<PhotonClient>.Instance.LeaveRoom();
        }

        /// <summary>
        /// Lets a new CreateRoom go ahead after a dropped connection, when no create response will
        /// come.
        /// </summary>
        public void HandleConnectionLost()
        {
            mIsCreatingRoom = false;
        }

        public bool IsLoggedIn()
        {
            return m_PlatformInterface.IsLoggedIn();
        }

        /// <summary>
        /// Splits the nickname at its last '#': "Pilot#42" gives nick "Pilot" and ID 42, "a#b#7"
        /// gives "a#b" and 7, and a name with no '#' gives ID 0.
        /// </summary>
        void OnOtherPlayerEnteredRoom(Player newPlayer, Room room)
        {
            Debug.Log($"#### {GetType().Name} :: OnPlayerEnteredRoom(newPlayer: {newPlayer.UserId}, room: {room.Name}, newPlayer.NickName: {newPlayer.NickName})");

            string nickName = newPlayer.NickName;
            int separatorIndex = nickName.LastIndexOf('#');

            var e = new LobbyRoomEnterEvent()
            {
                response = EnterResponse.k_EChatRoomEnterResponseSuccess,
                RoomID = ulong.Parse(room.Name),
                OwnerID = ulong.Parse((string)room.CustomProperties["OWNER"]),
                PlatformID = (Platform)(newPlayer.CustomProperties["Platform"] ?? Platform.PC),
                UserPlatformIDWhoEntersInTheRoom = separatorIndex < 0 ? 0 : ulong.Parse(nickName.Substring(separatorIndex + 1)),
                userPlatformNick = separatorIndex < 0 ? nickName : nickName.Substring(0, separatorIndex)
            };

            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELobbyOtherEnter, e);
        }

        /// <summary>
        /// Uses the same "#"-split as the entered handler, but sends only the leaving player's ID.
        /// </summary>
        void OnOtherPlayerLeftRoom(Player otherPlayer, Room room)
        {
            Logger.LogInfo($"#### {GetType().Name} :: OnOtherPlayerLeftRoom(otherPlayer: {otherPlayer.UserId} ))");

            string nickName = otherPlayer.NickName;
            int separatorIndex = nickName.LastIndexOf('#');

            var e = new LobbyRoomLeaveEvent()
            {
                UserPlatformIDWhoLeftTheRoom = separatorIndex < 0 ? 0 : ulong.Parse(nickName.Substring(separatorIndex + 1))
            };

            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELobbyOtherLeave, e);
        }

        /// <summary>
        /// Raises a payload-free event; listeners must re-read the player data themselves.
        /// </summary>
        void OnPlayerPropertiesUpdated()
        {
            Logger.LogInfo($"#### {GetType().Name} :: OnPlayerPropertiesUpdated");
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELobbyUpdateUserInfo, null);
        }

        public ulong LocalUID()
        {
            return m_PlatformInterface.LocalUID();
        }

        /// <summary>
        /// Pumps the platform layer only when its Start succeeded.
        /// </summary>
        public void Update()
        {
            if (mDidSpecificPlatformInterfaceSuccessfullyInitialize)
            {
                m_PlatformInterface.Update();
            }
        }

        /// <summary>
        /// Opens the Steam overlay invite dialog with the cached room name as the connect string.
        /// </summary>
        public void InviteFriend(ulong friend)
        {
            Logger.LogInfo($"#### {GetType().Name} :: InviteFriend(friendId: {friend}), Room: {mCachedRoomName}");
            SteamFriends.ActivateGameOverlayInviteDialogConnectString(mCachedRoomName);
        }

        /// <summary>
        /// Sets C1 to "1", which GetPublicRoomsAsync's filter excludes; PublicRoom sets it back to
        /// "0".
        /// </summary>
        public void PrivateRoom()
        {
            Logger.LogInfo($"#### {GetType().Name} :: PrivateRoom()");
            PhotonClient photonClient = MonoSingleton<PhotonClient>.Instance;
            Hashtable roomUpdate = new Hashtable()
            {
                {"C1", "1"}
            };
            photonClient.SetCustomRoomProperties(roomUpdate);
        }

        public void PublicRoom()
        {
            Logger.LogInfo($"#### {GetType().Name} :: PublicRoom()");
            PhotonClient photonClient = MonoSingleton<PhotonClient>.Instance;
            Hashtable roomUpdate = new Hashtable()
            {
                {"C1", "0"}
            };
            photonClient.SetCustomRoomProperties(roomUpdate);
        }

        /// <summary>
        /// Returns null when the platform layer did not start or the player's platform ID cannot be
        /// found in the room.
        /// </summary>
        public FriendInfo GetUserInfo(ulong friend)
        {
            if (mDidSpecificPlatformInterfaceSuccessfullyInitialize)
            {
                if (TryGetPlatformId(friend, out ulong platformId))
                {
                    var friendInfo = m_PlatformInterface.GetFriendInfo(platformId);

                    return friendInfo;
                }
                else
                {
                    Debug.LogError($"GetFriendInfo:: Could not find platform ID for friend with ID {friend} in Room.");
                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// The local user is never counted as their own friend, and this check comes before any
        /// platform lookup.
        /// </summary>
        public bool IsFriendsWithLocalPlayer(ulong friendId)
        {
            if (friendId == LocalUID())
            {
                return false;
            }

            if (mDidSpecificPlatformInterfaceSuccessfullyInitialize)
            {
                if (TryGetPlatformId(friendId, out ulong platformId))
                {
                    bool isFriend = m_PlatformInterface.IsMyFriend(platformId);

                    return isFriend;
                }
                else
                {
                    Debug.LogError($" IsFriendsWithLocalPlayer:: Could not find platform ID for friend with ID {friendId} in Room.");
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Finds the room player whose ID string matches friendId and parses its PLATFORM_ID
        /// property; a missing player, a non-string value, unparsable text or zero all yield false.
        /// </summary>
        private bool TryGetPlatformId(ulong friendId, out ulong platformId)
        {
            platformId = 0L;

            var photonPlayer = MonoSingleton<PhotonClient>.Instance.GetPlayer(friendId.ToString());

            if (photonPlayer != null && photonPlayer.CustomProperties.ContainsKey(PLAYER_PLATFORM_ID_KEY))
            {
                string platformString = photonPlayer.CustomProperties[PLAYER_PLATFORM_ID_KEY] as string;

                if (platformString != null)
                {
                    return ulong.TryParse(platformString, out platformId) && platformId != 0;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Last search result, set by OnRoomsObtained and sent again by
        /// NotifyLobbyRoomSearchResult.
        /// </summary>
        private LobbyRoomSearchResult mLobbyRoomSearchResult;

        /// <summary>
        /// Created in SetUp and passed with every create, join and room query.
        /// </summary>
        private TypedLobby lobby;

        private static byte[] rpackBuffer = new byte[32768];

        public static void ReadP2PPackageMultiThread(Queue<NetWorkEvent> eventsToFill, MessageDecoder decoder)
        {
        }
    }
}
