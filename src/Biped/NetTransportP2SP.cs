/*
 * Carries game messages over the easyp2sp library. Packets arrive on the library callback and are
 * copied into a managed buffer and decoded. Delta snapshots for the current room go straight to
 * SnapShotMgr; other messages are queued in the static RelaibleMsg or UnRelaibleMsg queues, and
 * networking exceptions go to networkEv. Each Update and FixedUpdate moves the queued events under
 * lock into instance queues, dispatches them to GameNetWorkSystem within a short time budget, and
 * then drops peers that raised exceptions. The static isReady flag, set by DoInit and cleared by
 * Clean, gates sends, session closes and request acceptance.
 */
using System.Collections;
using System.Collections.Generic;
using openlr.p2sp;
using UnityEngine;
using Steamworks;
using System.Runtime.InteropServices;
using Biped.Lobby;

namespace Biped
{
    /// <summary>
    /// Receiving side, registered with easyp2sp in DoInit; everything it shares with the transport
    /// goes through locked static queues that NetTransportP2SP drains from its Unity update
    /// methods.
    /// </summary>
    public class P2SPGameNetworkingCallBack : INetworkingCallback
    {
        public static MessageDecoder decoder = new MessageDecoder();
        /// <summary>
        /// Reused for every incoming package and passed by ref to the decoder; its 32768-byte
        /// length is the upper bound checked below.
        /// </summary>
        private byte[] packBuffer = new byte[32768];
        public override void OnUserPackageReceived(UserInfo sender, UserInfo receiver, System.IntPtr data, int len, uint message_type, byte message_flag)
        {
            // Only packages with message_flag 1 are processed; any other flag is ignored without
            // notice.
            if (message_flag == 1)
            {
                // Empty or oversized lengths are rejected before Marshal.Copy, which would
                // otherwise throw for a length beyond packBuffer.
                if (len <= 0 || len > packBuffer.Length)
                    return;
                Marshal.Copy(data, packBuffer, 0, len);
                var msg = decoder.DeCodeMessage(ref packBuffer, len);
                // A null decode result drops the package.
                if (msg != null)
                {
                    // Unreliable messages feed the ack and send sequence statistics with the
                    // receive time before they are routed.
                    if (msg.head.msgReliable == false)
                        GameNetWorkSystem.stat_.RecvStat(msg.head.ackSeq, msg.head.sendSeq, Timestamp.curRealTime);
                    // Delta snapshots for the current room bypass the queues and go to SnapShotMgr
                    // immediately; the message is reset here because no queue will release it.
                    if (msg.head.msgId == NetMsgId.DeltaState && msg.head.RoomID == GameState.RoomID)
                    {
                        SnapShotMgr.RecvDeltaSnapShot(msg);
                        Message.ResetMessage(msg);
                        return;
                    }
                    // arg1 holds the sender id, which HandleReadEv later casts back to ulong; arg2
                    // holds the receiver id and arg3 the package length.
                    NetWorkEvent evt = new NetWorkEvent(NetEventType.NewMsg, sender.user_id, receiver.user_id, len);
                    evt.messageType = message_type;
                    evt.messageFlag = message_flag;
                    evt.data = msg;
                    // Reliable and unreliable events go to separate queues so the main thread can
                    // drain reliable ones first and trim the unreliable backlog.
                    if (msg.head.msgReliable)
                    {
                        lock (NetTransportP2SP.RelaibleMsg)
                        {
                            NetTransportP2SP.RelaibleMsg.Enqueue(evt);
                        }
                    }
                    else
                    {
                        lock (NetTransportP2SP.UnRelaibleMsg)
                        {
                            NetTransportP2SP.UnRelaibleMsg.Enqueue(evt);
                        }
                    }
                }
            }
        }

        public override void OnUserRequestNotify(UserInfo local, UserInfo peer, byte message_flag)
        {
            // Locking on this instance shares the lock that Clean takes on msgCallBack, which is
            // this same object. A request therefore cannot be accepted while the module is being
            // cleaned up, and isReady is read only after any cleanup has finished.
            lock (this)
            {
                if (NetTransportP2SP.isReady)
                {
                    easyp2sp.AcceptUserRequestX(local.user_id, peer.user_id, message_flag);
                }
            }
        }

        public override void OnNetworkingException(UserInfo local, UserInfo peer, NetworkingExceptionKind exception_kind)
        {
            // Only the peer id matters downstream: ProcOtherNetEv treats every networkEv entry as
            // an exception and reads only arg1.
            NetWorkEvent nw = new NetWorkEvent(NetEventType.NetException, peer.user_id, local.user_id, 0);
            lock (NetTransportP2SP.networkEv)
            {
                NetTransportP2SP.networkEv.Enqueue(nw);
            }
        }
    }

    public class NetTransportP2SP : NetTransport
    {

