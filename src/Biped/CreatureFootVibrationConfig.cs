/*
 * Serializable inspector settings for controller motor vibration from foot events. They cover
 * skating, landing (speed range and min and max intensities per motor), attach fasten and
 * unfasten, and sparepart pull and split, as intensities and frame counts. The class only holds
 * data.
 */
using System;
using UnityEngine;

namespace Biped
{
    [Serializable]
    public class CreatureFootVibrationConfig
    {
        public float skateSpeedMin = 0;
        public float skateSpeedMax = 4;

        public float skateRightMotorIntensity = 0.1f;
        
        public float landSpeedMin = 0.5f;
        public float landSpeedMax = 4;

        public int landMotorFrame = 4;

        public float landLeftMotorIntensityMin = 0.5f;
        public float landLeftMotorIntensityMax = 1f;

        public float landRightMotorIntensityMin = 0.5f;
        public float landRightMotorIntensityMax = 1f;

        public float attachFastenMotorIntensity = 1f;
        public int attachFastenMotorFrame = 6;
        
        public float attachUnfastenMotorIntensity = 0.25f;
        public int attachUnfastenMotorFrame = 4;
        
        public float sparepartPullRightMotorIntensity = 0.5f;
        
        public int sparepartSplitMotorFrame = 3;
        public float sparepartSplitMotorIntensity = 1f;
    }
}
