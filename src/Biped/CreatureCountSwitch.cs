/*
 * Drives a switch from the creature count reported by the sibling CreatureCountChecker. The
 * authority feeds that count into ValueChanged each tick, and IsOn compares value with refValue
 * under condType. Other peers do not read the count. They receive the base switch's onSeq and
 * offSeq packed into one int and replay on and off events until their own counters catch up.
 */
using System;
using UnityEngine;

namespace Biped
{
    [AddComponentMenu("Switch/CreatureCountSwitch")]
    [RequireComponent(typeof(CreatureCountChecker))]
    [StatusComponent(EntityComponentType.ECT_CreatureCountSwitch, StatusType.SimpleInt)]
    [SwitchSynchronizeClass()]
    public class CreatureCountSwitch : Switch,INetComponent
    {
        public CondType condType;
        [NonSerialized]
        public CreatureCountChecker countChecker;
        public int targetOn;
        public int targetOffSeq;

   
        public void Awake()
        {
            countChecker = GetComponent<CreatureCountChecker>();
        }

        public override EntityComponentType ComponentType => EntityComponentType.ECT_CreatureCountSwitch;


        /// <summary>
        /// Any other condType gives false. Example: CondMoreEq with refValue 2 is on once value
        /// reaches 2.
        /// </summary>
        public override bool IsOn {
            get {
                switch (condType)
                {
                    case CondType.CondEQ:
                        return value == refValue;
                    case CondType.CondLess:
                        return value < refValue;
                    case CondType.CondLessEq:
                        return value <= refValue;
                    case CondType.CondMore:
                        return value > refValue;
                    case CondType.CondMoreEq:
                        return value >= refValue;
                }
                return false;
            }
        }

        /// <summary>
        /// Resets the switch value to zero through ValueChanged.
        /// </summary>
        public void Restore()
        {
            ValueChanged(0);
        }


        public INetState CaptureState(SnapShot frameSnap)
        {
            SimpleIntState state = frameSnap.AllocStatus(StatusType.SimpleInt) as SimpleIntState;
            // Packs onSeq into the upper 16 bits and offSeq into the lower 16. For example, onSeq
            // 3 and offSeq 2 give 0x30002.
            state.simpleValue = onSeq << 16 | offSeq;
            return state;
        }

        public override void RecvState(INetState state, int remoteTickID)
        {
            ApplyState(state, remoteTickID);
        }
        public void ApplyState(INetState apply_state, int tickID)
        {
            SimpleIntState state = apply_state as SimpleIntState;
            targetOn = state.simpleValue >> 16;
            // Unpacks the same layout: the shift yields the on count and the mask yields the off
            // count.
            targetOffSeq = state.simpleValue&0xffff;
        }
        public override void Tick(int tickID)
        {
            if (gameAuthority)
            {
                ValueChanged(countChecker.creatureCount);
                return;
            }
            // Each pass takes at most one on step and one off step, so events replay interleaved
            // until both counters reach their targets. For example, targets 3 and 2 starting from
            // 1 and 1 give on, off, on.
            while(targetOn > onSeq || targetOffSeq > offSeq)
            {
                if (targetOn > onSeq)
                {
                    onSeq++;
                    switchIsOn.Invoke(1);
                    InvokeSwitchMethodList(switchIsOn);
                }
                if(targetOffSeq > offSeq)
                {
                    offSeq++;
                    switchIsOff.Invoke(0);
                    InvokeSwitchMethodList(switchIsOff);
                }
            }
        }    
    }
}
