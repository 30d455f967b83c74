/*
 * Links game progress to platform achievements through the rail SDK. The constructor gets the
 * achievement helper, creates a player-achievement object and registers two SDK callbacks;
 * RegisterTrophy then requests the player's achievements. Only a successful result sets isInitSucc
 * and registers the game-event handlers, so unlocks and resets before that do nothing. The
 * handlers recount progress from save data and send the counts as achievement progress. Stores are
 * issued on unlock, on reset and on the save event.
 */
using System;
using UnityEngine;
using rail;

namespace Biped
{
    public class WeGameTrophy : Biped.TrophyImpl
    {
        /// <summary>
        /// Unlock and reset build achievement names by appending a number to this prefix, so trophy
        /// 3 becomes Achievement_3.
        /// </summary>
        public static readonly string TROPHY_PRE = "Achievement_";
        public static readonly string CHALLENGE90_STAT = "Achievement_11";
        public static readonly string SINGLVPASS_STAT = "Achievement_13";
        public static readonly string CHALLENGELVPASS_STAT = "Achievement_14";
        public static readonly string STARCOLLECT_STAT = "Achievement_15";
        public static readonly string OUTFITUNLOCK_STAT = "Achievement_12";
        static readonly string STAT_FLAG = "Stat";

        /// <summary>
        /// Set only by a successful receive callback; UnLockTrophy and Reset check it first.
        /// </summary>
        static bool isInitSucc = false;
        /// <summary>
        /// Static so that the static Reset and UpdateStatValue can reach it; each construction
        /// replaces it.
        /// </summary>
        public static IRailPlayerAchievement playerAchievement = null;
        public static IRailAchievementHelper helper = null;

        public WeGameTrophy()
        {
            helper = rail_api.RailFactory().RailAchievementHelper();
        
            RailID id = new RailID(0);
            playerAchievement = helper.CreatePlayerAchievement(id);
      
            // ONInitCallBack answers the request made by RegisterTrophy, and OnStoreCB only logs
            // the result of each store.
            RailCallBackHelper.Instance.RegisterCallback(RAILEventID.kRailEventAchievementPlayerAchievementReceived, ONInitCallBack);
            RailCallBackHelper.Instance.RegisterCallback(RAILEventID.kRailEventAchievementPlayerAchievementStored, OnStoreCB);
        }

        public static void Reset()
        {
            if (isInitSucc)
            {
                // Cancels Achievement_0 through Achievement_19, then issues a single store after
                // the loop.
                for (int i=0;i<20;i++)
                {
                    playerAchievement.CancelAchievement(TROPHY_PRE + i.ToString());
                }
                playerAchievement.AsyncStoreAchievement("");
            }
        }

