/*
 * Adds a fuel-limited rocket mode to the universal move unit. Process burns fuel in two-limb mode
 * and refills it when either limb touches ground. AllMove skips its base entirely, clears the
 * limbs' pull and lifts ragdoll parts 2 and 4. The lift scales with a curve of the ground distance
 * under part 0 and adds a mass-based term. It then pushes forward either at two points beside part
 * 0, with torques on parts 1 and 3, or directly on parts 2 and 4.
 */
using Biped;
using UnityEngine;

namespace Biped
{
    public class RocketMoveUnit : MoveUniversalUnit
    {
        [Header("Control")]
        public float minAngleOpt;

        /// <summary>
        /// Only RFA_CORE takes the core path. RFA_FOOT and RFA_MIX both leave initMove false and
        /// push parts 2 and 4.
        /// </summary>
        public enum RocketForceAddMode
        {
            RFA_CORE,
            RFA_FOOT,
            RFA_MIX
        }

        public RocketForceAddMode rocketForceAddMode;

        public LayerMask traceLayer;

        [Header("Rocket")]
        public bool useButtonToLaunch = false;

        public float rocketTotalFuel;

        public float costFuel;

        public ForceMode rocketForceMode;

        public AnimationCurve rocketCurve;

        public AnimationCurve forwardForceCurve;

        public float maxHeight;

        /// <summary>
        /// These are lift multipliers for the left and right sides. They are 1 unless
        /// useButtonToLaunch reads them from the input.
        /// </summary>
        private float leftButton, rightButton;

        public bool rocketEnable = true;

        public float rocketForce = 40.0f;

        public float forwardForce = 50.0f;

        public float rocketFootTorque = 100f;

        [Header("Runtime")]
        public float currentRocketFuel;

        /// <summary>
        /// Scales the mass-based term that is added to each of the two lift forces.
        /// </summary>
        public float anitGravityForceScale = 1f;

        [Header("DebugView")]
        public float forceScale = 0.1f;

        public override void Process(Creature creature, MotionMode motionMode)
        {
            base.Process(creature, motionMode);
            if (motionMode == MotionMode.MM_TWO_LIMB)
            {
                // Fuel is drained per fixed step. For example, costFuel 5 with a 0.02 step removes
                // 0.1 on each call.
                currentRocketFuel -= costFuel * TimeCounter.FixedDeltaTime;
                if (currentRocketFuel <= 0.0f)
                {
                    // Only the refill branch below sets rocketEnable back to true.
                    rocketEnable = false;
                }
            }
            else if (creature.leftLimb.groundChecker.contactType != GroundCheckerContactType.NONE ||
                     creature.rightLimb.groundChecker.contactType != GroundCheckerContactType.NONE)
            {
                currentRocketFuel = rocketTotalFuel;
                rocketEnable = true;
            }
        }

        public virtual void Rocket(Creature creature)
        {
            
        }

