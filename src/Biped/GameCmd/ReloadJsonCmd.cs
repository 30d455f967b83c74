
/*
 * Console command "reloadjson" that asks ExcelDataManager to reload its table data and returns
 * true. It takes no parameters, so any tokens after the header are ignored.
 */
namespace Biped.GameCmd
{
    public class ReloadJsonCmd : IGameCommand
    {
        public override GameCommadType cmdType
        {
            get
            {
                return GameCommadType.CMD_RELOADJSON;
            }
        }

        protected override bool Execute(string[] args)
        {
            if (args.Length != 0)
            {
                ExcelDataManager.GetInstance().ReloadExcelData();
                return true;
            }
            return false;
        }

        public override string CommadHeader()
        {
            return "reloadjson";
        }

        protected override string GetHelper()
        {
            return "reloadjson";
        }

        protected override string GetRespInfo()
        {
            return "";
        }
    }

}
