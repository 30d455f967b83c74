/*
 * Console command "finish" that, when a current level exists, marks it complete through
 * SetLevelComplete with a fixed argument. Level.CurLevel is tested with Unity object truthiness.
 * Without a level it does nothing, and it returns false in both cases.
 */
namespace Biped.GameCmd
{
    public class FinishLevelCmd : IGameCommand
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
            if (Level.CurLevel) Level.CurLevel.SetLevelComplete(0.001f);
            return false;
        }

        public override string CommadHeader()
        {
            return "finish";
        }

        protected override string GetHelper()
        {
            return "finish";
        }

        protected override string GetRespInfo()
        {
            return "";
        }
    }
}
