/*
 * Five states fixed explicitly at 0 to 4, with SLEEP as the default.
 */
namespace Biped
{
    public enum GoodGoinState
    {
        SLEEP = 0,
        APPEAR = 1,
        AWAKE = 2,
        VANISH = 3,
        DESTRUCTION = 4,
    };
}
