/*
 * Pushes every rigidbody among a TriggerCollector's current triggers and stuns any Creature found
 * on it. Explode(int) arms a countdown; FixedUpdate calls Explode() while frame is above 0 and
 * decrements frame each step, so Explode(3) fires on up to 3 steps. rigStoreList ensures each body
 * is pushed once per call, even when several of its colliders are reported, and is cleared at the
 * end of each call.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class TempExplosionSimulator : MonoBehaviour
    {
        public float radius = 4f;
        public float horizontalImpulse = 6f;
        public float vertivalImpulse = 2.4f;
        public int stunFrame = 60;
        public TriggerCollector triggerCollector;

        private List<Rigidbody> rigStoreList = new List<Rigidbody>();
        /// <summary>
        /// Starts at -1, so nothing fires until Explode(int) sets a positive count.
        /// </summary>
        private int frame = -1;

        private void FixedUpdate()
        {
            if (frame > 0)
            {
                Explode();
            }
            frame--;
        }

        public void Explode(int f)
        {
            frame = f;
        }

        public void Explode()
        {
            if (!triggerCollector)
            {
                return;
            }

            bool startTag = false;
            foreach (TriggerCollector.TriggerColliderData data in triggerCollector.currentTriggerInfoList)
            {
                if (data.triggerCol)
                {
                    Rigidbody rig = data.triggerCol.attachedRigidbody;
                    if (rig && !rigStoreList.Contains(rig))
                    {
                        Vector3 horizontalForce = Vector3.ProjectOnPlane(rig.position - transform.position, Vector3.up);

                        // Bodies farther than radius horizontally get an outward push along the
                        // horizontal offset, normalized; closer bodies get only the upward push.
                        if (horizontalForce.magnitude > radius)
                        {
                            rig.AddForce(horizontalForce.normalized * horizontalImpulse, ForceMode.Impulse);
                        }
                        rig.AddForce(Vector3.up * vertivalImpulse, ForceMode.Impulse);
                        rigStoreList.Add(rig);

                        // GetComponentInParent also checks the body's own GameObject, not only its
                        // ancestors.
                        Creature creature = rig.GetComponentInParent<Creature>();
                        if (creature)
                        {
                            creature.creatureStatus.Stun(stunFrame);
                            startTag = true;

                            // Setting frame to 0 ends the countdown: FixedUpdate then decrements
                            // it to -1, so no further steps fire.
                            frame = 0;
                        }
                    }
                }
            }

            if (startTag)
            {
                Debug.Log("Explode");
            }
            rigStoreList.Clear();
        }
    }
}
