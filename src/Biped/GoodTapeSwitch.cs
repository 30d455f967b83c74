/*
 * Invokes breakEvent with the tape's break trigger index whenever that index is positive, firing
 * once per distinct index. Each Tick re-arms the latch if the index differs from last tick's,
 * checks the index, then records it.
 */
using System;
using UnityEngine;

namespace Biped
{
    [RequireComponent(typeof(GoodTape))]
    public class GoodTapeSwitch : Switch
    {
        // hot load not support prop
        public override EntityComponentType ComponentType => EntityComponentType.ECT_GoodTapeSwitch;
        public SwitchEvent breakEvent = new SwitchEvent();
        [NonSerialized]
        public GoodTape goodTape;
        [NonSerialized]
        public bool breakEventTriggerTag;

        uint prevbreakTrigger;
        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            goodTape = GetComponent<GoodTape>();
        }

        public override void Tick(int tickID)
        {
            // A change re-arms the latch. Going from 1 to 2 fires again with 2. Dropping to 0
            // re-arms but does not fire, since only positive indices fire.
            if (prevbreakTrigger != goodTape.breakTriggerIdx)
            {
                breakEventTriggerTag = false;
            }
            BreakFixedUpdate();

            // Recorded after the check, so next tick's comparison is against this tick's value.
            prevbreakTrigger = goodTape.breakTriggerIdx;
        }

        void BreakFixedUpdate()
        {
            if (breakEventTriggerTag)
            {
                return;
            }

            if (goodTape.breakTriggerIdx>0)
            {
                breakEvent.Invoke((int)goodTape.breakTriggerIdx);
                breakEventTriggerTag = true;
            }
        }
    }
}
