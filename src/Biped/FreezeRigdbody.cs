/*
 * Freeze applies the configured constraints to this object's Rigidbody, replacing any already set;
 * Free clears them all.
 */
using UnityEngine;

namespace Biped
{
    [RequireComponent(typeof(Rigidbody))]
    public class FreezeRigdbody : MonoBehaviour
    {
        public RigidbodyConstraints constraints;

        public void Freeze()
        {
            GetComponent<Rigidbody>().constraints = constraints;
        }

        public void Free()
        {
            GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
        }
    }
}
