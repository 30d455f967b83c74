using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Biped.Multiplayer.Photon
{
    /// <summary>
    /// Carries game messages as Photon events to the other player of the current room, who is
    /// addressed and identified by its platform id (the Photon user id). Events arrive while
    /// PhotonClient services the client; they are decoded at once and handled from Update and
    /// FixedUpdate, as SteamTransport does with its packets.
    /// </summary>
    public class PhotonTransport : NetTransport, IOnEventCallback
    {
        /// <summary>
        /// Event code of a game message; the message head says whether it is reliable.
        /// </summary>
        public const byte DATA_EVENT = 1;

        /// <summary>
        /// Static, so every instance shares one peer list; StopServer and LeaveGame empty it, and
        /// OnAddPeer raises OnNewConnection only for an id not yet listed.
        /// </summary>
        public static List<ulong> AvailablePeerList = new List<ulong>();

        /// <summary>
        /// Static inboxes filled by OnEvent and drained by ProcNetPkg; both sides lock the queue
        /// itself.
        /// </summary>
        private static Queue<NetWorkEvent> RelaibleMsg = new Queue<NetWorkEvent>();
        private static Queue<NetWorkEvent> UnRelaibleMsg = new Queue<NetWorkEvent>();

        /// <summary>
        /// Touched only from Update and FixedUpdate, so these need no lock.
        /// </summary>
        private Queue<NetWorkEvent> RelaibleProc = new Queue<NetWorkEvent>();
        private Queue<NetWorkEvent> UnRelaibleProc = new Queue<NetWorkEvent>();
        private MessageDecoder decoder = new MessageDecoder();
        /// <summary>
        /// Kept from Init, so that sends from the snapshot thread need no singleton lookup.
        /// </summary>
        private LoadBalancingClient client;

        public bool serverStarted = false;

        public override void Init()
        {
            SimpleSingleton<EventManager>.GetInstance().RegisterEvent(EEvent.EAddPeer, OnAddPeer);
            SimpleSingleton<EventManager>.GetInstance().RegisterEvent(EEvent.ERemovePeer, OnRemovePeer);
            // Init must run after PhotonClient exists; the client kept here is the one OnDestroy
            // detaches from.
            client = MonoSingleton<PhotonClient>.Instance.Client;
            client.AddCallbackTarget(this);
        }

        void OnDestroy()
        {
            if (client != null)
            {
                client.RemoveCallbackTarget(this);
            }
        }

        /// <summary>
        /// Current-room delta snapshots go straight to SnapShotMgr; every other message is queued
        /// by reliability. The sender is the platform id of the player who raised the event.
        /// </summary>
        public void OnEvent(EventData photonEvent)
        {
            if (photonEvent.Code != DATA_EVENT)
                return;
            byte[] data = photonEvent.CustomData as byte[];
            // Zero means the sender is not in the current room or its user id is not a number;
            // such events are dropped before decoding.
            ulong sender = SenderId(photonEvent.Sender);
            if (data == null || sender == 0)
                return;

            // The whole event payload is one message, so its length is the array length.
            Message msg = decoder.DeCodeMessage(ref data, data.Length);
            if (msg == null)
                return;
            // Unreliable messages feed the sequence stats before any room filtering, even when
            // they are later skipped.
            if (msg.head.msgReliable == false)
                GameNetWorkSystem.stat_.RecvStat(msg.head.ackSeq, msg.head.sendSeq, Timestamp.curRealTime);

            if (msg.head.msgId == NetMsgId.DeltaState && msg.head.RoomID == GameState.RoomID)
            {
                SnapShotMgr.RecvDeltaSnapShot(msg);
                Message.ResetMessage(msg);
                return;
            }

            // arg1 carries the sender id that HandleReadEv hands to RecvMessage; the receiver id
            // is 0.
            NetWorkEvent evt = new NetWorkEvent(NetEventType.NewMsg, sender, 0, (uint)data.Length);
            evt.data = msg;
            if (msg.head.msgReliable)
            {
                lock (RelaibleMsg)
                {
                    RelaibleMsg.Enqueue(evt);
                }
            }
            else
            {
                lock (UnRelaibleMsg)
                {
                    UnRelaibleMsg.Enqueue(evt);
                }
            }
        }

        private ulong SenderId(int actorNumber)
        {
            var room = client.CurrentRoom;
            Player player;
            ulong id;
            // Player ids are kept as decimal strings, so a user id that does not parse as a ulong
            // counts as unknown.
            if (room == null || !room.Players.TryGetValue(actorNumber, out player) || !ulong.TryParse(player.UserId, out id))
                return 0;
            return id;
        }

        private int ActorOf(ulong peerID)
        {
            var room = client.CurrentRoom;
            if (room != null)
            {
                // Matches on the decimal string form, the inverse of the parse in SenderId.
                string userId = peerID.ToString();
                foreach (var player in room.Players.Values)
                {
                    if (player.UserId == userId)
                        return player.ActorNumber;
                }
            }
            // -1 means no such player in the room, or no room at all; Send then drops the message.
            return -1;
        }

        /// <summary>
        /// Safe from any thread: the bytes are copied before this returns.
        /// </summary>
        private void Send(NetHost host, byte[] data, int len, bool reliable)
        {
            int actor = ActorOf(host.peerID);
            if (actor < 0)
                return;
            // Exactly len bytes go out, since the receiver decodes the whole array as one message.
            byte[] copy = new byte[len];
            System.Array.Copy(data, copy, len);
            var options = new RaiseEventOptions { TargetActors = new int[] { actor } };
            client.OpRaiseEvent(DATA_EVENT, copy, options, reliable ? SendOptions.SendReliable : SendOptions.SendUnreliable);
        }

        public void Update()
        {
            ProcNetPkg();
            SimpleSingleton<SnapShotMgr>.Instance.Update();
        }

        public void FixedUpdate()
        {
            ProcNetPkg();
            SimpleSingleton<SnapShotMgr>.Instance.Update();
        }

        /// <summary>
        /// About 3.3 ms per call, reliable messages first; leftover unreliable ones are dropped
        /// oldest first until three remain.
        /// </summary>
        void ProcNetPkg()
        {
            lock (RelaibleMsg)
            {
                while (RelaibleMsg.Count > 0)
                {
                    RelaibleProc.Enqueue(RelaibleMsg.Dequeue());
                }
            }

            lock (UnRelaibleMsg)
            {
                while (UnRelaibleMsg.Count > 0)
                {
                    UnRelaibleProc.Enqueue(UnRelaibleMsg.Dequeue());
                }
            }

            // The budget check starts with passtm equal to st, so at least one reliable message is
            // handled per call if any are queued.
            float st = Time.realtimeSinceStartup;
            float passtm = st;
            while (RelaibleProc.Count > 0 && (passtm < st + 0.0033333334f))
            {
                HandleReadEv(RelaibleProc.Dequeue());
                passtm = Time.realtimeSinceStartup;
            }

            while (UnRelaibleProc.Count > 0 && (passtm < st + 0.0033333334f))
            {
                HandleReadEv(UnRelaibleProc.Dequeue());
                passtm = Time.realtimeSinceStartup;
            }

            while (UnRelaibleProc.Count > 3)
            {
                Message.ResetMessage(UnRelaibleProc.Dequeue().data);
            }
        }

        void HandleReadEv(NetWorkEvent ev)
        {
            Message msg = ev.data;
            // Messages for another room are not delivered, but they are still reset.
            if (msg.head.RoomID == GameState.RoomID)
            {
                GameNetWorkSystem.RecvMessage((ulong)ev.arg1, msg);
            }
            Message.ResetMessage(msg);
        }

        private void OnAddPeer(object evd)
        {
            EventAddP2PPeer ev = evd as EventAddP2PPeer;
            if (!AvailablePeerList.Contains(ev.peerID))
            {
                AvailablePeerList.Add(ev.peerID);
                GameNetWorkSystem.OnNewConnection(ev.peerID);
            }
        }

        private void OnRemovePeer(object ev)
        {
            // The event payload must be a boxed ulong; any other type makes this cast throw.
            ulong peerId = (ulong)ev;
            if (AvailablePeerList.Remove(peerId))
            {
                GameNetWorkSystem.OnDisconnected(peerId, false);
            }
        }

        public override void StartServer(OnStartHostDelegate callback)
        {
            Application.runInBackground = true;
            if (!serverStarted)
            {
                // The callback runs only on the first start; further calls before StopServer
                // return without invoking it.
                callback(null);
                serverStarted = true;
            }
        }

        public override void StopServer()
        {
            AvailablePeerList.Clear();
            serverStarted = false;
        }

        public override void JoinGame(ulong peerID, OnJoinGameDelegate callback)
        {
            Application.runInBackground = true;
            // Added without OnNewConnection, unlike OnAddPeer; a later EAddPeer for this id then
            // raises nothing.
            if (!AvailablePeerList.Contains(peerID))
            {
                AvailablePeerList.Add(peerID);
            }
            callback(peerID, null);
        }

        public override void LeaveGame()
        {
            AvailablePeerList.Clear();
        }

        public override void CloseConnection(NetHost host)
        {
            AvailablePeerList.Remove(host.peerID);
        }

        public override void SendReliable(NetHost host, byte[] data, int len)
        {
            Send(host, data, len, true);
        }

        public override void SendUnreliable(NetHost host, byte[] data, int len)
        {
            Send(host, data, len, false);
        }

        public override void SendReliableSS(NetHost host, byte[] data, int len, int NumTick)
        {
            // NumTick is not used; snapshot sends go out like ordinary ones.
            Send(host, data, len, true);
        }

        public override void SendUnreliableSS(NetHost host, byte[] data, int len, int NumTick)
        {
            Send(host, data, len, false);
        }
    }
}
