/*
 * Singleton class exposing a single static unsigned value, NP_34924_2.
 */
using UnityEngine;

namespace Biped
{
    public class PSNPUtil : SimpleSingleton<PSNPUtil>
    {
        public static uint NP_34924_2 = 0x80550018;
    }
}
