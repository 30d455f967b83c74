/*
 * A motion unit component whose inspector-set values are copied into a CreatureDefaultMotion's
 * body by Assign. The lift, align, acceleration and friction groups map one field to one body
 * field. Fields left at their defaults are copied as they stand: the lift ratios as 1, and the
 * accH and friction values as 0.
 */
using UnityEngine;

namespace Biped
{
    public class CreatureDefaultMotionUnifiedUnit : CreatureDefaultMotionUnit
    {
        // LIFT
        public float liftCoreAntiGravityRatio = 1f;
        public float liftLegReachAntiGravityRatio = 1f;
        public float liftLegSupportAntiGravityRatio = 1f;
        public float liftFootReachAntiGravityRatio = 1f;
        public float liftFootSupportAntiGravityRatio = 1f;
        public float liftAttachAntiGravityRatio = 1f;

        // ALIGN
        public float alignHorizontalForceStringBase = 120f;
        public float alignVerticalForceStringBase = 240f;
        public float alignTorqueStringBase = 80f;
        public float alignLegReachAngleBase = 90f;
        public float alignLegSupportAngleBase = 45f;

        // ACC TO FORCE
        public float accHLand;
        public float accHAir;
        public float accHAttached;

        // FRICTION (ANKLE)
        public float frictionFootReach;
        public float frictionFootSupport;

        /// <summary>
        /// Writes only fields of motion.body and never reassigns motion itself, so the ref only
        /// matters if an override replaces the reference.
        /// </summary>
        public override void Assign(ref CreatureDefaultMotion motion)
        {
            // LIFT
            motion.body.liftCoreAntiGravityRatio = liftCoreAntiGravityRatio;
            motion.body.liftLegReachAntiGravityRatio = liftLegReachAntiGravityRatio;
            motion.body.liftLegSupportAntiGravityRatio = liftLegSupportAntiGravityRatio;
            motion.body.liftFootReachAntiGravityRatio = liftFootReachAntiGravityRatio;
            motion.body.liftFootSupportAntiGravityRatio = liftFootSupportAntiGravityRatio;
            motion.body.liftAttachAntiGravityRatio = liftAttachAntiGravityRatio;

            // ALIGN
            motion.body.alignHoritontalForceStringBase = alignHorizontalForceStringBase;
            motion.body.alignVerticalForceStringBase = alignVerticalForceStringBase;
            motion.body.alignMaxTorqueBase = alignTorqueStringBase;
            motion.body.alignLegReachAngleBase = alignLegReachAngleBase;
            motion.body.alignLegSupportAngleBase = alignLegSupportAngleBase;

            // ACC TO FORCE
            motion.body.accHLand = accHLand;
            motion.body.accHAir = accHAir;
            motion.body.accHAttached = accHAttached;

            // FRICTION (ANKLE)
            motion.body.frictionFootReach = frictionFootReach;
            motion.body.frictionFootSupport = frictionFootSupport;
        }
    }
}
