/*
 * Destroys its GameObject after a set number of active physics steps.
 */
using UnityEngine;
using Newtonsoft.Json;


namespace Biped
{
    public class SelfDestroy : MonoBehaviour
    {
        private int curDestructionFrame;
        public int destructionFrame;
        public bool activateTag = true;
        void Start()
        {
            curDestructionFrame = 0;
        }
        void FixedUpdate()
        {
            if (!activateTag)
            {
                return;
            }
            // The count advances only while activateTag is set; with destructionFrame 3, the
            // object is destroyed on the fourth active step.
            if (curDestructionFrame >= destructionFrame) {
                Destroy(gameObject);
            } else {
                ++curDestructionFrame;
            }
        }
        public void Activate()
        {
            activateTag = true;
        }
    }
}
