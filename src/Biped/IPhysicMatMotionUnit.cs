/*
 * Empty subclass that inherits the no-op Init and Process of CreatureMotionUnit.
 */
using UnityEngine;

namespace Biped {
    public class IPhysicMatMotionUnit : CreatureMotionUnit {
    }
}
