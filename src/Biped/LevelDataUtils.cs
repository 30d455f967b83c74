/*
 * Answers level-progress questions by scanning the level data table from ExcelDataManager,
 * combined with completion flags from ArchiveManager.data. Each method fetches the reader again
 * and walks the rows by index; nothing is cached. Single-level checks look a row up by ID instead.
 * GetRelayOnLevelList parses a pipe-separated ID string into a caller's list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class LevelDataUtils : SimpleSingleton<LevelDataUtils>
    {
        /// <summary>
        /// Starts from the row count and subtracts each row whose bMainLevel is false. Example: 10
        /// rows with 3 non-main rows gives 7.
        /// </summary>
        public int GetMainLevelCnt()
        {
            LevelDataTableReader reader = ExcelDataManager.GetInstance().GetLevelDataTableReader();
            int sheetLength = reader.GetSheetDataLength();

            int allMainCnt = sheetLength;
            for (int i = 0; i < sheetLength; ++i)
            {
                if (reader.GetLevelSheetData_byIndex(i).bMainLevel == false)
                {
                    allMainCnt--;
                }
            }

            return allMainCnt;
        }

        /// <summary>
        /// Returns the first matching row's value; an unknown ID returns 0, the same as a level
        /// whose value is 0.
        /// </summary>
        public float GetBeaconValue(int levelID)
        {
            LevelDataTableReader reader = ExcelDataManager.GetInstance().GetLevelDataTableReader();
            int sheetLength = reader.GetSheetDataLength();

            for (int i = 0; i < sheetLength; ++i)
            {
                LevelDataTableItem sData = reader.GetLevelSheetData_byIndex(i);

                if (sData.levelId == levelID)
                {
                    return sData.fBeaconValue;
                }
            }
            return 0;
        }

        /// <summary>
        /// Sums beacon values over finished levels of any kind, then clamps the total to 0–100.
        /// Example: finished rows worth 40 and 70 give 110, returned as 100.
        /// </summary>
        public float GetBeaconValue()
        {
            LevelDataTableReader reader = ExcelDataManager.GetInstance().GetLevelDataTableReader();
            int sheetLength = reader.GetSheetDataLength();

            float beaconValue = 0.0f;

            for (int i = 0; i < sheetLength; ++i)
            {
                LevelDataTableItem sData = reader.GetLevelSheetData_byIndex(i);
                if (ArchiveManager.data.IsLevelFinish(sData.levelId) == true)
                {
                    beaconValue += sData.fBeaconValue;
                }
            }

            return Mathf.Clamp(beaconValue, 0f, 100);
        }

        /// <summary>
        /// Counts main rows whose nGroupId equals group and whose level is finished.
        /// </summary>
        public int GetFinishedMainLevelCnt(int group)
        {
            LevelDataTableReader reader = ExcelDataManager.GetInstance().GetLevelDataTableReader();
            int sheetLength = reader.GetSheetDataLength();
            
            int mainCount = 0;
            for (int i = 0; i < sheetLength; ++i)
            {
                LevelDataTableItem sData = reader.GetLevelSheetData_byIndex(i);

                if (sData.bMainLevel == true && sData.nGroupId == group && ArchiveManager.data.IsLevelFinish(sData.levelId))
                {
                    mainCount++;
                }
            }


            return mainCount;
        }

        /// <summary>
        /// Starts from GetMainLevelCnt, which is a second full scan, and subtracts unfinished main
        /// levels. Example: 7 main levels with 2 unfinished gives 5.
        /// </summary>
        public int GetFinishedMainLevelCnt()
        {
            LevelDataTableReader reader = ExcelDataManager.GetInstance().GetLevelDataTableReader();
            int sheetLength = reader.GetSheetDataLength();

            int mainCount = GetMainLevelCnt();
            for (int i = 0; i < sheetLength; ++i)
            {
                LevelDataTableItem sData = reader.GetLevelSheetData_byIndex(i);

                if (sData.bMainLevel == true)
                {
                    if (ArchiveManager.data.IsLevelFinish(sData.levelId) == false)
                    {
                        mainCount--;
                    }
                }
            }

            return mainCount;
        }

        /// <summary>
        /// Counts finished rows flagged bChallangeLevel, independent of bMainLevel.
        /// </summary>
        public int GetFinishedProLevelCnt()
        {
            LevelDataTableReader reader = ExcelDataManager.GetInstance().GetLevelDataTableReader();
            int sheetLength = reader.GetSheetDataLength();

            int procount = 0;
            for (int i = 0; i < sheetLength; ++i)
            {
                LevelDataTableItem sData = reader.GetLevelSheetData_byIndex(i);

                if (sData.bChallangeLevel == true)
                {
                    if (ArchiveManager.data.IsLevelFinish(sData.levelId))
                    {
                        procount++;
                    }
                }
            }

            return procount;
        }

        /// <summary>
        /// A training level is a main level whose beacon value is exactly 0, compared as a float;
        /// the row is looked up twice.
        /// </summary>
        public bool IsTrainingLevel(int levelID)
        {
            LevelDataTableReader reader = ExcelDataManager.GetInstance().GetLevelDataTableReader();
            return (reader.GetLevelSheetData_byID(levelID).bMainLevel == true && reader.GetLevelSheetData_byID(levelID).fBeaconValue == 0);
        }

        public bool IsMainLevel(int levelID)
        {
            LevelDataTableReader reader = ExcelDataManager.GetInstance().GetLevelDataTableReader();
            return reader.GetLevelSheetData_byID(levelID).bMainLevel;
        }

        /// <summary>
        /// Uses "not main", whereas GetFinishedProLevelCnt counts bChallangeLevel rows, so the two
        /// agree only when every non-main row carries that flag.
        /// </summary>
        public bool IsProLevel(int levelID)
        {
            return !IsMainLevel(levelID);
        }

        /// <summary>
        /// Appends to level without clearing it. "3|7|12" adds 3, 7 and 12; null or empty input
        /// adds nothing. int.Parse throws FormatException on a non-numeric piece, such as the empty
        /// piece in "3||7".
        /// </summary>
        public void GetRelayOnLevelList(string list, List<int> level)
        {
            if(string.IsNullOrEmpty( list ) == false)
            {
                string[] reliance_levl = list.Split('|');
                for (int i = 0; i < reliance_levl.Length; i++)
                {
                    level.Add(int.Parse(reliance_levl[i]));
                }
            }
        }
    }
}
