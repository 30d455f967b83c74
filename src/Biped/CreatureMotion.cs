/*
 * Base for creature motion components; the default virtuals report NONE, return zero and ignore
 * acceleration force requests until a subclass overrides them.
 */
namespace Biped
{
    public abstract class CreatureMotion : CreatureComponent {

        public virtual CreatureMotionInfo GetMotionInfo() {
            return CreatureMotionInfo.NONE;
        }
        public virtual int GetMotionInfoIntegate() {
            return 0;
        }

        public virtual void AddAccelerationForce(UnityEngine.Vector3 dir, float force) {
        }
    }
}
