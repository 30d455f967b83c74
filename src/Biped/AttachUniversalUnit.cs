/*
 * Each call averages the two limbs' attach normals into the creature's attach direction and moves
 * its attach slerp ratio one step, the two values that CreatureRuntimeState.Up blends between
 * world up and that direction.
 */
using UnityEngine;

namespace Biped
{
    public class AttachUniversalUnit : IAttachMotionUnit
    {
        public float attachSlerpRatioStep;
        public float attachMotionSlerpRatio;
        public float attachMotionIdleSlerpRatio;
        
        public override void Process(Creature creature, MotionMode motionMode)
        {
            Vector3 sum = Vector3.zero;

            sum += creature.leftLimb.attachWorldNormal;
            sum += creature.rightLimb.attachWorldNormal;

            // Opposite or absent normals cancel to zero, which cannot be normalized, so world up
            // is used instead.
            if (sum == Vector3.zero) {
                sum = Vector3.up;
            }

            creature.runtimeState.attachDir = sum.normalized;
            float stepDir = GetRatioStepDir(creature.leftLimb, creature.rightLimb, motionMode);
            // The ratio moves one step per call and stays between the idle and motion ratios; e.g.
            // step 0.05 from 0.2 while rising gives 0.25.
            creature.runtimeState.attachSlerpRatio = Mathf.Clamp(creature.runtimeState.attachSlerpRatio + stepDir * attachSlerpRatioStep, attachMotionIdleSlerpRatio, attachMotionSlerpRatio);
        }

        private float GetRatioStepDir(CreatureLimb left, CreatureLimb right, MotionMode motionMode)
        {
            float dir = -1;
            
            // The ratio rises only while a limb grips a STICK surface and the other limb is the
            // moving one or has no ground contact; otherwise it falls.
            if (left.attachSurfaceType == PhysicsSurfaceMaterialType.STICK) {
                if (motionMode == MotionMode.MM_RIGHT_LIMB || right.groundChecker.contactType == GroundCheckerContactType.NONE) {
                    dir = 1;
                }
            }
            if (right.attachSurfaceType == PhysicsSurfaceMaterialType.STICK) {
                if (motionMode == MotionMode.MM_LEFT_LIMB || left.groundChecker.contactType == GroundCheckerContactType.NONE) {
                    dir = 1;
                }
            }

            return dir;
        }
    }
}
