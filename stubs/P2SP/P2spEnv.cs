// Stand-in for the P2SP library's environment settings (openlr.p2sp.P2spEnv), which the game turns
// into JSON for easyp2sp.SetEnvironment.
using System;

namespace openlr.p2sp
{
    [Serializable]
    public class P2spEnv
    {
        public string log_folder = string.Empty;
        public int log_level;
        public string config_folder = string.Empty;
    }
}
