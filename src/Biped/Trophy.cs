/*
 * Singleton that decides when trophies are earned and records them. Init subscribes handlers to
 * level, outfit, challenge and collectible events. Each handler walks the trophy table and keeps
 * the rows whose objective types it handles. It checks each row's string parameters against saved
 * progress or the current level, then calls UnLockTrophy. UnLockTrophy always stores the unlock in
 * the local archive. It also forwards the unlock to the platform back end once the player is
 * logged in and Update has created that back end.
 */
using UnityEngine;

namespace Biped
{
    public class Trophy : MonoSingleton<Trophy>
    {
        /// <summary>
        /// Stays null until Update sees a login, so unlocks made before then reach only the
        /// archive.
        /// </summary>
        TrophyImpl impl = null;
        public TrophyImpl Impl { get { return impl;  } }

        public virtual void UnLockTrophy(int trophyId)
        {
            Logger.LogInfo("try unlock trophy -----> " + trophyId.ToString());

            // The platform unlock needs both a login and a back end; the archive call below runs
            // regardless.
            if (SimpleSingleton<LobbySystem>.Instance.IsLoggedIn() && impl != null)
            {
                impl.UnLockTrophy(trophyId);
            }

            SimpleSingleton<ArchiveManager>.Instance.UnLockTrophy(trophyId);
        }

