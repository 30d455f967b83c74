// Stand-in for Steamworks.NET SteamMatchmaking: lobbies live in this process only. A lobby created
// here can be searched, read and joined here; results come back as callbacks on SteamAPI.RunCallbacks.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamMatchmaking
    {
        class Lobby
        {
            public CSteamID id;
            public CSteamID owner;
            public ELobbyType type;
            public int maxMembers;
            public bool joinable = true;
            public readonly List<CSteamID> members = new List<CSteamID>();
            public readonly Dictionary<string, string> data = new Dictionary<string, string>();
        }

        static readonly Dictionary<ulong, Lobby> lobbies = new Dictionary<ulong, Lobby>();
        static readonly List<KeyValuePair<string, string>> stringFilters = new List<KeyValuePair<string, string>>();
        static readonly List<CSteamID> lastMatches = new List<CSteamID>();
        static int resultCount = 50;
        static uint nextLobby = 1;
        static ulong nextCall = 1;

        static SteamAPICall_t NextCall()
        {
            return new SteamAPICall_t { m_SteamAPICall = nextCall++ };
        }

        static Lobby Find(CSteamID id)
        {
            Lobby lobby;
            lock (lobbies)
            {
                lobbies.TryGetValue(id.m_SteamID, out lobby);
            }
            return lobby;
        }

        public static SteamAPICall_t CreateLobby(ELobbyType eLobbyType, int cMaxMembers)
        {
            var lobby = new Lobby { id = new CSteamID(CSteamID.LobbyBase + nextLobby++), owner = LocalUser.Id, type = eLobbyType, maxMembers = cMaxMembers };
            lobby.members.Add(LocalUser.Id);
            lock (lobbies)
            {
                lobbies[lobby.id.m_SteamID] = lobby;
            }
            SteamAPI.Post(new LobbyCreated_t { m_eResult = EResult.k_EResultOK, m_ulSteamIDLobby = lobby.id.m_SteamID });
            return NextCall();
        }

        public static SteamAPICall_t JoinLobby(CSteamID steamIDLobby)
        {
            var lobby = Find(steamIDLobby);
            var response = EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess;
            if (lobby == null || !lobby.joinable)
                response = EChatRoomEnterResponse.k_EChatRoomEnterResponseDoesntExist;
            else if (!lobby.members.Contains(LocalUser.Id) && lobby.members.Count >= lobby.maxMembers)
                response = EChatRoomEnterResponse.k_EChatRoomEnterResponseFull;
            else if (!lobby.members.Contains(LocalUser.Id))
                lobby.members.Add(LocalUser.Id);
            SteamAPI.Post(new LobbyEnter_t { m_ulSteamIDLobby = steamIDLobby.m_SteamID, m_EChatRoomEnterResponse = (uint)response });
            return NextCall();
        }

        public static void LeaveLobby(CSteamID steamIDLobby)
        {
            var lobby = Find(steamIDLobby);
            if (lobby == null)
                return;
            lobby.members.Remove(LocalUser.Id);
            if (lobby.members.Count == 0)
            {
                lock (lobbies)
                {
                    lobbies.Remove(steamIDLobby.m_SteamID);
                }
            }
            else if (lobby.owner.m_SteamID == LocalUser.Id.m_SteamID)
            {
                lobby.owner = lobby.members[0];
            }
        }

        public static bool RequestLobbyData(CSteamID steamIDLobby)
        {
            var found = Find(steamIDLobby) != null;
            SteamAPI.Post(new LobbyDataUpdate_t { m_ulSteamIDLobby = steamIDLobby.m_SteamID, m_ulSteamIDMember = steamIDLobby.m_SteamID, m_bSuccess = (byte)(found ? 1 : 0) });
            return true;
        }

        public static string GetLobbyData(CSteamID steamIDLobby, string pchKey)
        {
            var lobby = Find(steamIDLobby);
            string value;
            return lobby != null && lobby.data.TryGetValue(pchKey, out value) ? value : string.Empty;
        }

        /// <summary>Only the owner may write lobby data.</summary>
        public static bool SetLobbyData(CSteamID steamIDLobby, string pchKey, string pchValue)
        {
            var lobby = Find(steamIDLobby);
            if (lobby == null || lobby.owner.m_SteamID != LocalUser.Id.m_SteamID)
                return false;
            lobby.data[pchKey] = pchValue;
            return true;
        }

        public static CSteamID GetLobbyOwner(CSteamID steamIDLobby)
        {
            var lobby = Find(steamIDLobby);
            return lobby != null ? lobby.owner : new CSteamID(0);
        }

        public static int GetNumLobbyMembers(CSteamID steamIDLobby)
        {
            var lobby = Find(steamIDLobby);
            return lobby != null ? lobby.members.Count : 0;
        }

        public static bool SetLobbyJoinable(CSteamID steamIDLobby, bool bLobbyJoinable)
        {
            var lobby = Find(steamIDLobby);
            if (lobby == null)
                return false;
            lobby.joinable = bLobbyJoinable;
            return true;
        }

        public static bool SetLobbyType(CSteamID steamIDLobby, ELobbyType eLobbyType)
        {
            var lobby = Find(steamIDLobby);
            if (lobby == null)
                return false;
            lobby.type = eLobbyType;
            return true;
        }

        public static void AddRequestLobbyListStringFilter(string pchKeyToMatch, string pchValueToMatch, ELobbyComparison eComparisonType)
        {
            stringFilters.Add(new KeyValuePair<string, string>(pchKeyToMatch, pchValueToMatch));
        }

        public static void AddRequestLobbyListDistanceFilter(ELobbyDistanceFilter eLobbyDistanceFilter)
        {
        }

        public static void AddRequestLobbyListResultCountFilter(int cMaxResults)
        {
            resultCount = cMaxResults;
        }

        /// <summary>Lists the public, joinable lobbies that pass the filters added since the last request.</summary>
        public static SteamAPICall_t RequestLobbyList()
        {
            lastMatches.Clear();
            lock (lobbies)
            {
                foreach (var lobby in lobbies.Values)
                {
                    if (lastMatches.Count >= resultCount)
                        break;
                    if (lobby.type != ELobbyType.k_ELobbyTypePublic || !lobby.joinable)
                        continue;
                    bool match = true;
                    foreach (var f in stringFilters)
                    {
                        string value;
                        match &= lobby.data.TryGetValue(f.Key, out value) && value == f.Value;
                    }
                    if (match)
                        lastMatches.Add(lobby.id);
                }
            }
            stringFilters.Clear();
            resultCount = 50;
            SteamAPI.Post(new LobbyMatchList_t { m_nLobbiesMatching = (uint)lastMatches.Count });
            return NextCall();
        }

        public static CSteamID GetLobbyByIndex(int iLobby)
        {
            return iLobby >= 0 && iLobby < lastMatches.Count ? lastMatches[iLobby] : new CSteamID(0);
        }
    }
}
