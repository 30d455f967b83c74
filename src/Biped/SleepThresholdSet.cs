/*
 * Copies sleepThreshold once, in Awake, into every Rigidbody on this object and its active
 * children.
 */
using UnityEngine;

namespace Biped
{
    public class SleepThresholdSet : MonoBehaviour
    {
        public float sleepThreshold;
        void Awake()
        {
            Rigidbody[] childRigs = GetComponentsInChildren<Rigidbody>();
            foreach (var rig in childRigs)
                rig.sleepThreshold = sleepThreshold;
        }
    }
}
