// Stand-in for the Epic Online Services C# SDK: Epic.OnlineServices.CustomInvites. The payload and
// sent invites are kept here; no invite arrives, since nobody else is signed in.
using System.Collections.Generic;
using Epic.OnlineServices.Platform;

namespace Epic.OnlineServices.CustomInvites
{
    public struct AddNotifyCustomInviteReceivedOptions
    {
    }

    public struct AddNotifyCustomInviteAcceptedOptions
    {
    }

    public struct OnCustomInviteReceivedCallbackInfo
    {
        public object ClientData { get; set; }
        public ProductUserId TargetUserId { get; set; }
        public ProductUserId LocalUserId { get; set; }
        public Utf8String CustomInviteId { get; set; }
        public Utf8String Payload { get; set; }
    }

    public struct OnCustomInviteAcceptedCallbackInfo
    {
        public object ClientData { get; set; }
        public ProductUserId TargetUserId { get; set; }
        public ProductUserId LocalUserId { get; set; }
        public Utf8String CustomInviteId { get; set; }
        public Utf8String Payload { get; set; }
    }

    public struct SetCustomInviteOptions
    {
        public ProductUserId LocalUserId { get; set; }
        public Utf8String Payload { get; set; }
    }

    public struct SendCustomInviteOptions
    {
        public ProductUserId LocalUserId { get; set; }
        public ProductUserId[] TargetUserIds { get; set; }
    }

    public struct SendCustomInviteCallbackInfo
    {
        public Result ResultCode { get; set; }
        public object ClientData { get; set; }
        public ProductUserId LocalUserId { get; set; }
        public ProductUserId[] TargetUserIds { get; set; }
    }

    public struct FinalizeInviteOptions
    {
        public ProductUserId TargetUserId { get; set; }
        public ProductUserId LocalUserId { get; set; }
        public Utf8String CustomInviteId { get; set; }
        public Result ProcessingResult { get; set; }
    }

    public delegate void OnCustomInviteReceivedCallback(ref OnCustomInviteReceivedCallbackInfo data);
    public delegate void OnCustomInviteAcceptedCallback(ref OnCustomInviteAcceptedCallbackInfo data);
    public delegate void OnSendCustomInviteCallback(ref SendCustomInviteCallbackInfo data);

    public sealed class CustomInvitesInterface
    {
        readonly PlatformInterface platform;
        readonly Dictionary<ulong, OnCustomInviteReceivedCallback> received = new Dictionary<ulong, OnCustomInviteReceivedCallback>();
        readonly Dictionary<ulong, OnCustomInviteAcceptedCallback> accepted = new Dictionary<ulong, OnCustomInviteAcceptedCallback>();
        ulong lastNotifyId;
        readonly List<SendCustomInviteOptions> sent = new List<SendCustomInviteOptions>();
        Utf8String payload;

        internal CustomInvitesInterface(PlatformInterface platform)
        {
            this.platform = platform;
        }

        /// <summary>
        /// clientData is dropped and the kept callback is never called, since no invite arrives;
        /// the SDK hands clientData back in each notification.
        /// </summary>
        public ulong AddNotifyCustomInviteReceived(ref AddNotifyCustomInviteReceivedOptions options, object clientData, OnCustomInviteReceivedCallback notificationFn)
        {
            received[++lastNotifyId] = notificationFn;
            return lastNotifyId;
        }

        public void RemoveNotifyCustomInviteReceived(ulong inId)
        {
            received.Remove(inId);
        }

        public ulong AddNotifyCustomInviteAccepted(ref AddNotifyCustomInviteAcceptedOptions options, object clientData, OnCustomInviteAcceptedCallback notificationFn)
        {
            accepted[++lastNotifyId] = notificationFn;
            return lastNotifyId;
        }

        public void RemoveNotifyCustomInviteAccepted(ulong inId)
        {
            accepted.Remove(inId);
        }

        public Result SetCustomInvite(ref SetCustomInviteOptions options)
        {
            payload = options.Payload;
            return Result.Success;
        }

        /// <summary>
        /// Answers Success on the next Tick, but unlike the SDK, nothing reaches the target users.
        /// </summary>
        public void SendCustomInvite(ref SendCustomInviteOptions options, object clientData, OnSendCustomInviteCallback completionDelegate)
        {
            sent.Add(options);
            var local = options.LocalUserId;
            var targets = options.TargetUserIds;
            platform.Post(() =>
            {
                var info = new SendCustomInviteCallbackInfo { ResultCode = Result.Success, ClientData = clientData, LocalUserId = local, TargetUserIds = targets };
                completionDelegate?.Invoke(ref info);
            });
        }

        public Result FinalizeInvite(ref FinalizeInviteOptions options)
        {
            return Result.Success;
        }
    }
}