        public static ulong p2spGameId = 216172782113783809;

        public static Queue<NetWorkEvent> networkEv = new Queue<NetWorkEvent>();
        /// <summary>
        /// Static list of peers with an open session; AddPeer and OnRemovePeer keep it free of
        /// duplicates and raise the connect and disconnect notifications.
        /// </summary>
        public static List<ulong> AvailablePeerList = new List<ulong>();
        private static P2spEnv env_ = new P2spEnv();

        /// <summary>
        /// Set only after ModuleInit succeeds and cleared by Clean and OnDestroy; while it is
        /// false, sends return early and session closes are skipped.
        /// </summary>
        public static bool isReady = false;

        private P2SPGameNetworkingCallBack msgCallBack = new P2SPGameNetworkingCallBack();
        /// <summary>
        /// Unmanaged 32 KB buffer, allocated once per instance and reused by every send, because
        /// SendPackageToUserX takes a native pointer.
        /// </summary>
        private System.IntPtr sendBufferPtr = Marshal.AllocHGlobal(32 * 1024);

        private ReadStream stream = new ReadStream();

        private List<NetWorkEvent> evList = new List<NetWorkEvent>();
        /// <summary>
        /// Cached by Init for sends, while Clear, CloseConnection and ProcOtherNetEv query
        /// LobbySystem again each time.
        /// </summary>
        static ulong LocalUID = 0;

        static int bunchSeq = 0;
        /// <summary>
        /// Sized for one chunk of payload plus 256 bytes; each chunk is encoded into it starting at
        /// the beginning.
        /// </summary>
        static byte[] bunchSend = new byte[BunchQueue.BUNCHSIZE + 256];
        private WriteStream bunchSendstream = new WriteStream();
        public bool serverStarted = false;

        /// <summary>
        /// The callback fills these under lock and ProcReadNetPkg drains them; the Proc queues
        /// below are touched only from the update methods, so handling happens without holding any
        /// lock.
        /// </summary>
        public static Queue<NetWorkEvent> RelaibleMsg = new Queue<NetWorkEvent>();
        public static Queue<NetWorkEvent> UnRelaibleMsg = new Queue<NetWorkEvent>();
        Queue<NetWorkEvent> RelaibleProc = new Queue<NetWorkEvent>();
        Queue<NetWorkEvent> UnRelaibleProc = new Queue<NetWorkEvent>();

        public void Awake()
        {
            // Keeps the transport component and its sessions alive across scene loads.
            DontDestroyOnLoad(this);
        }

        private void OnAddPeer(object evd)
        {
            EventAddP2PPeer ev = evd as EventAddP2PPeer;
            // The event payload must be an EventAddP2PPeer; any other type makes ev null here.
            AddPeer(ev.peerID);
        }

        private void OnRemovePeer(object ev)
        {
            ulong peerId = (ulong)ev;
            // Only a listed peer raises OnDisconnected, so repeated removals or exceptions for the
            // same peer notify once. The true argument differs from the Steam transport, which
            // passes false.
            if (AvailablePeerList.Contains(peerId))
            {
                AvailablePeerList.Remove(peerId);
                GameNetWorkSystem.OnDisconnected(peerId, true);
            }
        }

        public MessageDecoder msgDecoder = new MessageDecoder();

        private void AddPeer(ulong peerId)
        {
            // Duplicate adds are ignored, so OnNewConnection fires once per peer until that peer
            // is removed.
            if (!AvailablePeerList.Contains(peerId))
            {
                AvailablePeerList.Add(peerId);
                GameNetWorkSystem.OnNewConnection(peerId);
            }
        }

        /// <summary>
        /// Event handlers are registered before the module starts. LocalUID is cached only after
        /// DoInit, so DoInit queries LobbySystem itself for the user id it registers with.
        /// </summary>
        public override void Init()
        {
            SimpleSingleton<EventManager>.GetInstance().RegisterEvent(EEvent.EAddPeer, OnAddPeer);
            SimpleSingleton<EventManager>.GetInstance().RegisterEvent(EEvent.ERemovePeer, OnRemovePeer);
            DoInit();
            LocalUID = SimpleSingleton<LobbySystem>.Instance.LocalUID();
        }

        public void Restart()
        {
            // Cleaning up first means the callback is unregistered before DoInit registers it
            // again; LocalUID keeps the value cached by Init.
            Clean();
            DoInit();
        }

        public override void SendReliableSS(NetHost host, byte[] data, int len, int NumTick)
        {

        }

        public override void SendUnreliableSS(NetHost host, byte[] data, int len, int NumTick)
        {

        }

