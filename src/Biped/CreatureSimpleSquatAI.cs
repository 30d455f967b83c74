/*
 * Squat targets and per-tick outputs that CreatureSimpleAI turns into facing and acceleration
 * sticks.
 */
using UnityEngine;

namespace Biped {
    public class CreatureSimpleSquatAI {
        public CreatureSimpleAI ai;

        public Vector3 squatFacingDirectionTarget = Vector3.forward;
        public float squatFacingRotateAngleStep = 12.0f;
        public Vector3 squatDestination = Vector3.zero;
        public float squatAngle = 30.0f;
        public float squatAccRatio = 0.75f;

        /// <summary>
        /// Written back each tick and read on the next as the start of the facing rotation.
        /// </summary>
        public Vector3 squatFacingVector = Vector3.forward;
        public Vector3 squatAccelerationVector = Vector3.forward;

        public CreatureSimpleSquatAI(CreatureSimpleAI cAI) {
            ai = cAI;
        }
    }
}
