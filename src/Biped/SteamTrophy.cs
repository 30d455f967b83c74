/*
 * Trophy back ends for two platforms: one forwards to EOSAchievements, the other drives Steam
 * achievements and stats through Steamworks. The Steam side requests current stats in
 * RegisterTrophy and waits for the ESteamTrophyRegister event. Only then does it mark itself ready
 * and subscribe to game events. Its handlers recount progress from the saved archive and the level
 * table and push the counts into Steam stats. Stats only ever move upward, and each write is
 * uploaded with StoreStats.
 */
using Steamworks;
using System;
using UnityEngine;

namespace Biped
{
    public class EOSTrophy : TrophyImpl
    {
        public void UnLockTrophy(int trophyId)
        {
            // Forwards the id directly; this side keeps no readiness flag.
            EOSAchievements.UnlockAchievement(trophyId);
        }

        public void RegisterTrophy()
        {
            EOSAchievements.RegisterAchievement();
        }
    }

    public class SteamTrophy : TrophyImpl
    {
		/// <summary>
		/// Achievement API names are this prefix plus the numeric trophy id.
		/// </summary>
		public static readonly string TROPHY_PRE = "Achievement_";
		public static readonly string CHALLENGE90_STAT = "ChallengeScore90";
		public static readonly string SINGLVPASS_STAT = "SingleLevelPass";
		public static readonly string CHALLENGELVPASS_STAT = "ChallengeLevelPass";
		public static readonly string STARCOLLECT_STAT = "StarCollect";
		public static readonly string OUTFITUNLOCK_STAT = "OutfitUnLock";

        /// <summary>
        /// Wipes stats and achievements on Steam, clearing achievements with ids 0 through 19 by
        /// name, and then uploads the result with StoreStats.
        /// </summary>
        public static void Reset()
        {
            SteamUserStats.ResetAllStats(true);
            
            for (int n = 0; n < 20; ++n)
            {
                SteamUserStats.ClearAchievement(TROPHY_PRE + n.ToString());
            }

            UpdateStatValue(CHALLENGE90_STAT, 0);
            UpdateStatValue(SINGLVPASS_STAT, 0);
            UpdateStatValue(CHALLENGELVPASS_STAT, 0);
            UpdateStatValue(STARCOLLECT_STAT, 0);
            UpdateStatValue(OUTFITUNLOCK_STAT, 0);
            SteamUserStats.StoreStats();
        }

        /// <summary>
        /// Set once stats have arrived; until then, UnLockTrophy drops requests rather than queuing
        /// them.
        /// </summary>
        bool isInit = false;

        public void UnLockTrophy(int trophyId)
        {
            if (isInit)
            {
                // Trophy id 7, for example, becomes Achievement_7.
                SteamUserStats.SetAchievement(TROPHY_PRE + trophyId.ToString());
                SteamUserStats.StoreStats();
            }
        }

        /// <summary>
        /// Starts the asynchronous stats fetch. OnInitSucc runs when ESteamTrophyRegister fires.
        /// </summary>
        public void RegisterTrophy()
        {

            SteamUserStats.RequestCurrentStats();
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ESteamTrophyRegister, OnInitSucc);
        }

