/*
 * Marks an attach point for a single leash. Awake caches the first Rigidbody on it or its
 * children, and other code records the connected leash and the connect and disconnect ticks.
 */
using UnityEngine;

namespace Biped
{
    public class SimpleSingleLeashPoint : MonoBehaviour
    {
        // Base
        [System.NonSerialized]
        public Rigidbody rig;

        // Data
        [System.NonSerialized]
        public SimpleSingleLeash connectLeash;
        [System.NonSerialized]
        public int connectTick;
        [System.NonSerialized]
        public int disconnectTick;

        // Logic
        private void Awake()
        {
            rig = GetComponentInChildren<Rigidbody>();
        }
    }
}
