/*
 * Console command "load levelID saveIdx" that sends an ELoadSavePoint event carrying both numbers
 * through EventManager. It does not load anything itself.
 */
namespace Biped.GameCmd
{
    public class LoadCmd : IGameCommand
    {
        public override GameCommadType cmdType
        {
            get
            {
                return GameCommadType.CMD_LOAD;
            }
        }

        /// <summary>
        /// Needs both levelID and saveIdx; with only one argument the command is rejected.
        /// </summary>
        protected override bool Execute(string[] args)
        {
            if (args.Length > 2)
            {
                // uint.Parse throws on negative or non-numeric input such as "load -1 0", so only
                // values of zero and up reach the event. Tokens after saveIdx are ignored.
                uint levelID = uint.Parse(args[1]);
                uint saveIdx = uint.Parse(args[2]);
                if(saveIdx >= 0 && levelID >= 0)
                {
                    EventLoadSavePoint e = new EventLoadSavePoint(EEvent.ELoadSavePoint);
                    e.levelID = levelID;
                    e.saveIdx = saveIdx;
                    SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELoadSavePoint, e);
                }
                return true;
            }
            return false;
        }

        public override string CommadHeader()
        {
            return "load";
        }

        protected override string GetHelper()
        {
            return "load levelID saveIdx";
        }

        protected override string GetRespInfo()
        {
            return "";
        }
    }
}