        /// <summary>
        /// Logs the fetched stats and only then subscribes the progress handlers, so none of them
        /// runs before stats are available.
        /// </summary>
        void OnInitSucc(object ev)
        {
            isInit = true;

            Logger.LogInfo("stat: SteamName - " + SteamFriends.GetPersonaName());
            
            int res;
            SteamUserStats.GetStat(CHALLENGE90_STAT, out res);
            Logger.LogInfo("stat:" + CHALLENGE90_STAT + " " + res.ToString());
            SteamUserStats.GetStat(SINGLVPASS_STAT, out res);
            Logger.LogInfo("stat:" + SINGLVPASS_STAT + " " + res.ToString());
            SteamUserStats.GetStat(CHALLENGELVPASS_STAT, out res);
            Logger.LogInfo("stat:" + CHALLENGELVPASS_STAT + " " + res.ToString());
            SteamUserStats.GetStat(STARCOLLECT_STAT, out res);
            Logger.LogInfo("stat:" + STARCOLLECT_STAT + " " + res.ToString());
            SteamUserStats.GetStat(OUTFITUNLOCK_STAT, out res);
            Logger.LogInfo("stat:" + OUTFITUNLOCK_STAT + " " + res.ToString());
            
            Logger.LogInfo("featch usrstat succ!");

			Logger.LogInfo("_____ Register Events in SteamClass");
			
			SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EChallengeOver, new OnEventDelegate(OnChallengeOver));
			SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELevelFinish, new OnEventDelegate(OnLevelFinish));
			SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ETakenUnique, new OnEventDelegate(OnTakenUnique));
			SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EOutfitUnLock, new OnEventDelegate(OnOutfitUnLock));
			// ESaveTrigger only uploads; the other events recompute stat values.
			SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ESaveTrigger, new OnEventDelegate(OnSave));
		}

		void OnSave(object ev)
		{
			SteamUserStats.StoreStats();
		}

		void OnChallengeOver(object ev)
		{
			int count = ArchiveManager.data.GetChallengeScoreCount(90);
			UpdateStatValue(CHALLENGE90_STAT, count);
		}

		/// <summary>
		/// Stored 4 with value 6 writes 6 and uploads it; value 3 leaves the stat as it is. When
		/// GetStat fails, nothing is written.
		/// </summary>
		static void UpdateStatValue(string statKey, int value)
		{
			int statVal;
			if (SteamUserStats.GetStat(statKey, out statVal))
			{
				if (statVal < value)
				{
					SteamUserStats.SetStat(statKey, value);

					Logger.LogInfo("update stat from " + statVal.ToString() + " to" + value.ToString());
					SteamUserStats.StoreStats();
				}
			}
		}

		/// <summary>
		/// Recomputes all five stats from saved progress on every level finish.
		/// </summary>
		void OnLevelFinish(object ev)
		{
			UpdateStatValue(SINGLVPASS_STAT, SingleLevelCount());

			
            Logger.LogInfo(string.Format("_____ OnLevelFinish ChallengeLevelCount():{0}", ChallengeLevelCount()));
			UpdateStatValue(CHALLENGELVPASS_STAT, ChallengeLevelCount());

			UpdateStatValue(STARCOLLECT_STAT, ArchiveManager.data.collectData.uniqueList.Count);

			UpdateStatValue(OUTFITUNLOCK_STAT, OutfitUnLockCount());

			UpdateStatValue(CHALLENGE90_STAT, ArchiveManager.data.GetChallengeScoreCount(90));
		}

		void OnTakenUnique(object ev)
		{
			int totalUnique = (int)ArchiveManager.data.collectData.UniqueCnt();
			UpdateStatValue(STARCOLLECT_STAT, totalUnique);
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
		/// Counts visible one-player levels that the archive marks finished; returns 0 when the
		/// level table reader is null.
		/// </summary>
		int SingleLevelCount()
		{
			int count = 0;

			var excelData = ExcelDataManager.GetInstance();
			LevelDataTableReader levelReader = excelData.GetLevelDataTableReader();
			if (levelReader != null)
			{
				for (int n = 0; n < levelReader.GetLevelDataLength(); ++n)
				{
					LevelDataTableItem data = levelReader.GetLevelSheetData_byIndex(n);
					if (data.defaultPlayerNum == 1 && data.bShowLevel)
					{
						if (ArchiveManager.data.IsLevelFinish(data.levelId))
						{
							count++;
						}
					}
				}
			}

			return count;
		}

		/// <summary>
		/// Same walk as SingleLevelCount, but over visible challenge levels, logging each finished
		/// one.
		/// </summary>
		int ChallengeLevelCount()
		{
			int count = 0;

			var excelData = ExcelDataManager.GetInstance();
			LevelDataTableReader levelReader = excelData.GetLevelDataTableReader();
			if (levelReader != null)
			{
				for (int n = 0; n < levelReader.GetLevelDataLength(); ++n)
				{
					LevelDataTableItem data = levelReader.GetLevelSheetData_byIndex(n);
					if (data.bChallangeLevel && data.bShowLevel)
					{
						if (ArchiveManager.data.IsLevelFinish(data.levelId))
						{
							Logger.LogInfo(string.Format("ChallengeLevelCount level completed:{0} id {1}", data.levelName, data.levelId));
							count++;
						}
					}
				}
			}

			return count;
		}
    }
}