        public override void Init()
        {
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELevelFinish, OnLevelFinish);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EOutfitUnLock, OnOutfitUnLock);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EChallengeOver, OnChallengeOver);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ETakenUnique, OnTakenUnique);
        }

        public void AllSingleLevelFinishCheck()
        {
            // Unlocks trophy id 13 when every visible main one-player level is finished; it can be
            // called outside the event handlers.
            if (AllSingleLevelFinish())
            {
                UnLockTrophy(13);
            }
        }

        public void Update()
        {
            // Creates the Steam back end the first time a login is seen; impl stays set
            // afterwards, so RegisterTrophy runs once per instance.
            if (SimpleSingleton<LobbySystem>.Instance.IsLoggedIn() && impl == null)
            {
                var steamTrophy = new SteamTrophy();

                impl = steamTrophy;

                if (impl != null)
                {
                    impl.RegisterTrophy();
                }
            }
        }

        /// <summary>
        /// Validates each table row's parameters for its objective type and logs failures by trophy
        /// id; types without a case pass unchecked. int.Parse throws on a parameter that is not an
        /// integer, which stops the scan.
        /// </summary>
        void DoConfigCheck()
        {
            var reader = ExcelDataManager.GetInstance().GetBipedTrophyListTableReader();
            if(reader != null)
            {
                for (int n = 0; n < reader.GetSheetDataLength(); ++n)
                {
                    var trophyTable = reader.GetSheetRecord(n);

                    if (trophyTable != null)
                    {
                        Logger.LogInfo("begin trophyConfig trophy:" + trophyTable.TrophyID);

                        TrophyType trophyType = (TrophyType)trophyTable.ObjectiveType;

                        switch (trophyType)
                        {
                            case TrophyType.ChallengeScore:
                                {
                                    int limitScore = int.Parse(trophyTable.Parameter1);
                                    int limitCount = int.Parse(trophyTable.Parameter2);

                                    // Both the score threshold and the required count must be
                                    // positive.
                                    if (limitScore <= 0 || limitCount <= 0)
                                    {
                                        Logger.LogInfo("trophyConfig check fail trophy:" + trophyTable.TrophyID);
                                    }
                                }
                                break;
                            case TrophyType.UnLockSuit:
                                {
                                    int id = int.Parse(trophyTable.Parameter1);
                                    if (id <= 0)
                                    {
                                        Logger.LogInfo("trophyConfig check fail trophy:" + trophyTable.TrophyID);
                                    }
                                }
                                break;
                            case TrophyType.CollectMetal:
                                {
                                    int id = int.Parse(trophyTable.Parameter1);
                                    if (id <= 0)
                                    {
                                        Logger.LogInfo("trophyConfig check fail trophy:" + trophyTable.TrophyID);
                                    }
                                }
                                break;
                            case TrophyType.PassLevel:
                                {
                                    int level = int.Parse(trophyTable.Parameter1);
                                    // Level ids from 0 upward pass; -1 or below fails.
                                    if (level <= -1)
                                    {
                                        Logger.LogInfo("trophyConfig check fail trophy:" + trophyTable.TrophyID);
                                    }
                                }
                                break;
                            case TrophyType.PassLevelDead:
                                {
                                    int level = int.Parse(trophyTable.Parameter1);
                                    int count = int.Parse(trophyTable.Parameter2);
                                    // The level must be non-negative and the death limit positive;
                                    // this check and the timed one below log failures as errors.
                                    if (level < 0 || count <= 0)
                                    {
                                        Logger.LogError("trophyConfig check fail trophy:" + trophyTable.TrophyID);
                                    }
                                }
                                break;
                            case TrophyType.PassLevelInTime:
                                {
                                    int level = int.Parse(trophyTable.Parameter1);
                                    int time = int.Parse(trophyTable.Parameter2);
                                    if (level < 0 || time <= 0)
                                    {
                                        Logger.LogError("trophyConfig check fail trophy:" + trophyTable.TrophyID);
                                    }
                                }
                                break;
                            case TrophyType.PassAllSingleLevel:
                                // This type has no parameters to check.
                                break;
                        }

                        Logger.LogInfo("end trophyConfig trophy:" + trophyTable.TrophyID);
                    }
                }
            }
        }

        /// <summary>
        /// Unlocks each ChallengeScore row whose GetChallengeScoreCount(Parameter1) reaches
        /// Parameter2. With Parameter1 of 90 and Parameter2 of 5, a count of 5 or more unlocks. No
        /// already-unlocked check is made here, so a met row is passed to UnLockTrophy again on
        /// every event.
        /// </summary>
        void OnChallengeOver(object ev)
        {
            var reader = ExcelDataManager.GetInstance().GetBipedTrophyListTableReader();
            if (reader != null)
            {
                var archive = ArchiveManager.data;
                for (int n = 0; n < reader.GetSheetDataLength(); ++n)
                {
                    var trophyTable = reader.GetSheetRecord(n);

                    if (trophyTable != null)
                    {
                        TrophyType trophyType = (TrophyType)trophyTable.ObjectiveType;

                        switch (trophyType)
                        {
                            case TrophyType.ChallengeScore:
                                {
                                    int limitScore = int.Parse(trophyTable.Parameter1);
                                    int limitCount = int.Parse(trophyTable.Parameter2);

                                    if (archive.GetChallengeScoreCount(limitScore) >= limitCount)
                                    {
                                        UnLockTrophy(trophyTable.TrophyID);
                                    }
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parameter1 is read as a minimum number of unlocked outfits: 3 unlocks the row once the
        /// archive lists 3 or more.
        /// </summary>
        void OnOutfitUnLock(object ev)
        {
            var reader = ExcelDataManager.GetInstance().GetBipedTrophyListTableReader();
            if (reader != null)
            {
                for (int n = 0; n < reader.GetSheetDataLength(); ++n)
                {
                    var trophyTable = reader.GetSheetRecord(n);

                    if (trophyTable != null)
                    {
                        TrophyType trophyType = (TrophyType)trophyTable.ObjectiveType;

                        switch (trophyType)
                        {
                            case TrophyType.UnLockSuit:
                                {
                                    int limitCount = int.Parse(trophyTable.Parameter1);
                                    if (limitCount <= ArchiveManager.data.UnlockOutfitList.Count)
                                    {
                                        UnLockTrophy(trophyTable.TrophyID);
                                    }
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// CollectMetal rows compare Parameter1 with the archive's UniqueCnt here.
        /// </summary>
        void OnTakenUnique(object ev)
        {
            var reader = ExcelDataManager.GetInstance().GetBipedTrophyListTableReader();
            if (reader != null)
            {
                for (int n = 0; n < reader.GetSheetDataLength(); ++n)
                {
                    var trophyTable = reader.GetSheetRecord(n);

                    if (trophyTable != null)
                    {
                        TrophyType trophyType = (TrophyType)trophyTable.ObjectiveType;

                        switch (trophyType)
                        {
                            case TrophyType.CollectMetal:
                                {
                                    int limitCount = int.Parse(trophyTable.Parameter1);
                                    if (limitCount <= ArchiveManager.data.collectData.UniqueCnt())
                                    {
                                        UnLockTrophy(trophyTable.TrophyID);
                                    }
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks per-level objectives against the level just played, taken from
        /// GameRoomInfo.curLevelSelected, and checks the all-levels objectives against the full
        /// level table.
        /// </summary>
        void OnLevelFinish(object ev)
        {
            var reader = ExcelDataManager.GetInstance().GetBipedTrophyListTableReader();
            if (reader != null)
            {
                for (int n = 0; n < reader.GetSheetDataLength(); ++n)
                {
                    var trophyTable = reader.GetSheetRecord(n);

                    if (trophyTable != null)
                    {
                        TrophyType trophyType = (TrophyType)trophyTable.ObjectiveType;

                        switch (trophyType)
                        {
                            case TrophyType.PassLevel:
                                {
                                    int level = int.Parse(trophyTable.Parameter1);
                                    // Parameter1 holds a level id, compared with the selected
                                    // level cast to int.
                                    if (level == (int)GameRoomInfo.Instance.curLevelSelected)
                                    {
                                        UnLockTrophy(trophyTable.TrophyID);
                                    }
                                }
                                break;
                            case TrophyType.PassLevelDead:
                                {
                                    int level = int.Parse(trophyTable.Parameter1);
                                    // Death counts come from the global CreatureRegister; when it
                                    // is missing, the row is skipped.
                                    var r = ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_CreatureRegister) as CreatureRegister;
                                    if (level == (int)GameRoomInfo.Instance.curLevelSelected && r != null)
                                    {
                                        int count = int.Parse(trophyTable.Parameter2);

                                        // Parameter2 is the most deaths allowed: with 3, a
                                        // deadCount from 0 to 3 unlocks the row, but 4 does not.
                                        if (count >= r.deadCount)
                                        {
                                            UnLockTrophy(trophyTable.TrophyID);
                                        }
                                    }
                                }
                                break;
                            case TrophyType.PassLevelInTime:
                                {
                                    int level = int.Parse(trophyTable.Parameter1);
                                    if (level == (int)GameRoomInfo.Instance.curLevelSelected)
                                    {
                                        int time = int.Parse(trophyTable.Parameter2);
                                        // Elapsed ticks are prevTick from SaveLoadSystem plus the
                                        // current TickID. The sum times ONE_DIVIDED_BY_SIXTY is
                                        // truncated and must not exceed Parameter2. Taking the
                                        // factor as 1/60, 5000 plus 1000 ticks give 100, so a
                                        // Parameter2 of 100 unlocks and 99 does not.
                                        if(time >= (int)((TimeCounter.TickID + SaveLoadSystem.prevTick) * TimeUtil.ONE_DIVIDED_BY_SIXTY))
                                        {
                                            UnLockTrophy(trophyTable.TrophyID);
                                        }
                                    }
                                }
                                break;
                            case TrophyType.CollectMetal:
                                {
                                    int limitCount = int.Parse(trophyTable.Parameter1);
                                    // In this handler, the threshold is compared with the moon
                                    // item count rather than with UniqueCnt.
                                    if (limitCount <= ArchiveManager.data.collectData.GetItemCollectCount(ItemType.Item_Type_Moon))
                                    {
                                        UnLockTrophy(trophyTable.TrophyID);
                                    }
                                }
                                break;
                            case TrophyType.PassAllChallengeLevel:
                                {
                                    if (AllChallangeLevelFinish())
                                    {
                                        UnLockTrophy(trophyTable.TrophyID);
                                    }
                                }
                                break;
                            case TrophyType.PassAllSingleLevel:
                                {
                                    if (AllSingleLevelFinish())
                                    {
                                        UnLockTrophy(trophyTable.TrophyID);
                                    }
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false at the first visible challenge level that is not finished. When the level
        /// table reader is null, the loop is skipped and the result is true.
        /// </summary>
        bool AllChallangeLevelFinish()
        {
            var excelData = ExcelDataManager.GetInstance();
            LevelDataTableReader levelReader = excelData.GetLevelDataTableReader();
            if (levelReader != null)
            {
                for (int n = 0; n < levelReader.GetLevelDataLength(); ++n)
                {
                    LevelDataTableItem data = levelReader.GetLevelSheetData_byIndex(n);
                    if (data.bChallangeLevel && data.bShowLevel)
                    {
                        if (!ArchiveManager.data.IsLevelFinish(data.levelId))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Same walk as AllChallangeLevelFinish, but over visible one-player levels flagged as main
        /// levels; it also returns true when the reader is null.
        /// </summary>
        bool AllSingleLevelFinish()
        {
            var excelData = ExcelDataManager.GetInstance();
            LevelDataTableReader levelReader = excelData.GetLevelDataTableReader();
            if (levelReader != null)
            {
                for (int n = 0; n < levelReader.GetLevelDataLength(); ++n)
                {
                    LevelDataTableItem data = levelReader.GetLevelSheetData_byIndex(n);
                    if (data.defaultPlayerNum == 1 && data.bShowLevel && data.bMainLevel)
                    {
                        if (!ArchiveManager.data.IsLevelFinish(data.levelId))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }
    }
}
