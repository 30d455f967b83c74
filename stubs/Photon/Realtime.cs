// Stand-in for Photon Realtime (Photon.Realtime) and its cloud. The cloud lives in this process:
// a room created here can be listed (with a SQL-lobby filter), joined and left here, and its
// properties, player properties and raised events reach every client in the room. Answers and
// events come through the client's callback targets when it runs Service(). Property values keep
// their types. Nothing leaves the machine.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    public enum ClientState
    {
        PeerCreated,
        ConnectingToMasterServer,
        ConnectedToMasterServer,
        JoiningLobby,
        JoinedLobby,
        ConnectingToGameServer,
        Joining,
        Joined,
        Leaving,
        Disconnecting,
        Disconnected,
    }

    public enum LobbyType : byte
    {
        Default = 0,
        SqlLobby = 2,
    }

    public enum DisconnectCause
    {
        None,
        DisconnectByClientLogic,
    }

    public enum ReceiverGroup : byte
    {
        Others = 0,
        All = 1,
    }

    public static class ErrorCode
    {
        public const short GameIdAlreadyExists = 32766;
        public const short GameFull = 32765;
        public const short GameClosed = 32764;
        public const short GameDoesNotExist = 32758;
        public const short OperationNotAllowedInCurrentState = -3;
    }

    public class TypedLobby
    {
        public string Name;
        public LobbyType Type;

        public TypedLobby(string name, LobbyType type)
        {
            Name = name;
            Type = type;
        }
    }

    public class RoomOptions
    {
        public bool IsVisible = true;
        public bool IsOpen = true;
        public byte MaxPlayers;
        public bool PublishUserId;
        public Hashtable CustomRoomProperties;
        public string[] CustomRoomPropertiesForLobby;
    }

    public class EnterRoomParams
    {
        public string RoomName;
        public RoomOptions RoomOptions;
        public TypedLobby Lobby;
    }

    public class RaiseEventOptions
    {
        public ReceiverGroup Receivers;
        public int[] TargetActors;
    }

    public class LoadBalancingPeer
    {
        public PeerStateValue PeerState;
    }

    public interface IConnectionCallbacks
    {
        void OnConnectedToMaster();
        void OnDisconnected(DisconnectCause cause);
    }

    public interface ILobbyCallbacks
    {
        void OnJoinedLobby();
        void OnLeftLobby();
        /// <summary>Answers OpGetGameList with the rooms that passed the filter.</summary>
        void OnRoomListUpdate(List<RoomInfo> roomList);
    }

    public interface IMatchmakingCallbacks
    {
        void OnCreatedRoom();
        void OnCreateRoomFailed(short returnCode, string message);
        void OnJoinedRoom();
        void OnJoinRoomFailed(short returnCode, string message);
        void OnLeftRoom();
    }

    public interface IInRoomCallbacks
    {
        void OnPlayerEnteredRoom(Player newPlayer);
        void OnPlayerLeftRoom(Player otherPlayer);
        void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged);
        void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps);
        void OnMasterClientSwitched(Player newMasterClient);
    }

    public interface IOnEventCallback
    {
        void OnEvent(EventData photonEvent);
    }

    /// <summary>A player as one client sees it; the data is shared by all clients in the room.</summary>
    public class Player
    {
        internal readonly PlayerData data;
        internal readonly LoadBalancingClient viewer;

        internal Player(PlayerData data, LoadBalancingClient viewer)
        {
            this.data = data;
            this.viewer = viewer;
        }

        public int ActorNumber => data.actor;
        public string NickName => data.nickName;
        public string UserId => data.userId;
        public Hashtable CustomProperties => data.properties;
        public bool IsLocal => viewer.LocalPlayer != null && viewer.LocalPlayer.data == data;
        public bool IsMasterClient => data.room != null && data.room.masterActor == data.actor;

        /// <summary>Sets (a null value removes) the given properties; every client in the room is told.</summary>
        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            if (propertiesToSet == null)
                return false;
            lock (Cloud.gate)
            {
                Cloud.Merge(data.properties, propertiesToSet);
                if (data.room != null)
                {
                    var changed = new Hashtable(propertiesToSet);
                    foreach (var client in data.room.clients)
                    {
                        var c = client;
                        c.Post(() => c.inRoom.ForEach(t => t.OnPlayerPropertiesUpdate(new Player(data, c), changed)));
                    }
                }
            }
            return true;
        }

        public override string ToString()
        {
            return "#" + ActorNumber + " '" + NickName + "'";
        }
    }

    /// <summary>A room as listed: a copy holding only the properties published to the lobby.</summary>
    public class RoomInfo
    {
        string name;
        Hashtable properties;
        int playerCount;
        byte maxPlayers;
        bool isOpen;

        internal RoomInfo()
        {
        }

        internal RoomInfo(CloudRoom room)
        {
            name = room.name;
            properties = new Hashtable();
            foreach (var key in room.lobbyProperties)
            {
                if (room.properties.ContainsKey(key))
                    properties[key] = room.properties[key];
            }
            playerCount = room.players.Count;
            maxPlayers = room.maxPlayers;
            isOpen = room.isOpen;
        }

        public virtual string Name => name;
        public virtual Hashtable CustomProperties => properties;
        public virtual int PlayerCount => playerCount;
        public virtual byte MaxPlayers => maxPlayers;
        public virtual bool IsOpen => isOpen;
    }

    /// <summary>The room a client is in, read live from the cloud.</summary>
    public class Room : RoomInfo
    {
        internal readonly CloudRoom cloud;
        readonly LoadBalancingClient viewer;

        internal Room(CloudRoom cloud, LoadBalancingClient viewer)
        {
            this.cloud = cloud;
            this.viewer = viewer;
        }

        public override string Name => cloud.name;
        public override Hashtable CustomProperties => cloud.properties;
        public override int PlayerCount => cloud.players.Count;
        public override byte MaxPlayers => cloud.maxPlayers;
        public override bool IsOpen => cloud.isOpen;

        public Dictionary<int, Player> Players
        {
            get
            {
                var players = new Dictionary<int, Player>();
                lock (Cloud.gate)
                {
                    foreach (var p in cloud.players)
                    {
                        players[p.actor] = new Player(p, viewer);
                    }
                }
                return players;
            }
        }

        /// <summary>Sets (a null value removes) the given properties; every client in the room is told.</summary>
        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            if (propertiesToSet == null)
                return false;
            lock (Cloud.gate)
            {
                Cloud.Merge(cloud.properties, propertiesToSet);
                var changed = new Hashtable(propertiesToSet);
                foreach (var client in cloud.clients)
                {
                    var c = client;
                    c.Post(() => c.inRoom.ForEach(t => t.OnRoomPropertiesUpdate(changed)));
                }
            }
            return true;
        }
    }

    internal class PlayerData
    {
        public int actor = -1;
        public string nickName = string.Empty;
        public string userId = string.Empty;
        public readonly Hashtable properties = new Hashtable();
        public CloudRoom room;
    }

    internal class CloudRoom
    {
        public string name;
        public string lobby;
        public byte maxPlayers;
        public bool isOpen = true;
        public bool isVisible = true;
        public int nextActor = 1;
        public int masterActor;
        public readonly Hashtable properties = new Hashtable();
        public readonly List<string> lobbyProperties = new List<string>();
        public readonly List<PlayerData> players = new List<PlayerData>();
        public readonly List<LoadBalancingClient> clients = new List<LoadBalancingClient>();
    }

    internal static class Cloud
    {
        public static readonly object gate = new object();
        public static readonly Dictionary<string, CloudRoom> rooms = new Dictionary<string, CloudRoom>();

        /// <summary>
        /// Values are stored as the caller's objects, not copies, so changing a value object later
        /// also changes what every client reads; Photon serialises properties, so it would not.
        /// </summary>
        public static void Merge(Hashtable target, Hashtable changes)
        {
            if (changes == null)
                return;
            foreach (var kv in changes)
            {
                if (kv.Value == null)
                    target.Remove(kv.Key);
                else
                    target[kv.Key] = kv.Value;
            }
        }
    }
}
