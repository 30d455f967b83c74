
/*
 * Locks levels in the save archive from the console. "lock n" targets level ID n, and any negative
 * n targets every displayed level. In both cases only rows with a non-empty relayOnLevelList are
 * locked. Afterwards LevelUnlockMgr recomputes its unlock flags.
 */
namespace Biped.GameCmd
{
    public class LockLevelCmd : IGameCommand
    {
        public override GameCommadType cmdType
        {
            get
            {
                return GameCommadType.CMD_LOCK;
            }
        }

        protected override bool Execute(string[] args)
        {
            if (args.Length > 1)
            {
                int cmdArgs = int.Parse(args[1]);
                // A missing reader or row, or an empty relayOnLevelList, skips locking without any
                // message.
                if (cmdArgs >= 0)
                {
                    var pLevelDataReader = ExcelDataManager.GetInstance().GetLevelDataTableReader();
                    if (pLevelDataReader != null)
                    {
                        LevelDataTableItem levelDataItem = pLevelDataReader.GetLevelSheetData_byID(cmdArgs);
                        if (levelDataItem != null)
                        {
                            if (!string.IsNullOrEmpty(levelDataItem.relayOnLevelList))
                            {
                                SimpleSingleton<ArchiveManager>.Instance.LockLevel(cmdArgs);
                            }
                        }
                    }
                }
                else
                {
                    var pLevelDataReader = ExcelDataManager.GetInstance().GetLevelDataTableReader();
                    if (pLevelDataReader != null)
                    {
                        // Walks rows by index from 0 to GetDisplayLevelDataLength()-1 and locks
                        // each by its row's levelId, so IDs need not match indexes.
                        for (int i = 0; i < pLevelDataReader.GetDisplayLevelDataLength(); i++)
                        {
                            LevelDataTableItem levelDataItem = pLevelDataReader.GetLevelSheetData_byIndex(i);
                            if (levelDataItem != null)
                            {
                                if (!string.IsNullOrEmpty(levelDataItem.relayOnLevelList))
                                {
                                    SimpleSingleton<ArchiveManager>.Instance.LockLevel(levelDataItem.levelId);
                                }
                            }
                        }
                    }
                }
                // Runs whenever an argument was given, even if nothing was locked. A non-numeric
                // argument throws before reaching here.
                SimpleSingleton<LevelUnlockMgr>.Instance.CalcUnlockFlag();
                return true;
            }
            return false;
        }

        public override string CommadHeader()
        {
            return "lock";
        }

        protected override string GetHelper()
        {
            return "lock levelno";
        }

        protected override string GetRespInfo()
        {
            return "";
        }
    }
}
