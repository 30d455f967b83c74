/*
 * Joins a Steam lobby as a timed task. An invited player first requests the lobby's data, and
 * LobbyDataUpdate checks the lobby's game version and P2P type before joining. Otherwise the
 * constructor joins at once. OnLobbyEnter finishes the task and either raises ELobbyEnter with the
 * room details or reports an error. Each failure raises ELobbyEnter carrying only a response code;
 * a timeout reports that the room does not exist.
 */
using System;
using UnityEngine;
using Steamworks;
using Biped.Lobby.SteamLobby;

namespace Biped
{
    public class SteamJoinRoomTask : SteamTask
    {
        bool isInvitee;
        CSteamID lobbyID;
        public SteamJoinRoomTask(ulong room, bool isInvited_) : base(10) {
            isInvitee = isInvited_;
            taskName = "JoinRoomTask  " + isInvited_;
            lobbyID = new CSteamID(room);
            // An invitee waits for LobbyDataUpdate so that version and P2P checks happen before
            // any join.
            if (isInvitee)
            {
                SteamMatchmaking.RequestLobbyData(new CSteamID(room));
            }
            else
            {
                SteamMatchmaking.JoinLobby(new CSteamID(room));
            }
        }

        public override void OnTimeOut()
        {
            base.OnTimeOut();
            FinishTask();
            NotifyJoinErr(EnterResponse.k_EChatRoomEnterResponseDoesntExist);
        }

        public void LobbyDataUpdate(LobbyDataUpdate_t lobbyData)
        {
            // Updates for any other lobby are ignored.
            if (lobbyData.m_ulSteamIDLobby == lobbyID.m_SteamID)
            {
                if (lobbyData.m_bSuccess > 0)
                {
                    string curP2PTypeStr = SteamMatchmaking.GetLobbyData(lobbyID, "P2P");
                    string curGameVersion = SteamMatchmaking.GetLobbyData(lobbyID, "Version");
                    // A lobby whose "Version" differs from this game's version is refused.
                    if (curGameVersion != Game.gameVersion.Version)
                    {
                        FinishTask();
                        NotifyJoinErr(EnterResponse.k_EChatRoomGameVersionMatchFail);
                        return;
                    }
                    // A missing P2P value, or one different from GameNetWorkSystem.curP2PType, is
                    // refused; int.Parse throws if the value is not numeric.
                    if (string.IsNullOrEmpty(curP2PTypeStr) ||
                        int.Parse(curP2PTypeStr) != GameNetWorkSystem.curP2PType)
                    {
                        FinishTask();
                        NotifyJoinErr(EnterResponse.k_EChatRoomGameP2PRegionDiff);
                        return;
                    }

                    SteamMatchmaking.JoinLobby(lobbyID);
                }
                else
                {
                    FinishTask();
                    NotifyJoinErr(EnterResponse.k_EChatRoomEnterResponseDoesntExist);
                }
            }
        }

        public void OnLobbyEnter(LobbyEnter_t enterCb)
        {
            FinishTask();
            // Steam's enter response 1 means success; any other code goes out unchanged as the
            // error response.
            if (enterCb.m_EChatRoomEnterResponse == 1)
            {
                // Even after a successful entry, a game state that forbids entering makes this
                // player leave the room without raising ELobbyEnter.
                if(!GameState.CanEnter(SteamUser.GetSteamID().m_SteamID))
                {
                    Logger.LogError("cur state enter create room " + GameState.CurState().ToString());
                    SimpleSingleton<LobbySystem>.GetInstance().LeaveRoom();
                    return;
                }

                // The current room is set first, because the SEQ and owner queries below read it.
                SteamLobby.currentRoom = new CSteamID(enterCb.m_ulSteamIDLobby);
                LobbyRoomEnterEvent lobbyRoomEnterEvent = new LobbyRoomEnterEvent();

                lobbyRoomEnterEvent.response = (EnterResponse)enterCb.m_EChatRoomEnterResponse;
                lobbyRoomEnterEvent.RoomID = enterCb.m_ulSteamIDLobby;
                lobbyRoomEnterEvent.UserPlatformIDWhoEntersInTheRoom = SteamUser.GetSteamID().m_SteamID;
                lobbyRoomEnterEvent.roomSeq = SteamMatchmaking.GetLobbyData(SteamLobby.currentRoom, "SEQ");
                lobbyRoomEnterEvent.OwnerID = SteamMatchmaking.GetLobbyOwner(SteamLobby.currentRoom).m_SteamID;
                SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELobbyEnter, lobbyRoomEnterEvent);
            }
            else
            {
                NotifyJoinErr((EnterResponse)enterCb.m_EChatRoomEnterResponse);
            }
        }

        private void NotifyJoinErr(EnterResponse response)
        {
            LobbyRoomEnterEvent lobbyRoomEnterEvent = new LobbyRoomEnterEvent();
            lobbyRoomEnterEvent.response = response;
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELobbyEnter, lobbyRoomEnterEvent);
        }
    }
}
