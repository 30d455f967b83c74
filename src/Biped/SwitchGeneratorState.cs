/*
 * Declares the two switch-generator states, Close at 0 and Open at 1.
 */
namespace Biped
{
    public enum SwitchGeneratorState
    {
        Close,
        Open
    }
}
