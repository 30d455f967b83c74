/*
 * TILT is fixed at 0 and is the unset default; RESET is 1 and PRECHALLENGE 2.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Biped
{
    public enum GoodSeesawState
    {
        TILT = 0,
        RESET,
        PRECHALLENGE,
    }
}
