/*
 * Watches a sibling GoodLever. Each time the lever's synced pull cooldown tick changes, it invokes
 * the event at the lever's current gear index and passes that index. Init fetches the lever;
 * without one, Tick does nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{

    public class GoodLeverSwitch : Switch
    {
        // hot load not support prop
        public override EntityComponentType ComponentType => EntityComponentType.ECT_LeverSwitch;
        [Header("Pull Event")]
        public List<SwitchEvent> pullEventList = new List<SwitchEvent>();
        [NonSerialized]
        public GoodLever goodLever;
        [NonSerialized]
        public int pullCooldownTickRecord;

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            goodLever = GetComponent<GoodLever>();
        }

        public override void Tick(int tickID)
        {
            base.Tick(tickID);
            EventFixedUpdate();
        }

        void EventFixedUpdate()
        {
            if (!goodLever)
            {
                return;
            }
            // The cooldown tick serves as a change marker: an equal value means no new pull since
            // the last check. The record starts at 0, so a nonzero tick on the first check fires.
            if (pullCooldownTickRecord == goodLever.syncPullCooldownTick)
            {
                return;
            }
            pullCooldownTickRecord = goodLever.syncPullCooldownTick;
            // The gear index indexes pullEventList directly, so the list needs one entry per gear.
            // For example, gear 2 needs at least three entries.
            pullEventList[goodLever.syncGearIndex].Invoke(goodLever.syncGearIndex);
        }
    }
}
