/*
 * Fires parkEvent once, on the first fixed step in which every TruckParkDetector under this
 * object, itself included, has latched parkTag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Biped
{
    public class TruckParkDetectorGroup : MonoBehaviour
    {
        [System.NonSerialized]
        public List<TruckParkDetector> detectorList = new List<TruckParkDetector>();
        [System.NonSerialized]
        public bool parkTag;
        public UnityEvent parkEvent;

        private void Start()
        {
            detectorList = new List<TruckParkDetector>(GetComponentsInChildren<TruckParkDetector>());
        }

        private void FixedUpdate()
        {
            if (parkTag)
            {
                return;
            }

            // With no detectors found, the loop is skipped and the event fires on the first fixed
            // step.
            bool isPark = true;

            for (int q = 0; q < detectorList.Count; q++)
            {
                if (!detectorList[q].parkTag)
                {
                    isPark = false;
                    break;
                }
            }

            if (isPark)
            {
                // parkTag is set before invoking, and the group stops checking afterwards.
                parkTag = true;
                parkEvent.Invoke();
            }
        }

    }
}
