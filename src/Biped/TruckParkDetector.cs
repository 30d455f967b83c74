/*
 * Latches parkTag once its trigger collector has held at least one entry for 60 consecutive fixed
 * steps. An empty step restarts the count, and after latching the detector stops checking.
 */
using UnityEngine;

namespace Biped
{
    public class TruckParkDetector : MonoBehaviour
    {
        public TriggerCollector triggerCollector;
        [System.NonSerialized]
        public bool parkTag;

        [System.NonSerialized]
        public int parkFrame;

        private void FixedUpdate()
        {
            if (parkTag)
            {
                return;
            }

            if (triggerCollector.currentTriggerInfoList.Count >= 1)
            {
                parkFrame++;

                if (parkFrame >= 60)
                {
                    parkTag = true;
                    return;
                }
            }
            else
            {
                parkFrame = 0;
            }
        }
    }
}
