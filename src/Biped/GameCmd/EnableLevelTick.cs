/*
 * Console command "leveltick" that alternates the current level's ecsDebug flag: the first call
 * sets it true, the next false, and so on. The toggle state lives in this instance's own enable
 * field, separate from the field in EnableGameObject.
 */
namespace Biped.GameCmd
{
    public class EnableLevelTick : IGameCommand
    {
        public override GameCommadType cmdType
        {
            get
            {
                return GameCommadType.CMD_ENABLELEVELTICK;
            }
        }

        protected override bool Execute(string[] args)
        {
            Level.CurLevel.ecsDebug = enable;
            enable = !enable;
            return true;
        }

        public override string CommadHeader()
        {
            return "leveltick";
        }

        protected override string GetHelper()
        {
            return "leveltick";
        }

        protected override string GetRespInfo()
        {
            return "";
        }

        private bool enable = true;
    }
}
