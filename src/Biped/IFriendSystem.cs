using System.Collections.Generic;

namespace Biped
{
    /// <summary>
    /// The platform's friend service as the social panels use it.
    /// </summary>
    public interface IFriendSystem
    {
        /// <summary>
        /// The users blocked on the platform itself, beside those saved by the game.
        /// </summary>
        List<PlatformUser> RequestBlockedUsers();

        /// <summary>
        /// The user's friends on the platform.
        /// </summary>
        List<FriendInfo> RequestFriends();
    }
}
