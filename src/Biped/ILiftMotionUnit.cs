/*
 * Adds no members; LiftUniversalUnit derives from it and overrides Process.
 */
namespace Biped {
    public class ILiftMotionUnit : CreatureMotionUnit {
    }
}
