/*
 * Keeps a corpse's rigidbodies awake and destroys the corpse's GameObject once it falls below a
 * height of -120.
 */
using UnityEngine;

namespace Biped
{
    public class CreatureCorpse : MonoBehaviour
    {
        private bool destructionTag = false;

        private Rigidbody[] rigs;

        private void Start()
        {
            rigs = GetComponentsInChildren<Rigidbody>();

            foreach (var rig in rigs)
            {
                // A sleep threshold of 0 stops the bodies from sleeping, so they keep falling.
                rig.sleepThreshold = 0;
            }
        }
        
        private void FixedUpdate()
        {
            // destructionTag stops Destroy from being called again before the object is gone.
            if(destructionTag)
                return;
            
            foreach (var rig in rigs)
            {
                if (rig.transform.position.y < -120f)
                {
                    destructionTag = true;
                    Destroy(gameObject);
                    break;
                }
                // This break runs after the first body whatever its height, so only the first
                // rigidbody found is checked each physics step.
                break;
            }
        }
    }
}
