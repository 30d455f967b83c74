/*
 * Walks toward a destination by alternating the active leg on a fixed tick interval. The active
 * leg's stick points toward the destination with a sideways offset, and the other stick is zeroed.
 */
using UnityEngine;

namespace Biped {
    public class CreatureGoodInputAIWalkToUnit : CreatureGoodInputAIUnit {

        public override CreatureGoodInputAIUnitType type => CreatureGoodInputAIUnitType.WALKTO;

        public Vector3 destination = Vector3.zero;

        public int limbIndexRuntime = 0;

        public int limbSwitchFrame = 24;
        public int limbSwitchFrameTick = 0;

        public float sleepDistance = 0.8f;
        public float awakeDistance = 1.6f;

        private Vector3 curGravityDir = Physics.gravity.normalized;

        public CreatureGoodInputAIWalkToUnit(CreatureGoodInputAI cGIAI) : base(cGIAI) { }

        public void SetDestination(Vector3 targetDestination) {
            destination = targetDestination;
        }

        public void SetLimbSwitchFrame(int targetLimbSwitchFrame) {
            // Values below 1 are raised to 1.
            limbSwitchFrame = Mathf.Max(targetLimbSwitchFrame, 1);
        }

        public override void Tick() {
            LimbFixedUpdate();
            StickFixedUpdate();
        }

        private void LimbFixedUpdate() {
            // The switch happens when the elapsed ticks exceed the interval. With 24, the active
            // leg changes every 25 ticks.
            if(TimeCounter.TickID - limbSwitchFrameTick > limbSwitchFrame) {
                limbSwitchFrameTick = TimeCounter.TickID;
                limbIndexRuntime = 1 - limbIndexRuntime;
            }
        }

        private void StickFixedUpdate() {
            float stepGap = 0.5f * ai.skeleton.leftFootJointToLegJointGap.magnitude;
            // Heading is taken from the other foot's rigidbody to the destination, flattened
            // against gravity.
            Vector3 forward = Vector3.ProjectOnPlane(destination - ai.creature.limbs[1 - limbIndexRuntime].footPart.rigidbody.position, curGravityDir).normalized;
            // The sideways offset is half the leg length and flips sign per leg. For heading
            // (0,0,1) and downward gravity, the cross product is (-1,0,0), so limb 0 is pushed
            // toward -x and limb 1 toward +x.
            Vector3 stepGapVector = stepGap * Vector3.Cross(forward, -curGravityDir) * (limbIndexRuntime == 0 ? 1.0f : -1.0f);
            Vector3 directionInput = (forward + stepGapVector).normalized;
            for (int i = 0; i < CreatureGoodMotion.LIMB_NUM; i++) {
                if (i == limbIndexRuntime) {
                    ai.body.sticks[i] = (Vector2)(ai.body.worldToCameraRotation * directionInput);
                }
                else {
                    ai.body.sticks[i] = Vector2.zero;
                }
            }
        }
    }
}