        public override void AllMove(Creature creature)
        {
            // Once the fuel runs out, neither rocket forces nor the base movement are applied
            // until a refill.
            if (!rocketEnable)
            {
                return;
            }

            creature.leftLimb.movePullForce = 0f;
            creature.rightLimb.movePullForce = 0f;
            creature.leftLimb.movePullDir.Value = Vector3.zero;
            creature.rightLimb.movePullDir.Value = Vector3.zero;
            leftButton = rightButton = 1.0f;
            if (useButtonToLaunch)
            {
                leftButton = creature.input.LeftButtonTwo;
                rightButton = creature.input.RightButtonTwo;
            }

            var rd = creature.localRagdoll;
            // The mass-based term is mass times 10 times the scale. For example, a total mass of
            // 50 with scale 1 gives 500.
            float totalGravForce = rd.totalMass * 10f * anitGravityForceScale;
            Vector3 cameraPlanarFaceToward = creature.input.cameraForward;
            cameraPlanarFaceToward.y = 0f;
            cameraPlanarFaceToward = cameraPlanarFaceToward.normalized;
            Quaternion cameraPlanarFaceRot = Quaternion.LookRotation(cameraPlanarFaceToward);
            Vector3 leftDir = creature.leftLimb.moveDir;
            Vector3 rightDir = creature.rightLimb.moveDir;
            Vector2 leftInputDir = creature.leftLimb.InputDir;
            Vector2 rightInputDir = creature.rightLimb.InputDir;
            // When the two move directions are closer than minAngleOpt degrees, both use their
            // normalized average. For example, minAngleOpt 10 gives a threshold of cos 10°, about
            // 0.985.
            if (Vector3.Dot(leftDir, rightDir) > Mathf.Cos(Mathf.Deg2Rad * minAngleOpt))
            {
                leftDir = ((leftDir + rightDir) * 0.5f).normalized;
                rightDir = leftDir;
            }

            var pos = rd.GetPart(0).position;

            // A miss leaves gndDis at maxHeight and relateAngle at 0, so only the mass-based term
            // remains in the lift.
            bool hsGnd = Physics.Raycast(pos, Vector3.down, out RaycastHit hitInfo, maxHeight, traceLayer);
            float gndDis = maxHeight;
            float relateAngle = 0f;
            if (hsGnd)
            {
                gndDis = hitInfo.distance;
                // Holds the cosine of the ground's tilt: 1 on flat ground, falling toward 0 as the
                // surface approaches vertical.
                relateAngle = Vector3.Dot(hitInfo.normal, Vector3.up);
            }

            var centerPos = pos;
            Debug.DrawLine(centerPos, centerPos + Vector3.down * gndDis, hsGnd ? Color.red : Color.green);
            Debug.DrawLine(pos, pos + Vector3.up * rocketForce * relateAngle *
                                rocketCurve.Evaluate(gndDis / maxHeight) *
                                forceScale, Color.black);
            
            
            var lGoZero = rd.GetPart(0).rigidbody.transform.TransformVector(leftDir);
            var rGoZero = rd.GetPart(0).rigidbody.transform.TransformVector(rightDir);
            
            // The upward force is (rocketForce × relateAngle × rocketCurve(gndDis/maxHeight) + the
            // mass term) × button. For example, with rocketForce 40, flat ground, gndDis 2,
            // maxHeight 4 and a curve value of 0.5 at 0.5, the force is (20 + 500) × 1.
            rd.AddForce(2,
                Vector3.up * (rocketForce * relateAngle * rocketCurve.Evaluate(gndDis / maxHeight) + totalGravForce) *
                leftButton, rocketForceMode);
            rd.AddForce(4,
                Vector3.up * (rocketForce * relateAngle * rocketCurve.Evaluate(gndDis / maxHeight) + totalGravForce) *
                rightButton, rocketForceMode);

            bool initMove = false;
            switch (rocketForceAddMode)
            {
                case RocketForceAddMode.RFA_CORE:
                    initMove = true;
                    break;
                case RocketForceAddMode.RFA_FOOT:
                    initMove = false;
                    break;
                case RocketForceAddMode.RFA_MIX:
                    break;
            }

            if (initMove)
            {
                // These are points 2 units to the left and right of part 0 in its local frame,
                // converted to world space. The body's scale affects the distance.
                var leftFoot = rd.GetPart(0).rigidbody.transform.TransformPoint(Vector3.left * 2f);
                var rightFoot = rd.GetPart(0).rigidbody.transform.TransformPoint(Vector3.right * 2f);
                Debug.DrawLine(rd.GetPart(0).rigidbody.transform.position, leftFoot, Color.black);
                Debug.DrawLine(rd.GetPart(0).rigidbody.transform.position, rightFoot, Color.blue);
                Debug.DrawLine(leftFoot, leftFoot + leftDir * forwardForceCurve.Evaluate(gndDis / maxHeight), Color.black);
                Debug.DrawLine(rightFoot, rightFoot + rightDir * forwardForceCurve.Evaluate(gndDis / maxHeight), Color.blue);
                rd.AddForceAtPosition(0, leftDir * forwardForce * forwardForceCurve.Evaluate(gndDis / maxHeight), leftFoot,
                    rocketForceMode);
                rd.AddForceAtPosition(0, rightDir * forwardForce * forwardForceCurve.Evaluate(gndDis / maxHeight), rightFoot,
                    rocketForceMode);

                // Left stick y turns into torque about world x, and stick x into torque about
                // negative world z, on parts 1 and 3.
                rd.AddTorque(1, Vector3.right * rocketFootTorque * leftInputDir.y - Vector3.forward * rocketFootTorque * leftInputDir.x);
                rd.AddTorque(3, Vector3.right * rocketFootTorque * rightInputDir.y - Vector3.forward * rocketFootTorque * rightInputDir.x);
            }
            else
            {
                // The forward push is scaled by the same ground-distance ratio, but through
                // forwardForceCurve.
                rd.AddForce(2, leftDir * forwardForce * forwardForceCurve.Evaluate(gndDis / maxHeight));
                rd.AddForce(4, rightDir * forwardForce * forwardForceCurve.Evaluate(gndDis / maxHeight));
            }
        }
    }
}
