/*
 * Cycles through eventList on a fixed tick interval and keeps clients in step with the authority.
 * The authority invokes the next event and sets its color every intervalFrame ticks, then
 * publishes its running count through CaptureState. Clients receive that count in RecvState or
 * ApplyState and replay the events they have not yet run.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

namespace Biped
{
    [StatusComponent(EntityComponentType.ECT_TimerEventTrigger, StatusType.SimpleInt)]
    public class TimerEventTrigger : EntityLogicComponent, INetComponent
    {
        public int intervalFrame = 60;
        public List<UnityEvent> eventList = new List<UnityEvent>();
        public Color[] colors = new Color[2];
        public SimpleDisplayColorTransition colorTransition;
        public override EntityComponentType ComponentType
        {
            get
            {
                return EntityComponentType.ECT_TimerEventTrigger;
            }
        }
        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
        }
        public override void Tick(int tickID)
        {
            if (gameAuthority)
            {
                ServerTick();
            }
            else
            {
                ClientTick();
            }
        }
        void ServerTick()
        {
            EventFixedUpdate();
            SyncFixedUpdate();
        }

        void ClientTick()
        {
            ClientEventFixedUpdate();
        }

        [NonSerialized]
        public int eventIndex;
        [NonSerialized]
        public int eventCount;
        [NonSerialized]
        public int syncEventCount;

        void EventFixedUpdate()
        {
            // With intervalFrame 60 and two events, ticks 60, 120 and 180 fire events 0, 1 and 0,
            // and tick 0 never fires. eventList must not be empty, and colors must be at least as
            // long as eventList.
            if (TimeCounter.TickID > 0 && TimeCounter.TickID % intervalFrame == 0)
            {
                eventList[eventIndex].Invoke();
                colorTransition.SetColor(colors[eventIndex]);
                eventIndex = (eventIndex + 1) % eventList.Count;
                ++eventCount;
            }
        }
        void SyncFixedUpdate()
        {
            syncEventCount = eventCount;
        }

        void ClientEventFixedUpdate()
        {
            if (eventCount < syncEventCount)
            {
                // A client that falls behind, for example at count 3 after receiving 5, runs both
                // missing events in one tick. eventIndex advances alongside, so the client lands
                // on the same event as the authority when both started from zero.
                for (int i=eventCount;i< syncEventCount;++i)
                {
                    eventList[eventIndex].Invoke();
                    colorTransition.SetColor(colors[eventIndex]);
                    eventIndex = (eventIndex + 1) % eventList.Count;
                    ++eventCount;
                }
            }
        }

        public INetState CaptureState(SnapShot shot)
        {
            SimpleIntState evt = shot.AllocStatus(StatusType.SimpleInt) as SimpleIntState;
            // The value sent is the authority's eventCount as copied in SyncFixedUpdate.
            evt.simpleValue = syncEventCount;
            return evt;
        }

        public override void RecvState(INetState targetNetState, int targetRemoteTick)
        {
            SimpleIntState evt = targetNetState as SimpleIntState;
            syncEventCount = evt.simpleValue;
        }
        public void ApplyState(INetState targetNetState, int targetRemoteTick)
        {
            SimpleIntState evt = targetNetState as SimpleIntState;
            syncEventCount = evt.simpleValue;
        }
    }

}
