/*
 * Runs the session flow as a static state machine. Init fills a map with one instance per
 * EGameState and enters Idle. ChangeState runs Leave on the current instance, swaps in the mapped
 * one and runs its Enter, so each subclass subscribes to events in Enter and unsubscribes in
 * Leave. Room data (owner, id, voice room, game index) lives in static fields that every state
 * reads and writes. The base class also holds host-side helpers that RoomSvrState wires to events,
 * and static network handlers for hello, ready and load-finish messages. Loads and leaves both
 * pass through GameLoading after LevelLoadingState's static target fields are filled.
 */
using System;
using System.Collections.Generic;
using Biped.Multiplayer.Photon;

namespace Biped
{
    [GameMessageSink]
    [LobbyMessageSink]
    public class GameState
    {
    	/// <summary>
    	/// Holds the instance whose Enter ran last; it stays null until Init runs, so Init must
    	/// come before any ChangeState, which calls Leave on it.
    	/// </summary>
    	protected static GameState cur_ = null;
        /// <summary>
        /// The base answer is Idle; the active state is read through CurState, which returns
        /// curState_.
        /// </summary>
        public virtual EGameState State() { return EGameState.Idle; }

        public static bool IsLocalRoom()
        {
            return curState_ == EGameState.LocalRoom;
        }

        protected virtual void Enter() { }
        protected virtual void Leave() { }

        /// <summary>
        /// Builds one shared instance per state (a repeat call replaces them all) and enters Idle
        /// directly rather than through ChangeState, so no Leave runs and curState_ keeps its
        /// initial Idle value.
        /// </summary>
        public static void Init()
        {
            stateMap_[EGameState.Idle] = new IdleState();
            stateMap_[EGameState.LocalRoom] = new LocalGameRoom();
            stateMap_[EGameState.LocalGame] = new LocalGameIn();
            stateMap_[EGameState.LobbyConnect] = new LobbyConnectState();
            stateMap_[EGameState.RoomSvr] = new RoomSvrState();
            stateMap_[EGameState.RoomClient] = new RoomClientState();
            stateMap_[EGameState.GameLoading] = new LevelLoadingState();
            stateMap_[EGameState.GameSvr] = new GameSvrState();
            stateMap_[EGameState.GameClient] = new GameClientState();

            cur_ = stateMap_[EGameState.Idle];
            cur_.Enter();
        }

        /// <summary>
        /// A request for the current state is ignored, so Enter never reruns for the same state.
        /// Leave runs while curState_ still names the old state, and curState_ is updated before
        /// Enter, so the new state's Enter already sees itself as current. A state missing from
        /// stateMap_ throws KeyNotFoundException at the lookup, after the old Leave has already
        /// run.
        /// </summary>
        protected static void ChangeState(EGameState state)
        {
            if (curState_ != state)
            {
                Logger.LogInfo("qwe gamestate change from:" + curState_.ToString() + " to " + state.ToString());
                cur_.Leave();
                cur_ = stateMap_[state];
                curState_ = state;
                cur_.Enter();
            }
        }

        public static EGameState CurState() { return curState_; }

        /// <summary>
        /// These gates allow creating and joining only from Idle. Entering is also allowed while
        /// hosting as RoomSvr when uid is the owner: with RoomOwner 42 in RoomSvr, CanEnter(42) is
        /// true and CanEnter(7) is false. Inviting is allowed from Idle or LocalRoom.
        /// </summary>
        public static bool CanCreate() { return curState_ == EGameState.Idle; }
        public static bool CanJoin() { return curState_ == EGameState.Idle; }
        public static bool CanEnter(ulong uid) { return curState_ == EGameState.Idle || (curState_ == EGameState.RoomSvr && RoomOwner == uid); }
        public static bool CanInvitee() { return curState_ == EGameState.Idle || curState_ == EGameState.LocalRoom; }

        /// <summary>
        /// The LevelLoadingState fields are filled before ChangeState so they are in place when the
        /// loading state is entered. fromState is read here, while CurState still returns the state
        /// being left.
        /// </summary>
        protected void LeaveGame(EGameState target, ELeaveReason reason)
        {
            Logger.LogInfo("Leavel to state:" + target.ToString() + " reason:" + reason.ToString());
            LevelLoadingState.targetLevel = -1;
            LevelLoadingState.targetState = target;
            LevelLoadingState.leaveReason = reason;
            LevelLoadingState.fromState = CurState();
            ChangeState(EGameState.GameLoading);
        }

