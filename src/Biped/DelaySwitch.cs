/*
 * Follows another switch with delays. The value turns on only after delaySwitch has stayed on for
 * delayFrame ticks, and turns off after it has stayed off for offDelayFrame ticks. The authority
 * runs both countdowns and counts each change in onChangedCount and offChangeCount. Those two
 * counts are packed into one int for replication, and other peers take one on step and one off
 * step per tick until their local counts catch up.
 */
using UnityEngine;

namespace Biped
{
    [StatusComponent(EntityComponentType.ECT_DelaySwitch, StatusType.SimpleInt)]
    public class DelaySwitch : Switch, INetComponent
    {
        public int delayFrame = 60;
        public int offDelayFrame = 1;
        public Switch delaySwitch;

        [ReadOnly]
        public int delayFrameCountdownRuntime;
        [ReadOnly]
        public bool delayFrameTriggerTag;


        [ReadOnly]
        public int offDelayFrameCountdownRuntime;
        [ReadOnly]
        public bool offDelayFrameTriggerTag;

        private short currentOnChangeCount;
        private short currentOffChangeCount;

        private short onChangedCount;
        private short offChangeCount;

        public override EntityComponentType ComponentType => EntityComponentType.ECT_DelaySwitch;
        public void Awake()
        {
            // A missing switch or a self-reference is only logged here; Tick still returns early
            // while delaySwitch is unset.
            if(!delaySwitch || delaySwitch == this)
            {
                Logger.LogError("delay_switch is not a vaild switch", gameObject);
            }
        }

        public override void Tick(int tickID)
        {
            if (!delaySwitch) return;
            if (gameAuthority)
            {
                // Any tick on the opposite side clears the other countdown and its fired flag, so
                // a brief flicker restarts the delay at full length.
                if (delaySwitch.IsOn)
                {
                    offDelayFrameCountdownRuntime = 0;
                    offDelayFrameTriggerTag = false;
                    // Trace with delayFrame 3: the first on tick loads 3 and returns, the next
                    // ticks count down 2, 1, 0, and the switch turns on at 0, on the fourth
                    // straight on tick.
                    if (delayFrameCountdownRuntime > 0)
                    {
                        delayFrameCountdownRuntime--;
                        if (delayFrameCountdownRuntime == 0)
                        {
                            delayFrameTriggerTag = true;
                            ValueChanged(1);
                            onChangedCount++;

                            return;
                        }
                    }
                    else
                    {
                        // Once the trigger tag is set, the countdown stays at 0 and nothing fires
                        // again until the source turns off.
                        if (!delayFrameTriggerTag)
                        {
                            delayFrameCountdownRuntime = delayFrame;
                            return;
                        }
                    }
                }
                else
                {
                    delayFrameCountdownRuntime = 0;
                    delayFrameTriggerTag = false;
                    if (offDelayFrameCountdownRuntime > 0)
                    {
                        offDelayFrameCountdownRuntime--;
                        if (offDelayFrameCountdownRuntime == 0)
                        {
                            offDelayFrameTriggerTag = true;
                            ValueChanged(0);
                            offChangeCount++;
                            return;
                        }
                    }
                    else
                    {
                        if (!offDelayFrameTriggerTag)
                        {
                            offDelayFrameCountdownRuntime = offDelayFrame;
                            return;
                        }
                    }
                }
            }
            else
            {
                // Takes at most one on step and one off step per tick, each moving the local count
                // toward the replicated one.
                if(currentOnChangeCount != onChangedCount)
                {
                    ValueChanged(1);
                    currentOnChangeCount++;
                }
                if(currentOffChangeCount != offChangeCount)
                {
                    ValueChanged(0);
                    currentOffChangeCount++;
                }
            }

        }

        public INetState CaptureState(SnapShot frameSnap)
        {
            SimpleIntState state = frameSnap.AllocStatus(StatusType.SimpleInt) as SimpleIntState;
            // Packs the on count into the low 16 bits and the off count into the high 16. For
            // example, on 2 and off 1 give 0x10002.
            state.simpleValue = onChangedCount | (offChangeCount << 16);
            return state;
        }

        public override void RecvState(INetState instate,int remoteTick)
        {
            SimpleIntState state = instate as SimpleIntState;
            // Unpacks the same layout and narrows each half back to a short.
            onChangedCount = (short)(state.simpleValue & 0xffff);
            offChangeCount = (short)((state.simpleValue & 0xffff0000) >> 16);
        }
        public void ApplyState(INetState instate, int remoteTick)
        {
            RecvState(instate, remoteTick);
        }
    }
}
