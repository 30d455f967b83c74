/*
 * Vibrates the controller while a foot slides on the ground. Each Tick looks at every limb whose
 * ground contact is a foot and requires the opposite limb's stick to be active. It then checks the
 * contacted collider's skate material and measures the foot's speed across the plane perpendicular
 * to gravity. Each qualifying foot raises the left and right intensities to at least its own
 * value. If any foot qualified, a single two-frame Vibrate call is sent.
 */
using System.Linq;
using UnityEngine;

namespace Biped
{
    /// <summary>
    /// 振动滑行的组件
    /// </summary>
    public class CreatureSkateVibration : CreatureComponent
    {
        public override CreatureComponentType ComponentType { get { return CreatureComponentType.CCT_SkateVibration; } }
        /// <summary>
        /// Speeds below the minimum give no vibration at all; speeds above the maximum clamp to
        /// full intensity.
        /// </summary>
        public float skateSpeedMin = 0.02f;
        public float skateSpeedMax = 4.0f;
        /// <summary>
        /// With both left values at 0, the left motor stays still by default.
        /// </summary>
        public float skateLeftMotorIntensityMin = 0;
        public float skateLeftMotorIntensityMax = 0;
        public float skateRightMotorIntensityMin = 0.1f;
        public float skateRightMotorIntensityMax = 0.2f;

        /// <summary>
        /// Captured once when the component is created, so a later change to Physics.gravity is not
        /// seen here.
        /// </summary>
        private Vector3 defGravity = Physics.gravity.normalized;

        public override void Tick(int tickID)
        {
            base.Tick(tickID);
            SkateVibrationFixedUpdate();
        }


        void SkateVibrationFixedUpdate()
        {
            bool vibration = false;
            float leftMotorIntensity = 0;
            float rightMotorIntensity = 0;

            foreach (CreatureLimb limb in creature.limbs)
            {
                if (limb.groundChecker.contactType == GroundCheckerContactType.FOOT)
                {
                    // Assumes two limbs indexed 0 and 1, so 1 - limbIndex is the opposite side.
                    CreatureLimb otherLimb = creature.limbs[1 - limb.limbIndex];
                    if (otherLimb.input.info.StickIsActive) // 对侧手柄存在移动摇杆按下
                    {
                        Collider contactCollider = limb.groundChecker.contactCollider;
                        if (contactCollider)
                        {
                            CreatureMotionSkateMaterial skateMaterial;
                            // A collider missing from the map leaves skateMaterial null, which
                            // counts as skateable below.
                            PhysicsGlobalContext.Instance.ColliderSkateMap.TryGetValue(contactCollider, out skateMaterial);

                            bool skateable = false;
                            // When this limb's own stick is active the SQUAT flag is tested;
                            // otherwise, for limb index 0 or 1, the STEP flag is tested.
                            var skateActionIndex = limb.input.info.StickIsActive ? 2 : (1 - limb.limbIndex);
                            if (skateMaterial)
                            {
                                if (skateActionIndex < 0)
                                {
                                    skateable = (skateMaterial.type & CreatureMotionSkateMaterialType.IDLE) != 0;
                                }
                                else if (skateActionIndex < 2)
                                {
                                    skateable = (skateMaterial.type & CreatureMotionSkateMaterialType.STEP) != 0;
                                }
                                else
                                {
                                    skateable = (skateMaterial.type & CreatureMotionSkateMaterialType.SQUAT) != 0;
                                }
                            }
                            else
                            {
                                skateable = true;
                            }

                            if (skateable)
                            {
                                Vector3 footVelocity = limb.footPart.velocity;
                                Vector3 gravityDown = creature.gravityForceController ? -creature.gravityForceController.forceDirection : -defGravity;
                                // Drops the velocity component along gravity, keeping only the
                                // sliding speed.
                                float footSpeed = Vector3.ProjectOnPlane(footVelocity, gravityDown).magnitude;
                                if (footSpeed >= skateSpeedMin)
                                {
                                    // Example: a speed of 2.01 gives t = (2.01 - 0.02) / 3.98 =
                                    // 0.5, so the right intensity is Lerp(0.1, 0.2, 0.5) = 0.15.
                                    float t = Mathf.Clamp01((footSpeed - skateSpeedMin) / (skateSpeedMax - skateSpeedMin));

                                    vibration = true;
                                    leftMotorIntensity = Mathf.Max(leftMotorIntensity, Mathf.Lerp(skateLeftMotorIntensityMin, skateLeftMotorIntensityMax, t));
                                    rightMotorIntensity = Mathf.Max(rightMotorIntensity, Mathf.Lerp(skateRightMotorIntensityMin, skateRightMotorIntensityMax, t));
                                }
                            }
                        }
                    }
                }
            }

            if (vibration)
            {
                this.creature.vibration.Vibrate(2, leftMotorIntensity, 2, rightMotorIntensity, VibrationPriority.MEDIUM);
            }
        }
    }
}
