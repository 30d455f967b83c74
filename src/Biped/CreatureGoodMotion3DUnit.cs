/*
 * A CreatureGoodMotionUnit subtype holding 3D tuning values as public fields: an angular velocity
 * cap, align string bases, leg reach and support angles, a string multiplier range and minimum
 * align forces.
 */
using UnityEngine;


namespace Biped
{
    public class CreatureGoodMotion3DUnit : CreatureGoodMotionUnit
    {
        public float alignCoreAngleBase;
        public override void Assign(ref CreatureGoodMotion motion)
        {

        }

        /// <summary>
        /// Same 800 that CreatureBodyGoodMotion starts its own cap with.
        /// </summary>
        public float maxAngularVelocity = 800f;
        public float alignHorizontalForceStringBase = 120f;
        public float alignVerticalForceStringBase = 240f;
        public float alignTorqueStringBase = 1f;
        public float alignLegReachAngleBase = 90f;
        public float alignLegSupportAngleBase = 45f;

        /// <summary>
        /// The multiplier range runs 1 to 6, against 1 to 6.4 in CreatureBodyGoodMotion.
        /// </summary>
        public float alignStringMultiplierMin = 1f;
        public float alignStringMultiplierMax = 6f;

        public float alignMinHorizontalForce = 16f;
        public float alignMinVerticalForce = 8f;
    }
}
