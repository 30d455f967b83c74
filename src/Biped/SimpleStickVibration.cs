/*
 * While a countdown started by StartVibration is above zero, each Update frame sends one fixed
 * vibration request to every InputVibration component in the current ECS. Example: vibrationFrame
 * 3 sends three requests over three frames, and StopVibration ends it at once.
 */
using UnityEngine;
namespace Biped
{
    public class SimpleStickVibration : MonoBehaviour
    {
        public bool stickVibration = false;

        public int vibrationFrame;
        private int leftVibrationFrame = 0;

        public int leftMotorFrame = 5;
        public float leftMotorIntensity = 1;
        public int rightMotorFrame = 5;
        public float rightMotorIntensity = 1;
        public void StartVibration()
        {
            leftVibrationFrame = vibrationFrame;
        }

        public void StopVibration()
        {
            leftVibrationFrame = 0;
        }

        public void Update()
        {
            if (leftVibrationFrame > 0)
            {
                leftVibrationFrame--;
                ECS.EntityComponentIterator entityInputDeviceIterator = ECS.Current.GetComponentIterator(EntityComponentType.ECT_InputVibration);
                while (entityInputDeviceIterator.MoveNext())
                {
                    InputVibration vibration = entityInputDeviceIterator.Current as InputVibration;
                    vibration.Vibrate(leftMotorFrame, leftMotorIntensity, rightMotorFrame, rightMotorIntensity);
                }
            }
        }
    }
}
