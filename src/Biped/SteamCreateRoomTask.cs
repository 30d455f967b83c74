/*
 * Steam task that asks Steam for a new lobby as soon as it is built and reports the outcome as an
 * ELobbyCreate event. OnLobbyCreate stores the new room, writes its code, version, P2P type, owner
 * and privacy flag as room data and opens it for joining; OnTimeOut reports a timeout with room 0.
 */
using System;
using UnityEngine;
using Steamworks;
using dorbero;
using System.Security.Cryptography;

namespace Biped
{
	public class SteamCreateRoomTask : Biped.Lobby.SteamLobby.SteamTask
	{
		private bool mFriendOnly = false;
		string mNextSeq = "";

		public SteamCreateRoomTask(string roomSeq , bool isFriendOnly) : base(10.0f)
        {
			mNextSeq = roomSeq;
			mFriendOnly = isFriendOnly;
			taskName = "create room";
			// The Steam lobby is always public with room for 2; friend-only rooms differ only by
			// the PRIVATE_ROOM value.
			SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypePublic, 2);
			Logger.LogInfo("task start:" + taskName);
		}

		public override void OnTimeOut()
		{
			FinishTask();
            NotifyRet(CreateResponse.k_EResultTimeout, 0, 0);
		}

		public  void OnLobbyCreate(LobbyCreated_t createdT)
        {
			FinishTask();

            if (createdT.m_eResult == EResult.k_EResultOK)
			{
                // If the game state no longer allows creating, the new lobby is left and no
                // ELobbyCreate event is sent.
                if(!GameState.CanCreate())
				{
                    Logger.LogError("cur state can't create room " + GameState.CurState());
                    LobbySystem.GetInstance().LeaveRoom();
                    return;
                }

                Biped.Lobby.SteamLobby.SteamLobby.currentRoom = new CSteamID(createdT.m_ulSteamIDLobby);

				LobbySystem.GetInstance().UpdateRoomData(LobbySystem.ROOM_SEQ, mNextSeq);
				LobbySystem.GetInstance().UpdateRoomData(LobbySystem.GAME_VERSION, Game.gameVersion.Version);
                LobbySystem.GetInstance().UpdateRoomData(LobbySystem.P2P, GameNetWorkSystem.curP2PType.ToString());
                LobbySystem.GetInstance().UpdateRoomData(LobbySystem.OWNER , LobbySystem.GetInstance().LocalUID().ToString());
                if (mFriendOnly)
				{
					LobbySystem.GetInstance().UpdateRoomData(LobbySystem.PRIVATE_ROOM, "1");
				}
				else
				{
					LobbySystem.GetInstance().UpdateRoomData(LobbySystem.PRIVATE_ROOM, "0");
				}
				SteamMatchmaking.SetLobbyJoinable(Biped.Lobby.SteamLobby.SteamLobby.currentRoom, true);	
			}
            // Steam's EResult is passed on by numeric cast to CreateResponse, with the room ID
            // Steam returned.
            NotifyRet((CreateResponse)createdT.m_eResult, createdT.m_ulSteamIDLobby, LobbySystem.GetInstance().LocalUID());
        }

        private void NotifyRet(CreateResponse response, UInt64 roomId , UInt64 Owner)
        {
            LobbyRoomCreateEvent evt = new LobbyRoomCreateEvent();
            evt.response = response;
            evt.RoomID = roomId;
            evt.Seq = mNextSeq;
            evt.RoomOwner = LobbySystem.GetInstance().LocalUID();
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELobbyCreate, evt);
        }

    }
}
