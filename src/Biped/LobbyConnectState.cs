/*
 * Carries a joiner through the handshake with a room host. Enter starts a timeout timer and asks
 * the network layer to connect to RoomOwner. Once the connection begins, a fast repeating timer
 * polls the room's ALLOWCONNECT value until the host writes either the local uid or BlockedUser
 * there. On the uid, polling stops and a hello is sent at once and then repeatedly, until the
 * host's S2CHello moves the client to RoomClient. BlockedUser, the timeout or a nonzero hello
 * result return to Idle, and Leave cancels whichever of the three timers are still set.
 */
using System;

namespace Biped
{
    [GameMessageSink]
    public class LobbyConnectState : GameState
    {
        static LobbyConnectState instance = null;

        /// <summary>
        /// Timer ids use -1 for none, and Leave cancels only ids above 0.
        /// </summary>
        private int allowChecker = -1;
        private int p2pTimerID = -1;
        private int HelloTimerID = -1;

        protected override void Enter()
        {
            instance = this;

            // This timer is cancelled only in Leave, not on connection or permission success, so
            // the whole handshake up to S2CHello must finish before it fires.
            p2pTimerID = SimpleSingleton<Timer>.Instance.AddTimer(P2PConnectTimeOut, 10f, 0);
            GameNetWorkSystem.JoinGame(GameState.RoomOwner, OnP2PConnectBeginCallBack);
        }

        protected override void Leave()
        {
            instance = null;
            if(p2pTimerID > 0)
            {
                SimpleSingleton<Timer>.Instance.CancelTimer(p2pTimerID);
                p2pTimerID = -1;
            }

            if (allowChecker > 0)
            {
                SimpleSingleton<Timer>.Instance.CancelTimer(allowChecker);
                allowChecker = -1;
            }

            if(HelloTimerID > 0)
			{
                SimpleSingleton<Timer>.Instance.CancelTimer(HelloTimerID);
                HelloTimerID = -1;
            }
        }

        private void StartConnAllowCheck()
        {
            allowChecker = SimpleSingleton<Timer>.Instance.AddTimer(DoConnCheck, 0.02f, -1);
        }

        /// <summary>
        /// Besides stopping the poll, this starts the hello phase: one hello right away and then a
        /// repeating one, so a hello the host could not yet answer is retried.
        /// </summary>
        private void StopConnAllowCheck()
        {
            SimpleSingleton<Timer>.Instance.CancelTimer(allowChecker);
            allowChecker = -1;

            Hello();


            HelloTimerID = SimpleSingleton<Timer>.Instance.AddTimer(Hello, 2f, -1);
        }

        private void DoConnCheck()
        {
            string allow = SimpleSingleton<LobbySystem>.Instance.GetRoomData("ALLOWCONNECT");
            UnityEngine.Debug.Log("GameState :: DoConnCheck " + allow);
            // An empty value means the host has not written a permission yet, so the poll simply
            // continues.
            if (!string.IsNullOrEmpty(allow))
            {
                if (allow.Equals("BlockedUser"))
                {
                    LobbyRoomSearchResult result = new LobbyRoomSearchResult();
                    result.ret_ = SearchRet.Blocked;
                    SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELobbySearch, result);
                    // Reports Blocked through the lobby search event, then returns to Idle; Leave
                    // cancels the poll during that switch.
                    GameState.ChangeState(EGameState.Idle);
                    return;
                }

                // A value naming another user keeps the poll going. A value that is neither empty,
                // BlockedUser nor a number makes ulong.Parse throw FormatException.
                if (ulong.Parse(allow) == SimpleSingleton<LobbySystem>.Instance.LocalUID())
                {
                    UnityEngine.Debug.Log("p2p connect is allowed now:" + allow);
                    StopConnAllowCheck();
                }
            }
        }

        private void OnP2PConnectBeginCallBack(ulong peerID ,string errmsg)
        {
            // On an error this only logs, and the state waits for the timeout to return it to
            // Idle.
            if (!string.IsNullOrEmpty(errmsg))
            {
                Logger.LogError("p2p connect fail:  " + errmsg);
            }
            else
            {
                Logger.LogInfo("tryp2sp connect sucess " + SimpleSingleton<LobbySystem>.Instance.LocalUID().ToString());
                StartConnAllowCheck();
            }
        }

        private void P2PConnectTimeOut()
        {
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.EUINotify, new UINoitfyParam(UINotifyType.UI_NetLobby_P2PFail,null,null,null));
            GameState.ChangeState(EGameState.Idle);
        }

        private void Hello()
        {
            C2SHelloMessage msg = Message.CreateMessage(NetMsgId.C2SHello, true) as C2SHelloMessage;
            msg.localUID = SimpleSingleton<LobbySystem>.Instance.LocalUID();
            msg.netCode = Game.gameVersion.Plat;
            msg.girlSuitData = ArchiveManager.data.GetGenderOutfitID(PlayerGender.PG_Girl);
            UnityEngine.Debug.Log(string.Format("qwe SendMessage C2SHello {0}", msg.head.msgReliable));
            GameNetWorkSystem.SendMessage(msg);
        }

        [GameMessageHandler(NetMsgId.S2CHello)]
        public static void S2CHello(NetHost host,Message msg)
        {
            UnityEngine.Debug.Log("qwe GetMessage S2CHello");
            // A hello reply arriving after the state has moved on is only logged.
            if (GameState.curState_ == EGameState.LobbyConnect)
            {
                S2CHelloMessage hello = msg as S2CHelloMessage;
                if (hello.ret == 0)
                {
                    // Applies the host's collection and unlock data and joins the host's voice
                    // channel before switching, so RoomClient starts with them in place.
                    GlobalCollectItem.UniqueTakenInit(hello.uniqueTaken);
                    SimpleSingleton<LevelUnlockMgr>.Instance.UpdateUnLockFlag(hello.levelUnlock);
                    GameState.VoiceRoom = hello.VoiceRoom;
                    MonoSingleton<VoiceSystem>.Instance.OnJoinRoom(GameState.VoiceRoom);
                    GameState.ChangeState(EGameState.RoomClient);
                }
                else
                {
                    GameState.ChangeState(EGameState.Idle);
                }
            }
            else
            {
                UnityEngine.Debug.Log(string.Format("qwe GetMessage S2CHello fail set state. state:{0}", GameState.curState_));
            }
        }

        /// <summary>
        /// Client mirror of the host's ready broadcast: it sets the flag from the message instead
        /// of toggling it, so a repeated message changes nothing. Unknown uids are ignored.
        /// </summary>
        [GameMessageHandler(NetMsgId.S2CReady)]
        public static void OnPlayerReady(NetHost svr, Message msg)
        {
            S2CReady retmsg = msg as S2CReady;
            for (int i = 0; i < SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count; ++i)
            {
                if(retmsg.ReadyUID == SimpleSingleton<GameRoomInfo>.Instance.creatureInfos[i].userID)
                {
                    SimpleSingleton<GameRoomInfo>.Instance.creatureInfos[i].ready = retmsg.ReadyFlag;
                    break;
                }
            }
        }
    }
}
