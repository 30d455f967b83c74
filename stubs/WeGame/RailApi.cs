// Stand-in for the WeGame rail SDK (namespace rail): start-up, the event pump, ids and results.
// RailInitialize signs in one local user whose id and name come from LOCAL_USER_ID / LOCAL_USER_NAME
// (fixed test values when unset); no restart is ever needed. Nothing leaves the machine.
using System;
using System.Collections.Generic;

namespace rail
{
    public enum RailResult
    {
        kSuccess = 0,
        kFailure = 1,
        kErrorRoomFull = 2,
        kErrorRoomIdInvaild = 3,
    }

    public enum RAILEventID
    {
        kRailEventSystemStateChanged = 2,
        kRailPlatformNotifyEventJoinGameByUser,
        kRailEventUsersGetUsersInfo,
        kRailEventUsersRespondInvitation,
        kFriendsGetFriendMetadataCompleted,
        kRailEventRoomCreated,
        kOpenRoomCallback,
        kGetRoomData,
        kJoinRoomCallback,
        kRailEventRoomGetRoomListResult,
        kRailEventRoomGetRoomMetadataResult,
        kRailEventRoomSetRoomMetadataResult,
        kRailEventRoomNotifyMetadataChanged,
        kRailEventRoomNotifyMemberChanged,
        kRailEventAchievementPlayerAchievementReceived,
        kRailEventAchievementPlayerAchievementStored,
    }

    public enum RailSystemState
    {
        kSystemStateUnknown = 0,
        kSystemStatePlatformOnline = 1,
    }

    public class RailComparableID
    {
        public ulong id_;

        public RailComparableID()
        {
        }

        public RailComparableID(ulong id)
        {
            id_ = id;
        }

        public static bool operator ==(RailComparableID a, RailComparableID b)
        {
            return ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && !ReferenceEquals(b, null) && a.id_ == b.id_);
        }

        public static bool operator !=(RailComparableID a, RailComparableID b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is RailComparableID other && other.id_ == id_;
        }

        public override int GetHashCode()
        {
            return id_.GetHashCode();
        }

        public override string ToString()
        {
            return id_.ToString();
        }
    }

    public class RailID : RailComparableID
    {
        public RailID()
        {
        }

        public RailID(ulong id) : base(id)
        {
        }
    }

    public class RailGameID : RailComparableID
    {
        public RailGameID(ulong id) : base(id)
        {
        }
    }

    public class RailKeyValue
    {
        public string key = string.Empty;
        public string value = string.Empty;
    }

    public class EventBase
    {
        public RailResult result;
        public string user_data = string.Empty;
    }

    public class RailSystemStateChanged : EventBase
    {
        public RailSystemState state;
    }

    public delegate void RailEventCallBackHandler(RAILEventID event_id, EventBase data);

    /// <summary>Handlers by event id; rail_api.RailFireEvents calls them.</summary>
    public class RailCallBackHelper
    {
        public static readonly RailCallBackHelper Instance = new RailCallBackHelper();
        readonly Dictionary<RAILEventID, List<RailEventCallBackHandler>> handlers = new Dictionary<RAILEventID, List<RailEventCallBackHandler>>();

        public void RegisterCallback(RAILEventID event_id, RailEventCallBackHandler handler)
        {
            List<RailEventCallBackHandler> list;
            if (!handlers.TryGetValue(event_id, out list))
            {
                list = new List<RailEventCallBackHandler>();
                handlers[event_id] = list;
            }
            list.Add(handler);
        }

        public void UnregisterCallback(RAILEventID event_id, RailEventCallBackHandler handler)
        {
            List<RailEventCallBackHandler> list;
            if (handlers.TryGetValue(event_id, out list))
                list.Remove(handler);
        }

        public void UnregisterAllCallback()
        {
            handlers.Clear();
        }

        internal void Fire(RAILEventID event_id, EventBase data)
        {
            List<RailEventCallBackHandler> list;
            if (!handlers.TryGetValue(event_id, out list))
                return;
            foreach (var handler in list.ToArray())
            {
                handler(event_id, data);
            }
        }
    }

    public static class rail_api
    {
        static readonly Queue<KeyValuePair<RAILEventID, EventBase>> pending = new Queue<KeyValuePair<RAILEventID, EventBase>>();
        static RailFactory factory;

        public static bool RailNeedRestartAppForCheckingEnvironment(RailGameID game_id, int argc, string[] argv)
        {
            return false;
        }

        public static bool RailInitialize()
        {
            factory = new RailFactory();
            return true;
        }

        public static void RailFinalize()
        {
            factory = null;
            pending.Clear();
        }

        /// <summary>Null before RailInitialize.</summary>
        public static IRailFactory RailFactory()
        {
            return factory;
        }

        /// <summary>Delivers the events posted before this call.</summary>
        public static void RailFireEvents()
        {
            int count = pending.Count;
            for (int i = 0; i < count; i++)
            {
                var e = pending.Dequeue();
                RailCallBackHelper.Instance.Fire(e.Key, e.Value);
            }
        }

        internal static void Post(RAILEventID id, EventBase data)
        {
            pending.Enqueue(new KeyValuePair<RAILEventID, EventBase>(id, data));
        }
    }

    /// <summary>The signed-in user of this process.</summary>
    internal static class LocalUser
    {
        public static readonly ulong Id = ReadId();
        public static readonly string Name = Environment.GetEnvironmentVariable("LOCAL_USER_NAME") ?? "LocalPlayer";

        static ulong ReadId()
        {
            ulong id;
            return ulong.TryParse(Environment.GetEnvironmentVariable("LOCAL_USER_ID"), out id) && id != 0 ? id : 1;
        }
    }
}
