/*
 * Console command "shadow n" that sets Unity's global shadow resolution from an integer. With no
 * value it changes nothing and still returns true.
 */
using UnityEngine;

namespace Biped.GameCmd
{
    public class ShadowResolution : IGameCommand
    {

        public override GameCommadType cmdType
        {
            get
            {
                return GameCommadType.CMD_SHADOW_RESOLUTION;
            }
        }

        protected override bool Execute(string[] args)
        {
            if(args.Length > 1)
            {
                // For example, "shadow 3" selects VeryHigh. The full enum name is needed because
                // this class is also called ShadowResolution.
                QualitySettings.shadowResolution = (UnityEngine.ShadowResolution)int.Parse(args[1]);
                return true;
            }

            return true;
        }

        public override string CommadHeader()
        {
            return "shadow";
        }

        protected override string GetHelper()
        {
            return "shadow";
        }

        protected override string GetRespInfo()
        {
            return "";
        }
    }


}
