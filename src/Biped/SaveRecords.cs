using System;

namespace Biped
{
    // Records kept in UserSaveData. Times are Timestamp.Current values (seconds).

    [Serializable]
    public struct UserPrefStat
    {
        public string Language;
        public float SoundVolume;
        public bool FullScreen;
        public int Resolution;
        public int Quality;
        public bool MuteVibration;
        public bool ChineseRegion;
        public string PhotonRegion;
    }

    [Serializable]
    public struct LevelStat
    {
        public int LevelID;
        public int EnterCount;
        public int FinishCount;
        public long FirstTime;
        public int DeadTimes;
        public int UseTime;
        public float MatchValue;
    }

    /// <summary>
    /// Progress kept at a save point of a level: deaths, elapsed ticks and challenge results.
    /// </summary>
    [Serializable]
    public struct LevelSavePoint
    {
        public int LevelID;
        public int SavePoint;
        public long Time;
        public int deadTimes;
        public int passTick;
        public int challengeCnt;
        public float challengeScore;
    }

    [Serializable]
    public struct LevelUnLock
    {
        public int LevelID;
        public long Time;
    }

    [Serializable]
    public struct OutfitUnLock
    {
        public int OutfitID;
        public long Time;
    }

    [Serializable]
    public struct SuitUnLock
    {
        public int SuitID;
        public long Time;
    }

    [Serializable]
    public struct TrophyUnlock
    {
        public int trophyId;
        public long Time;
    }

    [Serializable]
    public struct Achievement
    {
        public int LevelID;
        public int AchievementID;
        public long Time;
    }

    /// <summary>
    /// Best challenge score of a level's challenge group.
    /// </summary>
    [Serializable]
    public class ChallengeStat
    {
        public int LevelID;
        public int groupID;
        public float Score;
    }

    /// <summary>
    /// Outfit worn on a socket; sockets from 200 on are the boy's.
    /// </summary>
    [Serializable]
    public struct OutfitEnquipInfo
    {
        public int SocketID;
        public int OutfitID;
    }

    /// <summary>
    /// A unique collectible taken in a level.
    /// </summary>
    [Serializable]
    public class UniqueCollect
    {
        public uint LevelID;
        public uint UniqueID;
        public long Time;
    }
}
