/*
 * Holds the listed rigidbodies still until something attaches: every physics step in which no
 * material reports a limb count above zero, their linear and angular velocities are zeroed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class FreezeVelocityWithoutInteraction : MonoBehaviour
    {
        public List<CreatureAttachMaterial> materials = new List<CreatureAttachMaterial>();
        public List<Rigidbody> freezeRigidbody = new List<Rigidbody>();

        void FixedUpdate()
        {
            bool freezeFlag = false;
            for (int matIdx = 0; matIdx < materials.Count; matIdx++)
            {
                if (materials[matIdx].limbCount > 0)
                {
                    freezeFlag = true;
                    break;
                }
            }
            // With an empty materials list, this is always true and the bodies are zeroed every
            // step.
            if (freezeFlag == false)
            {
                for (int matIdx = 0; matIdx < freezeRigidbody.Count; matIdx++)
                {
                    freezeRigidbody[matIdx].velocity = Vector3.zero;
                    freezeRigidbody[matIdx].angularVelocity = Vector3.zero;
                }
            }
        }
    }
}
