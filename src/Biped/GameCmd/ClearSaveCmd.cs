/*
 * Console command "clear" that calls ArchiveManager.NewGame and returns true; any tokens after the
 * header are ignored. GameCommandSystem stores it under the CMD_CLEAR key, and that key is what
 * puts its header in the lookup table.
 */
namespace Biped.GameCmd
{
    public class ClearSaveCmd : IGameCommand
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
            SimpleSingleton<ArchiveManager>.Instance.NewGame();
            return true;
        }

        public override string CommadHeader()
        {
            return "clear";
        }

        protected override string GetHelper()
        {
            return "clear";
        }

        protected override string GetRespInfo()
        {
            return "";
        }

        private bool enable = true;
    }
}
