/*
 * Carries game messages over Steamworks P2P networking. Incoming packets are read through
 * SteamLobby, either on a background thread that polls every 2 ms or, with useMultiTread off,
 * during Update and FixedUpdate. Delta snapshots for the current room go straight to SnapShotMgr,
 * and other messages go into locked static reliable and unreliable queues. ProcNetPkg moves those
 * into main-thread queues and dispatches them to GameNetWorkSystem within a time budget. Peers
 * enter AvailablePeerList through EAddPeer events or JoinGame, and session requests are accepted
 * only from listed peers.
 */
using System.Collections;
using System.Collections.Generic;
using Steamworks;
using Biped.Lobby.SteamLobby;
using UnityEngine;
using System.Threading;
using Biped.Lobby;

namespace Biped
{
    public class SteamTransport : NetTransport
    {
        /// <summary>
        /// Static switch, read by Init to decide whether to start the reader thread and read by
        /// each update to decide whether to read packets on the main thread.
        /// </summary>
        public static bool useMultiTread = true;
        private Thread netthread;
        bool isRuning = true;

        public static List<ulong> AvailablePeerList = new List<ulong>();

        /// <summary>
        /// Shared between the reader thread and the main thread, and accessed only under a lock on
        /// the queue itself.
        /// </summary>
        private static Queue<NetWorkEvent> RelaibleMsg = new Queue<NetWorkEvent>();
        private static Queue<NetWorkEvent> UnRelaibleMsg = new Queue<NetWorkEvent>();

        /// <summary>
        /// Used only by ProcNetPkg, holding events carried over between calls.
        /// </summary>
        private Queue<NetWorkEvent> RelaibleProc = new Queue<NetWorkEvent>();
        private Queue<NetWorkEvent> UnRelaibleProc = new Queue<NetWorkEvent>();
        private MessageDecoder procDecoder = new MessageDecoder();
        /// <summary>
        /// Single decoder for all reads, used by the reader thread or by the update loop depending
        /// on useMultiTread.
        /// </summary>
        private static MessageDecoder netTreadDecoder = new MessageDecoder();
        /// <summary>
        /// Static scratch list that each read refills; it is cleared before and after routing.
        /// </summary>
        private static List<NetWorkEvent> frameProcList = new List<NetWorkEvent>();

        public static Queue<NetWorkEvent> networkEv = new Queue<NetWorkEvent>();

        public override void Init()
        {
            SimpleSingleton<EventManager>.GetInstance().RegisterEvent(EEvent.EAddPeer, OnAddPeer);
            SimpleSingleton<EventManager>.GetInstance().RegisterEvent(EEvent.ERemovePeer, OnRemovePeer);
            SimpleSingleton<EventManager>.GetInstance().RegisterEvent(EEvent.ESteamP2PRequest, OnP2PRequest);
            SimpleSingleton<EventManager>.GetInstance().RegisterEvent(EEvent.EQuickGame, OnQuickGame);

            if (useMultiTread)
            {
                netthread = new Thread(SteamNetProc);
                // As a background thread it does not keep the process alive on exit.
                netthread.IsBackground = true;
                netthread.Start();
            }
        }

        void OnQuickGame(object ev)
        {
            // Clearing the flag ends the loop at its next check, Abort interrupts the thread, and
            // SteamNetProc catches the abort.
            isRuning = false;
            if (netthread != null && useMultiTread)
            {
                netthread.Abort();
            }
        }

        public void OnDestory()
        {
            // Only clears the run flag, so the reader thread exits after its current pass.
            isRuning = false;
        }

        private void OnAddPeer(object evd)
        {
            EventAddP2PPeer ev = evd as EventAddP2PPeer;
            AddPeer(ev.peerID);
        }

