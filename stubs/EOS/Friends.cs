// Stand-in for the Epic Online Services C# SDK: Epic.OnlineServices.Friends. The local user has no
// friends.
using Epic.OnlineServices.Platform;

namespace Epic.OnlineServices.Friends
{
    public enum FriendsStatus
    {
        NotFriends = 0,
        Friends = 3,
    }

    public struct QueryFriendsOptions
    {
        public EpicAccountId LocalUserId { get; set; }
    }

    public struct QueryFriendsCallbackInfo
    {
        public Result ResultCode { get; set; }
        public object ClientData { get; set; }
        public EpicAccountId LocalUserId { get; set; }
    }

    public struct GetFriendsCountOptions
    {
        public EpicAccountId LocalUserId { get; set; }
    }

    public struct GetFriendAtIndexOptions
    {
        public EpicAccountId LocalUserId { get; set; }
        public int Index { get; set; }
    }

    public struct GetStatusOptions
    {
        public EpicAccountId LocalUserId { get; set; }
        public EpicAccountId TargetUserId { get; set; }
    }

    public delegate void OnQueryFriendsCallback(ref QueryFriendsCallbackInfo data);

    public sealed class FriendsInterface
    {
        readonly PlatformInterface platform;

        internal FriendsInterface(PlatformInterface platform)
        {
            this.platform = platform;
        }

        public void QueryFriends(ref QueryFriendsOptions options, object clientData, OnQueryFriendsCallback completionDelegate)
        {
            var local = options.LocalUserId;
            platform.Post(() =>
            {
                var info = new QueryFriendsCallbackInfo { ResultCode = Result.Success, ClientData = clientData, LocalUserId = local };
                completionDelegate?.Invoke(ref info);
            });
        }

        public int GetFriendsCount(ref GetFriendsCountOptions options)
        {
            // Always 0, also after QueryFriends succeeds, where the SDK counts the friends it
            // fetched.
            return 0;
        }

        public EpicAccountId GetFriendAtIndex(ref GetFriendAtIndexOptions options)
        {
            return null;
        }

        public FriendsStatus GetStatus(ref GetStatusOptions options)
        {
            return FriendsStatus.NotFriends;
        }
    }
}
