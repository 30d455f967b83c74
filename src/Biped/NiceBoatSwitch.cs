/*
 * Invokes portEvent with 0 when the sibling NiceBoat's synced state first becomes PORTED. This
 * class only ever sets stateRecord to PORTED, so after the first firing the event does not fire
 * again, even if the boat's state changes and returns.
 */
using System;
using UnityEngine;

namespace Biped
{
    [SwitchSynchronizeClass]
    public class NiceBoatSwitch : Switch
    {
        // hot load not support prop
        public override EntityComponentType ComponentType => EntityComponentType.ECT_NiceBoatSwitch;
        [Header("Port Event")]
        public SwitchEvent portEvent = new SwitchEvent();
        [NonSerialized]
        public NiceBoat niceBoat;
        [NonSerialized]
        public NiceBoatState stateRecord;

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            niceBoat = GetComponent<NiceBoat>();
        }

        public override void Tick(int tickID)
        {
            base.Tick(tickID);
            EventFixedUpdate();
        }

        void EventFixedUpdate()
        {
            if (!niceBoat)
            {
                return;
            }
            // Requires both a record that is not yet PORTED and a boat that now is, so the event
            // fires on the transition only.
            if (stateRecord != NiceBoatState.PORTED && niceBoat.syncState == NiceBoatState.PORTED)
            {
                stateRecord = NiceBoatState.PORTED;
                portEvent.Invoke(0);
            }
        }

    }
}
