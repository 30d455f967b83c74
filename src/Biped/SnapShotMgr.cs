/*
 * Moves world snapshots between the game thread, a worker thread and a server send thread, and
 * pools reusable SnapShot objects. On the server, SvrSendSS queues a captured shot.
 * SvrSendSSThread turns frame 0 into a full reliable message and later frames into a delta, built
 * against the history entry for the client's base frame or against the frame-0 default. On the
 * client, the message handlers push received shots; the worker rebuilds full snapshots from deltas
 * and passes them through a ring buffer, which Tick drains into SnapShotBuffer for interpolation
 * and acks. Init creates the threads, the default shot and the message objects, and loads the cap
 * data that Reset and both threads read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Threading;

namespace Biped
{
    /// <summary>
    /// Queue lengths sampled by UpdateStat; cliRecvQ is not written here.
    /// </summary>
    public class SnapStat
    {
        public int svrSendQ;
        public int svrPushQ;
        public int cliPushQ;
        public int cliRecvQ;
        public int idleQ;
        public int waitRecyleQ;
    }
    [GameMessageSink]
    public class SnapShotMgr : SimpleSingleton<SnapShotMgr>
    {

        [SerializeField] StatusCapData StatusCapData;

        public int[] statusCap = new int[(int)StatusType.Max];
        /// <summary>
        /// Full snapshots rebuilt per frame, stored at slot svrframe % mSize; a slot is reused
        /// every 256 frames.
        /// </summary>
        private SnapShot[] snapHistory = new SnapShot[mSize];
        /// <summary>
        /// On the server, the raw captured shot for the same slot as snapHistory.
        /// </summary>
        private SnapShot[] snapHistorySend = new SnapShot[mSize];
        /// <summary>
        /// Static, so it is set before the instance arrays above are sized from it.
        /// </summary>
        public static readonly int mSize = 64 * 4;

        public bool isRuning = true;
        static public SnapStat stat = new SnapStat();


        Thread worker;
        private List<SnapShot> curALL = new List<SnapShot>();
        public int[] componentCap = new int[(int)EntityComponentType.ECT_COUNT];

        private Queue<SnapShot> svrPushQueue = new Queue<SnapShot>();
        private MessageEncoder encoder = new MessageEncoder();
        public static Queue<SnapShot> svrSendSSQueue = new Queue<SnapShot>();

        private Queue<SvrSnapSend> svrSendQueue = new Queue<SvrSnapSend>();
        private List<byte[]> pool_back = new List<byte[]>();
        private List<SvrSnapSend> svrSendIng = new List<SvrSnapSend>();
        public static readonly int idlePrev = 16;
        public static readonly int workerIdleSleepMs = 5;

        static public Queue<SnapShot> clientPushQueue = new Queue<SnapShot>();

        static uint SIZE_BUFFER = 32;
        /// <summary>
        /// Hands rebuilt snapshots from the worker thread to the game thread, 32 at most; a failed
        /// Write pools the shot.
        /// </summary>
        private RingBuffer<SnapShot> clientRecvQueue = new RingBuffer<SnapShot>(SIZE_BUFFER);
        public SnapShotBuffer buffer = new SnapShotBuffer((int)SIZE_BUFFER);

        float lastStat = 0;

        static int recentRecv = 0;

        /// <summary>
        /// The frame-0 full snapshot; deltas whose base is 0 or cannot be found are built or
        /// rebuilt against it.
        /// </summary>
        SnapShot default_;

        int index;
        int _countSnapsots;
        SnapShot _svrSendPrev;

        private List<SnapShot> waitRecyle = new List<SnapShot>();
        private List<SnapShot> frameRecyle = new List<SnapShot>();
        public Queue<SnapShot> IdleResouce = new Queue<SnapShot>();


        FullStateMessage fullMsg;
        DeltaStateMessage deltaMsg;

        /// <summary>
        /// Also fills the idle pool with 500 preallocated shots, then calls Reset so their status
        /// capacity matches the loaded caps.
        /// </summary>
        public override void Init()
        {
            for (int i = 0; i < mSize; ++i)
            {
                snapHistory[i] = null;
            }
            default_ = new SnapShot();

            fullMsg = new FullStateMessage();
            deltaMsg = new DeltaStateMessage();


            worker = new Thread(Worker);
            worker.IsBackground = true;
            worker.Start();
            svrSendWorker = new Thread(SvrSendSSThread);
            svrSendWorker.IsBackground = true;
            svrSendWorker.Start();



            {
                List<SnapShot> tl = new List<SnapShot>();
                this.StatusCapData = Resources.Load<StatusCapData>("StatusCapData");

                // 500 matches the PoolBack limit, so returning all of these fills the pool
                // exactly.
                for (int i = 0; i < 500; ++i)
                {
                    tl.Add(this.Alloc());
                }

                for (int i = 0; i < 500; ++i)
                {
                    this.PoolBack(tl[i]);
                }

                tl.Clear();
            }

            Reset();
        }
        /// <summary>
        /// Pools every history entry, then grows each idle shot to the current status caps.
        /// ClientJob calls this after CalcCap raises the caps for a new full snapshot.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < SnapShotMgr.mSize; ++i)
            {
                if (snapHistory[i] != null)
                {
                    PoolBack(snapHistory[i]);
                    snapHistory[i] = null;
                }
            }
            lock (IdleResouce)
            {
                foreach (var snap in IdleResouce)
                {
                    snap.EnsureCap(this.StatusCapData.StatusCap);
                }
            }
        }

        /// <summary>
        /// Runs until Stop. Each pass first moves shots handed to Recyle into the idle pool. The
        /// server branch then only sleeps, because sending runs on the other thread. The client
        /// branch rebuilds all pushed shots. Otherwise every queue, both histories and the ring
        /// buffer are emptied back into the pool.
        /// </summary>
        void Worker()
        {
            while (isRuning)
            {
                DoFrameRecyle();

                if (Game.isServer)
                {
                    Thread.Sleep(1000);
                }
                else if (Game.isClient)
                {
                    while(ClientJob());
                    // ClientJob returns false only once the push queue is empty, so the loop above
                    // drains it before this 5 ms pause.
                    Thread.Sleep(workerIdleSleepMs);
                }
                else
                {
                    //to idle cache
                    lock (clientPushQueue)
                    {
                        while (clientPushQueue.Count > 0)
                        {
                            SnapShot snapShot = clientPushQueue.Dequeue();
                            PoolBack(snapShot);
                        }
                    }

                    lock (svrPushQueue)
                    {
                        while (svrPushQueue.Count > 0)
                        {
                            SnapShot snapShot = svrPushQueue.Dequeue();
                            PoolBack(snapShot);
                        }
                    }

                    lock (svrSendSSQueue)
                    {
                        while (svrSendSSQueue.Count > 0)
                        {
                            SnapShot snapShot = svrSendSSQueue.Dequeue();
                            PoolBack(snapShot);
                        }
                    }
                    // Both history arrays are cleared so a later session does not build or rebuild
                    // deltas against frames from this one.
                    for (int i = 0; i < snapHistory.Length; ++i)
                    {
                        if (snapHistory[i] != null)
                        {
                            PoolBack(snapHistory[i]);
                        }
                        if (snapHistorySend[i] != null)
                        {
                            PoolBack(snapHistorySend[i]);
                        }

                        snapHistory[i] = null;
                        snapHistorySend[i] = null;
                    }
                    SnapShot item;
                    while(clientRecvQueue.Read(out item))
                    {
                        PoolBack(item);
                    }
                    buffer.Clear();
                    Thread.Sleep(workerIdleSleepMs);
                }
            }

        }

        /// <summary>
        /// Both threads test this flag; the send thread also rechecks it after each 2 ms wait, so
        /// it exits even with nothing queued.
        /// </summary>
        public void Stop()
        {
            isRuning = false;
        }

        public void UpdateStat()
        {
            // Samples at most once per 1 unit of curRealTime, taking each queue's own lock for its
            // count.
            if (lastStat+1 < Timestamp.curRealTime)
            {
                lastStat = Timestamp.curRealTime;
                lock (svrPushQueue)
                    stat.svrPushQ = svrPushQueue.Count;
                lock (svrSendQueue)
                    stat.svrSendQ = svrSendQueue.Count;
                lock (clientPushQueue)
                    stat.cliPushQ = clientPushQueue.Count;
                lock(waitRecyle)
                    stat.waitRecyleQ = waitRecyle.Count;
                lock(IdleResouce)
                    stat.idleQ = IdleResouce.Count;
            }
        }


        Thread svrSendWorker;

        /// <summary>
        /// Consumer for svrSendSSQueue. Each dequeued shot is encoded and sent, then its data
        /// buffer is returned to the network pool.
        /// </summary>
        public void SvrSendSSThread()
        {
            while (isRuning)
            {
                //wait
                SnapShot ss;
                lock (svrSendSSQueue)
                {
                    while (svrSendSSQueue.Count == 0)
                    {
                        // The 2 ms timeout lets a stopped manager end the thread even when no
                        // Pulse arrives.
                        Monitor.Wait(svrSendSSQueue, 2);

                        if (isRuning == false)
                            return;
                    }
                    ss = svrSendSSQueue.Dequeue();
                }

                SnapShot prev = null;
                SnapShot newss = null;
                SvrSnapSend send;

                // Frame 0 is a full capture: it replaces default_, raises the status caps to fit
                // it, and is sent reliably as a full state.
                if (ss.svrframe == 0)
                {
                    if (default_ != null)
                        PoolBack(default_);

                    ss.CalcCap(ref this.StatusCapData.StatusCap);
                    default_ = ss;

                    fullMsg.head.RoomID = GameState.RoomID;
                    fullMsg.shot = default_;
                    byte[] buf = GameNetWorkSystem.AllocBuffer();
                    send = new SvrSnapSend
                    {
                        data = buf,
                        dataLen = encoder.EncodeMessage(fullMsg, ref buf),
                        Reliable = true,
                        frame = 0
                    };
                }
                else
                {
                    // Slot of the previous frame: svrframe 300 gives 299 % 256 = 43. Max clamps a
                    // negative remainder to slot 0.
                    int calc_pre = Mathf.Max(0, (ss.svrframe - 1) % mSize);
                    prev = snapHistory[calc_pre];
                    // With no previous full state, ss is used as its own base, so newss starts as
                    // a copy of ss.
                    if (prev == null)
                        prev = ss;


                    // The captured shot may hold only recent changes, so the full state is the
                    // previous full state with ss applied on top.
                    newss = Alloc();
                    newss.CopyFrom(prev);
                    newss.ApplyChange(ss);

                    // The slot's old entries, 256 frames older, are pooled before being replaced.
                    int calc = ss.svrframe % mSize;
                    if (snapHistory[calc] != null)
                        PoolBack(snapHistory[calc]);
                    if (snapHistorySend[calc] != null)
                        PoolBack(snapHistorySend[calc]);

                    snapHistory[calc] = newss;
                    snapHistorySend[calc] = ss;

                    deltaMsg.head.RoomID = GameState.RoomID;
                    deltaMsg.shot.Reset();
                    int calcbase = newss.baseframe % mSize;
                    // The frame check is needed because a slot can hold a frame 256 apart. For
                    // example, baseframe 10 with the slot holding frame 266 falls back to
                    // default_. baseframe is then set to 0 so the client rebuilds against its own
                    // default.
                    if (snapHistory[calcbase] != null && snapHistory[calcbase].svrframe == newss.baseframe)
                    {
                        SnapShot.DeltaSnapShot(snapHistory[calcbase], newss, ref deltaMsg.shot);
                    }
                    else
                    {
                        newss.baseframe = 0;
                        SnapShot.DeltaSnapShot(default_, newss, ref deltaMsg.shot);
                    }
                    byte[] buf = GameNetWorkSystem.AllocBuffer();

                    GameNetWorkSystem.stat_.NextSeq(out deltaMsg.head.sendSeq,out deltaMsg.head.ackSeq, Timestamp.curRealTime);

                    send = new SvrSnapSend
                    {
                        data = buf,
                        dataLen = encoder.EncodeMessage(deltaMsg, ref buf),
                        Reliable = false
                        ,
                        seq = deltaMsg.head.sendSeq,
                        ackSeq = deltaMsg.head.ackSeq,
                        frame = newss.svrframe
                    };
                }
                GameNetWorkSystem.SvrAsyncSendMessage(send);
                GameNetWorkSystem.PoolBackBuffer(send.data);
            }
        }
        /// <summary>
        /// The GameIdx stamp lets the client drop shots from another game; Pulse wakes the send
        /// thread if it is waiting.
        /// </summary>
        public void SvrSendSS(SnapShot snap)
        {
            snap.GameIdx = GameState.GameIdx;
            lock (svrSendSSQueue)
            {
                int ccc = svrSendSSQueue.Count;
                svrSendSSQueue.Enqueue(snap);

                Monitor.Pulse(svrSendSSQueue);
            }
        }

        /// <summary>
        /// While no level logic runs, rebuilt shots are discarded rather than left in the ring
        /// buffer.
        /// </summary>
        public void Update()
        {
            if (Level.CurLevel == null || Level.CurLevel.LogicIsRunning == false)
            {
                ClientRecvLoop();
            }
            UpdateStat();
        }

        public void Tick()
        {
            if (Level.CurLevel != null && Level.CurLevel.LogicIsRunning)
            {
                ClientRecv();
            }
        }

        /// <summary>
        /// Keeps at most 25 pending shots; the 26th push pools the oldest.
        /// </summary>
        public void ClientPush(SnapShot snap)
        {
            lock (clientPushQueue)
            {
                clientPushQueue.Enqueue(snap);
                if (clientPushQueue.Count > 25)
                {
                    SnapShot pv = clientPushQueue.Dequeue();
                    PoolBack(pv);
                }

                Monitor.Pulse(clientPushQueue);
            }
        }
        /// <summary>
        /// Takes one pushed shot off the queue, returning false if there was none. A full shot
        /// becomes the new default_. A delta is rebuilt into a full snapshot that is stored in
        /// history and written to clientRecvQueue.
        /// </summary>
        bool ClientJob()
        {
            SnapShot snapPire = null;
            {
                lock (clientPushQueue)
                {
                    if (clientPushQueue.Count == 0)
                        return false;

                    snapPire = clientPushQueue.Dequeue();
                }

            }
            if (snapPire != null)
            {
                float recvTime = snapPire.recvTime;
                SnapShot snap_ = null;
                if (snapPire.svrframe == 0)
                {
                    PoolBack(default_);
                    snapPire.CalcCap(ref this.StatusCapData.StatusCap);
                    Reset();
                    default_ = snapPire;
                }
                else
                {
                    // A delta with a positive base is rebuilt only when that slot holds exactly
                    // the base frame; otherwise snap_ stays null and the shot is dropped.
                    if (snapPire.baseframe > 0)
                    {
                        int idx = snapPire.baseframe % mSize;
                        if (snapHistory[idx] != null && snapHistory[idx].svrframe == snapPire.baseframe)
                        {
                            snap_ = Alloc();
                            SnapShot.ReDeltaSnapShot(snapHistory[idx], snapPire, ref snap_);
                        }
                    }
                    else
                    {
                        // Base 0 means the server built the delta against its default, so it is
                        // rebuilt against default_.
                        snap_ = Alloc();
                        SnapShot.ReDeltaSnapShot(default_, snapPire, ref snap_);
                    }
                    PoolBack(snapPire);
                    if (snap_ != null)
                    {
                        // History keeps its own copy, because snap_ itself goes to the ring buffer
                        // and is pooled by its consumer.
                        int idx = snap_.svrframe % mSize;
                        if (snapHistory[idx] == null)
                            snapHistory[idx] = Alloc();

                        snapHistory[idx].CopyFrom(snap_);
                    }
                }
                // A full snapshot leaves snap_ null, so only rebuilt delta frames reach
                // clientRecvQueue.
                if (snap_ != null)
                {
                    index += 1;
                    if (!clientRecvQueue.Write(snap_))
                    {
                        PoolBack(snap_);
                    }
                }
            }


            return true;
        }

        /// <summary>
        /// The server takes ackFrame as the base for its next delta to this client. Only acks of
        /// frame 1 or lower are sent reliably, which includes the ack of 1 sent after a full
        /// snapshot.
        /// </summary>
        public static void DoAckSnapShot(int frame)
        {
            SnapAckMessage ack = Message.CreateMessage(NetMsgId.SnapAck, true) as SnapAckMessage;
            ack.ackFrame = frame; 
            ack.localFrame = TimeCounter.TickID;
            ack.head.msgReliable = frame <= 1;
            GameNetWorkSystem.SendMessage(ack);
        }

        void ClientRecvLoop()
        {
            SnapShot ss;
            while (clientRecvQueue.Read(out ss))
            {
                PoolBack(ss);
            }
            buffer.Clear();
        }
        /// <summary>
        /// Runs only in the GameClient state. A shot from another GameIdx clears the buffer. An ack
        /// is sent when MaxTick advances. Next returns a negative value for nothing to apply, 0 for
        /// one shot, and 1 for a pair with a blend factor.
        /// </summary>
        void ClientRecv()
        {
            if (GameState.CurState() == EGameState.GameClient)
            {
                SnapShot ss;
                int prevFrame = buffer.MaxTick;
                while (clientRecvQueue.Read(out ss))
                {
                    if (ss.GameIdx == GameState.GameIdx)
                        buffer.Recv(ss);
                    else
                        buffer.Clear();
                }
                if (buffer.MaxTick > prevFrame)
                {
                    DoAckSnapShot(buffer.MaxTick);
                }

                SnapShot begin;
                SnapShot end;
                float mix;
                int ret = buffer.Next(out begin, out end, out mix);
                if (ret < 0)
                    return;
                if (ECS.IsCurrentNull)
                    return;
                if (ret == 0)
                    SnapShotSystem.ProcSnapShot(begin);
                else if (ret == 1)
                    SnapShotSystem.ProcSnapShot(begin, end, mix);

            }
        }

        /// <summary>
        /// Swaps a pooled shot into the message so the received shot can be handed to the push
        /// queue while the message keeps a shot of its own.
        /// </summary>
        [GameMessageHandler(NetMsgId.FullState)]
        public static void FullSnapShot(NetHost svr_, Message message)
        {

            FullStateMessage ss = message as FullStateMessage;
            if (ss.shot.GameIdx == GameState.GameIdx)
            {
                var freshShot = SimpleSingleton<SnapShotMgr>.Instance.Alloc();
                var receivedShot = ss.shot;
                ss.shot = freshShot;
                SimpleSingleton<SnapShotMgr>.Instance.ClientPush(receivedShot);

                recentRecv = 0;
                DoAckSnapShot(1);
				SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELevelSnapInit, null);
				Logger.LogInfo("recv full snapshot init", null);
            }
            else
            {
                Logger.LogError("recv full snapshot init no match idx", null);
            }

        }
        
        /// <summary>
        /// Drops deltas more than 25 ticks behind the local tick: TickID 130 with svrframe 100
        /// gives 30 and is dropped. Accepted shots carry the message receive time and follow the
        /// same swap as FullSnapShot.
        /// </summary>
        public static void RecvDeltaSnapShot(Message message)
        {
            DeltaStateMessage ss = message as DeltaStateMessage;

            if ((TimeCounter.TickID - ss.shot.svrframe) > 25)
            {
                UnityEngine.Debug.Log(string.Format("qwe remove ss deltaTick:{0}",(TimeCounter.TickID - ss.shot.svrframe)));
                return;
            }
            if (ss.shot.GameIdx == GameState.GameIdx)
            {
                var freshShot = SimpleSingleton<SnapShotMgr>.Instance.Alloc();
                var receivedShot = ss.shot;
                receivedShot.recvTime = message.recvTime;
                ss.shot = freshShot;
                SimpleSingleton<SnapShotMgr>.Instance.ClientPush(receivedShot);
            }
        }
        /// <summary>
        /// Takes a shot from the idle pool under its lock, or allocates a new one when the pool is
        /// empty.
        /// </summary>
        public SnapShot Alloc()
        {
            SnapShot ret = null;
            lock (IdleResouce)
            {
                if (IdleResouce.Count > 0)
                    ret = IdleResouce.Dequeue();
            }
            if (ret == null)
                return new SnapShot();
            else
                return ret;
        }
        /// <summary>
        /// Resets the shot and keeps it only while the pool holds fewer than 500; past that it is
        /// left to the garbage collector.
        /// </summary>
        public void PoolBack(SnapShot snap)
        {
            snap.Reset();

            if (IdleResouce.Count < 500)
            {
                lock (IdleResouce)
                    IdleResouce.Enqueue(snap);
            }
        }
        /// <summary>
        /// Defers pooling: the worker thread resets and pools these shots at the start of its next
        /// pass.
        /// </summary>
        public void Recyle(SnapShot snap)
        {
            lock (waitRecyle)
            {
                waitRecyle.Add(snap);
            }
        }

        /// <summary>
        /// Copies the pending list under its lock and resets the shots outside it, so the
        /// waitRecyle lock is held only for the copy.
        /// </summary>
        void DoFrameRecyle()
        {
            frameRecyle.Clear();
            lock (waitRecyle)
            {
                for(int i = 0; i < waitRecyle.Count; ++i)
                {
                    frameRecyle.Add(waitRecyle[i]);
                }

                waitRecyle.Clear();
            }
            for(int i = 0; i < frameRecyle.Count; ++i)
            {
                frameRecyle[i].Reset();
            }

            lock (IdleResouce)
            {
                for (int i = 0; i < frameRecyle.Count; ++i)
                {
                    IdleResouce.Enqueue(frameRecyle[i]);
                }
            }
            frameRecyle.Clear();
        }

    }

    /// <summary>
    /// OnValidate keeps StatusCap at exactly StatusType.Max entries, replacing a mismatched array
    /// with zeros.
    /// </summary>
    [CreateAssetMenu(fileName = "StatusCapData", menuName = "Biped/StatusCapData", order = 1)]
    public class StatusCapData : ScriptableObject
    {
        [SerializeField]
        public int[] StatusCap;

        void OnValidate()
        {
            if (this.StatusCap == null || this.StatusCap.Length != (int)StatusType.Max)
            {
                this.StatusCap = new int[(int)StatusType.Max];
            }
        }
    }
}
