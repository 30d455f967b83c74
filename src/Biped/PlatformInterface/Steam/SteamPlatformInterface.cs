using System.Collections.Generic;
using System.Threading.Tasks;
using ELDAVEL.Steam;
using Code.EOS;
using Steamworks;
using UnityEngine;

namespace Biped.PlatformInterface.Steam
{
    /// <summary>
    /// We want to map all of the plugin calls through a platform interface interface like this.
    /// This way we can easily swap out the plugins for another and avoid having to rewrite
    /// most of the code if we want to target another platform.
    /// </summary>
    public class SteamPlatformInterface : IPlatformInterface, IFriendSystem
    {
        #region IPlatformInterface implemenation
        /// <summary>
        /// Whether the app is restarting to reinitialize through the Steam client.
        /// </summary>
        private bool mIsRestartingApp;
        /// <summary>
        /// True when SetUp found the game was not launched through Steam and asked Steam to
        /// relaunch it; the current process is then expected to quit rather than continue.
        /// </summary>
        public bool IsRestartingApp
        {
            get { return mIsRestartingApp; }
        }

        /// <summary>
        /// Whether we have confirmed that the platform interface has been setup.
        /// </summary>
        private static bool mIsInitialized = false;
        /// <summary>
        /// Static so every instance and other code see the same state; it stays true until TearDown
        /// runs SteamAPI.Shutdown.
        /// </summary>
        public static bool IsSteamInit
        {
            get { return mIsInitialized; }
        }

        /// <summary>
        /// Called to start the IPlatformInterface.
        /// </summary>
        /// <returns>True on successful startup of the interface, False otherwise.</returns>
        public async Task<bool> Start()
        {
            Logger.LogInfo($"#### {GetType().Name} :: Start()");

            // SetUp runs synchronously on the calling thread; only the final result is wrapped in
            // a task.
            SetUp(out mIsRestartingApp);
            // A relaunch counts as failure even though nothing errored, so callers do not carry on
            // in a process that Steam is replacing.
            return await Task.Run(() => { return ((!IsRestartingApp) && mIsInitialized); });
        }

        /// <summary>
        /// Called to stop the IPlatformInterface.
        /// </summary>
        public void Stop()
        {
            Logger.LogInfo($"#### {GetType().Name} :: Stop()");

            TearDown();
        }
        #endregion

        /// <summary>
        /// This app's Steam AppId.
        /// </summary>
        public static AppId_t appID = new AppId_t(0);

        /// <summary>
        /// Performs initialization of the Steamworks API.
        /// </summary>
        private void SetUp(out bool isRestartingApp)
        {
            isRestartingApp = false;

            // Only initialize once if we've already fired the EInit event earlier.
            if (mIsInitialized)
            {
                return;
            }

            // Both checks only log; setup continues even when they fail, and SteamAPI.Init below
            // is what decides success.
            if (!Packsize.Test())
            {
                Debug.LogError("[Steamworks.NET] Packsize Test returned false, the wrong version of Steamworks.NET is being run in this platform.");
            }

            if (!DllCheck.Test())
            {
                Debug.LogError("[Steamworks.NET] DllCheck Test returned false, One or more of the Steamworks binaries seems to be the wrong version.");
            }

            // Whenever the app starts, we need to check whether it's being run from Steam (desired) or from another method such as double-clicking (undesired)
            // RestartAppIfNecessary restarts the game via Steam if it detects that is has not been setup yet.
            try
            {
                if (SteamAPI.RestartAppIfNecessary(appID))
                {
                    Logger.LogInfo("[Steamworks.NET] Restarting app.");
                    // mIsInitialized stays false here, so Start reports failure and TearDown later
                    // does nothing.
                    isRestartingApp = true;
                    return;
                }
            }
            // Handle exception for when the steam_api.dll isn't where it's supposed to be
            catch (System.DllNotFoundException e)
            {
                Logger.LogError("[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n");
                Debug.LogError(e);
                // Returning leaves mIsInitialized false, so every later Steam call on this
                // interface is skipped or reports not initialised.
                return;
            }

            // Try to initialize Steamworks API.
            Logger.LogInfo("[Steamworks.NET] Starting Steamworks.NET");
            mIsInitialized = SteamAPI.Init();

            if (mIsInitialized)
            {
                Logger.LogInfo("[Steamworks.NET] SteamAPI_Init() successful.");
                // Quitting the game tears Steam down through this handler, so Stop and the quit
                // event both lead to TearDown, which is guarded against running twice.
                SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EQuickGame, OnQuitGame);

                // Cache the local user id. We can get this after init, but if we call it post shutdown we'll get a exception which causes issues on app shutdown
                mCachedLocalUID = SteamUser.GetSteamID().m_SteamID;

                // Callbacks are registered only after a successful Init; they fire only from
                // SteamAPI.RunCallbacks in Update.
                RegisterCallbacks();                
                ISteamWorkshopAPI.Instance = new SteamWorkshopAPI();

                // EOSSDK.Init is called only when Steam initialised; a failed Steam start leaves
                // it untouched.
                EOSSDK.Init();
            }
            else
            {
                Debug.LogError("[Steamworks.NET] SteamAPI_Init() failed.");
            }
        }

