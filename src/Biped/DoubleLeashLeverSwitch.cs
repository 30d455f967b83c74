/*
 * Raises snapEvent once, when the sibling DoubleLeashLever's syncState first reads SNAP, passing
 * the number of creatures on the lever. After that stateRecord stays SNAP and the check is
 * skipped, since nothing here resets it.
 */
using System;
using UnityEngine;

namespace Biped
{
    [SwitchSynchronizeClass()]
    public class DoubleLeashLeverSwitch : Switch
    {
        [Header("Snap Event")]
        public SwitchEvent snapEvent = new SwitchEvent();

        [NonSerialized]
        public DoubleLeashLever doubleLeashLever;

        [NonSerialized]
        public DoubleLeashLeverState stateRecord;

        public override EntityComponentType ComponentType => EntityComponentType.ECT_LeashLeverSwitch;


        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            doubleLeashLever = GetComponent<DoubleLeashLever>();
        }
        public override void Tick(int tickID)
        {
            base.Tick(tickID);
            EventFixedUpdate();
        }

        private void EventFixedUpdate()
        {
            if (!doubleLeashLever) return;
            if (stateRecord == DoubleLeashLeverState.SNAP) return;
            if(doubleLeashLever.syncState == DoubleLeashLeverState.SNAP)
            {
                snapEvent.Invoke(doubleLeashLever.creatures.Length);
                stateRecord = DoubleLeashLeverState.SNAP;
            }
        }

    }
}
