// Stand-in for Steamworks.NET SteamUser, SteamFriends, SteamUserStats, SteamUtils and SteamInput:
// the local user; its friends and the users it blocked on Steam, read at each call from STEAM_FRIENDS
// and STEAM_BLOCKED (comma-separated "id:name" pairs, an id below 2^32 taken as an account number);
// stats and achievements kept in memory, no avatars, no Steam Input.
using System;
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

        /// <summary>The local user's name, a friend's or a blocked user's, else empty.</summary>
        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            if (steamIDFriend.m_SteamID == LocalUser.Id.m_SteamID)
                return LocalUser.Name;
            var user = Users(EFriendFlags.k_EFriendFlagImmediate | EFriendFlags.k_EFriendFlagBlocked)
                .Find(u => u.Key.m_SteamID == steamIDFriend.m_SteamID);
            return user.Value ?? string.Empty;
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
            return Users(iFriendFlags).Exists(u => u.Key.m_SteamID == steamIDFriend.m_SteamID);
        }

        public static int GetFriendCount(EFriendFlags iFriendFlags)
        {
            return Users(iFriendFlags).Count;
        }

        /// <summary>The nil id past the end of the list.</summary>
        public static CSteamID GetFriendByIndex(int iFriend, EFriendFlags iFriendFlags)
        {
            var users = Users(iFriendFlags);
            return iFriend >= 0 && iFriend < users.Count ? users[iFriend].Key : new CSteamID(0);
        }

        /// <summary>The friends (immediate) and blocked users that the flags ask for.</summary>
        static List<KeyValuePair<CSteamID, string>> Users(EFriendFlags flags)
        {
            var users = new List<KeyValuePair<CSteamID, string>>();
            if ((flags & EFriendFlags.k_EFriendFlagImmediate) != 0)
                Read("STEAM_FRIENDS", users);
            if ((flags & EFriendFlags.k_EFriendFlagBlocked) != 0)
                Read("STEAM_BLOCKED", users);
            return users;
        }

        static void Read(string variable, List<KeyValuePair<CSteamID, string>> users)
        {
            string list = Environment.GetEnvironmentVariable(variable) ?? string.Empty;
            foreach (string pair in list.Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                int colon = pair.IndexOf(':');
                ulong id;
                if (colon <= 0 || !ulong.TryParse(pair.Substring(0, colon).Trim(), out id) || id == 0)
                    continue;
                var steamId = new CSteamID(LocalUser.Individual(id));
                users.Add(new KeyValuePair<CSteamID, string>(steamId, pair.Substring(colon + 1).Trim()));
            }
        }

        /// <summary>No overlay: no invite is sent.</summary>
        public static void ActivateGameOverlayInviteDialog(CSteamID steamIDLobby)
        {
        }

        /// <summary>No overlay: no invite is sent.</summary>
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
