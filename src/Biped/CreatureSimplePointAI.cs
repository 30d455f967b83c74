/*
 * Settings for point mode: the limb that points, a direction, and a distance clamped into
 * [pointDistMin, pointDistMax] around the other foot.
 */
using UnityEngine;

namespace Biped {
    public class CreatureSimplePointAI {

        public int pointLimbIndexRuntime = 0;

        public float pointDistMin = 0.3f;
        public float pointDistMax = 0.8f;

        public Vector3 pointDirection = Vector3.right;
        public float pointDistRuntime = 0.7f;
        public Vector3 pointDestination = Vector3.zero;

        public CreatureSimplePointAI() { }
    }
}
