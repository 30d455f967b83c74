/*
 * Times repeated OnAct calls in ticks: the first call from OFF enters KEEP, calls sustained past
 * ReactorKeep ticks switch to ON and run OnReactor, and a gap longer than LeaveTick ticks drops
 * back to OFF.
 */
using UnityEngine;

namespace Biped
{
    [RequireComponent(typeof(EventSequence))]
    public class LeashReactor : EntityComponent
    {
        public ReactorStatus status = ReactorStatus.OFF;
        int startAckTick = 0;
        int lastAckTick = 0;
        public int LeaveTick = 3;
        public int ReactorKeep = 5;

        public EventSequence OnReactor;

        public UnityEngine.Events.UnityEvent OnKeep;
        public UnityEngine.Events.UnityEvent LeaveKeep;
        public void Awake()
        {
            if (!OnReactor)
            {
                OnReactor = GetComponent<EventSequence>();
            }
        }
        public override EntityComponentType ComponentType
        {
            get
            {
                return EntityComponentType.ECT_LeashReactor;
            }
        }

        public override void Tick(int tickID)
        {
            // Example with LeaveTick 3: at LastTick 110, a last ack at 106 is below 107, so KEEP
            // ends and both counters reset.
            if (lastAckTick > 0 && lastAckTick < TimeCounter.LastTick - LeaveTick && status == ReactorStatus.KEEP)
            {
                status = ReactorStatus.OFF;
                startAckTick = 0;
                lastAckTick = 0;
                if (LeaveKeep != null)
                {
                    LeaveKeep.Invoke();
                }
            }
            else if (status == ReactorStatus.KEEP && lastAckTick > startAckTick + ReactorKeep)
            {
                // With ReactorKeep 5 and a start at tick 100, an ack at tick 106 or later lands
                // here; this class never moves status out of ON afterwards.
                status = ReactorStatus.ON;
                OnReactor.Do();
                if (LeaveKeep != null)
                {
                    LeaveKeep.Invoke();
                }
            }

        }


        public void OnAct()
        {
            // Only a call from OFF sets the start tick; every call refreshes lastAckTick.
            if (ReactorStatus.OFF == status)
            {
                startAckTick = TimeCounter.LastTick;
                status = ReactorStatus.KEEP;
                if (OnKeep != null)
                {
                    OnKeep.Invoke();
                }
            }
            lastAckTick = TimeCounter.LastTick;
        }
    }
}
