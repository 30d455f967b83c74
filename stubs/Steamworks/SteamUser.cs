// Stand-in for Steamworks.NET SteamUser, SteamFriends, SteamUserStats, SteamUtils and SteamInput:
// the local user, no friends, stats and achievements kept in memory, no avatars, no Steam Input.
using System.Collections.Generic;
using System.Globalization;

namespace Steamworks
{
    public static class SteamUser
    {
        public static CSteamID GetSteamID()
        {
            return LocalUser.Id;
        }

        public static bool BLoggedOn()
        {
            return SteamAPI.initialized;
        }

        /// <summary>No ticket is made: the size is 0 and the handle invalid.</summary>
        public static HAuthTicket GetAuthSessionTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket)
        {
            pcbTicket = 0;
            return new HAuthTicket();
        }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            return LocalUser.Name;
        }

        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            return steamIDFriend.m_SteamID == LocalUser.Id.m_SteamID ? LocalUser.Name : string.Empty;
        }

        /// <summary>0: no avatar.</summary>
        public static int GetMediumFriendAvatar(CSteamID steamIDFriend)
        {
            return 0;
        }

        /// <summary>False: nothing to fetch, so no PersonaStateChange_t follows.</summary>
        public static bool RequestUserInformation(CSteamID steamIDUser, bool bRequireNameOnly)
        {
            return false;
        }

        public static bool HasFriend(CSteamID steamIDFriend, EFriendFlags iFriendFlags)
        {
            return false;
        }

        /// <summary>0: the local user has no friends and has blocked nobody on Steam.</summary>
        public static int GetFriendCount(EFriendFlags iFriendFlags)
        {
            return 0;
        }

        /// <summary>The nil id: there is no friend at any index.</summary>
        public static CSteamID GetFriendByIndex(int iFriend, EFriendFlags iFriendFlags)
        {
            return new CSteamID(0);
        }

        /// <summary>No overlay and no friends: no invite is sent.</summary>
        public static void ActivateGameOverlayInviteDialog(CSteamID steamIDLobby)
        {
        }

        /// <summary>No overlay and no friends: no invite is sent.</summary>
        public static void ActivateGameOverlayInviteDialogConnectString(string pchConnectString)
        {
        }
    }

    public static class SteamUserStats
    {
        static readonly Dictionary<string, int> stats = new Dictionary<string, int>();
        static readonly HashSet<string> achievements = new HashSet<string>();
        static bool received;

        /// <summary>Answers with UserStatsReceived_t for the local user on the next RunCallbacks.</summary>
        public static bool RequestCurrentStats()
        {
            received = true;
            SteamAPI.Post(new UserStatsReceived_t { m_nGameID = SteamAPI.appId.m_AppId, m_eResult = EResult.k_EResultOK, m_steamIDUser = LocalUser.Id });
            return true;
        }

        /// <summary>False until the stats were requested; an unset stat reads 0.</summary>
        public static bool GetStat(string pchName, out int pData)
        {
            stats.TryGetValue(pchName, out pData);
            return received;
        }

        public static bool SetStat(string pchName, int nData)
        {
            if (!received)
                return false;
            stats[pchName] = nData;
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            if (received)
                achievements.Add(pchName);
            return received;
        }

        public static bool ClearAchievement(string pchName)
        {
            achievements.Remove(pchName);
            return received;
        }

        public static bool ResetAllStats(bool bAchievementsToo)
        {
            stats.Clear();
            if (bAchievementsToo)
                achievements.Clear();
            return received;
        }

        public static bool StoreStats()
        {
            return received;
        }
    }

    public static class SteamUtils
    {
        public static AppId_t GetAppID()
        {
            return SteamAPI.appId;
        }

        /// <summary>The two-letter country of this machine's region settings.</summary>
        public static string GetIPCountry()
        {
            return RegionInfo.CurrentRegion.TwoLetterISORegionName;
        }

        public static bool GetImageSize(int iImage, out uint pnWidth, out uint pnHeight)
        {
            pnWidth = 0;
            pnHeight = 0;
            return false;
        }

        public static bool GetImageRGBA(int iImage, byte[] pubDest, int nDestBufferSize)
        {
            return false;
        }
    }

    public static class SteamInput
    {
        /// <summary>No gamepad is handled by Steam Input: the handle is 0.</summary>
        public static InputHandle_t GetControllerForGamepadIndex(int nIndex)
        {
            return new InputHandle_t();
        }

        public static ESteamInputType GetInputTypeForHandle(InputHandle_t inputHandle)
        {
            return ESteamInputType.k_ESteamInputType_Unknown;
        }
    }
}
