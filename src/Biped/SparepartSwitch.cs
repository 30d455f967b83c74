/*
 * Fires dieEvent or respawnEvent, each with 1, whenever the sparepart's live type differs from the
 * recorded one. The choice depends on whether the status reports dead. The record starts at the
 * enum default, so a first-tick live type different from that default also fires.
 */
using System;
using UnityEngine;

namespace Biped
{
    [SwitchSynchronizeClass]
    public class SparepartSwitch : Switch
    {
        // hot load not support prop
        public override EntityComponentType ComponentType => EntityComponentType.ECT_SparepartSwitch;
        [NonSerialized]
        public Sparepart sparepart;
        public SwitchEvent respawnEvent = new SwitchEvent();
        public SwitchEvent dieEvent = new SwitchEvent();
        [NonSerialized]
        public EntityLiveType sparepartLiveRecord;

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            sparepart = GetComponent<Sparepart>();
        }

        public override void Tick(int tickID)
        {
            base.Tick(tickID);
            EventFixedUpdate();
        }

        void EventFixedUpdate()
        {
            if (!sparepart)
            {
                return;
            }
            if (sparepartLiveRecord == sparepart.status.liveType)
            {
                return;
            }
            // The record is updated before invoking, so each change of live type produces exactly
            // one event.
            sparepartLiveRecord = sparepart.status.liveType;
            if(sparepart.status.isDead)
            {
                dieEvent.Invoke(1);
            }
            else
            {
                respawnEvent.Invoke(1);
            }
        }
    }
}
