/*
 * Idle is the resting state between sessions. Entering it leaves any lobby room, stops networking,
 * clears the roster and the shared room fields, and subscribes to the six menu and lobby events
 * that can start something; Leave removes the same six so none of them fires from another state.
 * Creating or joining a net game only asks LobbySystem; the state changes later, when the create
 * or enter result arrives in OnLobbyCreate or OnEnterLobby. Local play switches to LocalRoom, and
 * loading a save goes through LoadGame into GameLoading.
 */
using System;

namespace Biped
{
    public class IdleState : GameState
    {
        protected override void Enter()
        {
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ECreateLocalOp, OnCreateLocal);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELoadSavePoint, OnLoadSave);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELobbyCreate, OnLobbyCreate);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELobbyEnter, OnEnterLobby);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EJoinNetGameOp, OnJoinNet);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ECreateNetGameOp, OnCreateNet);

            // Leaving the lobby room before networking stops and the room fields reset means that
            // returning to Idle from any state also drops out of the lobby.
            SimpleSingleton<LobbySystem>.Instance.LeaveRoom();

            SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Clear();
            GameNetWorkSystem.Stop();
            SimpleSingleton<GameRoomInfo>.Instance.Clear();
            GameState.RoomOwner = 0;
            GameState.RoomID = 0;
            GameState.RoomSeq = "";
            GameState.isReConnect = false;
            GameState.isLevelComplete = false;
            NetHost.Reset();

            if(null != MonoSingleton<Game>.Instance.uiCamera)
            {
                MonoSingleton<Game>.Instance.uiCamera.GetComponent<UnityEngine.Camera>().enabled = true;
            }
            SimpleSingleton<LevelUnlockMgr>.Instance.CalcUnlockFlag();
            Game.Instance.CurrentGameMode = Game.GameMode.NONE;
        }

        protected override void Leave()
        {
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ECreateLocalOp, OnCreateLocal);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELoadSavePoint, OnLoadSave);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELobbyCreate, OnLobbyCreate);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELobbyEnter, OnEnterLobby);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.EJoinNetGameOp, OnJoinNet);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ECreateNetGameOp, OnCreateNet);
        }

        private void OnCreateNet(object ev)
        {
            SimpleSingleton<LobbySystem>.Instance.CreateRoom(BipedLobbyType.Public);
        }

        private void OnJoinNet(object ev)
        {
            // The event payload must be a boxed ulong room id; any other type throws
            // InvalidCastException on the unboxing cast.
            ulong roomid = (ulong)ev;
            SimpleSingleton<LobbySystem>.Instance.JoinRoom(roomid);
        }

        private void OnLobbyCreate(object ev)
        {
            LobbyRoomCreateEvent param = ev as LobbyRoomCreateEvent;
            // A failed create leaves the player in Idle with no feedback from this handler.
            if(param.response == CreateResponse.k_EResultOK)
            {
                GameState.RoomOwner = param.RoomOwner;
                GameState.RoomID = param.RoomID;
                GameState.RoomSeq = param.Seq;
                GameState.ChangeState(EGameState.RoomSvr);
            }
        }

        public void OnEnterLobby(object ev)
        {
            LobbyRoomEnterEvent param = ev as LobbyRoomEnterEvent;
            if (param.response == EnterResponse.k_EChatRoomEnterResponseSuccess)
            {
                GameState.RoomOwner = param.OwnerID;
                GameState.RoomID = param.RoomID;
                GameState.RoomSeq = param.roomSeq;
                // Entering a room the local user owns makes this side the host; anyone else must
                // first connect peer-to-peer through LobbyConnect.
                if (param.OwnerID == param.UserPlatformIDWhoEntersInTheRoom)
                {
                    GameState.ChangeState(EGameState.RoomSvr);
                }
                else
                {
                    GameState.ChangeState(EGameState.LobbyConnect);
                }
            }
            else if(param.response == EnterResponse.k_EChatRoomGameVersionMatchFail)
            {
                // On a version mismatch the player stays in Idle, and the dialog only reports the
                // mismatch.
                GameMenuManager.GetInstance().Popup(PopupType.Dialog, "", LocalizationManager.GetInstance().GetLocalizedString("Connect_Check_Version"), new Action[] { OnConfirmDismiss }, new string[] { "Button_Yes" }, new JoystickIcon[1], -1, PopupIconType.None);
            }
        }
        private void OnConfirmDismiss()
        {

        }

        public void OnLoadSave(object ev)
        {
            EventLoadSavePoint def = ev as EventLoadSavePoint;
            // Uses LoadGame's default target of LocalGame, so a save point always resumes as a
            // local game.
            LoadGame(def.levelID, def.saveIdx);
        }

        private void OnCreateLocal(object ev)
        {
            GameState.ChangeState(EGameState.LocalRoom);
        }

    }
}