        private void StreamPacketRead()
        {
            frameProcList.Clear();
            // In threaded mode this method runs on the reader thread, so the statistics update and
            // SnapShotMgr.RecvDeltaSnapShot below are called from that thread.
            if (useMultiTread)
            {
                SteamLobby.ReadP2PPackageMultiThread(frameProcList, netTreadDecoder);
            }
            else
            {
                SteamLobby.ReadP2PPackage(frameProcList, netTreadDecoder);
            }
            for (int i = 0; i < frameProcList.Count; i++)
            {
                NetWorkEvent evt = frameProcList[i];
                Message msg = evt.data;
                if (msg != null)
                {
                    // Unreliable messages record their ack and send sequence with the receive time
                    // before routing.
                    if (msg.head.msgReliable == false)
                        GameNetWorkSystem.stat_.RecvStat(msg.head.ackSeq, msg.head.sendSeq, Timestamp.curRealTime);

                    // Delta snapshots for the current room skip the queues and are reset here,
                    // because nothing else releases them.
                    if (msg.head.msgId == NetMsgId.DeltaState && msg.head.RoomID == GameState.RoomID)
                    {
                        SnapShotMgr.RecvDeltaSnapShot(msg);
                        Message.ResetMessage(msg);
                        continue;
                    }

                    // Reliable messages are queued separately so ProcNetPkg can give them the
                    // budget first.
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
            }
            frameProcList.Clear();
        }

        void SteamNetProc()
        {
            try
            {
                while (isRuning)
                {
                    // The 2 ms sleep between reads keeps the loop from spinning while it still
                    // polls several times per frame.
                    Thread.Sleep(2);
                    StreamPacketRead();
                }
            }
            catch (ThreadAbortException)
            {
                // ResetAbort cancels the automatic rethrow, so the thread ends quietly after
                // Abort.
                Thread.ResetAbort();
            }
        }

        public void Update()
        {
            if (!useMultiTread)
            {
                StreamPacketRead();
            }
            // Dispatch runs in both loops; in threaded mode, reading happens only on the reader
            // thread.
            ProcNetPkg();
            SimpleSingleton<SnapShotMgr>.Instance.Update();
        }

        public void FixedUpdate()
        {
            if (!useMultiTread)
            {
                StreamPacketRead();
            }
            ProcNetPkg();
            SimpleSingleton<SnapShotMgr>.Instance.Update();
        }

        void ProcNetPkg()
        {
            // Queues are moved out under the lock, so the reader thread waits only for the
            // transfer.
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

            // Reliable and then unreliable events share one budget of about 3.3 ms; a handler that
            // runs past it is not interrupted, and the next event waits for a later call.
            float st = Time.realtimeSinceStartup;

            float passtm = st;
            while (RelaibleProc.Count > 0 && (passtm < st + 0.0033333334f))
            {
                NetWorkEvent proc = RelaibleProc.Dequeue();

                HandleReadEv(proc);

                passtm = Time.realtimeSinceStartup;
            }

            while (UnRelaibleProc.Count > 0 && (passtm < st + 0.0033333334f))
            {
                NetWorkEvent proc = UnRelaibleProc.Dequeue();

                HandleReadEv(proc);

                passtm = Time.realtimeSinceStartup;
            }

            // Any unreliable backlog beyond three events is released oldest first, while reliable
            // leftovers wait for the next call.
            while (UnRelaibleProc.Count > 3)
            {
                Message.ResetMessage(UnRelaibleProc.Dequeue().data);
            }
        }

        void HandleReadEv(NetWorkEvent ev)
        {
            Message msg = ev.data;
            // Messages for other rooms are dropped, and each message is reset whether or not it
            // was dispatched.
            if (msg.head.RoomID == GameState.RoomID)
            {
                GameNetWorkSystem.RecvMessage((ulong)ev.arg1, msg);
            }
            Message.ResetMessage(msg);
        }

        private void OnRemovePeer(object ev)
        {
            ulong peerId = (ulong)ev;
            if (AvailablePeerList.Contains(peerId))
            {
                AvailablePeerList.Remove(peerId);
                // Passes false where the P2SP transport passes true for the same notification.
                GameNetWorkSystem.OnDisconnected(peerId, false);
            }
        }

        private void OnP2PRequest(object ev)
        {
            ulong peerId = (ulong)ev;
            // Session requests from peers not in the list are left unanswered.
            if (AvailablePeerList.Contains(peerId))
            {
                SteamNetworking.AcceptP2PSessionWithUser(new CSteamID(peerId));
            }
        }

        void AddPeer(ulong peerId)
        {
            if (!AvailablePeerList.Contains(peerId))
            {
                AvailablePeerList.Add(peerId);
                GameNetWorkSystem.OnNewConnection(peerId);
            }
        }

        public bool serverStarted = false;
        public override void StartServer(OnStartHostDelegate callback)
        {
            Application.runInBackground = true;

            // The first call reports success with a null error, and later calls while the server
            // is started return without invoking the callback.
            if (!serverStarted)
            {
                callback(null);
                serverStarted = true;
            }
        }

        void Clear()
        {
            for (int i = 0; i < AvailablePeerList.Count; i++)
            {
                // Closes every listed session; the list is then emptied without raising
                // OnDisconnected.
                SteamNetworking.CloseP2PSessionWithUser(new CSteamID(AvailablePeerList[i]));
            }
            AvailablePeerList.Clear();
        }

        public override void StopServer()
        {
            Clear();
            serverStarted = false;
        }

        public override void JoinGame(ulong peerID, OnJoinGameDelegate callback)
        {
            Application.runInBackground = true;
            // The host is listed directly, so its session requests are accepted. No
            // OnNewConnection is raised, and a later EAddPeer for the same id is ignored.
            AvailablePeerList.Add(peerID);
            callback(peerID, null);
        }

        public override void LeaveGame()
        {
            Clear();
        }

        public override void SendReliable(NetHost host, byte[] data, int len)
        {
            // Reliable payloads are sent whole on channel 0 with no chunking.
            SteamNetworking.SendP2PPacket(new CSteamID(host.peerID), data, (uint)len, EP2PSend.k_EP2PSendReliable, 0);
        }

        public override void CloseConnection(NetHost host)
        {
            if (AvailablePeerList.Contains(host.peerID))
            {
                SteamNetworking.CloseP2PSessionWithUser(new CSteamID(host.peerID));
                AvailablePeerList.Remove(host.peerID);
            }
        }

        static int bunchSeq = 10237;
        static byte[] bunchSend = new byte[BunchQueue.BUNCHSIZE + 256];
        WriteStream bunchSendstream = new WriteStream();

        void BunchSendPkg(NetHost host, byte[] data, int orglen, bool reliable)
        {
            int leftLen = orglen;

            int offset = 0;
            int index = 0;
            // All chunks of one payload share this number; the static counter increases on each
            // call and wraps through the modulus.
            int seq = bunchSeq++ % 257123712;
            int bunchCnt = 0;
            // Ceiling division: a payload of exactly 2 × BUNCHSIZE gives 2 chunks, and one byte
            // more gives 3.
            if (leftLen % BunchQueue.BUNCHSIZE == 0)
            {
                bunchCnt = leftLen / BunchQueue.BUNCHSIZE;
            }
            else
            {
                bunchCnt = leftLen / BunchQueue.BUNCHSIZE + 1;
            }
            while (leftLen > 0)
            {
                int copyLen = leftLen;
                if (leftLen > BunchQueue.BUNCHSIZE)
                {
                    copyLen = BunchQueue.BUNCHSIZE;
                }

                leftLen = leftLen - copyLen;

                BunchMessage msg = Message.CreateMessage(NetMsgId.PacketBunch) as BunchMessage;
                System.Array.Copy(data, offset, msg.bunchBuffer, 0, copyLen);
                offset += copyLen;
                msg.Seq = seq;
                msg.index = index;
                msg.bunchCnt = bunchCnt;
                msg.bunchLen = copyLen;

                // Each chunk is encoded from the start of the shared bunchSend buffer and sent
                // before the next chunk overwrites it.
                bunchSendstream.Start(bunchSend, BunchQueue.BUNCHSIZE + 256);
                msg.Encode(bunchSendstream);
                int sendLen = bunchSendstream.DataLen();

                SteamNetworking.SendP2PPacket(new CSteamID(host.peerID), bunchSend, (uint)sendLen, EP2PSend.k_EP2PSendUnreliableNoDelay, 0);
                // Chunks are released with BunchMessage.Destory, where the P2SP transport uses
                // Message.ResetMessage.
                BunchMessage.Destory(msg);

                index++;
            }
        }

        public override void SendUnreliable(NetHost host, byte[] data, int len)
        {
            // Only payloads larger than BUNCHSIZE are chunked; smaller ones go out as a single
            // unreliable no-delay packet on channel 0.
            if (len > BunchQueue.BUNCHSIZE)
            {
                BunchSendPkg(host, data, len, false);
            }
            else
            {
                int newLen = len;
                SteamNetworking.SendP2PPacket(new CSteamID(host.peerID), data, (uint)newLen, EP2PSend.k_EP2PSendUnreliableNoDelay, 0);
            }
        }

        public override void SendUnreliableSS(NetHost host, byte[] data, int len, int NumTick)
        {

        }

        public override void SendReliableSS(NetHost host, byte[] data, int len, int NumTick)
        {

        }
    }
}
