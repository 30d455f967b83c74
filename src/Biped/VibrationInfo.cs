/*
 * One vibration request: remaining frames and intensity per motor, a priority and a pool flag.
 * Both constructors set every field, and the vibration system decrements the frame counts and
 * removes the request once both reach zero.
 */
using UnityEngine;
namespace Biped
{
    public class VibrationInfo
    {
        public bool poolTag = false;
        public int leftMotorFrame = 0;

        public float leftMotorIntensity = 0.0f;

        public int rightMotorFrame = 0;

        public float rightMotorIntensity = 0.0f;

        public VibrationPriority priority = VibrationPriority.MEDIUM;

        public VibrationInfo()
        {
            poolTag = false;
            leftMotorFrame = 0;
            leftMotorIntensity = 0.0f;
            rightMotorFrame = 0;
            rightMotorIntensity = 0.0f;
            priority = VibrationPriority.MEDIUM;
        }

        public VibrationInfo(int leftMotorVibrationFrame, float leftMotorVibrationIntensity, int rightMotorVibrationFrame, float rightMotorVibrationIntensity, VibrationPriority vibrationPriority = VibrationPriority.MEDIUM)
        {
            poolTag = false;
            priority = vibrationPriority;
            leftMotorFrame = leftMotorVibrationFrame;
            leftMotorIntensity = leftMotorVibrationIntensity;
            rightMotorFrame = rightMotorVibrationFrame;
            rightMotorIntensity = rightMotorVibrationIntensity;
        }
    }
}
