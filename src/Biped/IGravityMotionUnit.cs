/*
 * An empty subclass whose Init and Process calls do nothing, as in CreatureMotionUnit.
 */
using UnityEngine;

namespace Biped
{
    public class IGravityMotionUnit : CreatureMotionUnit {
    }
}
