/*
 * Declares snap-role flags that combine bitwise, so a value of 3 is both snapper and snappee.
 */
using System;

namespace Biped
{
    [Flags]
    public enum SnappableType
    {
        SNAPPER = 1,
        SNAPPEE = 2
    }
}