        /// <summary>
        /// Unlike LeaveGame, this leaves leaveReason and fromState untouched. In an unchecked
        /// context, a targetLevel above int.MaxValue becomes negative after the cast.
        /// </summary>
        protected void LoadGame(uint targetLevel,uint saveId, EGameState target = EGameState.LocalGame)
        {
            LevelLoadingState.targetLevel = (int)targetLevel;
            LevelLoadingState.targetSave = saveId;
            LevelLoadingState.targetState = target;

            Logger.LogInfo("try load game level:" + targetLevel.ToString() + " saveid:" + saveId.ToString());
            ChangeState(EGameState.GameLoading);
        }

        public static bool isLoading
        {
            get
            {
                return curState_ == EGameState.GameLoading;
            }
        }

        public static bool IsRoomOwner
        {
            get
            {
                // Idle resets RoomOwner to 0, so this is false there unless LocalUID itself
                // returns 0. A RoomOwner of 1 always counts as owned.
                return RoomOwner == SimpleSingleton<LobbySystem>.Instance.LocalUID() || RoomOwner == 1ul;
            }
        }

        /// <summary>
        /// Host reply to a joiner's hello, reached through the EGameVaildCheck event that
        /// OnC2SHello raises. The suit is stored whenever the user is in the roster. The S2CHello
        /// reply is sent only while that user's p2pConnectIdx is still -1, so the repeated hellos a
        /// client sends on a timer fall through to the log branch once the first one is bound.
        /// </summary>
        protected void OnCheckVaild(object ev)
        {
            GameVaildCheck param = ev as GameVaildCheck;
            NetHost conn = GameNetWorkSystem.GetNetHostByIdx(param.p2pConnIdx);
            CreatureInfo creatureInfo = SimpleSingleton<GameRoomInfo>.Instance.GetCreatureByUID(param.userID);
            if (creatureInfo != null)
            {
                creatureInfo.suitID = param.suit;
            }
            if(conn != null && creatureInfo != null && creatureInfo.p2pConnectIdx == -1)
            {
                // Binding the connection index here is what makes later hellos from the same
                // joiner skip this branch.
                creatureInfo.p2pConnectIdx = conn.connectIdx;
                S2CHelloMessage msg = Message.CreateMessage(NetMsgId.S2CHello, true) as S2CHelloMessage;
                // The collection and unlock data sent here is what LobbyConnectState.S2CHello
                // applies before the client switches to RoomClient.
                msg.uniqueTaken = GlobalCollectItem.GetUniqueTakenInit();
                msg.levelUnlock = SimpleSingleton<LevelUnlockMgr>.Instance.GetLevelUnlockFlag();
                msg.ret = 0;
                // the host opens the room's voice channel at its first hello and names it to each joiner
                if (VoiceRoom != RoomID.ToString())
                {
                    VoiceRoom = RoomID.ToString();
                    MonoSingleton<VoiceSystem>.Instance.OnJoinRoom(VoiceRoom);
                }
                msg.VoiceRoom = VoiceRoom;
                UnityEngine.Debug.Log("qwe SendMessage S2CHello");
                GameNetWorkSystem.SendMessage(conn, msg);
                // Sends the full roster and selected level straight after the hello, so the new
                // client starts with every creature.
                LobbyInfoNotify(conn);
            }
            else
            {
                UnityEngine.Debug.Log(string.Format("qwe SendMessage fail S2CHello {0} {1} {2}", conn != null, creatureInfo != null, creatureInfo?.p2pConnectIdx));
            }

        }