        /// <summary>
        /// Reliable payloads are sent whole with no chunking, so len must fit the 32 KB send
        /// buffer.
        /// </summary>
        public override void SendReliable(NetHost host, byte[] data, int len)
        {
            if (!isReady)
                return;
            int sendLen = len;
            Marshal.Copy(data, 0, sendBufferPtr, sendLen);
            easyp2sp.SendPackageToUserX(LocalUID, host.peerID, sendBufferPtr, sendLen, true, 0, 1);
        }

        public override void SendUnreliable(NetHost host, byte[] data, int orglen)
        {
            if (!isReady)
                return;
            int len = orglen;
            // Payloads larger than BUNCHSIZE are split; for example, 2.5 × BUNCHSIZE bytes becomes
            // three chunks.
            if (len > BunchQueue.BUNCHSIZE)
            {
                BunchSendPkg(host, data, len, false);
            }
            else
            {
                int newLen = len;
                Marshal.Copy(data, 0, sendBufferPtr, newLen);
                easyp2sp.SendPackageToUserX(LocalUID, host.peerID, sendBufferPtr, newLen, false, 0, 1);
            }
        }

        void BunchSendPkg(NetHost host, byte[] data, int orglen, bool reliable)
        {
            int leftLen = orglen;

            int offset = 0;
            int index = 0;
            int bunchCnt = 0;
            // bunchCnt is the ceiling of orglen / BUNCHSIZE and is written into every chunk:
            // exactly 2 × BUNCHSIZE gives 2, and one byte more gives 3.
            if (leftLen % BunchQueue.BUNCHSIZE == 0)
            {
                bunchCnt = leftLen / BunchQueue.BUNCHSIZE;
            }
            else
            {
                bunchCnt = leftLen / BunchQueue.BUNCHSIZE + 1;
            }

            // All chunks of one payload share this sequence number; the static counter increases
            // on each call and wraps through the modulus.
            int seq = bunchSeq++ % 257123712;

            // Each pass takes up to BUNCHSIZE bytes starting at offset, the last chunk carries the
            // remainder, and index runs from 0 to bunchCnt - 1.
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

                // The stream restarts at the beginning of bunchSend for every chunk, so each
                // encode overwrites the previous chunk after it has been copied to the native
                // buffer.
                bunchSendstream.Start(bunchSend, BunchQueue.BUNCHSIZE + 256);
                msg.Encode(bunchSendstream);
                int sendLen = bunchSendstream.DataLen();
                Marshal.Copy(bunchSend, 0, sendBufferPtr, sendLen);
                easyp2sp.SendPackageToUserX(LocalUID, host.peerID, sendBufferPtr, sendLen, reliable, 0, 1);

                // The message can be reset as soon as it is sent, because its bytes have already
                // been copied into the native buffer.
                Message.ResetMessage(msg);

                index++;
            }
        }

        public void OnDestroy()
        {
            isReady = false;
            SimpleSingleton<EventManager>.GetInstance().RemoveEvent(EEvent.EAddPeer, OnAddPeer);
            SimpleSingleton<EventManager>.GetInstance().RemoveEvent(EEvent.ERemovePeer, OnRemovePeer);
            Clean();
        }

        private void Clean()
        {
            if (msgCallBack != null)
            {
                // While this lock is held, OnUserRequestNotify cannot accept a request; isReady is
                // cleared inside the lock, after the module is cleaned up.
                lock (msgCallBack)
                {
                    easyp2sp.UnRegisterNetworkingCallback(msgCallBack, 1);
                    easyp2sp.ModuleCleanup();
                    isReady = false;
                }
            }
        }

        public void DoInit()
        {
            // Log and config paths sit under persistentDataPath with backslash separators, and the
            // whole env object is serialized to JSON for SetEnvironment.
            env_.log_folder = Application.persistentDataPath + "\\p2sp_log";
            env_.log_level = 3;
            env_.config_folder = Application.persistentDataPath + "\\relay_config";
            string dst = JsonUtility.ToJson(env_);
            easyp2sp.GetMasterUserId();

            easyp2sp.SetEnvironment(dst, dst.Length);
            // The callback is registered before ModuleInit starts the module.
            easyp2sp.RegisterNetworkingCallback(msgCallBack, 1);
            var info = new UserInfo();
            info.game_id = p2spGameId;
            info.user_id = SimpleSingleton<LobbySystem>.Instance.LocalUID();

            var retCode = easyp2sp.ModuleInit(easyp2sp.SCOPE_ID_GAME_CONSOLE, info);
            // On failure isReady stays false and sends become no-ops; the next StartServer or
            // JoinGame tries again through Restart.
            if (retCode != 0)
            {
                Logger.LogError("init p2sp network error");
                return;
            }

            isReady = true;
        }

        public override void StartServer(OnStartHostDelegate callback)
        {
            Application.runInBackground = true;
            // Repeated calls while the server is started do nothing and do not invoke the
            // callback.
            if (!serverStarted)
            {
                if (!isReady)
                {
                    Restart();
                }
                serverStarted = true;
                // A null error reports success to the caller.
                callback(null);
            }
        }

