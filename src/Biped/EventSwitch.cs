/*
 * Fires the switch on request: Fire raises fireCount, and Tick turns each pending request into
 * ValueChanged(1), one per tick, tracking handled requests in lastFireCount. fireCount is the only
 * replicated value, so a peer that receives a higher count raises the same firings locally.
 */
using UnityEngine;

namespace Biped
{
    [SwitchSynchronizeClass()]
    [StatusComponent(EntityComponentType.ECT_EventSwitch, StatusType.SimpleInt)]
    public class EventSwitch : Switch,INetComponent
    {
        public bool restoreAfterFire;

        [ReadOnly]
        public int fireCount;
        [ReadOnly]
        public int lastFireCount;

        public override EntityComponentType ComponentType => EntityComponentType.ECT_EventSwitch;
        public override void Tick(int tickID)
        {
            base.Tick(tickID);
            if (fireCount != lastFireCount)
            {   
                // Handles one request per tick, so three Fire calls in one tick take three ticks
                // to drain.
                lastFireCount += 1;
                ValueChanged(1);
            }
            // When restoreAfterFire is set, the value is pushed back to 0 whenever lastValue is 0.
            // The step below zeroes lastValue while the switch is on.
            if(restoreAfterFire && lastValue == 0)
            {
                ValueChanged(0);
            }
            if (IsOn)
                lastValue = 0;
        }

        [SwitchSynchronizeMethod()] //注册同步方法
        public void Fire()
        {
            // Only the authority or a peer with local net authority counts the request; anywhere
            // else the call does nothing.
            if(gameAuthority || NetLocalAuthority)
                fireCount += 1;
        }

        public INetState CaptureState(SnapShot frameSnap)
        {
            SimpleIntState state = frameSnap.AllocStatus(StatusType.SimpleInt) as SimpleIntState;
            state.simpleValue = fireCount;
            return state;
        }

        public override void RecvState(INetState instate, int remoteTick)
        {
            SimpleIntState state = instate as SimpleIntState;
            fireCount = state.simpleValue;
        }
        public void ApplyState(INetState instate, int remoteTick)
        {
            RecvState(instate, remoteTick);
        }
    }
}
