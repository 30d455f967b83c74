/*
 * Three statuses numbered by position: ON 0, KEEP 1, OFF 2.
 */
using UnityEngine;

namespace Biped
{
    public enum ReactorStatus
    {
        ON,
        KEEP,
        OFF
    }   
}
