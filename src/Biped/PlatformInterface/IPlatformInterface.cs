/*
 * Defines a platform service contract covering asynchronous start, stop, login check, local user
 * ID and nickname, friend lookup and per-frame Update.
 */
using System.Threading.Tasks;
using Biped.Lobby;

namespace Biped.PlatformInterface
{
	public interface IPlatformInterface
	{
		Task<bool> Start();
		void Stop();
		bool IsLoggedIn();
		ulong LocalUID();
		string GetNickname();
		FriendInfo GetFriendInfo(ulong friend);
		bool IsMyFriend(ulong friendId);
		void Update();
	}
}
