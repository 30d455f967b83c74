
/*
 * Console command "clearstat" that calls SteamTrophy.Reset and then logs an info line. It takes no
 * arguments, ignores any extra tokens, and reports true once Reset returns.
 */
namespace Biped.GameCmd
{
    public class ClearStatCmd : IGameCommand
    {
        public override GameCommadType cmdType
        {
            get
            {
                return GameCommadType.CMD_CLEARSTAT;
            }
        }

        protected override bool Execute(string[] args)
        {
            SteamTrophy.Reset();
            Logger.LogInfo("clear all stats");
            return true;
        }

        public override string CommadHeader()
        {
            return "clearstat";
        }

        protected override string GetHelper()
        {
            return "clearstat";
        }

        protected override string GetRespInfo()
        {
            return "";
        }

        private bool enable = true;
    }
}
