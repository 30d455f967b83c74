/*
 * Lights a beacon's emission flashes when its state becomes ACTIVATE and darkens them when it
 * leaves ACTIVATE, acting only on changes.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Biped
{
    public class BeaconEffect : MonoBehaviour
    {
        [Header("Flash")] public float flashBrightness = 1.5f;
        [System.NonSerialized] public Beacon beacon;
        [System.NonSerialized] public List<SimpleDisplayEmissionColorFlash> emissionColorFlashList;
        [System.NonSerialized] public bool flashBrightnessTag;

        private void Awake()
        {
            beacon = GetComponent<Beacon>();
            emissionColorFlashList = new List<SimpleDisplayEmissionColorFlash>(GetComponentsInChildren<SimpleDisplayEmissionColorFlash>());
        }

        private void Update()
        {
            if (!beacon.IsInit())
            {
                return;
            }
            FlashUpdate();
        }

        private void FlashUpdate()
        {
            // flashBrightnessTag starts false, so an inactive beacon triggers nothing at start;
            // becoming active sets brightness 1.5 and flashes each element, and leaving ACTIVATE
            // sets brightness 0.
            var flash_tag = beacon.state == BeaconState.ACTIVATE;
            if (flash_tag != flashBrightnessTag)
            {
                if (flash_tag)
                {
                    foreach (var emissionColorFlash in emissionColorFlashList)
                    {
                        emissionColorFlash.SetBrightness(flashBrightness);
                        emissionColorFlash.Flash();
                    }
                }
                else
                {
                    foreach (var emissionColorFlash in emissionColorFlashList)
                    {
                        emissionColorFlash.SetBrightness(0);
                    }
                }
                flashBrightnessTag = flash_tag;
            }
        }
    }
}
