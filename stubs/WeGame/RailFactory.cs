// Stand-in for the WeGame rail SDK: the factory and the player, users, friends, floating window
// and network helpers. The local user has no friends; metadata and invite lines are kept here.
using System.Collections.Generic;

namespace rail
{
    public enum EnumRailUsersInviteResponseType
    {
        kRailInviteResponseTypeUnknown = 0,
        kRailInviteResponseTypeAccepted = 1,
    }

    public enum EnumRailFriendType
    {
        kRailFriendTypeUnknown = 0,
        kRailFriendTypeTwoWay = 1,
    }

    public enum EnumRailWindowType
    {
        kRailWindowFriendList = 1,
    }

    public class PlayerPersonalInfo
    {
        public RailID rail_id = new RailID();
        public string rail_name = string.Empty;
        public string avatar_url = string.Empty;
    }

    public class RailFriendInfo
    {
        public RailID friend_rail_id = new RailID();
        public EnumRailFriendType friend_type;
    }

    public class RailKeyValueResult
    {
        public string key = string.Empty;
        public string value = string.Empty;
    }

    public class RailUsersInfoData : EventBase
    {
        public List<PlayerPersonalInfo> user_info_list = new List<PlayerPersonalInfo>();
    }

    public class RailUsersRespondInvitation : EventBase
    {
        public RailID inviter_id = new RailID();
        public EnumRailUsersInviteResponseType response;
    }

    public class RailPlatformNotifyEventJoinGameByUser : EventBase
    {
        public RailID rail_id_to_join = new RailID();
    }

    public class RailFriendsGetMetadataResult : EventBase
    {
        public RailID friend_id = new RailID();
        public List<RailKeyValueResult> friend_kvs = new List<RailKeyValueResult>();
    }

    public interface IRailFactory
    {
        IRailPlayer RailPlayer();
        IRailUsersHelper RailUsersHelper();
        IRailFriends RailFriends();
        IRailRoomHelper RailRoomHelper();
        IRailFloatingWindow RailFloatingWindow();
        IRailAchievementHelper RailAchievementHelper();
    }

    public interface IRailPlayer
    {
        RailID GetRailID();
    }

    public interface IRailUsersHelper
    {
        RailResult AsyncGetUsersInfo(List<RailID> rail_ids, string user_data);
    }

    public interface IRailFriends
    {
        RailResult GetFriendsList(List<RailFriendInfo> friends_list);
        RailResult AsyncSetMyMetadata(List<RailKeyValue> key_values, string user_data);
        RailResult AsyncGetFriendMetadata(RailID rail_id, List<string> keys, string user_data);
        RailResult AsyncSetInviteCommandLine(string command_line, string user_data);
    }

    public interface IRailFloatingWindow
    {
        RailResult AsyncShowRailFloatingWindow(EnumRailWindowType window_type, string user_data);
    }

    public interface IRailNetwork
    {
        bool IsDataReady(RailID local_peer, ref uint data_len);
        RailResult ReadData(RailID local_peer, RailID remote_peer, byte[] data_buf, uint data_len);
    }

    class RailFactory : IRailFactory, IRailPlayer, IRailUsersHelper, IRailFriends, IRailFloatingWindow
    {
        readonly RailRoomHelper rooms = new RailRoomHelper();
        readonly RailAchievementHelper achievements = new RailAchievementHelper();
        readonly Dictionary<string, string> myMetadata = new Dictionary<string, string>();
        string inviteCommandLine = string.Empty;
        EnumRailWindowType shownWindow;

        public IRailPlayer RailPlayer() => this;
        public IRailUsersHelper RailUsersHelper() => this;
        public IRailFriends RailFriends() => this;
        public IRailRoomHelper RailRoomHelper() => rooms;
        public IRailFloatingWindow RailFloatingWindow() => this;
        public IRailAchievementHelper RailAchievementHelper() => achievements;

        public RailID GetRailID()
        {
            return new RailID(LocalUser.Id);
        }

        /// <summary>Only the local user is known; others are left out of the answer.</summary>
        public RailResult AsyncGetUsersInfo(List<RailID> rail_ids, string user_data)
        {
            var data = new RailUsersInfoData { result = RailResult.kSuccess, user_data = user_data };
            foreach (var id in rail_ids)
            {
                if (id.id_ == LocalUser.Id)
                    data.user_info_list.Add(new PlayerPersonalInfo { rail_id = new RailID(id.id_), rail_name = LocalUser.Name });
            }
            rail_api.Post(RAILEventID.kRailEventUsersGetUsersInfo, data);
            return RailResult.kSuccess;
        }

        public RailResult GetFriendsList(List<RailFriendInfo> friends_list)
        {
            friends_list.Clear();
            return RailResult.kSuccess;
        }

        public RailResult AsyncSetMyMetadata(List<RailKeyValue> key_values, string user_data)
        {
            foreach (var kv in key_values)
            {
                myMetadata[kv.key] = kv.value;
            }
            return RailResult.kSuccess;
        }

        /// <summary>Only the local user's own metadata can be read.</summary>
        public RailResult AsyncGetFriendMetadata(RailID rail_id, List<string> keys, string user_data)
        {
            var data = new RailFriendsGetMetadataResult { friend_id = new RailID(rail_id.id_), user_data = user_data };
            data.result = rail_id.id_ == LocalUser.Id ? RailResult.kSuccess : RailResult.kFailure;
            foreach (var key in keys)
            {
                string value;
                if (data.result == RailResult.kSuccess && myMetadata.TryGetValue(key, out value))
                    data.friend_kvs.Add(new RailKeyValueResult { key = key, value = value });
            }
            rail_api.Post(RAILEventID.kFriendsGetFriendMetadataCompleted, data);
            return RailResult.kSuccess;
        }

        public RailResult AsyncSetInviteCommandLine(string command_line, string user_data)
        {
            inviteCommandLine = command_line;
            return RailResult.kSuccess;
        }

        public RailResult AsyncShowRailFloatingWindow(EnumRailWindowType window_type, string user_data)
        {
            shownWindow = window_type;
            return RailResult.kSuccess;
        }
    }
}
