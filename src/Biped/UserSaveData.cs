/*
 * Holds one player's saved progress as Unity-serializable fields: unlocks, equipped outfits, level
 * and challenge statistics, preferences, blocked users and flags. Per-level records are updated by
 * scanning from the end for a matching id, removing the record, editing it and appending it. An
 * edited record therefore moves to the end of its list, and each id keeps a single entry. Settings
 * live in the first UserPref entry, which GetDefaultPref builds when the list is empty.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Biped
{
    [Serializable]
    public class UserSaveData
    {
        [SerializeField]
        public string UUID = "";
        [SerializeField]
        public UserCollectData collectData = new UserCollectData();
        [SerializeField]
        public List<LevelUnLock> UnlockLevelList = new List<LevelUnLock>();
        [SerializeField]
        public List<OutfitUnLock> UnlockOutfitList = new List<OutfitUnLock>();
        [SerializeField]
        public List<OutfitEnquipInfo> EquipedOutfitList = new List<OutfitEnquipInfo>();
        [SerializeField]
        public List<SuitUnLock> UnlockSuitList = new List<SuitUnLock>();
        [SerializeField]
        public List<TrophyUnlock> TrophyUnlockList = new List<TrophyUnlock>();
        [SerializeField]
        public List<LevelSavePoint> SavePoints = new List<LevelSavePoint>();
        [SerializeField]
        public List<Achievement> Achievements = new List<Achievement>();
        [SerializeField]
        public List<LevelStat> levelFinishStat = new List<LevelStat>();
        [SerializeField]
        public List<ChallengeStat> challengeStat = new List<ChallengeStat>();
        [SerializeField]
        public List<UserPrefStat> UserPref = new List<UserPrefStat>();
        [SerializeField]
        public bool isPromoShowed;
        [SerializeField]
        public bool bAcceptAgreement;
        [SerializeField]
        public bool bAcceptPrivacy;
        [SerializeField]
        public List<PlatformUser> BlockedUsers = new List<PlatformUser>();
        [SerializeField]
        public List<string> FriendList = new List<string>();
        [SerializeField]
        public bool isNewGame = true;
        [SerializeField]
        public bool isTutorialDistanceMax = true;

        /// <summary>
        /// Socket ids of 200 and above count as the boy's and lower ones as the girl's. Returns the
        /// first matching entry's outfit id, e.g. socket 205 for PG_Boy, or -1 when no entry
        /// matches.
        /// </summary>
        public int GetGenderOutfitID(PlayerGender gender)
        {
            for (int i = 0; i < EquipedOutfitList.Count; i++)
            {
                if (EquipedOutfitList[i].SocketID >= 200 && gender == PlayerGender.PG_Boy)
                {
                    return EquipedOutfitList[i].OutfitID;
                }
                else if (EquipedOutfitList[i].SocketID < 200 && gender == PlayerGender.PG_Girl)
                {
                    return EquipedOutfitList[i].OutfitID;
                }

            }

            return -1;
        }

        public int GetChallengeScoreCount(int Score)
        {
            int count = 0;
            // Counts entries across all levels whose score is at least Score; with scores 50, 80
            // and 95 and Score 80 the result is 2.
            for (int i = challengeStat.Count - 1; i >= 0; --i)
            {
                if (challengeStat[i].Score >= Score)
                    count++;
            }
            return count;
        }

        /// <summary>
        /// Keeps one entry per level and challenge group, holding the best score: a stored 80 is
        /// replaced by 90, while a new 80 or lower returns with no change.
        /// </summary>
        public void UpdateLevelChallenge(int levelId, int challenge, float score)
        {
            ChallengeStat stat;
            for (int i = challengeStat.Count - 1; i >= 0; --i)
            {
                if (challengeStat[i].LevelID == levelId && challengeStat[i].groupID == challenge)
                {
                    if (challengeStat[i].Score < score)
                    {
                        // The better score is appended below as a new entry, so the replaced
                        // record moves to the end of the list.
                        challengeStat.RemoveAt(i);
                        break;
                    }
                    else
                    {
                        return;
                    }
                }
            }
            stat = new ChallengeStat();
            stat.LevelID = levelId;
            stat.groupID = challenge;
            stat.Score = score;
            challengeStat.Add(stat);
        }

        /// <summary>
        /// Vibration is on unless the first preference entry mutes it; with no entry the result is
        /// on.
        /// </summary>
        public bool IsVibrationOn()
        {
            if (UserPref.Count > 0)
            {
                return (UserPref[0].MuteVibration == false);
            }

            return true;
        }

        /// <summary>
        /// Each Change method follows this shape: with no entry it adds the defaults with one field
        /// changed, otherwise it edits the first entry.
        /// </summary>
        public void ChangeVibration(bool mute)
        {
            if (UserPref.Count == 0)
            {
                UserPrefStat s = GetDefaultPref();
                s.MuteVibration = mute;
                UserPref.Add(s);
            }
            else
            {
                UserPrefStat s = UserPref[0];
                s.MuteVibration = mute;

                // The edited value is removed and appended rather than written in place, so with a
                // single stored entry it returns to index 0, which the readers here use.
                UserPref.RemoveAt(0);
                UserPref.Add(s);
            }
        }

        public void ChangeResolution(int type)
        {
            if (UserPref.Count == 0)
            {
                UserPrefStat s = GetDefaultPref();
                s.Resolution = type;
                UserPref.Add(s);
            }
            else
            {
                UserPrefStat s = UserPref[0];
                s.Resolution = type;

                UserPref.RemoveAt(0);
                UserPref.Add(s);
            }
        }
        public void ChangeFullScreen(bool type)
        {
            if (UserPref.Count == 0)
            {
                UserPrefStat s = GetDefaultPref();
                s.FullScreen = type;
                UserPref.Add(s);
            }
            else
            {
                UserPrefStat s = UserPref[0];
                s.FullScreen = type;

                UserPref.RemoveAt(0);
                UserPref.Add(s);
            }
        }
        public void ChangeLanguage(string lang)
        {
            if (UserPref.Count == 0)
            {
                UserPrefStat s = GetDefaultPref();
                s.Language = lang;
                UserPref.Add(s);
            }
            else
            {
                UserPrefStat s = UserPref[0];
                s.Language = lang;

                UserPref.RemoveAt(0);
                UserPref.Add(s);
            }
        }
        public void ChangeSoundVolume(float value)
        {
            if (UserPref.Count == 0)
            {
                UserPrefStat s = GetDefaultPref();
                s.SoundVolume = value;
                UserPref.Add(s);
            }
            else
            {
                UserPrefStat s = UserPref[0];
                s.SoundVolume = value;

                UserPref.RemoveAt(0);
                UserPref.Add(s);
            }
        }
        public void ChangeGraphicsQuality(int value)
        {
            if (UserPref.Count == 0)
            {
                UserPrefStat s = GetDefaultPref();
                s.Quality = value;
                UserPref.Add(s);
            }
            else
            {
                UserPrefStat s = UserPref[0];
                s.Quality = value;

                UserPref.RemoveAt(0);
                UserPref.Add(s);
            }
        }
        public void ChangeChineseRegion(bool isChinese)
        {
            if (UserPref.Count == 0)
            {
                UserPrefStat s = GetDefaultPref();
                s.ChineseRegion = isChinese;
                UserPref.Add(s);
            }
            else
            {
                UserPrefStat s = UserPref[0];
                s.ChineseRegion = isChinese;

                UserPref.RemoveAt(0);
                UserPref.Add(s);
            }
        }

        public void ChangePhotonRegion(string region)
        {
            if (UserPref.Count == 0)
            {
                UserPrefStat s = GetDefaultPref();
                s.PhotonRegion = region;
                UserPref.Add(s);
            }
            else
            {
                UserPrefStat s = UserPref[0];
                s.PhotonRegion = region;
                UserPref.RemoveAt(0);
                UserPref.Add(s);
            }
        }

        /// <summary>
        /// List.Contains detects duplicates, so the equality of PlatformUser decides; a duplicate
        /// logs an error instead of being added.
        /// </summary>
        public void AddBlockedUsers(PlatformUser userData)
        {
            if (!this.BlockedUsers.Contains(userData))
            {
                this.BlockedUsers.Add(userData);
            }
            else
            {
                Debug.LogError("El user " + userData.ToString() + " ya está bloqueado");
            }
        }

        public void RemoveBlockedUser(PlatformUser userData)
        {
            this.BlockedUsers.Remove(userData);
        }

        /// <summary>
        /// Returns the first blocked user with this id, or the default value of PlatformUser when
        /// none matches.
        /// </summary>
        public PlatformUser FindUserById(string userId)
        {
            return BlockedUsers.Find(x => x.UserId == userId);
        }

        /// <summary>
        /// Matches by substring: a nickname of Sam_01 counts as blocked when any stored UserNick is
        /// Sam.
        /// </summary>
        public bool UserIsBlocked(string userNickName)
        {
            for (int i = 0; i < BlockedUsers.Count; i++)
            {
                if (userNickName.Contains(BlockedUsers[i].UserNick))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Builds nick#id; for each blocked user in order, e.g. ab#42;cd#7; for two users, and an
        /// empty string when the list is empty.
        /// </summary>
        public string GetBlockedFriendsString()
        {
            string blockedFriendsString = string.Empty;
            for (int i = 0; i < BlockedUsers.Count; i++)
            {
                blockedFriendsString += BlockedUsers[i].UserNick + "#" + BlockedUsers[i].UserId + ";";
            }

            return blockedFriendsString;
        }

        /// <summary>
        /// Returns the ChineseRegion flag of the first preference entry, or false when there is
        /// none.
        /// </summary>
        public bool GetPSOnlyValue()
        {
            if (UserPref.Count > 0)
            {
                return UserPref[0].ChineseRegion;
            }
            return false;
        }

        UserPrefStat GetDefaultPref()
        {
            // Defaults: the current localization language, full volume, full screen, Resolution
            // -1, Quality 3, vibration on, ChineseRegion off and an empty Photon region.
            return new UserPrefStat() { Language = LocalizationManager.GetInstance().GetLanguage(), SoundVolume = 1.0f, FullScreen = true, Resolution = -1, Quality = 3, MuteVibration = false, ChineseRegion = false, PhotonRegion = string.Empty };
        }

        /// <summary>
        /// Moves or creates the level's record, adds one to EnterCount and returns true only when
        /// the count is then exactly 1; a record entered twice before goes to 3 and returns false.
        /// </summary>
        public bool EnterLevelStat(int levelId)
        {
            LevelStat stat = new LevelStat();
            stat.LevelID = levelId;
            for (int i = levelFinishStat.Count - 1; i >= 0; --i)
            {
                if (levelFinishStat[i].LevelID == levelId)
                {
                    stat = levelFinishStat[i];
                    levelFinishStat.RemoveAt(i);
                    break;
                }
            }

            stat.EnterCount++;
            levelFinishStat.Add(stat);
            return stat.EnterCount == 1;
        }

        /// <summary>
        /// Counts records with at least one finish, so levels that were entered but never finished
        /// are left out.
        /// </summary>
        public int GetFinishedLevelCount()
        {
            int count = 0;
            for (int i = levelFinishStat.Count - 1; i >= 0; --i)
            {
                if (levelFinishStat[i].FinishCount > 0)
                    count++;
            }
            return count;
        }

        /// <summary>
        /// Adds a finish to the level's record. The first finish stores the given values; later
        /// ones keep the fewest deaths, the shortest time and the highest match. Example: stored
        /// deaths 5 and time 120, with new values 3 and 150, become 3 and 120.
        /// </summary>
        public void FinishLevelStat(int levelId, int deadTimes, int UseTime, float match)
        {
            LevelStat stat = new LevelStat();
            stat.LevelID = levelId;
            for (int i = levelFinishStat.Count - 1; i >= 0; --i)
            {
                if (levelFinishStat[i].LevelID == levelId)
                {
                    // Takes the stored record so its counts and best values carry over; without a
                    // match, the new record with only LevelID set is used.
                    stat = levelFinishStat[i];
                    levelFinishStat.RemoveAt(i);
                    break;
                }
            }
            // A FirstTime of zero marks a record that has never been finished; it is then stamped
            // with Timestamp.Current.
            if (stat.FirstTime == 0)
            {
                stat.FirstTime = Timestamp.Current;
                stat.DeadTimes = deadTimes;
                stat.UseTime = UseTime;
                stat.MatchValue = match;
            }
            else
            {
                if (stat.DeadTimes > deadTimes)
                {
                    stat.DeadTimes = deadTimes;
                }

                if (stat.UseTime > UseTime)
                {
                    stat.UseTime = UseTime;
                }

                if (stat.MatchValue < match)
                {
                    stat.MatchValue = match;
                }
            }

            stat.FinishCount++;
            levelFinishStat.Add(stat);
        }

        /// <summary>
        /// A level counts as finished only if its record has a FinishCount above zero; a record
        /// created by EnterLevelStat alone does not count.
        /// </summary>
        public bool IsLevelFinish(int levelId)
        {
            for (int i = levelFinishStat.Count - 1; i >= 0; --i)
            {
                if (levelFinishStat[i].LevelID == levelId && levelFinishStat[i].FinishCount > 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Sums collectCount over entries of the given type in both pendingCollect and
        /// commintCollect, e.g. 2 pending and 3 committed give 5.
        /// </summary>
        public int GetCollectCount(ItemType type)
        {
            int count = 0;
            foreach (var item in collectData.pendingCollect)
            {
                if (item.type == type)
                {
                    count += item.collectCount;
                }
            }

            foreach (var item in collectData.commintCollect)
            {
                if (item.type == type)
                {
                    count += item.collectCount;
                }
            }

            return count;
        }

        /// <summary>
        /// Clears unlocks, save points, achievements, outfits, suits and collected items; level and
        /// challenge stats, preferences, blocked users, friends and flags are kept.
        /// </summary>
        public void Init()
        {
            UnlockLevelList.Clear();
            SavePoints.Clear();
            Achievements.Clear();
            UnlockOutfitList.Clear();
            UnlockSuitList.Clear();
            EquipedOutfitList.Clear();
            collectData.Clear();
        }
    }
}
