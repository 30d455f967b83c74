/*
 * A serializable build record holding a platform code, build time, version string, and major,
 * minor and build numbers that default to zero.
 */
using System;

namespace Biped
{
    [Serializable]
    public class GameVersion
    {
        public int Plat;
        public long BuildTime;
        public string Version;
        public int MajorVersion = 0;
        public int MinorVersion = 0;
        public int BuildNo = 0;
    }
}
