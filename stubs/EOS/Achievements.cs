// Stand-in for the Epic Online Services C# SDK: Epic.OnlineServices.Achievements. Unlocked ids are
// kept here; queries succeed.
using System.Collections.Generic;
using Epic.OnlineServices.Platform;

namespace Epic.OnlineServices.Achievements
{
    public struct UnlockAchievementsOptions
    {
        public ProductUserId UserId { get; set; }
        public Utf8String[] AchievementIds { get; set; }
    }

    public struct OnUnlockAchievementsCompleteCallbackInfo
    {
        public Result ResultCode { get; set; }
        public object ClientData { get; set; }
        public ProductUserId UserId { get; set; }
    }

    public struct QueryDefinitionsOptions
    {
        public ProductUserId LocalUserId { get; set; }
    }

    public struct OnQueryDefinitionsCompleteCallbackInfo
    {
        public Result ResultCode { get; set; }
        public object ClientData { get; set; }
    }

    public struct QueryPlayerAchievementsOptions
    {
        public ProductUserId TargetUserId { get; set; }
        public ProductUserId LocalUserId { get; set; }
    }

    public struct OnQueryPlayerAchievementsCompleteCallbackInfo
    {
        public Result ResultCode { get; set; }
        public object ClientData { get; set; }
        public ProductUserId UserId { get; set; }
    }

    public delegate void OnUnlockAchievementsCompleteCallback(ref OnUnlockAchievementsCompleteCallbackInfo data);
    public delegate void OnQueryDefinitionsCompleteCallback(ref OnQueryDefinitionsCompleteCallbackInfo data);
    public delegate void OnQueryPlayerAchievementsCompleteCallback(ref OnQueryPlayerAchievementsCompleteCallbackInfo data);

    public sealed class AchievementsInterface
    {
        readonly PlatformInterface platform;
        readonly HashSet<string> unlocked = new HashSet<string>();

        internal AchievementsInterface(PlatformInterface platform)
        {
            this.platform = platform;
        }

        public void UnlockAchievements(ref UnlockAchievementsOptions options, object clientData, OnUnlockAchievementsCompleteCallback completionDelegate)
        {
            var ids = options.AchievementIds ?? new Utf8String[0];
            foreach (var id in ids)
            {
                unlocked.Add(id);
            }
            var user = options.UserId;
            platform.Post(() =>
            {
                var info = new OnUnlockAchievementsCompleteCallbackInfo { ResultCode = Result.Success, ClientData = clientData, UserId = user };
                completionDelegate?.Invoke(ref info);
            });
        }

        public void QueryDefinitions(ref QueryDefinitionsOptions options, object clientData, OnQueryDefinitionsCompleteCallback completionDelegate)
        {
            platform.Post(() =>
            {
                var info = new OnQueryDefinitionsCompleteCallbackInfo { ResultCode = Result.Success, ClientData = clientData };
                completionDelegate?.Invoke(ref info);
            });
        }

        public void QueryPlayerAchievements(ref QueryPlayerAchievementsOptions options, object clientData, OnQueryPlayerAchievementsCompleteCallback completionDelegate)
        {
            var user = options.TargetUserId;
            platform.Post(() =>
            {
                var info = new OnQueryPlayerAchievementsCompleteCallbackInfo { ResultCode = Result.Success, ClientData = clientData, UserId = user };
                completionDelegate?.Invoke(ref info);
            });
        }
    }
}