        public override void StopServer()
        {
            serverStarted = false;
            Clear();
        }

        public override void JoinGame(ulong peerID, OnJoinGameDelegate callback)
        {
            Application.runInBackground = true;
            if (!isReady)
            {
                Restart();
            }
            // Sessions with earlier peers are closed before the host is added. The direct Add
            // bypasses AddPeer, so no OnNewConnection is raised here, and a later EAddPeer for the
            // same id is ignored.
            Clear();
            AvailablePeerList.Add(peerID);
            callback(peerID, null);
        }

        public void Clear()
        {
            for (int i = 0; i < AvailablePeerList.Count; i++)
            {
                // Sessions are closed only while the module is up; the list is emptied either way,
                // and no OnDisconnected is raised.
                if (isReady)
                {
                    easyp2sp.CloseUserSessionX(SimpleSingleton<LobbySystem>.Instance.LocalUID(), AvailablePeerList[i], 1);
                }
            }
            AvailablePeerList.Clear();
        }

        public override void LeaveGame()
        {
            Clear();
        }

        public override void CloseConnection(NetHost host)
        {
            // Unknown peers are ignored; unlike OnRemovePeer, removing a peer here does not notify
            // GameNetWorkSystem.
            if (AvailablePeerList.Contains(host.peerID))
            {
                if (isReady)
                {
                    easyp2sp.CloseUserSessionX(SimpleSingleton<LobbySystem>.Instance.LocalUID(), host.peerID, 1);
                }
                AvailablePeerList.Remove(host.peerID);
            }
        }

        public void Update()
        {
            // Queued messages are dispatched before exception events, so messages handled in this
            // call reach GameNetWorkSystem before their peer is removed.
            ProcReadNetPkg();
            ProcOtherNetEv();
            SimpleSingleton<SnapShotMgr>.Instance.Update();
        }

        public void FixedUpdate()
        {
            // Running the same pump in FixedUpdate also processes network traffic on physics
            // steps.
            ProcReadNetPkg();
            ProcOtherNetEv();
            SimpleSingleton<SnapShotMgr>.Instance.Update();
        }

        void ProcReadNetPkg()
        {
            // Whole queues are moved under the lock, so the callback thread waits only for the
            // transfer and not for message handling.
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

            // Both loops share one budget of about 3.3 ms measured from st. Reliable events go
            // first, and the check runs before each event, so one slow handler can overrun the
            // budget.
            float st = Time.realtimeSinceStartup;

            float passtm = st;
            while (RelaibleProc.Count > 0 && (passtm < st + 0.0033333334f))
            {
                NetWorkEvent proc = RelaibleProc.Dequeue();

                HandleReadEv(proc);
                passtm = Time.realtimeSinceStartup;
            }

            // Unreliable events get only the time left after reliable ones; if reliable processing
            // used the whole budget, none are handled in this call.
            while (UnRelaibleProc.Count > 0 && (passtm < st + 0.0033333334f))
            {
                NetWorkEvent proc = UnRelaibleProc.Dequeue();

                HandleReadEv(proc);
                passtm = Time.realtimeSinceStartup;
            }

            // Unhandled unreliable events are released oldest first until three remain, while
            // reliable leftovers all wait for the next call.
            while (UnRelaibleProc.Count > 3)
            {
                Message.ResetMessage(UnRelaibleProc.Dequeue().data);
            }
        }

        void HandleReadEv(NetWorkEvent ev)
        {
            Message msg = ev.data;
            // Messages for another room are dropped but still reset, so every dequeued event
            // releases its message.
            if (msg.head.RoomID == GameState.RoomID)
            {
                GameNetWorkSystem.RecvMessage((ulong)ev.arg1, msg);
            }
            Message.ResetMessage(msg);
        }

        public void ProcOtherNetEv()
        {
            // Events are copied out under the lock and handled after it is released.
            evList.Clear();
            lock (networkEv)
            {
                while (networkEv.Count > 0)
                {
                    NetWorkEvent cur = networkEv.Dequeue();
                    evList.Add(cur);
                }
            }
            for (int i = 0; i < evList.Count; i++)
            {
                // Every entry is treated as a connection exception for the peer in arg1.
                ulong peerId = (ulong)evList[i].arg1;
                Logger.LogError("p2sp networking exception, peer " + peerId);
                // The session is closed only for a peer that is still listed and only while the
                // module is up.
                if (isReady && AvailablePeerList.Contains(peerId))
                {
                    easyp2sp.CloseUserSessionX(SimpleSingleton<LobbySystem>.Instance.LocalUID(), peerId, 1);
                }
                // OnRemovePeer then drops the peer and raises OnDisconnected, but only if the peer
                // was still listed.
                OnRemovePeer(peerId);
            }
        }
    }
}
