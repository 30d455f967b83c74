using UnityEngine;

namespace Biped.Multiplayer.Photon
{
    //Photon cannot carry unsigned long so we will do a little mapping magic
    public static class LongUlongExtension
    {
        /// <summary>
        /// Shifts the value by 2^63 and keeps the order: 0 becomes long.MinValue, 2^63 becomes 0,
        /// and ulong.MaxValue becomes long.MaxValue. This relies on unchecked overflow.
        /// </summary>
        public static long MapToLong(this ulong ulongValue)
        {
            return (long)ulongValue + long.MinValue;
        }

        /// <summary>
        /// Exact inverse of MapToLong: long.MinValue becomes 0 and 0 becomes 2^63.
        /// </summary>
        public static ulong MapToUlong(this long longValue)
        {
            return (ulong)(longValue - long.MinValue);
        }
    }
}
