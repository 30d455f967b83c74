/*
 * Offline play as two states: LocalGameRoom for choosing a level and LocalGameIn while playing.
 * Each subscribes its handlers in Enter and removes them in Leave. Leaving a local game goes back
 * to the LocalRoom state whatever the reason. SaveLoadSystem.isloaded is cleared for a fresh start
 * and set when a save point is loaded.
 */
using UnityEngine;

using Biped;

using Steamworks;

namespace Biped
{
    public class LocalGameRoom : GameState
    {
        protected override void Enter()
        {
            // The local room uses a fixed owner value of 1 and starts with an empty player list.
            RoomOwner = 1ul;
            SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Clear();
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EStartGameOp, OnGameStart, false);

            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELeaveRoomOp, OnLeaveRoom, false);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EForInviteFriends, ForInviteFriends, false);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EChangeLevelOp, OnLevelChange, false);
            MonoSingleton<Game>.Instance.Clear();
            GlobalCollectItem.CalcUniqueTaken();
            SimpleSingleton<LevelUnlockMgr>.Instance.CalcUnlockFlag();
            isLevelComplete = false;
        }
        protected override void Leave()
        {
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.EStartGameOp, OnGameStart);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELeaveRoomOp, OnLeaveRoom);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.EForInviteFriends, ForInviteFriends);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.EChangeLevelOp, OnLevelChange);
        }

        void ForInviteFriends(object ev)
        {
            MonoSingleton<Game>.Instance.EnterFacebookUI();
            GameState.ChangeState(EGameState.Idle);
        }

        /// <summary>
        /// Not subscribed in this state. It loads the given level and save index into LocalGame
        /// without touching SaveLoadSystem.isloaded.
        /// </summary>
        public void OnLoadSave(object ev)
        {
            EventLoadSavePoint loadSave = ev as EventLoadSavePoint;
            LoadGame(loadSave.levelID, loadSave.saveIdx, EGameState.LocalGame);
        }

        void OnLevelChange(object ev)
        {
            // This is an unboxing cast, so the payload must be a boxed uint or the cast throws.
            uint target = (uint)ev;
            SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected = target;
            GlobalCollectItem.CalcUniqueTaken();
        }

        void OnGameStart(object ev)
        {
            // Fresh start: the flag is cleared and the selected level loads from save index 0.
            SaveLoadSystem.isloaded = false;
            LoadGame(SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected, 0, EGameState.LocalGame);
        }

        void OnLeaveRoom(object ev)
        {
            GameState.ChangeState(EGameState.Idle);
        }
    }

    public class LocalGameIn : GameState
    {
        protected override void Enter()
        {
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELeaveGameOp, OnLeaveGame, false);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EForInviteFriends, ForInviteFriends, false);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELoadSavePoint, OnLoadSavePoint, false);
        }
        protected override void Leave()
        {
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELeaveGameOp, OnLeaveGame);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.EForInviteFriends, ForInviteFriends);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELoadSavePoint, OnLoadSavePoint);
        }

        /// <summary>
        /// BackToMenu goes through ELeaveGameOp, and OnLeaveGame sends every reason back to
        /// LocalRoom.
        /// </summary>
        void ForInviteFriends(object ev)
        {
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELeaveGameOp, ELeaveReason.BackToMenu);
        }

        public void OnLeaveGame(object ev)
        {
            ELeaveReason reason = (ELeaveReason)ev;
            LeaveGame(EGameState.LocalRoom, reason);
        }

        public void OnLoadSavePoint(object ev)
        {
            // Set before LoadGame, the opposite of LocalGameRoom.OnGameStart, which clears it.
            SaveLoadSystem.isloaded = true;
            EventLoadSavePoint loadSave = ev as EventLoadSavePoint;
            LoadGame(loadSave.levelID, loadSave.saveIdx, EGameState.LocalGame);
        }
    }
}
