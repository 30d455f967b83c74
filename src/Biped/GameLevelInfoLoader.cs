using System.Collections.Generic;

namespace Biped
{
    /// <summary>
    /// The levels of the level table with their lock state as the level list shows it, for the
    /// debug level list.
    /// </summary>
    public class GameLevelInfoLoader
    {
        public static GameLevelInfoLoader instance = new GameLevelInfoLoader();

        public List<LevelInfo> levels = new List<LevelInfo>();

        public void LoadLevel()
        {
            levels.Clear();
            LevelDataTableReader reader = ExcelDataManager.GetInstance().GetLevelDataTableReader();
            int count = reader.GetSheetDataLength();
            for (int i = 0; i < count; i++)
            {
                LevelInfo info = new LevelInfo();
                info.levelId = reader.GetSheetRecord(i).levelId;
                info.bLevelLock = GameUIDataUtil.GetInstance().IsLevelLock(info.levelId);
                levels.Add(info);
            }
        }
    }
}
