/*
 * A switch driven by a TriggerCollector. On the authoritative side, each tick sets value 1 while
 * anything is collected and 0 otherwise, or latches on when permanentActiveTag is set. It networks
 * its on and off transition counters packed into one int. On other peers, Tick replays the on and
 * off events until the local counters catch up with the received ones.
 */
using UnityEngine;
using System;

namespace Biped
{
    [RequireComponent(typeof(TriggerCollector))]
    [StatusComponent(EntityComponentType.ECT_TriggerSwitch, StatusType.SimpleInt)]
    [AddComponentMenu("Switch/TriggerSwitch")]
    public class TriggerSwitch : Switch, INetComponent
    {
        // hot load not support prop
        public override EntityComponentType ComponentType => EntityComponentType.ECT_TriggerSwitch;
        public bool permanentActiveTag;
        TriggerCollector triggerCollector;
        [NonSerialized]
        public bool activeTag;
        public int targetOn;
        public int targetOffSeq;

        public void Awake()
        {
            triggerCollector = GetComponent<TriggerCollector>();
        }

        public INetState CaptureState(SnapShot frameSnap)
        {
            var state = frameSnap.AllocStatus(StatusType.SimpleInt) as SimpleIntState;
            // onSeq goes in the upper 16 bits and offSeq in the lower 16. onSeq 3 with offSeq 2
            // packs to 196610. An offSeq above 65535 would carry into the onSeq bits.
            state.simpleValue = onSeq << 16 | offSeq;
            return state;
        }

        public override void RecvState(INetState state, int remoteTickID)
        {
            ApplyState(state, remoteTickID );
        }

        public void ApplyState(INetState apply_state, int tickID)
        {    
            var state = apply_state as SimpleIntState;
            // Unpacks the same layout, so 196610 yields a target of 3 ons and 2 offs.
            targetOn = state.simpleValue>>16;
            targetOffSeq = (state.simpleValue&0xffff);
        }

        public override void Tick(int tickID)
        {
            if (gameAuthority)
            {
                if (!permanentActiveTag)
                {
                    if (triggerCollector.CollectCount>0)
                    {
                        ValueChanged(1);
                    }
                    else
                    {
                        ValueChanged(0);
                    }
                }
                else
                {
                    // In permanent mode, the first collection turns the switch on and this class
                    // never sets it back to 0. activeTag is not part of the networked state.
                    if (!activeTag)
                    {
                        if (triggerCollector.CollectCount>0)
                        {
                            ValueChanged(1);
                            activeTag=true;
                        }
                    }
                }
                return;
            }
            
            // Each pass advances every lagging counter by one, interleaving events. Going from
            // local 1/0 to target 3/2 fires on, off, on, off. These replays bypass ValueChanged,
            // so value and the value-changed event are untouched.
            while (targetOn> onSeq||targetOffSeq> offSeq)
            {
                if (targetOn > onSeq)
                {
                    onSeq = onSeq + 1;
                    switchIsOn.Invoke(1);
                    this.InvokeSwitchMethodList(switchIsOn);

                }
                if (targetOffSeq > offSeq)
                {
                    offSeq = offSeq + 1;
                    switchIsOff.Invoke(0);
                    this.InvokeSwitchMethodList(switchIsOff);
                }
            }
        }
    }
}
