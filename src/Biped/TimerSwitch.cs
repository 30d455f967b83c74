/*
 * Every intervalFrame ticks of the global tick counter, invokes the next event in eventList with
 * its index, cycling through the list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Biped
{
    public class TimerSwitch : Switch
    {
        // hot load not support prop
        public override EntityComponentType ComponentType=> EntityComponentType.ECT_TimerSwitch;
        public int intervalFrame = 60;
        public List<SwitchEvent> eventList = new List<SwitchEvent>();
        [NonSerialized]
        public int eventIndex;

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);

        }

        public override void Tick(int tickID)
        {
            base.Tick(tickID);
            EventFixedUpdate();
        }

        void EventFixedUpdate()
        {
            // With intervalFrame 60, it fires at ticks 0, 60, 120 and so on. A three-event list
            // yields indices 0, 1, 2, 0. It expects a nonzero interval and a non-empty list.
            if (TimeCounter.TickID % intervalFrame == 0)
            {
                eventList[eventIndex].Invoke(eventIndex);
                eventIndex = (eventIndex + 1) % eventList.Count;
            }
           
        }
    }
}
