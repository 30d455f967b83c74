/*
 * Settings for spin mode: a facing direction and a squat angle clamped to [spinAngleMin,
 * spinAngleMax] degrees.
 */
using UnityEngine;

namespace Biped {
    public class CreatureSimpleSpinAI {

        public float spinAngleMin = 10.0f;
        public float spinAngleMax = 90.0f;

        public Vector3 spinDirection = Vector3.right;
        public float spinAngleRuntime = 60.0f;

        public CreatureSimpleSpinAI() { }
    }
}
