/*
 * Per-target tuning read by CreatureAim.GetBestTarget: a priority, an angle window, a spread used
 * for the output direction, and horizontal and vertical distance windows measured from the aiming
 * creature's core.
 */
using UnityEngine;

namespace Biped {
    public class CreatureAimTarget : MonoBehaviour {
        [Header("Basic")]
        public int priority = 0;

        [Header("Angle")]
        public float angleSpread = 20.0f;
        public float angleThreshold = 160.0f;

        [Header("Distance")]
        public float horizontalDistanceMin = 2.0f;
        public float horizontalDistanceMax = 12.0f;
        public float verticalDistanceMin = -4.0f;
        public float verticalDistanceMax = 2.0f;
    }
}
