// Stand-in for the Epic Online Services C# SDK: Epic.OnlineServices.UserInfo. Only the local user
// is known: its display name is LOCAL_USER_NAME, its country this machine's region.
using System.Globalization;
using Epic.OnlineServices.Platform;

namespace Epic.OnlineServices.UserInfo
{
    public struct QueryUserInfoOptions
    {
        public EpicAccountId LocalUserId { get; set; }
        public EpicAccountId TargetUserId { get; set; }
    }

    public struct QueryUserInfoCallbackInfo
    {
        public Result ResultCode { get; set; }
        public object ClientData { get; set; }
        public EpicAccountId LocalUserId { get; set; }
        public EpicAccountId TargetUserId { get; set; }
    }

    public struct CopyUserInfoOptions
    {
        public EpicAccountId LocalUserId { get; set; }
        public EpicAccountId TargetUserId { get; set; }
    }

    public struct UserInfoData
    {
        public EpicAccountId UserId { get; set; }
        public Utf8String Country { get; set; }
        public Utf8String DisplayName { get; set; }
    }

    public delegate void OnQueryUserInfoCallback(ref QueryUserInfoCallbackInfo data);

    public sealed class UserInfoInterface
    {
        readonly PlatformInterface platform;

        internal UserInfoInterface(PlatformInterface platform)
        {
            this.platform = platform;
        }

        public void QueryUserInfo(ref QueryUserInfoOptions options, object clientData, OnQueryUserInfoCallback completionDelegate)
        {
            var local = options.LocalUserId;
            var target = options.TargetUserId;
            platform.Post(() =>
            {
                var info = new QueryUserInfoCallbackInfo { ResultCode = LocalUser.Is(target) ? Result.Success : Result.NotFound, ClientData = clientData, LocalUserId = local, TargetUserId = target };
                completionDelegate?.Invoke(ref info);
            });
        }

        /// <summary>
        /// No QueryUserInfo is needed first, unlike the SDK, which copies only user info already
        /// queried.
        /// </summary>
        public Result CopyUserInfo(ref CopyUserInfoOptions options, out UserInfoData? outUserInfo)
        {
            outUserInfo = null;
            if (!LocalUser.Is(options.TargetUserId))
                return Result.NotFound;
            outUserInfo = new UserInfoData { UserId = options.TargetUserId, DisplayName = LocalUser.Name, Country = RegionInfo.CurrentRegion.TwoLetterISORegionName };
            return Result.Success;
        }
    }
}
