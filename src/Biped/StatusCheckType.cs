/*
 * Declares two kinds of status check: whether something is on, or whether it has triggered.
 */
namespace Biped
{
    public enum StatusCheckType
    {
        isOn,
        hasTriggered
    }
}
