// Stand-in for the WeGame rail SDK: rooms. Rooms live in this process only: a room created here can
// be listed, opened, read and joined here. Answers come as events on rail_api.RailFireEvents.
using System.Collections.Generic;

namespace rail
{
    public enum EnumRoomType
    {
        kRailRoomTypePrivate = 0,
        kRailRoomTypeWhiteList = 1,
        kRailRoomTypePublic = 2,
    }

    public enum EnumRoomMemberActionStatus
    {
        kMemberEnteredRoom = 1,
        kMemberLeftRoom = 2,
    }

    public enum EnumRailComparisonType
    {
        kRailComparisonTypeEqual = 3,
    }

    public enum EnumRailPropertyValueType
    {
        kRailPropertyValueTypeString = 1,
    }

    public enum EnumRailOptionalValue
    {
        kRailOptionalValueAny = 2,
    }

    public class RoomOptions
    {
        public EnumRoomType type;
        public uint max_members;
    }

    public class RoomInfo
    {
        public ulong room_id;
        public RailID owner_id = new RailID();
        public uint max_members;
        public uint current_members;
        public List<RailKeyValue> room_kvs = new List<RailKeyValue>();
    }

    public class RoomInfoListFilterKey
    {
        public string key_name = string.Empty;
        public string filter_value = string.Empty;
        public EnumRailComparisonType comparison_type;
        public EnumRailPropertyValueType value_type;
    }

    public class RoomInfoListFilter
    {
        public List<RoomInfoListFilterKey> key_filters = new List<RoomInfoListFilterKey>();
        public EnumRailOptionalValue filter_password;
        public EnumRailOptionalValue filter_friends_owned;
        public EnumRailOptionalValue filter_friends_in_room;
    }

    public class RoomInfoListSorter
    {
    }

    public class CreateRoomResult : EventBase
    {
        public ulong room_id;
    }

    public class SetRoomMetadataResult : EventBase
    {
        public ulong room_id;
    }

    public class GetRoomMetadataResult : EventBase
    {
        public ulong room_id;
        public List<RailKeyValue> key_value = new List<RailKeyValue>();
    }

    public class GetRoomListResult : EventBase
    {
        public List<RoomInfo> room_infos = new List<RoomInfo>();
    }

    public class GetAllRoomDataResult : EventBase
    {
        public RoomInfo room_info = new RoomInfo();
    }

    public class JoinRoomResult : EventBase
    {
        public ulong room_id;
    }

    public class NotifyMetadataChange : EventBase
    {
        public ulong room_id;
    }

    public class NotifyRoomMemberChange : EventBase
    {
        public ulong room_id;
        public RailID id_for_making_change = new RailID();
        public EnumRoomMemberActionStatus state_change;
    }

    public interface IRailRoomHelper
    {
        IRailRoom AsyncCreateRoom(RoomOptions options, string room_name, string user_data);
        IRailRoom AsyncOpenRoom(ulong room_id, string user_data);
        RailResult AsyncGetRoomList(uint start_index, uint end_index, List<RoomInfoListSorter> sorter, List<RoomInfoListFilter> filter, string user_data);
    }

    public interface IRailRoom
    {
        ulong GetRoomID();
        RailID GetOwnerID();
        bool IsUserInRoom(RailID user_rail_id);
        RailResult AsyncJoinRoom(string password, string user_data);
        RailResult AsyncGetAllRoomData(string user_data);
        RailResult AsyncGetRoomMetadata(List<string> keys, string user_data);
        RailResult AsyncSetRoomMetadata(List<RailKeyValue> key_values, string user_data);
        RailResult SetRoomJoinable(bool is_joinable);
        void Leave();
        void Release();
    }

    class RailRoomHelper : IRailRoomHelper
    {
        internal class Room
        {
            public ulong id;
            public ulong owner;
            public uint maxMembers;
            public bool joinable = true;
            public readonly List<ulong> members = new List<ulong>();
            public readonly Dictionary<string, string> metadata = new Dictionary<string, string>();

            public RoomInfo Info()
            {
                var info = new RoomInfo { room_id = id, owner_id = new RailID(owner), max_members = maxMembers, current_members = (uint)members.Count };
                foreach (var kv in metadata)
                {
                    info.room_kvs.Add(new RailKeyValue { key = kv.Key, value = kv.Value });
                }
                return info;
            }
        }

        internal static readonly Dictionary<ulong, Room> rooms = new Dictionary<ulong, Room>();
        static ulong nextRoom = 1;

        public IRailRoom AsyncCreateRoom(RoomOptions options, string room_name, string user_data)
        {
            var room = new Room { id = nextRoom++, owner = LocalUser.Id, maxMembers = options.max_members };
            room.members.Add(LocalUser.Id);
            rooms[room.id] = room;
            rail_api.Post(RAILEventID.kRailEventRoomCreated, new CreateRoomResult { result = RailResult.kSuccess, user_data = user_data, room_id = room.id });
            return new RailRoom(room.id);
        }