        /// <summary>
        /// Handles a lobby member entering the host's room. If ArchiveManager.data finds the user,
        /// ALLOWCONNECT is set to BlockedUser, which the joiner's DoConnCheck turns into a return
        /// to Idle, and their peer is removed. A user already in the roster causes no action. An
        /// unknown user is added with connection index -1 only while the roster is below
        /// MaxLobbyMembers, and ALLOWCONNECT is set to their id, which their poll waits for before
        /// sending hello.
        /// </summary>
        protected void OnOtherEnter(object ev)
        {
            LobbyRoomEnterEvent param = ev as LobbyRoomEnterEvent;

			Logger.LogInfo("GameState :: OnOtherEnter: " + param.UserPlatformIDWhoEntersInTheRoom.ToString());

            if (ArchiveManager.data.FindUserById(param.UserPlatformIDWhoEntersInTheRoom.ToString()) != null)
            {
                SimpleSingleton<LobbySystem>.Instance.UpdateRoomData("ALLOWCONNECT", "BlockedUser");
                SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ERemovePeer, param.UserPlatformIDWhoEntersInTheRoom);
                return;
            }

            CreatureInfo creatureInfo = SimpleSingleton<GameRoomInfo>.Instance.GetCreatureByUID(param.UserPlatformIDWhoEntersInTheRoom);
            if(null == creatureInfo)
            {
                if(SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count < LobbySystem.MaxLobbyMembers)
                {
                    EventAddP2PPeer evAdd = new EventAddP2PPeer();
                    evAdd.peerID = param.UserPlatformIDWhoEntersInTheRoom;
                    SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.EAddPeer, evAdd);
                    creatureInfo = new CreatureInfo(param.UserPlatformIDWhoEntersInTheRoom, param.userPlatformNick, -1);
                    SimpleSingleton<GameRoomInfo>.Instance.AppendCreature(creatureInfo);
                    SimpleSingleton<LobbySystem>.Instance.UpdateRoomData("ALLOWCONNECT", param.UserPlatformIDWhoEntersInTheRoom.ToString());
                }
            }
        }

        public void LobbyInfoNotify(NetHost host)
        {
            LobbyInfoMessage msg = Message.CreateMessage(NetMsgId.LobbyInfo, true) as LobbyInfoMessage;
            // Clearing first ensures the message's list holds exactly this roster and nothing
            // else.
            msg.creatureInfos.Clear();
            msg.curLevel = SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected;
            for (int i = 0; i < SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count; ++i)
            {
                CreatureData data = new CreatureData(SimpleSingleton<GameRoomInfo>.Instance.creatureInfos[i]);
                msg.creatureInfos.Add(data);
            }
            GameNetWorkSystem.SendMessage(host,msg);
        }

        /// <summary>
        /// Builds the same payload as LobbyInfoNotify but broadcasts it instead of sending it to
        /// one host.
        /// </summary>
        public void BrocastLobbyInfo()
        {
            LobbyInfoMessage msg = Message.CreateMessage(NetMsgId.LobbyInfo, true) as LobbyInfoMessage;
            msg.creatureInfos.Clear();
            msg.curLevel = SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected;
            for (int i = 0; i < SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count; ++i)
            {
                CreatureData data = new CreatureData(SimpleSingleton<GameRoomInfo>.Instance.creatureInfos[i]);
                msg.creatureInfos.Add(data);
            }
            GameNetWorkSystem.BroadcastMessage(msg,0);
        }


        /// <summary>
        /// On the server, this marks the first roster entry with the finishing uid as loaded. It
        /// then marks the sending connection loaded even if no entry matched, and broadcasts the
        /// finish with the server's current state. Otherwise it only answers the sender with its
        /// own current state.
        /// </summary>
        [GameMessageHandler(NetMsgId.C2SLoadFinish)]
        public static void OnRemoteLoadFinish(NetHost net, Message msg)
        {
            CSLoadFinishMessage csmsg = msg as CSLoadFinishMessage;
            if(Game.isServer)
            {
                for (int i = 0; i < SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count; ++i)
                {
                    if(SimpleSingleton<GameRoomInfo>.Instance.creatureInfos[i].userID == csmsg.finishUID)
                    {
                        SimpleSingleton<GameRoomInfo>.Instance.creatureInfos[i].loadFinish = true;
                        break;
                    }
                }
                net.loadFinish = true;
                SCLoadFinishMessage scmsg = Message.CreateMessage(NetMsgId.S2CLoadFinish, true) as SCLoadFinishMessage;
                Logger.LogInfo("broadcast finish " + csmsg.finishUID.ToString() + " local: " + SimpleSingleton<LobbySystem>.Instance.LocalUID().ToString());
                scmsg.finishUID = csmsg.finishUID;
                // svrState_ carries CurState as an int, so receivers can compare it against
                // EGameState values.
                scmsg.svrState_ = (int)CurState();
                GameNetWorkSystem.BroadcastMessage(scmsg,0);
            }
            else
            {
                SCLoadFinishMessage scmsg = Message.CreateMessage(NetMsgId.S2CLoadFinish, true) as SCLoadFinishMessage;
                Logger.LogInfo("recv finish " + csmsg.finishUID.ToString() + " local: " + SimpleSingleton<LobbySystem>.Instance.LocalUID().ToString() + " but svr in room now");
                scmsg.finishUID = csmsg.finishUID;
                scmsg.svrState_ = (int)CurState();
                GameNetWorkSystem.SendMessage(net, scmsg);
            }
        }

        /// <summary>
        /// Does not reply directly: it repackages uid, connection index and suit into a
        /// GameVaildCheck event. RoomSvrState registers OnCheckVaild for that event in Enter, so
        /// the hello is answered while hosting a room.
        /// </summary>
        [GameMessageHandler(NetMsgId.C2SHello)]
        public static void OnC2SHello(NetHost host, Message msg)
        {
            UnityEngine.Debug.Log("qwe GetMessage C2SHello");
            C2SHelloMessage sourcemsg = msg as C2SHelloMessage;
            GameVaildCheck param = new GameVaildCheck();
            param.userID = sourcemsg.localUID;
            param.p2pConnIdx = host.connectIdx;
            param.suit = sourcemsg.girlSuitData;
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.EGameVaildCheck,param);
        }

        /// <summary>
        /// Each C2SReady flips the sender's flag rather than setting it, so two messages restore
        /// the original value. The result is broadcast as S2CReady, which clients apply in
        /// LobbyConnectState.OnPlayerReady. Unknown uids are ignored.
        /// </summary>
        [GameMessageHandler(NetMsgId.C2SReady)]
        public static void OnPlayerReady(NetHost host, Message msg)
        {
            C2SReady ready = msg as C2SReady;
            CreatureInfo infoReady = SimpleSingleton<GameRoomInfo>.Instance.GetCreatureByUID(ready.ReadyUID);
            if (infoReady == null)
            {
                return;
            }
            infoReady.ready = !infoReady.ready;
            S2CReady retmsg = Message.CreateMessage(NetMsgId.S2CReady, true) as S2CReady;
            retmsg.ReadyUID = infoReady.userID;
            retmsg.ReadyFlag = infoReady.ready;
            GameNetWorkSystem.BroadcastMessage(retmsg);
        }

        /// <summary>
        /// Starts as Idle to match Init's entry; here only ChangeState writes it, so after Init it
        /// names the key of the instance in cur_.
        /// </summary>
        protected static EGameState curState_ = EGameState.Idle;
        /// <summary>
        /// Keeps one reused instance per state, so instance fields such as LobbyConnectState's
        /// timer ids survive between visits and must be reset by Enter or Leave.
        /// </summary>
        static Dictionary<EGameState, GameState> stateMap_ = new Dictionary<EGameState, GameState>();

        protected static string strCurLevel = "";

        // room data
        public static ulong RoomID = 0;
        /// <summary>
        /// Holds the platform uid of the room host. Idle resets it to 0, lobby create and enter
        /// results fill it in, and RoomSvrState.Enter overwrites it with the local uid.
        /// </summary>
        public static ulong RoomOwner = 0;

        /// <summary>
        /// Set to RoomID as text when the host opens voice. OnCheckVaild compares against it so the
        /// channel is opened once per room id. Idle does not reset it.
        /// </summary>
        public static string VoiceRoom = "";
        public static string RoomSeq = "";

        /// <summary>
        /// RoomSvrState.OnStartGame copies nextGameIdx into GameIdx and then increments it, so
        /// successive games get 1, 2, 3. RoomSvrState.Enter zeroes GameIdx but leaves nextGameIdx
        /// counting.
        /// </summary>
        public static int nextGameIdx = 1;
        public static int GameIdx = 1;

        public static bool isReConnect = false;
        public static bool isLevelComplete = false;
    }
}
