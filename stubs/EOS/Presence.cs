// Stand-in for the Epic Online Services C# SDK: Epic.OnlineServices.Presence. The local user is
// online in the product named to PlatformInterface.Create; nobody else's presence is known.
using Epic.OnlineServices.Platform;

namespace Epic.OnlineServices.Presence
{
    public enum Status
    {
        Offline = 0,
        Online = 1,
    }

    public struct QueryPresenceOptions
    {
        public EpicAccountId LocalUserId { get; set; }
        public EpicAccountId TargetUserId { get; set; }
    }

    public struct QueryPresenceCallbackInfo
    {
        public Result ResultCode { get; set; }
        public object ClientData { get; set; }
        public EpicAccountId LocalUserId { get; set; }
        public EpicAccountId TargetUserId { get; set; }
    }

    public struct CopyPresenceOptions
    {
        public EpicAccountId LocalUserId { get; set; }
        public EpicAccountId TargetUserId { get; set; }
    }

    public struct Info
    {
        public Status Status { get; set; }
        public EpicAccountId UserId { get; set; }
        public Utf8String ProductId { get; set; }
    }

    public delegate void OnQueryPresenceCompleteCallback(ref QueryPresenceCallbackInfo data);

    public sealed class PresenceInterface
    {
        readonly PlatformInterface platform;

        internal PresenceInterface(PlatformInterface platform)
        {
            this.platform = platform;
        }

        public void QueryPresence(ref QueryPresenceOptions options, object clientData, OnQueryPresenceCompleteCallback completionDelegate)
        {
            var local = options.LocalUserId;
            var target = options.TargetUserId;
            platform.Post(() =>
            {
                var info = new QueryPresenceCallbackInfo { ResultCode = LocalUser.Is(target) ? Result.Success : Result.NotFound, ClientData = clientData, LocalUserId = local, TargetUserId = target };
                completionDelegate?.Invoke(ref info);
            });
        }

        /// <summary>
        /// Answers from nothing cached, so no QueryPresence is needed first, unlike the SDK, which
        /// copies only presence already queried.
        /// </summary>
        public Result CopyPresence(ref CopyPresenceOptions options, out Info? outPresence)
        {
            outPresence = null;
            if (!LocalUser.Is(options.TargetUserId))
                return Result.NotFound;
            outPresence = new Info { Status = Status.Online, UserId = options.TargetUserId, ProductId = platform.productId ?? string.Empty };
            return Result.Success;
        }
    }
}
