/*
 * LAND, WALL, AIR and CEIL are fixed at 0 to 3; COUNT, at 4, equals their number.
 */
namespace Biped
{
    public enum LocationStatus
    {
        LAND = 0,
        WALL = 1,
        AIR = 2,
        CEIL = 3,
        COUNT = 4,
    }
}
