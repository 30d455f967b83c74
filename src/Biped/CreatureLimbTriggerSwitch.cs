/*
 * Mirrors the referenced CreatureLimbNumberMatchTrigger into the switch value each tick: 1 while
 * the trigger is AWAKE with status MATCH, otherwise 0.
 */
using UnityEngine;

namespace Biped
{
    public class CreatureLimbTriggerSwitch : Switch
    {
        public CreatureLimbNumberMatchTrigger trigger;
        public override EntityComponentType ComponentType => EntityComponentType.ECT_CreatureLimbTriggerSwitch;

        public override void Tick(int tickID)
        {
            if(trigger.state == CreatureLimbNumberMatchTriggerState.AWAKE && trigger.status == CreatureLimbNumberMatchTriggerStatus.MATCH)
            {
                ValueChanged(1);
            }
            else
            {
                ValueChanged(0);
            }
        }
    }
}
