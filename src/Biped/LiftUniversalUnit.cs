/*
 * Applies upward lift forces and uprighting torques to a creature's local ragdoll on each call to
 * Process. Process fills five force vectors with the creature's runtime up direction, scales each
 * one by an inspector value chosen from the motion mode (idle, left limb moving, right limb
 * moving, both moving) and applies them to parts 0 through 4. The feet and the core also receive a
 * torque about the axis that turns their up toward the runtime up, scaled by the mode's torque
 * value. Every setting defaults to 0, so nothing pushes until it is configured. Init does nothing,
 * so Process depends only on its arguments.
 */
using UnityEngine;

namespace Biped
{
    public class LiftUniversalUnit : ILiftMotionUnit {

        [Header("Leg")]
        public float liftLegIdleForce = 0;
        public float liftLegSupportForce = 0;
        public float liftLegSingleMoveForce = 0;
        public float liftLegAllMoveForce = 0;

        [Header("Foot")]
        public float liftFootIdleForce = 0;
        public float liftFootSupportForce = 0;
        public float liftFootSingleMoveForce = 0;
        public float liftFootAllMoveForce = 0;
        public float liftFootIdleTorque = 0;
        public float liftFootSupportTorque = 0;
        public float liftFootSingleMoveTorque = 0;
        public float liftFootAllMoveTorque = 0;

        [Header("Core")]
        public float liftCoreIdleForce = 0;
        public float liftCoreSupportForce = 0;
        public float liftCoreAllMoveForce = 0;
        public float liftCoreIdleTorque = 0;
        public float liftCoreSupportTorque = 0;
        public float liftCoreAllMoveTorque = 0;


        #region initialization
        public override void Init(Creature creature) {

        }
        #endregion

        #region Process
        public override void Process(Creature creature, MotionMode motionMode) {

            CreatureRagdoll ragdoll = creature.ragdoll;
            // Forces follow the creature's runtime up rather than world up, so lift tilts with it.
            Vector3 up = creature.runtimeState.Up;

            //力
            Vector3[] liftForce = new Vector3[5];
            for (int i = 0; i < liftForce.Length; i++) {
                liftForce[i] = up;
            }
            // If motionMode matches none of the four cases, all three torque multipliers stay 0
            // and no torque is applied. The forces, however, keep their unscaled up value and are
            // still applied.
            float footLeftTorqueMultiplier = 0;
            float footRightTorqueMultiplier = 0;
            float coreTorqueMultiplier = 0;

            // The cross product of a part's up with the target up gives an axis that rotates the
            // part toward upright. Its length is the sine of the tilt when both vectors are unit
            // length, so a 30 degree tilt gives 0.5 and an upright part gives zero torque.
            Vector3 leftFootRot = Vector3.Cross(ragdoll.leftFootPart.transform.up, up);
            Vector3 rightFootRot = Vector3.Cross(ragdoll.rightFootPart.transform.up, up);
            Vector3 coreRot = Vector3.Cross(ragdoll.corePart.transform.up, up);

            switch (motionMode) {
                // The switch treats index 0 as the core, indices 1 and 2 as the left leg and foot,
                // and indices 3 and 4 as the right leg and foot.
                case MotionMode.MM_ZERO:
                    //Force
                    liftForce[1] *= liftLegIdleForce;
                    liftForce[3] *= liftLegIdleForce;
                    liftForce[2] *= liftFootIdleForce;
                    liftForce[4] *= liftFootIdleForce;
                    liftForce[0] *= liftCoreIdleForce;

                    //Torque;
                    footLeftTorqueMultiplier = liftFootIdleTorque;
                    footRightTorqueMultiplier = liftFootIdleTorque;
                    coreTorqueMultiplier = liftCoreIdleTorque;
                    break;
                // The left limb moves on single-move values, the right limb holds on support
                // values, and the core uses its support value.
                case MotionMode.MM_LEFT_LIMB:
                    liftForce[1] *= liftLegSingleMoveForce;
                    liftForce[3] *= liftLegSupportForce;
                    liftForce[2] *= liftFootSingleMoveForce;
                    liftForce[4] *= liftFootSupportForce;
                    liftForce[0] *= liftCoreSupportForce;

                    //Torque;
                    footLeftTorqueMultiplier = liftFootSingleMoveTorque;
                    footRightTorqueMultiplier = liftFootSupportTorque;
                    coreTorqueMultiplier = liftCoreSupportTorque;
                    break;
                // Mirror of the left case: the right limb uses single-move values and the left
                // limb uses support values.
                case MotionMode.MM_RIGHT_LIMB:
                    liftForce[1] *= liftLegSupportForce;
                    liftForce[3] *= liftLegSingleMoveForce;
                    liftForce[2] *= liftFootSupportForce;
                    liftForce[4] *= liftFootSingleMoveForce;
                    liftForce[0] *= liftCoreSupportForce;

                    //Torque;
                    footLeftTorqueMultiplier = liftFootSupportTorque;
                    footRightTorqueMultiplier = liftFootSingleMoveTorque;
                    coreTorqueMultiplier = liftCoreSupportTorque;
                    break;
                // Both legs and both feet use the all-move values, so the two sides get equal
                // lift.
                case MotionMode.MM_TWO_LIMB:
                    liftForce[1] *= liftLegAllMoveForce;
                    liftForce[3] *= liftLegAllMoveForce;
                    liftForce[2] *= liftFootAllMoveForce;
                    liftForce[4] *= liftFootAllMoveForce;
                    liftForce[0] *= liftCoreAllMoveForce;

                    //Torque;
                    footLeftTorqueMultiplier = liftFootAllMoveTorque;
                    footRightTorqueMultiplier = liftFootAllMoveTorque;
                    coreTorqueMultiplier = liftCoreAllMoveTorque;
                    break;
            }

            // Part order must match the index layout the switch assumes. ForceMode.Force makes
            // each force act over the physics step and depend on mass. After the forces, the left
            // foot, right foot and core torques are added in that order by part id.
            for (int i = 0; i < 5; i++) {
                creature.localRagdoll.GetPart(i).AddForce(liftForce[i], ForceMode.Force);
            }

            //左脚
            creature.localRagdoll.AddTorque((int)ECreaturePartId.ECPI_LEFT_FOOT, leftFootRot * footLeftTorqueMultiplier, ForceMode.Force);
            //右脚
            creature.localRagdoll.AddTorque((int)ECreaturePartId.ECPI_RIGHT_FOOT, rightFootRot * footRightTorqueMultiplier, ForceMode.Force);
            //身体
            creature.localRagdoll.AddTorque((int)ECreaturePartId.ECPI_CORE, coreRot * coreTorqueMultiplier, ForceMode.Force);
        }
        #endregion
    }
}
