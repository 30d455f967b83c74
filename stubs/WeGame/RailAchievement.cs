// Stand-in for the WeGame rail SDK: achievements, kept in memory for the local player.
using System.Collections.Generic;

namespace rail
{
    public class PlayerAchievementReceived : EventBase
    {
    }

    public class PlayerAchievementStored : EventBase
    {
        public bool group_achievement;
        public string achievement_name = string.Empty;
        public uint current_progress;
        public uint max_progress;
    }

    public interface IRailAchievementHelper
    {
        IRailPlayerAchievement CreatePlayerAchievement(RailID player);
    }

    public interface IRailPlayerAchievement
    {
        RailResult AsyncRequestAchievement(string user_data);
        RailResult MakeAchievement(string name);
        RailResult CancelAchievement(string name);
        RailResult AsyncTriggerAchievementProgress(string name, uint current_value);
        RailResult AsyncStoreAchievement(string user_data);
    }

    class RailAchievementHelper : IRailAchievementHelper
    {
        public IRailPlayerAchievement CreatePlayerAchievement(RailID player)
        {
            return new RailPlayerAchievement();
        }
    }

    class RailPlayerAchievement : IRailPlayerAchievement
    {
        readonly HashSet<string> achieved = new HashSet<string>();
        readonly Dictionary<string, uint> progress = new Dictionary<string, uint>();

        public RailResult AsyncRequestAchievement(string user_data)
        {
            rail_api.Post(RAILEventID.kRailEventAchievementPlayerAchievementReceived, new PlayerAchievementReceived { result = RailResult.kSuccess, user_data = user_data });
            return RailResult.kSuccess;
        }

        public RailResult MakeAchievement(string name)
        {
            achieved.Add(name);
            return RailResult.kSuccess;
        }

        public RailResult CancelAchievement(string name)
        {
            achieved.Remove(name);
            return RailResult.kSuccess;
        }

        public RailResult AsyncTriggerAchievementProgress(string name, uint current_value)
        {
            progress[name] = current_value;
            return RailResult.kSuccess;
        }

        public RailResult AsyncStoreAchievement(string user_data)
        {
            rail_api.Post(RAILEventID.kRailEventAchievementPlayerAchievementStored, new PlayerAchievementStored { result = RailResult.kSuccess, user_data = user_data });
            return RailResult.kSuccess;
        }
    }
}
