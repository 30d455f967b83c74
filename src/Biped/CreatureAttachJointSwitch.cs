/*
 * Raises breakEvent when the sibling CreatureAttachJoint's breakTag turns true and resetEvent when
 * it turns false. Each tick it compares against breakTagRecord, so each change fires once.
 */
using System;
using UnityEngine;

namespace Biped
{
    [SwitchSynchronizeClass()]
    public class CreatureAttachJointSwitch : Switch
    {
        public SwitchEvent breakEvent = new SwitchEvent();
        public SwitchEvent resetEvent = new SwitchEvent();

        [NonSerialized]
        public CreatureAttachJoint attachJoint;

        [NonSerialized]
        public bool breakTagRecord;

        public override EntityComponentType ComponentType => EntityComponentType.ECT_CreatureAttachJointSwitch;

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            attachJoint = GetComponent<CreatureAttachJoint>();
        }
        public override void Tick(int tickID)
        {
            base.Tick(tickID);
            EventFixedUpdate();
        }

        private void EventFixedUpdate()
        {
            if (!attachJoint) return;
            // No change since the last event means nothing fires, and the record is updated only
            // after an event fires.
            if (breakTagRecord == attachJoint.breakTag) return;
            if (attachJoint.breakTag)
            {
                breakEvent.Invoke(1);
            }
            else
            {
                resetEvent.Invoke(1);
            }
            breakTagRecord = attachJoint.breakTag;
        }
        
    }
}
