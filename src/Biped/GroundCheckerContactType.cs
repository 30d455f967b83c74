using UnityEngine;
using UnityEngine.Events;


namespace Biped
{
    public enum GroundCheckerContactType
    {
        /// <summary>
        /// LAND and WALL match LocationStatus by value, but CEIL is 2 here and 3 there; casting
        /// between the two enums mislabels from CEIL onward.
        /// </summary>
        LAND = 0,
        WALL,
        CEIL,
        NONE,
        COUNT,
        // Names the foot users give the ground contact.
        GROUND = LAND,
        FOOT = LAND,
        BALANCE = LAND,
    }   
}
