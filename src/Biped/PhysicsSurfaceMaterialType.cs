/*
 * Bit flags; NONE is 0, and NORMAL | STICK is 3.
 */
using System;

namespace Biped
{
    [Flags]
    public enum PhysicsSurfaceMaterialType
    {
        NONE = 0,
        NORMAL = 1 << 0,
        STICK = 1 << 1,
        SNAP = 1 << 2,
    };
}
