/*
 * Defines the lobby contract, starting asynchronously with a boolean result and stopping, polling
 * through Update, creating, joining, searching and leaving rooms, and reading and writing room
 * data as string key-value pairs. Public room lists arrive through a callback rather than a return
 * value. It also covers friend lookup, invites and login state, and declares a three-stage
 * TaskState enum.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Biped.Lobby
{
	public interface ILobby
	{
		Task<bool> Start();
		void Stop();
		bool WorksWithPublicRooms { get; }
		void GetPublicRoomsAsync(Action<List<LobbyRoomInfo>> onReveiceRoomInfoList);
		void CreateRoom(BipedLobbyType type, bool isLevelEditor = false);
		void JoinRoom(ulong roomID, bool isInvitee);
		void LeaveRoom();
		ulong LocalUID();
		void Update();
		void InviteFriend(ulong friend);
		void PrivateRoom();
		void PublicRoom();
		FriendInfo GetUserInfo(ulong friend);
		bool IsFriendsWithLocalPlayer(ulong friendId);
		void SearchRoom(string roomSeq, bool isFromLevelEditor = false);
		void UpdateRoomData(string key, string value);
		string GetRoomData(string key);
		bool IsLoggedIn();
		void HandleConnectionLost();
	}

	public enum TaskState
	{
		Idle,
		Runing,
		Ended,
	}
}
