/*
 * Adds no members, so it behaves exactly like CreatureMotionUnit, with empty Init and Process.
 */
namespace Biped {
    public class IActionMotionUnit : CreatureMotionUnit {
        
    }
}
