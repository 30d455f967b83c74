/*
 * Turns the leash point's connect and disconnect tick stamps into events. Each tick, a stamp that
 * differs from its recorded value fires the matching event with the new stamp. Both records are
 * then updated. The records start at 0, so a nonzero stamp on the first tick fires.
 */
using System;
using UnityEngine;

namespace Biped
{
    public class SimpleSingleLeashPointSwitch : Switch
    {
        // hot load not support prop
        public override EntityComponentType ComponentType => EntityComponentType.ECT_SimpleSingleLeashPointSwitch;
        public SwitchEvent connectEvent = new SwitchEvent();
        public SwitchEvent disconnectEvent = new SwitchEvent();
        [NonSerialized]
        public SimpleSingleLeashPoint leashPoint;
        [NonSerialized]
        public int connectTickRecord;
        [NonSerialized]
        public int disconnectTickRecord;

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            leashPoint = GetComponent<SimpleSingleLeashPoint>();
        }

        public override void Tick(int tickID)
        {
            base.Tick(tickID);
            ConnectFixedUpdate();
            DisconnectFixedUpdate();
            // Records are updated only after both checks, so a connect and a disconnect stamped in
            // the same tick both fire. This step reads leashPoint without a presence check, so a
            // SimpleSingleLeashPoint is expected on the object.
            RecordFixedUpdate();
        }

        void ConnectFixedUpdate()
        {
            if (!leashPoint)
            {
                return;
            }
            if (connectTickRecord == leashPoint.connectTick)
            {
                return;
            }
            // For example, connectTick moving from 0 to 120 fires connectEvent(120) once; the
            // record then becomes 120 and later ticks stay quiet.
            connectEvent.Invoke(leashPoint.connectTick);
        }

        void DisconnectFixedUpdate()
        {
            if(!leashPoint)
            {
                return;
            }
            if (disconnectTickRecord == leashPoint.disconnectTick)
            {
                return;
            }
            disconnectEvent.Invoke(leashPoint.disconnectTick);
        }

        void RecordFixedUpdate()
        {
            connectTickRecord = leashPoint.connectTick;
            disconnectTickRecord = leashPoint.disconnectTick;
        }
    }
}