        public IRailRoom AsyncOpenRoom(ulong room_id, string user_data)
        {
            var found = rooms.ContainsKey(room_id);
            rail_api.Post(RAILEventID.kOpenRoomCallback, new EventBase { result = found ? RailResult.kSuccess : RailResult.kErrorRoomIdInvaild, user_data = user_data });
            return new RailRoom(room_id);
        }

        /// <summary>Joinable rooms whose metadata equals every key filter, from start_index to end_index.</summary>
        public RailResult AsyncGetRoomList(uint start_index, uint end_index, List<RoomInfoListSorter> sorter, List<RoomInfoListFilter> filter, string user_data)
        {
            var data = new GetRoomListResult { result = RailResult.kSuccess, user_data = user_data };
            uint index = 0;
            foreach (var room in rooms.Values)
            {
                if (!room.joinable || !Matches(room, filter))
                    continue;
                if (index >= start_index && index < end_index)
                    data.room_infos.Add(room.Info());
                index++;
            }
            rail_api.Post(RAILEventID.kRailEventRoomGetRoomListResult, data);
            return RailResult.kSuccess;
        }

        static bool Matches(Room room, List<RoomInfoListFilter> filters)
        {
            foreach (var f in filters)
            {
                foreach (var key in f.key_filters)
                {
                    string value;
                    if (!room.metadata.TryGetValue(key.key_name, out value) || value != key.filter_value)
                        return false;
                }
            }
            return true;
        }
    }

    class RailRoom : IRailRoom
    {
        readonly ulong id;

        public RailRoom(ulong id)
        {
            this.id = id;
        }

        RailRoomHelper.Room Room
        {
            get
            {
                RailRoomHelper.Room room;
                RailRoomHelper.rooms.TryGetValue(id, out room);
                return room;
            }
        }

        public ulong GetRoomID()
        {
            return id;
        }

        public RailID GetOwnerID()
        {
            var room = Room;
            return new RailID(room != null ? room.owner : 0);
        }

        public bool IsUserInRoom(RailID user_rail_id)
        {
            var room = Room;
            return room != null && room.members.Contains(user_rail_id.id_);
        }

        public RailResult AsyncJoinRoom(string password, string user_data)
        {
            var room = Room;
            var result = RailResult.kSuccess;
            if (room == null || !room.joinable)
                result = RailResult.kErrorRoomIdInvaild;
            else if (!room.members.Contains(LocalUser.Id) && room.members.Count >= room.maxMembers)
                result = RailResult.kErrorRoomFull;
            else if (!room.members.Contains(LocalUser.Id))
                room.members.Add(LocalUser.Id);
            rail_api.Post(RAILEventID.kJoinRoomCallback, new JoinRoomResult { result = result, user_data = user_data, room_id = id });
            return RailResult.kSuccess;
        }

        public RailResult AsyncGetAllRoomData(string user_data)
        {
            var room = Room;
            var data = new GetAllRoomDataResult { result = room != null ? RailResult.kSuccess : RailResult.kErrorRoomIdInvaild, user_data = user_data };
            if (room != null)
                data.room_info = room.Info();
            rail_api.Post(RAILEventID.kGetRoomData, data);
            return RailResult.kSuccess;
        }

        public RailResult AsyncGetRoomMetadata(List<string> keys, string user_data)
        {
            var room = Room;
            var data = new GetRoomMetadataResult { result = room != null ? RailResult.kSuccess : RailResult.kErrorRoomIdInvaild, user_data = user_data, room_id = id };
            foreach (var key in keys)
            {
                string value;
                if (room != null && room.metadata.TryGetValue(key, out value))
                    data.key_value.Add(new RailKeyValue { key = key, value = value });
            }
            rail_api.Post(RAILEventID.kRailEventRoomGetRoomMetadataResult, data);
            return RailResult.kSuccess;
        }

        public RailResult AsyncSetRoomMetadata(List<RailKeyValue> key_values, string user_data)
        {
            var room = Room;
            if (room != null)
            {
                foreach (var kv in key_values)
                {
                    room.metadata[kv.key] = kv.value;
                }
            }
            rail_api.Post(RAILEventID.kRailEventRoomSetRoomMetadataResult, new SetRoomMetadataResult { result = room != null ? RailResult.kSuccess : RailResult.kErrorRoomIdInvaild, user_data = user_data, room_id = id });
            return RailResult.kSuccess;
        }

        public RailResult SetRoomJoinable(bool is_joinable)
        {
            var room = Room;
            if (room == null)
                return RailResult.kErrorRoomIdInvaild;
            room.joinable = is_joinable;
            return RailResult.kSuccess;
        }

        /// <summary>An empty room is closed; an owner who leaves hands the room on.</summary>
        public void Leave()
        {
            var room = Room;
            if (room == null || !room.members.Remove(LocalUser.Id))
                return;
            if (room.members.Count == 0)
                RailRoomHelper.rooms.Remove(id);
            else if (room.owner == LocalUser.Id)
                room.owner = room.members[0];
        }

        public void Release()
        {
        }
    }
}
