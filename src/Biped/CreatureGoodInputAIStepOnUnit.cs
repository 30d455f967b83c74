/*
 * Steers one chosen leg toward a fixed ground point, measuring from the other foot. The stick
 * magnitude scales between stance width and an estimated maximum step reach. The other stick is
 * held at zero.
 */
using UnityEngine;

namespace Biped {
    public class CreatureGoodInputAIStepOnUnit : CreatureGoodInputAIUnit {

        public override CreatureGoodInputAIUnitType type => CreatureGoodInputAIUnitType.STEPON;

        public Vector3 destination = Vector3.zero;

        public int limbIndex = 0;

        /// <summary>
        /// Gravity direction is captured from Physics.gravity when the unit is created, so later
        /// changes to gravity are not seen.
        /// </summary>
        private Vector3 curGravityDir = Physics.gravity.normalized;

        private const float BUTTON_MAGNITUDE_MIN = 0.05f;

        public CreatureGoodInputAIStepOnUnit(CreatureGoodInputAI cGIAI) : base(cGIAI) { }

        public void SetLimbIndex(int targetLimbIndex) {
            // An out-of-range index is ignored and the previous limb stays selected.
            if (targetLimbIndex < 0 || targetLimbIndex >= CreatureGoodMotion.LIMB_NUM) return;
            limbIndex = targetLimbIndex;
        }

        public void SetDestination(Vector3 targetDestination) {
            destination = targetDestination;
        }

        public override void Tick() {
            StickFixedUpdate();
        }

        private void StickFixedUpdate() {
            // The offset is measured from the foot of the other limb, which stays planted, and is
            // flattened against gravity.
            Vector3 directionVector = Vector3.ProjectOnPlane(destination - ai.creature.limbs[1 - limbIndex].footPart.transform.position, curGravityDir);
            float distance = directionVector.magnitude;
            Vector3 direction = directionVector.normalized;

            // Hip width is the minimum step distance. The maximum adds the leg length times the
            // sum of the sines of the support and reach angles to the hip width times the cosine
            // of the core angle, and is floored at the minimum.
            float distanceMin = ai.skeleton.leftLegJointToRightLegJointGap.magnitude;
            float distanceMax = Mathf.Max(distanceMin,
                ai.skeleton.leftFootJointToLegJointGap.magnitude * (Mathf.Sin(goodMotion.body.alignLegStepSupportAngleBase * Mathf.Deg2Rad) + Mathf.Sin(goodMotion.body.alignLegStepReachAngleDefaultBase * Mathf.Deg2Rad)) +
                ai.skeleton.leftLegJointToRightLegJointGap.magnitude * (Mathf.Cos(goodMotion.body.alignCoreAngleBase * Mathf.Deg2Rad))
                );
            // Maps distance linearly between the two limits. With min 0.2, max 1.0 and distance
            // 0.6 the result is 0.5. Closer than min gives 0, which is raised to 0.05 so the stick
            // still carries a direction.
            float magnitude = Mathf.Max(Mathf.Clamp01((distance - distanceMin) / (distanceMax - distanceMin)), BUTTON_MAGNITUDE_MIN);

            Vector3 directionInput = direction * magnitude;
            for (int i = 0; i < CreatureGoodMotion.LIMB_NUM; i++) {
                if (i == limbIndex) {
                    // The world direction is rotated into camera space, and the cast to Vector2
                    // keeps only x and y.
                    ai.body.sticks[i] = (Vector2)(ai.body.worldToCameraRotation * directionInput);
                }
                else {
                    ai.body.sticks[i] = Vector2.zero;
                }
            }
        }
    }
}
