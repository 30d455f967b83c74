/*
 * Ranks vibration priorities with explicit values, so HIGH (2) compares greater than LOW (0).
 */
namespace Biped
{
    public enum VibrationPriority
    {
        LOW = 0,
        MEDIUM = 1,
        HIGH = 2,
    }
}