        void ONInitCallBack(RAILEventID id, rail.EventBase data)
        {
            PlayerAchievementReceived tmp = data as PlayerAchievementReceived;

            Logger.LogInfo("AchievementReceived ret:" + tmp.result.ToString());
            if (tmp.result == RailResult.kSuccess)
            {
                isInitSucc = true;

                // Registered here rather than in the constructor, so progress is sent only after
                // the player's achievements have loaded.
                SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EChallengeOver, OnChallengeOver, false);
                SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELevelFinish, OnLevelFinish,false);
                SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ETakenUnique, OnTakenUnique,false);
                SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EOutfitUnLock, OnOutfitUnLock,false);
                SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ESaveTrigger, OnSave,false);
            }
        }

        void OnStoreCB(RAILEventID id, rail.EventBase data)
        {
            PlayerAchievementStored tmp = data as PlayerAchievementStored;

            // A named result reports one achievement's progress; an empty name is logged as a
            // general store result.
            if (!string.IsNullOrEmpty(tmp.achievement_name))
            {
                Logger.LogInfo("AchievementStat ret:" + tmp.result.ToString() + " "
                    + tmp.group_achievement.ToString() + " "
                    + tmp.achievement_name + " " + tmp.current_progress.ToString()
                    + "/" + tmp.max_progress.ToString());
            }
            else
            {
                Logger.LogInfo("Achievement Store ret :" + tmp.result.ToString());
            }
        }

        void OnSave(object ev)
        {
            playerAchievement.AsyncStoreAchievement("");
        }

        void OnChallengeOver(object ev)
        {
            int count = ArchiveManager.data.GetChallengeScoreCount(90);
            UpdateStatValue(CHALLENGE90_STAT, count);
        }

        /// <summary>
        /// Callers pass current totals recounted from save data, not increments. A negative value
        /// would wrap when cast to UInt32.
        /// </summary>
        static void UpdateStatValue(string key,int value)
        {
            playerAchievement.AsyncTriggerAchievementProgress(key, (UInt32)value);
        }

        /// <summary>
        /// Refreshes all five progress stats together, so a stat whose own event did not fire is
        /// still brought up to date here.
        /// </summary>
        void OnLevelFinish(object ev)
        {
            UpdateStatValue(SINGLVPASS_STAT, SingleLevelCount());
            UpdateStatValue(CHALLENGELVPASS_STAT, ChallengeLevelCount());
            UpdateStatValue(STARCOLLECT_STAT, ArchiveManager.data.collectData.uniqueList.Count);
            UpdateStatValue(OUTFITUNLOCK_STAT, OutfitUnLockCount());

            UpdateStatValue(CHALLENGE90_STAT, ArchiveManager.data.GetChallengeScoreCount(90));
        }

        void OnTakenUnique(object ev)
        {
            int count = (int)ArchiveManager.data.collectData.UniqueCnt();
            UpdateStatValue(STARCOLLECT_STAT, count);
        }

        void OnOutfitUnLock(object ev)
        {
            UpdateStatValue(OUTFITUNLOCK_STAT, OutfitUnLockCount());
        }

        int OutfitUnLockCount()
        {
            return ArchiveManager.data.UnlockOutfitList.Count;
        }

        /// <summary>
        /// Counts levels that are shown, finished and have a default player count of 1.
        /// ChallengeLevelCount uses the same filter with the challenge flag instead.
        /// </summary>
        int SingleLevelCount()
        {
            int count = 0;
            LevelDataTableReader levelReader = ExcelDataManager.GetInstance().GetLevelDataTableReader();
            if (levelReader != null)
            {

                for (int i = 0; i < levelReader.GetLevelDataLength(); i++)
                {
                    LevelDataTableItem data = levelReader.GetLevelSheetData_byIndex(i);
                    if (data.defaultPlayerNum == 1 && data.bShowLevel && ArchiveManager.data.IsLevelFinish(data.levelId))
                    {
                        count++;
                    }
                }
            }

            return count;
        }

        int ChallengeLevelCount()
        {
            int count = 0;
            LevelDataTableReader levelReader = ExcelDataManager.GetInstance().GetLevelDataTableReader();
            if (levelReader != null)
            {

                for (int i = 0; i < levelReader.GetLevelDataLength(); i++)
                {
                    LevelDataTableItem data = levelReader.GetLevelSheetData_byIndex(i);
                    if (data.bChallangeLevel && data.bShowLevel && ArchiveManager.data.IsLevelFinish(data.levelId))
                    {
                        count++;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Marks the achievement and stores it at once; trophy 7 unlocks Achievement_7.
        /// </summary>
        public void UnLockTrophy(int trophyId)
        {
            if (isInitSucc)
            {
                playerAchievement.MakeAchievement(TROPHY_PRE + trophyId.ToString());
                playerAchievement.AsyncStoreAchievement("");
            }
        }
  
        /// <summary>
        /// Must be called after construction, because only a successful answer to this request
        /// enables the rest of the class.
        /// </summary>
        public void RegisterTrophy()
        {
            playerAchievement.AsyncRequestAchievement("");
        }
    }

}
