/*
 * Public entry points that disable or enable all creature input through the current ECS's device
 * input system.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Biped
{
    public class CreatureInputSwitch : MonoBehaviour
    {
        public void Disable_Input()
        {
            // Does nothing when no ECS is current; disabling also zeroes stick input.
            if (ECS.Current != null)
            {
                (ECS.Current.GetEntitySystem(EntitySystemType.EST_CreatureDeviceSystem) as CreatureDeviceInputSystem).DisableInput(true);
            }
        }
        public void Enable_Input()
        {            
            // Re-enables all devices and stops any running disable timer.
            if (ECS.Current != null)
            {
                (ECS.Current.GetEntitySystem(EntitySystemType.EST_CreatureDeviceSystem) as CreatureDeviceInputSystem).EnableInput();
            }
        }
    }
}
