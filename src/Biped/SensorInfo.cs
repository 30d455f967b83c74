/*
 * Per-collider contact record that SensorCollector fills and recycles through its pool; activeTag
 * marks whether it was seen in the latest tick.
 */
using UnityEngine;

namespace Biped
{
    public class SensorInfo
    {
        public bool poolTag = false;
        public bool activeTag = false;
        public int activeFrame = 0;
        public Collider collider = null;
        public Vector3 normal = Vector3.zero;
        public Vector3 point = Vector3.zero;
        public float separation = 0f;
    }
}
