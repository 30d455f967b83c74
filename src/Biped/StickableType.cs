/*
 * Declares stick-role flags, where zero disables sticking and 3 combines sticker and stickee.
 */
using System;

namespace Biped
{
    [Flags]
    public enum StickableType
    {
        DISABLE = 0x0000,
        STICKER = 0x0001,
        STICKEE = 0x0002
    }
}
