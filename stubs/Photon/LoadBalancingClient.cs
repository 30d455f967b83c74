// Stand-in for Photon Realtime's LoadBalancingClient: connects to the in-process cloud (see
// Realtime.cs), creates, lists, joins and leaves its rooms and raises events to the other players.
// Each answer is queued and handed to the callback targets on the next Service().
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    public class LoadBalancingClient
    {
        readonly Queue<Action> inbox = new Queue<Action>();
        readonly List<object> targets = new List<object>();
        internal readonly List<IInRoomCallbacks> inRoom = new List<IInRoomCallbacks>();
        readonly PlayerData local = new PlayerData();
        CloudRoom room;

        public LoadBalancingClient()
        {
            LocalPlayer = new Player(local, this);
        }

        public ClientState State { get; private set; } = ClientState.PeerCreated;
        public LoadBalancingPeer LoadBalancingPeer { get; } = new LoadBalancingPeer();
        public Player LocalPlayer { get; }
        public Room CurrentRoom { get; private set; }

        public string NickName
        {
            get { return local.nickName; }
            set { local.nickName = value ?? string.Empty; }
        }

        public string UserId
        {
            get { return local.userId; }
            set { local.userId = value ?? string.Empty; }
        }

        public bool IsConnected => State != ClientState.PeerCreated && State != ClientState.Disconnected;
        public bool InLobby => State == ClientState.JoinedLobby;
        public bool InRoom => State == ClientState.Joined;

        bool OnMaster => State == ClientState.ConnectedToMasterServer || State == ClientState.JoinedLobby;

        public void AddCallbackTarget(object target)
        {
            lock (inbox)
            {
                targets.Add(target);
                if (target is IInRoomCallbacks cb)
                    inRoom.Add(cb);
            }
        }

        public void RemoveCallbackTarget(object target)
        {
            lock (inbox)
            {
                targets.Remove(target);
                if (target is IInRoomCallbacks cb)
                    inRoom.Remove(cb);
            }
        }

        void Tell<T>(Action<T> call)
        {
            foreach (var t in targets.ToArray())
            {
                if (t is T cb)
                    call(cb);
            }
        }

        internal void Post(Action answer)
        {
            lock (inbox)
            {
                inbox.Enqueue(answer);
            }
        }

        /// <summary>Hands the queued answers and events to the callback targets.</summary>
        public void Service()
        {
            while (true)
            {
                Action next;
                lock (inbox)
                {
                    if (inbox.Count == 0)
                        return;
                    next = inbox.Dequeue();
                }
                next();
            }
        }

        /// <summary>
        /// The region is ignored: every client reaches the same in-process cloud, whereas Photon
        /// connects to that region's master server.
        /// </summary>
        public bool ConnectToRegionMaster(string region)
        {
            State = ClientState.ConnectingToMasterServer;
            LoadBalancingPeer.PeerState = PeerStateValue.Connecting;
            Post(() =>
            {
                State = ClientState.ConnectedToMasterServer;
                LoadBalancingPeer.PeerState = PeerStateValue.Connected;
                Tell<IConnectionCallbacks>(t => t.OnConnectedToMaster());
            });
            return true;
        }

        public void Disconnect()
        {
            if (!IsConnected)
                return;
            LeaveCloudRoom();
            State = ClientState.Disconnected;
            LoadBalancingPeer.PeerState = PeerStateValue.Disconnected;
            Post(() => Tell<IConnectionCallbacks>(t => t.OnDisconnected(DisconnectCause.DisconnectByClientLogic)));
        }

        /// <summary>
        /// The lobby argument is ignored; Photon joins the given typed lobby.
        /// </summary>
        public bool OpJoinLobby(TypedLobby lobby)
        {
            if (!OnMaster)
                return false;
            State = ClientState.JoiningLobby;
            Post(() =>
            {
                State = ClientState.JoinedLobby;
                Tell<ILobbyCallbacks>(t => t.OnJoinedLobby());
            });
            return true;
        }

        /// <summary>Lists the visible rooms of the lobby that pass a filter such as
        /// <c>C0 in ("AB12")</c> or <c>C1 = "0" AND C2 = "2"</c> (an empty filter passes all).</summary>
        public bool OpGetGameList(TypedLobby lobby, string sqlLobbyFilter)
        {
            if (!OnMaster)
                return false;
            var list = new List<RoomInfo>();
            lock (Cloud.gate)
            {
                foreach (var r in Cloud.rooms.Values)
                {
                    if (r.isVisible && r.lobby == lobby?.Name && SqlFilter.Matches(sqlLobbyFilter, r.properties))
                        list.Add(new RoomInfo(r));
                }
            }
            Post(() => Tell<ILobbyCallbacks>(t => t.OnRoomListUpdate(list)));
            return true;
        }

        public bool OpCreateRoom(EnterRoomParams enterRoomParams)
        {
            if (!OnMaster || enterRoomParams == null)
                return false;
            var options = enterRoomParams.RoomOptions ?? new RoomOptions();
            // A missing name gets a GUID here; in Photon the server assigns the name.
            string name = string.IsNullOrEmpty(enterRoomParams.RoomName) ? Guid.NewGuid().ToString() : enterRoomParams.RoomName;
            State = ClientState.ConnectingToGameServer;
            lock (Cloud.gate)
            {
                if (Cloud.rooms.ContainsKey(name))
                {
                    Post(() =>
                    {
                        State = ClientState.ConnectedToMasterServer;
                        Tell<IMatchmakingCallbacks>(t => t.OnCreateRoomFailed(ErrorCode.GameIdAlreadyExists, "A game with the specified id already exist."));
                    });
                    return true;
                }
                // User IDs are always visible to the other players here, whatever PublishUserId
                // says; Photon shares them only when it is set.
                var r = new CloudRoom { name = name, lobby = enterRoomParams.Lobby?.Name, maxPlayers = options.MaxPlayers, isOpen = options.IsOpen, isVisible = options.IsVisible };
                Cloud.Merge(r.properties, options.CustomRoomProperties);
                if (options.CustomRoomPropertiesForLobby != null)
                    r.lobbyProperties.AddRange(options.CustomRoomPropertiesForLobby);
                Cloud.rooms[name] = r;
                Enter(r);
            }
            Post(() =>
            {
                Tell<IMatchmakingCallbacks>(t => t.OnCreatedRoom());
                Tell<IMatchmakingCallbacks>(t => t.OnJoinedRoom());
            });
            return true;
        }

        public bool OpJoinRoom(EnterRoomParams enterRoomParams)
        {
            if (!OnMaster || enterRoomParams == null)
                return false;
            State = ClientState.ConnectingToGameServer;
            lock (Cloud.gate)
            {
                CloudRoom r;
                short error = 0;
                if (!Cloud.rooms.TryGetValue(enterRoomParams.RoomName ?? string.Empty, out r))
                    error = ErrorCode.GameDoesNotExist;
                else if (!r.isOpen)
                    error = ErrorCode.GameClosed;
                else if (r.maxPlayers > 0 && r.players.Count >= r.maxPlayers)
                    error = ErrorCode.GameFull;
                if (error != 0)
                {
                    Post(() =>
                    {
                        State = ClientState.ConnectedToMasterServer;
                        Tell<IMatchmakingCallbacks>(t => t.OnJoinRoomFailed(error, "Could not join the room."));
                    });
                    return true;
                }
                Enter(r);
                foreach (var other in r.clients)
                {
                    if (other == this)
                        continue;
                    var c = other;
                    c.Post(() => c.inRoom.ForEach(t => t.OnPlayerEnteredRoom(new Player(local, c))));
                }
            }
            Post(() => Tell<IMatchmakingCallbacks>(t => t.OnJoinedRoom()));
            return true;
        }

        void Enter(CloudRoom r)
        {
            local.actor = r.nextActor++;
            local.room = r;
            r.players.Add(local);
            r.clients.Add(this);
            if (r.players.Count == 1)
                r.masterActor = local.actor;
            room = r;
            CurrentRoom = new Room(r, this);
            State = ClientState.Joined;
        }

        /// <summary>
        /// becomeInactive is ignored and the player always leaves for good, whereas Photon can keep
        /// an inactive slot to rejoin.
        /// </summary>
        public bool OpLeaveRoom(bool becomeInactive)
        {
            if (room == null)
                return false;
            LeaveCloudRoom();
            State = ClientState.ConnectedToMasterServer;
            Post(() =>
            {
                Tell<IMatchmakingCallbacks>(t => t.OnLeftRoom());
                Tell<IConnectionCallbacks>(t => t.OnConnectedToMaster());
            });
            return true;
        }

        void LeaveCloudRoom()
        {
            if (room == null)
                return;
            lock (Cloud.gate)
            {
                var r = room;
                var leaving = local;
                r.players.Remove(leaving);
                r.clients.Remove(this);
                if (r.players.Count == 0)
                {
                    Cloud.rooms.Remove(r.name);
                }
                else
                {
                    bool newMaster = r.masterActor == leaving.actor;
                    if (newMaster)
                        r.masterActor = r.players[0].actor;
                    var master = r.players[0];
                    foreach (var other in r.clients)
                    {
                        var c = other;
                        c.Post(() =>
                        {
                            c.inRoom.ForEach(t => t.OnPlayerLeftRoom(new Player(leaving, c)));
                            if (newMaster)
                                c.inRoom.ForEach(t => t.OnMasterClientSwitched(new Player(master, c)));
                        });
                    }
                }
                local.actor = -1;
                local.room = null;
                room = null;
                CurrentRoom = null;
            }
        }

        /// <summary>Sends an event to the other players (or the target actors) in the room.</summary>
        public bool OpRaiseEvent(byte eventCode, object customEventContent, RaiseEventOptions raiseEventOptions, SendOptions sendOptions)
        {
            // sendOptions is ignored: every event is delivered, whatever its reliability.
            lock (Cloud.gate)
            {
                if (room == null)
                    return false;
                // Only byte arrays are copied; other content reaches the receivers as the same
                // object, whereas Photon serialises every event so each receiver gets its own
                // copy.
                object content = customEventContent is byte[] bytes ? bytes.Clone() : customEventContent;
                var ev = new EventData { Code = eventCode, Sender = local.actor, CustomData = content };
                for (int i = 0; i < room.clients.Count; i++)
                {
                    var c = room.clients[i];
                    var actor = room.players[i].actor;
                    bool toSelf = raiseEventOptions != null && raiseEventOptions.Receivers == ReceiverGroup.All;
                    if (c == this && !toSelf)
                        continue;
                    if (raiseEventOptions?.TargetActors != null && Array.IndexOf(raiseEventOptions.TargetActors, actor) < 0)
                        continue;
                    c.Post(() => c.Tell<IOnEventCallback>(t => t.OnEvent(ev)));
                }
            }
            return true;
        }
    }

    /// <summary>The part of the SQL-lobby filter language the game writes: comparisons with '=' or
    /// 'in (...)' on quoted strings or numbers, joined by AND.</summary>
    internal static class SqlFilter
    {
        static readonly Regex Clause = new Regex(@"^\s*(\w+)\s*(=|in)\s*(.+?)\s*$", RegexOptions.IgnoreCase);
        static readonly Regex Value = new Regex("\"((?:[^\"]|\"\")*)\"|([^\\s,()]+)");

        public static bool Matches(string filter, Hashtable properties)
        {
            if (string.IsNullOrWhiteSpace(filter))
                return true;
            foreach (var part in Regex.Split(filter, @"\s+AND\s+", RegexOptions.IgnoreCase))
            {
                var m = Clause.Match(part);
                if (!m.Success)
                    return false;
                var actual = properties[m.Groups[1].Value];
                bool any = false;
                foreach (Match v in Value.Matches(m.Groups[3].Value))
                {
                    string wanted = v.Groups[1].Success ? v.Groups[1].Value.Replace("\"\"", "\"") : v.Groups[2].Value;
                    any |= actual != null && Convert.ToString(actual, System.Globalization.CultureInfo.InvariantCulture) == wanted;
                }
                if (!any)
                    return false;
            }
            return true;
        }
    }
}
