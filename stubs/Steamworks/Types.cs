// Stand-in for Steamworks.NET: the id structs, enums and callback structs the game uses.
namespace Steamworks
{
    /// <summary>
    /// Only the checks on this line are made here: account type and universe must be non-zero.
    /// Steamworks.NET also rejects out-of-range values and some combinations of type, instance and
    /// account.
    /// </summary>
    public struct CSteamID
    {
        /// <summary>Universe 1 (public), account type 1 (individual), instance 1.</summary>
        internal const ulong IndividualBase = 0x0110000100000000UL;
        /// <summary>Universe 1, account type 7 (chat), instance flag "lobby".</summary>
        internal const ulong LobbyBase = 0x0174000000000000UL;

        public ulong m_SteamID;

        public CSteamID(ulong ulSteamID)
        {
            m_SteamID = ulSteamID;
        }

        uint AccountType => (uint)(m_SteamID >> 52) & 0xF;
        uint Universe => (uint)(m_SteamID >> 56);
        uint Instance => (uint)(m_SteamID >> 32) & 0xFFFFF;

        public bool IsValid()
        {
            return AccountType != 0 && Universe != 0;
        }

        public bool IsLobby()
        {
            return AccountType == 7 && (Instance & 0x40000) != 0;
        }

        public AccountID_t GetAccountID()
        {
            return new AccountID_t((uint)m_SteamID);
        }

        public override string ToString()
        {
            return m_SteamID.ToString();
        }
    }

    public struct AccountID_t
    {
        public uint m_AccountID;

        public AccountID_t(uint value)
        {
            m_AccountID = value;
        }
    }

    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }

        public override string ToString()
        {
            return m_AppId.ToString();
        }
    }

    public struct HAuthTicket
    {
        public uint m_HAuthTicket;
    }

    public struct InputHandle_t
    {
        public ulong m_InputHandle;
    }

    public struct SteamAPICall_t
    {
        public ulong m_SteamAPICall;
    }

    /// <summary>
    /// Only the members the game uses are defined. Steamworks.NET defines many more, so any other
    /// value prints as a bare number.
    /// </summary>
    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultFail = 2,
    }

    public enum ELobbyType
    {
        k_ELobbyTypePrivate = 0,
        k_ELobbyTypePublic = 2,
    }

    public enum ELobbyComparison
    {
        k_ELobbyComparisonEqual = 0,
    }

    public enum ELobbyDistanceFilter
    {
        k_ELobbyDistanceFilterWorldwide = 3,
    }

    public enum EChatRoomEnterResponse
    {
        k_EChatRoomEnterResponseSuccess = 1,
        k_EChatRoomEnterResponseDoesntExist = 2,
        k_EChatRoomEnterResponseFull = 4,
    }

    public enum EChatMemberStateChange
    {
        k_EChatMemberStateChangeEntered = 0x0001,
        k_EChatMemberStateChangeLeft = 0x0002,
        k_EChatMemberStateChangeDisconnected = 0x0004,
    }

    public enum EFriendFlags
    {
        k_EFriendFlagBlocked = 0x01,
        k_EFriendFlagImmediate = 0x04,
    }

    public enum EP2PSend
    {
        k_EP2PSendUnreliable = 0,
        k_EP2PSendUnreliableNoDelay = 1,
        k_EP2PSendReliable = 2,
    }

    public enum ESteamInputType
    {
        k_ESteamInputType_Unknown = 0,
        k_ESteamInputType_PS4Controller = 5,
    }

    public struct LobbyCreated_t
    {
        public EResult m_eResult;
        public ulong m_ulSteamIDLobby;
    }

    public struct LobbyEnter_t
    {
        public ulong m_ulSteamIDLobby;
        public uint m_rgfChatPermissions;
        public bool m_bLocked;
        public uint m_EChatRoomEnterResponse;
    }

    public struct LobbyMatchList_t
    {
        public uint m_nLobbiesMatching;
    }

    public struct LobbyDataUpdate_t
    {
        public ulong m_ulSteamIDLobby;
        public ulong m_ulSteamIDMember;
        public byte m_bSuccess;
    }

    public struct LobbyChatUpdate_t
    {
        public ulong m_ulSteamIDLobby;
        public ulong m_ulSteamIDUserChanged;
        public ulong m_ulSteamIDMakingChange;
        public uint m_rgfChatMemberStateChange;
    }

    public struct GameLobbyJoinRequested_t
    {
        public CSteamID m_steamIDLobby;
        public CSteamID m_steamIDFriend;
    }

    public struct GameRichPresenceJoinRequested_t
    {
        public CSteamID m_steamIDFriend;
        public string m_rgchConnect;
    }

    public struct P2PSessionRequest_t
    {
        public CSteamID m_steamIDRemote;
    }

    public struct P2PSessionConnectFail_t
    {
        public CSteamID m_steamIDRemote;
        public byte m_eP2PSessionError;
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
        public CSteamID m_steamIDUser;
    }

    public struct PersonaStateChange_t
    {
        public ulong m_ulSteamID;
        public int m_nChangeFlags;
    }
}