        /// <summary>
        /// Should occur on Unity quit.
        /// Performs shutdown of Steamworks API.
        /// </summary>
        private void TearDown()
        {
            if (!mIsInitialized)
            {
                return;
            }

            // The handler is removed before shutdown so a later quit event does not call back into
            // a shut-down API.
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.EQuickGame, OnQuitGame);
            // Once SteamAPI_Init is called, SteamAPI_Shutdown should be called on Unity quit.
            SteamAPI.Shutdown();
            // Cleared so a later Start runs the full SetUp again, while mCachedLocalUID keeps its
            // old value.
            mIsInitialized = false;
        }

        private void OnQuitGame(object ev)
        {
            TearDown();
        }

        public bool IsLoggedIn()
        {
            return SteamUser.BLoggedOn();
        }

        private static ulong mCachedLocalUID = 0;
        public ulong LocalUID()
        {
            // Returns 0 before init or after shutdown, so 0 means "no local user" to callers.
            if (!IsSteamInit)
                return 0;

            if (mCachedLocalUID > 0)
                return mCachedLocalUID;

            // Reached only if the cached id was 0 while Steam is initialised.
            return SteamUser.GetSteamID().m_SteamID;
        }

        public string GetNickname()
        {
            return SteamFriends.GetFriendPersonaName(new CSteamID(LocalUID()));
        }

        public FriendInfo GetFriendInfo(ulong friendId)
        {
            CSteamID cFriend = new CSteamID(friendId);
            FriendInfo info = new FriendInfo();
            info.friendID = friendId;
            info.friendName = SteamFriends.GetFriendPersonaName(cFriend);
            info.avatarHanlde = SteamFriends.GetMediumFriendAvatar(cFriend);
            // Names and avatars may not be loaded yet, so the returned info can be incomplete; the
            // request makes Steam send PersonaStateChange_t, which OnPersonaStateChange turns into
            // ELobbyUpdateUserInfo so listeners can fetch the info again.
            SteamFriends.RequestUserInformation(cFriend, false);
            return info;
        }

        public bool IsMyFriend(ulong friendId)
        {
            CSteamID id = new CSteamID(friendId);
            return SteamFriends.HasFriend(id, EFriendFlags.k_EFriendFlagImmediate);
        }

        public List<PlatformUser> RequestBlockedUsers()
        {
            List<PlatformUser> users = new List<PlatformUser>();
            foreach (FriendInfo info in GetFriends(EFriendFlags.k_EFriendFlagBlocked))
            {
                users.Add(new PlatformUser()
                {
                    UserNick = info.friendName,
                    UserId = info.friendID.ToString(),
                    Platform = Biped.Multiplayer.Photon.Platform.PC
                });
            }
            return users;
        }

        public List<FriendInfo> RequestFriends()
        {
            return GetFriends(EFriendFlags.k_EFriendFlagImmediate);
        }

        private List<FriendInfo> GetFriends(EFriendFlags flags)
        {
            List<FriendInfo> friends = new List<FriendInfo>();
            int count = SteamFriends.GetFriendCount(flags);
            for (int i = 0; i < count; i++)
            {
                friends.Add(GetFriendInfo(SteamFriends.GetFriendByIndex(i, flags).m_SteamID));
            }
            return friends;
        }

        public void Update()
        {
            // Must run every frame; without it none of the callbacks registered in
            // RegisterCallbacks are ever delivered.
            SteamAPI.RunCallbacks();

            if (ISteamWorkshopAPI.IsInstanceSet)
                ISteamWorkshopAPI.Instance.Update();
        }

        private void OnPersonaStateChange(PersonaStateChange_t data)
        {
            Logger.LogInfo($"OnPersonaStateChange(steamID: {data.m_ulSteamID}, state: {data.m_nChangeFlags})");

            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELobbyUpdateUserInfo, null);
        }

        /// <summary>
        /// Registers Steam callbacks, equivalent to delegate events.
        /// </summary>
        private void RegisterCallbacks()
        {
            mCallbacks.Add(Callback<LobbyChatUpdate_t>.Create(OnChatUpdate));
            mCallbacks.Add(Callback<P2PSessionConnectFail_t>.Create(OnP2PSessionConnect));
            mCallbacks.Add(Callback<P2PSessionRequest_t>.Create(OnP2PSessionRequest));	
            mCallbacks.Add(Callback<UserStatsReceived_t>.Create(OnUserStateCallBack));
            mCallbacks.Add(Callback<GameLobbyJoinRequested_t>.Create(OnLobbyJoinRequest));
            mCallbacks.Add(Callback<GameRichPresenceJoinRequested_t>.Create(OnSteamInviteAccepted));
            mCallbacks.Add(Callback<PersonaStateChange_t>.Create(OnPersonaStateChange));
        }

        private readonly List<object> mCallbacks = new List<object>();

        private void OnChatUpdate(LobbyChatUpdate_t chatUpdate)
        {
            Logger.LogInfo("OnChatUpdate:" + chatUpdate.m_ulSteamIDLobby.ToString() + " " + chatUpdate.m_ulSteamIDUserChanged.ToString() + " " + chatUpdate.m_ulSteamIDMakingChange.ToString() + " " + chatUpdate.m_rgfChatMemberStateChange.ToString());
            // Flag 0x0002 or 0x0004 means the member left; 0x0001 means the member entered. If
            // several flags are set at once, leaving takes priority.
            if ((ushort)(chatUpdate.m_rgfChatMemberStateChange & 0x0004) > 0 || (ushort)(chatUpdate.m_rgfChatMemberStateChange & 0x0002) > 0)
            {
                LobbyRoomLeaveEvent e = new LobbyRoomLeaveEvent();
                e.RoomID = chatUpdate.m_ulSteamIDLobby;
                e.UserPlatformIDWhoLeftTheRoom = chatUpdate.m_ulSteamIDUserChanged;
                // The owner is read when the event arrives, so after the owner leaves it can
                // already be the new owner.
                e.ownerID = SteamMatchmaking.GetLobbyOwner(new CSteamID(chatUpdate.m_ulSteamIDLobby)).m_SteamID;
                SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELobbyOtherLeave, e);
            }
            else if ((chatUpdate.m_rgfChatMemberStateChange & 0x0001) > 0)
            {
                LobbyRoomEnterEvent e = new LobbyRoomEnterEvent();
                e.response = EnterResponse.k_EChatRoomEnterResponseSuccess;
                e.RoomID = chatUpdate.m_ulSteamIDLobby;
                e.OwnerID = SteamMatchmaking.GetLobbyOwner(new CSteamID(chatUpdate.m_ulSteamIDLobby)).m_SteamID;
                e.UserPlatformIDWhoEntersInTheRoom = chatUpdate.m_ulSteamIDUserChanged;
                SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELobbyOtherEnter, e);
            }
            else
            {
                // This event is built but never sent, so any other member change only produces the
                // log line above.
                LobbyRoomMemberChange e = new LobbyRoomMemberChange();
                e.RoomID = chatUpdate.m_ulSteamIDLobby;
                e.OwnerID = SteamMatchmaking.GetLobbyOwner(new CSteamID(chatUpdate.m_ulSteamIDLobby)).m_SteamID;
                e.TriggerID = chatUpdate.m_ulSteamIDUserChanged;
            }
        }

        private void OnLobbyJoinRequest(GameLobbyJoinRequested_t request)
        {
            LobbyJoinRequest info = new LobbyJoinRequest();
            info.m_IDFriend = request.m_steamIDFriend.m_SteamID;
            info.m_LobbyID = request.m_steamIDLobby.m_SteamID;
            Logger.LogInfo("recv join request from friend:" + info.m_IDFriend.ToString() + " lobby:" + info.m_LobbyID.ToString());
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELobbyJoinRequest, info);
        }

        private void OnP2PSessionRequest(P2PSessionRequest_t request)
        {
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ESteamP2PRequest, request.m_steamIDRemote.m_SteamID);
        }

        private void OnP2PSessionConnect(P2PSessionConnectFail_t fail)
        {
            Logger.LogInfo("steam p2p session connect fail remote:" + fail.m_steamIDRemote.ToString() + " err:" + fail.m_eP2PSessionError.ToString());
        }

        private void OnUserStateCallBack(UserStatsReceived_t stat)
        {
            // Trophy registration is signalled only for the local user's own stats and only when
            // they loaded successfully.
            if (stat.m_steamIDUser.m_SteamID == LocalUID() && stat.m_eResult == EResult.k_EResultOK)
            {
                SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ESteamTrophyRegister, null);
            }
        }

        private void OnSteamInviteAccepted(GameRichPresenceJoinRequested_t param)
        {
            LobbyJoinRequest info = new LobbyJoinRequest();
            // Unlike OnLobbyJoinRequest, this stores the 32-bit account id rather than the full
            // 64-bit Steam id.
            info.m_IDFriend = param.m_steamIDFriend.GetAccountID().m_AccountID;
            // The connect string must hold a lobby id in decimal; any other text makes ulong.Parse
            // throw inside the callback.
            info.m_LobbyID = ulong.Parse(param.m_rgchConnect);
            Logger.LogInfo($"Receive join request from friend:{info.m_IDFriend} lobby:{info.m_LobbyID}");
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELobbyJoinRequest, info);
        }       
    }
}
