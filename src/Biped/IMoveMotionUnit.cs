/*
 * Declares no members, so calling Process or Init on it has no effect.
 */
using UnityEngine;

namespace Biped {
    public class IMoveMotionUnit : CreatureMotionUnit {

    }
}
