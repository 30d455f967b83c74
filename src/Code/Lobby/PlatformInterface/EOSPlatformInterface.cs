/*
 * Adapts the static EOS SDK wrapper to the lobby's platform interface: Start initializes the SDK,
 * and login state, the local id and the nickname are all read from that wrapper.
 */
using Biped;
using Biped.PlatformInterface;
using System;
using System.Threading.Tasks;
using Code.EOS;

namespace Code.Lobby.PlatformInterface
{
    public class EOSPlatformInterface : IPlatformInterface
    {
        /// <summary>
        /// Polls every 500 ms with no timeout, so the task completes, always returning true, only
        /// once initialization is reported.
        /// </summary>
        public async Task<bool> Start()
        {
            EOSSDK.Init();

            while(EOSSDK.IsInitialized == false)
                await Task.Delay(500);

            return true;
        }

        public void Stop()
        {
        }

        public bool IsLoggedIn()
        {
            return EOSSDK.IsInitialized;
        }

        public ulong LocalUID()
        {
            // Casts the handle's pointer value to a signed long and then to ulong; in an unchecked
            // context a negative value wraps to a large unsigned one.
            return (ulong)EOSSDK.ProductUserId.InnerHandle.ToInt64();
        }

        public string GetNickname()
        {
            return EOSSDK.NickName;
        }

        public FriendInfo GetFriendInfo(ulong user)
        {
            return new FriendInfo
            {
                friendName = EOSSDK.NickName,
            };
        }

        public bool IsMyFriend(ulong friendId)
        {
            return true;
        }

        public void Update()
        {
        }
    }
}
