/*
 * Fires breakEvent once, passing the number of attached limbs, on the first tick the sibling
 * GoodGrab reports a break. breakEventTriggerTag latches after firing, and nothing in this class
 * clears it. Init must run before Tick to fetch the GoodGrab.
 */
using System;
using UnityEngine;
using Switch = Biped.Switch;

namespace Biped
{
    [RequireComponent(typeof(GoodGrab))]
    public class GoodGrabSwitch : Switch
    {
        // hot load not support prop
        public override EntityComponentType ComponentType => EntityComponentType.ECT_GoodGrabSwitch;
        public SwitchEvent breakEvent = new SwitchEvent();
        [NonSerialized]
        public GoodGrab goodGrab;
        [NonSerialized]
        public bool breakEventTriggerTag;

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            goodGrab = GetComponent<GoodGrab>();
        }

        public override void Tick(int tickID)
        {
            BreakFixedUpdate();
        }

        void BreakFixedUpdate()
        {
            if (breakEventTriggerTag)
            {
                return;
            }
            if (goodGrab.breakTag)
            {
                breakEvent.Invoke(goodGrab.attachLimbList.Count);
                // Setting the latch after invoking keeps later ticks from firing again while
                // breakTag stays set.
                breakEventTriggerTag = true;
            }
        }
    }
}
