/*
 * Connects this game to remote peers and routes game messages between them. Once the lobby reports
 * a login, Update starts a Photon transport and a keep-alive callback every 0.5 seconds. Init
 * finds static handler methods on marked classes and maps message IDs to them; RecvMessage calls
 * the matching handler with the sending NetHost. Peers live either in svr_, the host this process
 * joined, or in clients, the peers connected to it. Sends encode into one shared buffer and use
 * the reliable or unreliable channel. Keep-alive timeouts call OnDisconnected, which closes the
 * connection, raises events and recycles indexes.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Steamworks;
using Biped.Lobby.SteamLobby;
using Biped.Multiplayer.Photon;

namespace Biped
{
public class ConnectTask
{
    public object server;
    public object client;
}

[GameMessageSink] // means it is a type that hold methods with this tag
public class GameNetWorkSystem : MonoSingleton<GameNetWorkSystem>
{
    /// <summary>
    /// Host this process joined through JoinGame. It is null when this process is hosting or
    /// unconnected, and SendMessage(Message) does nothing then.
    /// </summary>
    public static NetHost svr_ { get; private set; }
    static ConfigVar limitVar;
    private static NetTransport netTransport;
    /// <summary>
    /// Timed-out peers are gathered here and disconnected after both loops, because OnDisconnected
    /// removes entries from clients.
    /// </summary>
    List<ulong> disconnect = new List<ulong>();
    public static string region = string.Empty;
    /// <summary>
    /// Set to 2 when the Photon transport starts; SteamJoinRoomTask compares it with a lobby's
    /// "P2P" value.
    /// </summary>
    public static int curP2PType = 0;

    /// <summary>
    /// Last game state seen by KeepAlive, used to detect state changes.
    /// </summary>
    private static EGameState prevState = EGameState.Idle;

    /// <summary>
    /// Seconds spent logged out, counted in the 0.5-second steps of KeepAlive.
    /// </summary>
    public static float SteamLogoutTime = 0f;

    public void Update()
    {
        // Polls every frame until a transport exists, so StartNetWork runs only once per
        // transport.
        if (netTransport == null)
        {
            if (LobbySystem.Instance.IsLoggedIn())
            {
                StartNetWork();
            }
        }
    }

    public void StartNetWork()
    {
        try
        {
            // The region is the Steam IP country when Steam runs. If Steam is not running or the
            // Steam call throws, it becomes "not_steam".
            region = SteamAPI.IsSteamRunning() ? SteamUtils.GetIPCountry() : "not_steam";
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
            region = "not_steam";
        }
        Debug.Log("GameNetworkSystem :: StartNetWork() :: Region is " + region + ".");
        netTransport = gameObject.AddComponent<PhotonTransport>();
        curP2PType = 2;

        netTransport.Init();
        // The 0.5-second interval matches the 0.5 added to SteamLogoutTime on each KeepAlive call.
        Timer.Instance.AddTimer(KeepAlive, 0.5f, -1);
    }

    public override void Init()
    {
        base.Init();

        // Clearing first lets Init run again without duplicate-key errors. Two handlers with the
        // same MsgID still make Add throw.
        handlerMap.Clear();
        ClassEnumerator ce = new ClassEnumerator(typeof(GameMessageSinkAttribute), null, typeof(GameNetWorkSystem).Assembly);
        foreach (Type t in ce.results)
        {
            MethodInfo[] methods = t.GetMethods();
            for (int i = 0; methods != null && i < methods.Length; i++)
            {
                MethodInfo method = methods[i];
                // Only static methods qualify, because the delegate is created without a target
                // object.
                if (!method.IsStatic) continue;
                object[] attrs = method.GetCustomAttributes(typeof(GameMessageHandlerAttribute), true);
                if(attrs == null || attrs.Length ==0) continue;
                GameMessageHandlerAttribute caAt = attrs[0] as GameMessageHandlerAttribute;
                /// OnKeepAlive(NetHost from, Message msg)
                GameMessageDelete handler = (GameMessageDelete)Delegate.CreateDelegate(typeof(GameMessageDelete), method);
                handlerMap.Add(caAt.MsgID, handler);
            }
        }
    }

    #region 网络质量指标
    /// <summary>
    /// Returns 0 when AvgRTT &lt; 0.1 and Lost &lt; 5, 1 when AvgRTT &lt; 0.15 and Lost &lt; 10,
    /// and 2 otherwise. For example, AvgRTT 0.12 with Lost 3 gives 1.
    /// </summary>
    public static int GetNetStatus()
    {
        if (stat_.AvgRTT < 0.1 && stat_.Lost < 5)
        {
            return 0;
        }
        else if (stat_.AvgRTT < 0.15 && stat_.Lost < 10)
        {
            return 1;
        }
        else
        {
            return 2;
        }
    }
    #endregion

    /// <summary>
    /// Returns 240 while loading. In GameSvr it returns 10 once the host's ackFrame reaches 5, and
    /// 240 before that. In LobbyConnect it returns 30, and in any other state 10.
    /// </summary>
    private float GetKeepAliveTimeOut(NetHost host)
    {
        if(Game.isLoading)
        {
            return 240;
        }
        if (GameState.CurState() == EGameState.GameSvr)
        {
            // 缓冲5帧
            if (host.ackFrame >= 5)
            {
                return 10;
            }
            return 240;
        }
        else if(GameState.CurState() == EGameState.LobbyConnect)
        {
            return 30.0f;
        }
        return 10.0f;
    }

    private float TimeSinceLastKeepAlive(NetHost host)
    {
        return Timestamp.curRealTime - host.KeepAlive;
    }

    /// <summary>
    /// With a timeout of 10, once 5 seconds pass since the last keep-alive from a peer, the next
    /// keep-alive to that peer is sent reliably.
    /// </summary>
    private float GetKeepAliveMustEnsure(NetHost host)
    {
        return GetKeepAliveTimeOut(host) / 2;
    }

	/// <summary>
	/// Resets every peer's last keep-alive time to now. Without this, a state change to a shorter
	/// timeout (for example 240 to 10) could disconnect peers at once.
	/// </summary>
	private void StateChange_RefreshKeepAlive()
    {
        if (svr_ != null)
        {
            svr_.KeepAlive = Timestamp.curRealTime;
        }
        for (int i = 0; i < clients.Count; ++i)
        {
            clients[i].KeepAlive = Timestamp.curRealTime;
        }
    }

    public void KeepAlive()
    {
        disconnect.Clear();

        if (!LobbySystem.Instance.IsLoggedIn())
        {
            GameNetWorkSystem.SteamLogoutTime += 0.5f;
            // Ten calls reach exactly 5.0, which is not above 5, so the logout event fires on the
            // eleventh call, at 5.5, and the counter restarts.
            if (GameNetWorkSystem.SteamLogoutTime > 5f)
            {
                SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ESteamLogout);
                GameNetWorkSystem.SteamLogoutTime = 0f;
            }
        }
        else
        {
            GameNetWorkSystem.SteamLogoutTime = 0f;
        }

        if (prevState != GameState.CurState())
        {
            prevState = GameState.CurState();
            StateChange_RefreshKeepAlive();
        }
        //svr send keep alive
        if (svr_ != null)
        {
            // A joined client checks only its host. It queues the host for disconnection on
            // timeout, and otherwise sends it a keep-alive.
            if (svr_.KeepAlive + GetKeepAliveTimeOut(svr_) < Timestamp.curRealTime)
            {
                Logger.LogInfo(string.Format("Svr disconnected from peer {0}: keep alive timed out.", svr_.peerID));
                disconnect.Add(svr_.peerID);
            }
            else
            {
                KeepAliveMessage msg = Message.CreateMessage(NetMsgId.KeepAlive) as KeepAliveMessage;
                msg.head.msgReliable = TimeSinceLastKeepAlive(svr_) > GetKeepAliveMustEnsure(svr_);
                SendMessage(msg);
            }
        }
        //client send keep alive
        else 
        {
            if(clients.Count > 0)
            {
                // One message object is reused for all clients, with its reliability flag reset
                // before each send. A timed-out client still receives this round's keep-alive
                // before it is disconnected below.
                KeepAliveMessage msg = Message.CreateMessage(NetMsgId.KeepAlive) as KeepAliveMessage;
                for (int i = 0; i < clients.Count; ++i)
                {
                    if (clients[i].KeepAlive + GetKeepAliveTimeOut(clients[i]) < Timestamp.curRealTime)
                    {
                        Logger.LogError("client disconnect keep alive timeout: " + clients[i].peerID);
                        disconnect.Add(clients[i].peerID);
                    }
                    msg.head.msgReliable = TimeSinceLastKeepAlive(clients[i]) > GetKeepAliveMustEnsure(clients[i]);
                    SendMessage(clients[i], msg);
                }
            }
           
        }
        for (int i = 0; i < disconnect.Count; ++i)
        {
            OnDisconnected(disconnect[i]);
        }
    }

    [GameMessageHandler(NetMsgId.KeepAlive)]
    public static void OnKeepAlive(NetHost from, Message msg)
    {
        // Any keep-alive refreshes the sender's timestamp; RecvMessage also refreshes it for every
        // handled message.
        from.KeepAlive = Timestamp.curRealTime;
		if(!ECS.IsCurrentNull && TimeCounter.LastTick > 120 && lastStatTime + 240.0 < Timestamp.curRealTime)
		{
			lastStatTime = Timestamp.curRealTime;
		}
        SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.EKeepAlive, null);
    }

    public void SendRecvCounter()
    {
        sendCounter.FrameComplete();
        recvCounter.FrameComplete();
    }

    public static NetHost OnNewConnection(ulong connection)
    {
        // Each new incoming connection becomes a NetHost appended to clients.
        NetHost productor = new NetHost(connection);
        clients.Add(productor);
        return productor;
    }

    /// <summary>
    /// Closes and removes the first client matching the peer, then checks svr_. A connection index
    /// of 0 counts as no match, so a host with connectIdx 0 raises no lost-connection event and is
    /// not recycled.
    /// </summary>
    public static void OnDisconnected(ulong peer, bool playerLeave = false)
    {
        int connIdx = 0;
        for (int i = 0; i < clients.Count; ++i)
        {
            if (netTransport.IsPeerConnection(peer, clients[i]))
            {
                connIdx = clients[i].connectIdx;
                netTransport.CloseConnection(clients[i]);
                clients.Remove(clients[i]);
                // Breaking right after Remove keeps the loop from running over the modified list.
                break;
            }
        }
        if (connIdx > 0)
        {
            Debug.Log("GameNetworkSystem :: OnDisconnected Client");
            LostConnectionParams lostcnnect;
            lostcnnect = new LostConnectionParams();
            lostcnnect.ConnectIdx = connIdx;
            lostcnnect.PlayerLeftGame = playerLeave;
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELostConnect, lostcnnect);
        }
        connIdx = 0;
        if (svr_ != null)
        {
            if (netTransport.IsPeerConnection(peer, svr_))
            {
                connIdx = svr_.connectIdx;
                netTransport.CloseConnection(svr_);
                svr_ = null;
            }
        }
        if (connIdx > 0)
        {
            Debug.Log("GameNetworkSystem :: OnDisconnected Server");
            //无所谓时序 主要是避免 双方通讯的时候其中一方已经回收了连接索引 而另一方还没有收到停止消息，而接受到了网络分包
            NetHost.idleIdx.Enqueue(connIdx);
        }
    }

    [GameMessageHandler(NetMsgId.Stop)]
    public static void OnStop(NetHost host, Message msg)
    {
        Logger.LogError("recv stop msg !!!");


        uint connIdx = 0;
        for (int i = 0; i < clients.Count; ++i)
        {
            if (clients[i] == host)
            {
                SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ERemovePeer, clients[i].peerID);
                break;
            }
        }
        if (svr_ != null)
        {
            if (svr_ == host)
            {
                Logger.LogInfo("recv svr net stop message idx:" + connIdx);
                SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ERemovePeer, svr_.peerID);
            }
        }
    }
    
    public static void StartServer(NetTransport.OnStartHostDelegate callback)
    {
        netTransport.StartServer(callback);
    }

    /// <summary>
    /// A hosting process broadcasts Stop to all clients. A joined client sends Stop to its host,
    /// leaves the game and drops svr_. In both cases the server is then stopped and the statistics
    /// are reset.
    /// </summary>
    public static void Stop()
    {
        if (netTransport != null)
        {
            StopMessage msg = Message.CreateMessage(NetMsgId.Stop) as StopMessage;
            
            if (clients.Count > 0)
            {
                BroadcastMessage(msg);
                //just clear your own connection host info
                //serverconn will cleared by onDisconnected msg.
                clients.Clear();
            }
            else 
            {
                if(svr_ != null)
                {
                    SendMessage(msg);
                    netTransport.LeaveGame();
                    svr_ = null;
                }
            }
            netTransport.StopServer();
            stat_.Reset();
        }
    }

    /// <summary>
    /// recevie net event updated by main thread
    /// </summary>
    public static void NetPrevTick()
    {
        // Checks the transport's concrete type in a fixed order, updates only the first match and
        // returns.
        if (netTransport)
        {
            var p2sp = netTransport as NetTransportP2SP;
            if (p2sp != null)
            {
                p2sp.Update();
                return;
            }
            SteamTransport steam = netTransport as SteamTransport;
            if (steam != null)
            {
                steam.Update();
                return;
            }
			var photonTransport = netTransport as PhotonTransport;
			if (photonTransport)
			{
				photonTransport.Update();
				return;
			}
            FakeTransport fake = netTransport as FakeTransport;
            if (fake != null)
            {
                fake.Update();
            }
        }
    }

    public static void JoinGame(ulong peerID, NetTransport.OnJoinGameDelegate joinCb_)
    {
        // svr_ is set before joining so that messages arriving from that peer can be matched to
        // it.
        svr_ = new NetHost(peerID);
        netTransport.JoinGame(peerID, joinCb_);
    }

    public static void RecvMessage(ulong fromId, Message message)
    {
        DebugInfoNotRepeat("ReciveMessage", message);
        Message copy = message;
        // Message IDs above 20 are dropped while no ECS is current.
        if ((int)copy.head.msgId > 20)
        {
            if (ECS.IsCurrentNull)
            {
                return;
            }
        }

        GameMessageDelete handler;
        // Messages with no registered handler, or from a peer that matches no client and not svr_,
        // are dropped. A matching peer's keep-alive time is refreshed before its handler runs.
        if (handlerMap.TryGetValue(copy.head.msgId, out handler))
        {
            for (int i = 0; i < clients.Count; ++i)
            {
                if (netTransport.IsPeerConnection(fromId, clients[i]))
                {
                    clients[i].KeepAlive = Timestamp.curRealTime;
                    handler(clients[i], copy);
                    break;
                }
            }
            if (svr_ != null)
            {
                if (netTransport.IsPeerConnection(fromId, svr_))
                {
                    svr_.KeepAlive = Timestamp.curRealTime;
                    handler(svr_, copy);
                }
            }
        }
    }

    /// <summary>
    /// Searches clients only, not svr_, and returns null when no client has that connection index.
    /// </summary>
    public static NetHost GetNetHostByIdx(int connIdx)
    {
        for (int i = 0; i < clients.Count; ++i)
        {
            if (clients[i].connectIdx == connIdx)
            {
                return clients[i];
            }
        }
        return null;
    }

    [System.NonSerialized]
    protected static WriteStream writeStream = new WriteStream();
    private static MessageEncoder encoder = new MessageEncoder();
    /// <summary>
    /// One 32 KB buffer is shared by every send: each message is encoded into it and passed to the
    /// transport before the next one is encoded.
    /// </summary>
    private static byte[] packSendBuffer = new byte[32 * 1024];
    public static NetStat stat_ = new NetStat();

    public static Queue<Message> ReliableQueue = new Queue<Message>();
    public static Queue<Message> UnReliableQueue = new Queue<Message>();
    private static int LastTick = 0;
    private static float lastStatTime = 0;

    public static void SendMessage(Message msg)
    {
        DebugInfoNotRepeat("SendMessage", msg);
        if (svr_ == null)
            return;
        if (msg.head.msgId == NetMsgId.Stop)
        {
            Logger.LogInfo("sendStopMessage");
        }
        // Only unreliable messages get sequence numbers from stat_, which tracks loss and
        // round-trip time on that channel.
        if (!msg.head.msgReliable)
        {
            stat_.NextSeq(out msg.head.sendSeq, out msg.head.ackSeq, Timestamp.curRealTime);
            stat_.OnSend(msg.head.sendSeq);
        }
        int curMsgLen = encoder.EncodeMessage(msg, ref packSendBuffer);
        sendCounter.ReportByte(curMsgLen);

        if (msg.head.msgReliable)
        {
            netTransport.SendReliable(svr_, packSendBuffer, curMsgLen);
        }
        else
        {
            netTransport.SendUnreliable(svr_, packSendBuffer, curMsgLen);
        }
    }


    /// <summary>
    /// Records the last message ID sent or received under each label, overwriting only when it
    /// changes; nothing is logged here.
    /// </summary>
    static void DebugInfoNotRepeat(string infoMsg, Message msg)
    {
        if (!debugInfoNotRepeat.ContainsKey(infoMsg) || debugInfoNotRepeat[infoMsg] != msg.head.msgId)
        {
            debugInfoNotRepeat[infoMsg] = msg.head.msgId;
        }
    }
    
    private static Dictionary<string, NetMsgId> debugInfoNotRepeat = new Dictionary<string, NetMsgId>();


    /// <summary>
    /// Unlike SendMessage(Message), this sends to the given host whether or not svr_ is set.
    /// </summary>
    public static int SendMessage(NetHost host, Message msg)
    {
        DebugInfoNotRepeat("SendMessage", msg);
        if (!msg.head.msgReliable)
        {
            stat_.NextSeq(out msg.head.sendSeq, out msg.head.ackSeq, Timestamp.curRealTime);
            stat_.OnSend(msg.head.sendSeq);
        }
        int curMsgLen = encoder.EncodeMessage(msg, ref packSendBuffer);
        sendCounter.ReportByte(curMsgLen);

        if (msg.head.msgReliable)
        {
            netTransport.SendReliable(host, packSendBuffer, curMsgLen);
        }
        else
        {
            netTransport.SendUnreliable(host, packSendBuffer, curMsgLen);
        }
        return writeStream.DataLen();
    }

    /// <summary>
    /// Sends a pre-encoded snapshot to clients[0] only. Its sequence number is already in
    /// send_.seq, so only OnSend is recorded.
    /// </summary>
    public static void SvrAsyncSendMessage(SvrSnapSend send_)
    {
        if (clients.Count > 0)
        {
            if (!send_.Reliable)
            {
                stat_.OnSend(send_.seq);
            }
            sendCounter.ReportByte(send_.dataLen);
            if (send_.Reliable)
            {
                netTransport.SendReliableSS(clients[0], send_.data, send_.dataLen, send_.frame);
            }
            else
            {
                netTransport.SendUnreliableSS(clients[0], send_.data, send_.dataLen, send_.frame);
            }
        }
    }

    /// <summary>
    /// Skips the client whose connectIdx equals expectedIdx, and, when inLevel is true, any client
    /// not in the level. For unreliable messages, each recipient gets its own sequence number,
    /// because the message is numbered and re-encoded inside the loop.
    /// </summary>
    public static void BroadcastMessage(Message msg, int expectedIdx = 0, bool inLevel = false)
    {
        DebugInfoNotRepeat("BroadCastMessage", msg);
        if (clients.Count > 0)
        {
            for (int i = 0; i < clients.Count; i++)
            {
                if (clients[i].connectIdx != expectedIdx)
                {
                    if (!inLevel || clients[i].inLevel)
                    {
                        if (!msg.head.msgReliable)
                        {
                            stat_.NextSeq(out msg.head.sendSeq, out msg.head.ackSeq, Timestamp.curRealTime);
                            stat_.OnSend(msg.head.sendSeq);
                        }
                        int curMsgLen = encoder.EncodeMessage(msg, ref packSendBuffer);
                        sendCounter.ReportByte(curMsgLen);

                        if (msg.head.msgReliable)
                        {
                            netTransport.SendReliable(clients[i], packSendBuffer, curMsgLen);
                        }
                        else
                        {
                            netTransport.SendUnreliable(clients[i], packSendBuffer, curMsgLen);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// buffer pool
    /// </summary>
	public static Queue<byte[]> poolBuffer = new Queue<byte[]>();
    /// <summary>
    /// Takes a pooled buffer under the lock, or allocates a new 32 KB buffer when the pool is
    /// empty.
    /// </summary>
    public static byte[] AllocBuffer()
    {
        byte[] buffer = null;
        lock (poolBuffer)
        {
            if (poolBuffer.Count > 0)
            {
                buffer = poolBuffer.Dequeue();
            }
        }
        if (buffer == null)
            buffer = new byte[32*1024];
        return buffer;
    }

    public static void PoolBackBuffer(byte[] buffer)
    {
        lock (poolBuffer)
        {
            poolBuffer.Enqueue(buffer);
        }
    }

    /// <summary>
    /// Returns all buffers under a single lock, then empties the caller's list so the same buffers
    /// are not returned twice.
    /// </summary>
    public static void BatchPoolBack(List<byte[]> bufferList)
    {
        if (bufferList.Count > 0)
        {
            lock (poolBuffer)
            {
                for (int i = 0; i < bufferList.Count; i++)
                {
                    poolBuffer.Enqueue(bufferList[i]);
                }
            }
            bufferList.Clear();
        }
    }


	/// <summary>
	/// Peers connected to this process while it hosts; keep-alive and broadcasts iterate this list.
	/// </summary>
	public static List<NetHost> clients = new List<NetHost>();

    /// <summary>
    /// Uses a dedicated comparer for the NetMsgId enum keys.
    /// </summary>
    private static Dictionary<NetMsgId,GameMessageDelete> handlerMap = new Dictionary<NetMsgId, GameMessageDelete>(new NetMsgIdEqualityCompare());

    public static BitRateCounter sendCounter = new BitRateCounter();
    public static BitRateCounter recvCounter = new BitRateCounter();
}


/// <summary>
/// Marks classes that Init scans for handlers; the mark is not inherited by subclasses.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class GameMessageSinkAttribute : System.Attribute
{
}

[AttributeUsage(AttributeTargets.Method, Inherited = true)]
public class GameMessageHandlerAttribute : System.Attribute
{
    /// <summary>
    /// Message ID the marked method handles. Init uses the first such attribute found on a method.
    /// </summary>
    public NetMsgId MsgID;
    public GameMessageHandlerAttribute(NetMsgId id)
    {
        MsgID = id;
    }
}
}
