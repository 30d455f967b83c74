/*
 * Per-tick stick easing rates used by CreatureSimpleAI. Tilting toward a target is slower than
 * returning to center.
 */
using UnityEngine;

namespace Biped {
    public class CreatureSimpleInputAI {
        public CreatureSimpleAI ai;

        public float stickTiltDeltaStep = 0.2f;
        public float stickReturnDeltaStep = 0.6f;

        public CreatureSimpleInputAI(CreatureSimpleAI cAI) {
            ai = cAI;
        }
    }
}
