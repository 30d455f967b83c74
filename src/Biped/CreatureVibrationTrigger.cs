/*
 * When Vibration is called, vibrates every registered player's controller with the frame counts
 * and intensities set on this MonoBehaviour.
 */
using UnityEngine;

namespace Biped
{
    public class CreatureVibrationTrigger : MonoBehaviour
    {
        public int leftMotorFrame = 0;
        public float leftMotorIntensity = 0;
        public int rightMotorFrame = 0;
        public float rightMotorIntensity = 0;

        public void Vibration()
        {
            CreatureRegisterSystem creatureRegisterSystem = ECS.Current.GetEntitySystem(EntitySystemType.EST_CreatureRegisterSystem) as CreatureRegisterSystem;
            // If the current ECS has no creature register system, nothing happens.
            if (creatureRegisterSystem != null)
            {
                for (int i = 0; i < creatureRegisterSystem.register.players.Count; i++)
                {
                    creatureRegisterSystem.register.players[i].vibration.Vibrate(leftMotorFrame, leftMotorIntensity, rightMotorFrame, rightMotorIntensity, VibrationPriority.MEDIUM);
                }
            }
        }
    }
}
