
/*
 * Console command "unlock n" that unlocks levels through LevelUnlockMgr, passing true along with
 * each level number. Without a number it returns false.
 */
namespace Biped.GameCmd
{
    public class UnLockLevelCmd : IGameCommand
    {
        public override GameCommadType cmdType
        {
            get
            {
                return GameCommadType.CMD_UNLOCK;
            }
        }

        protected override bool Execute(string[] args)
        {
            if (args.Length > 1)
            {
                int cmdArgs = int.Parse(args[1]);
                // Any value outside 0 to 30 unlocks every level from 0 through 30, so "unlock -1"
                // makes 31 UnLockLevel calls, while "unlock 7" unlocks only level 7.
                if (cmdArgs < 0 || cmdArgs >= 31)
                {
                    for(int i = 0; i < 31; i++)
                    {
                        SimpleSingleton<LevelUnlockMgr>.Instance.UnLockLevel(i, true);
                    }
                }
                else
                {
                    SimpleSingleton<LevelUnlockMgr>.Instance.UnLockLevel(cmdArgs, true);
                }
                
                return true;
            }
            return false;
        }

        public override string CommadHeader()
        {
            return "unlock";
        }

        protected override string GetHelper()
        {
            return "unlock levelno";
        }

        protected override string GetRespInfo()
        {
            return "";
        }
    }
}
