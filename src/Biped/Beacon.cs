/*
 * Activates a beacon once every child support pad is active, then stops its pads' attach materials
 * from detaching. The authority runs the state check, the material update and the frame counters
 * on each tick and sends the state as a SimpleIntState int. Other peers keep the received value in
 * targetState and, on their next tick, adopt it and run the same material update, so the pads lock
 * there too.
 */
using System.Collections.Generic;

namespace Biped
{
    [StatusComponent(EntityComponentType.ECT_Beacon, StatusType.SimpleInt)]
    public class Beacon : EntityLogicComponent, INetComponent
    {
        /// <summary>
        /// Release frame given to every child attach material in Init.
        /// </summary>
        [System.NonSerialized] public int detachReleaseFrame = 8;

        public HistoryProperty<BeaconState> stateHistoryProperty = new HistoryProperty<BeaconState>(count: 3, defaultValue: BeaconState.DEACTIVATE);
        [System.NonSerialized] public List<SupportPad> padList;
        [System.NonSerialized] public int[] stateActiveFrames = new int[2];
        [System.NonSerialized] public int[] stateInactiveFrames = new int[2];
        private BeaconState targetState;

        public override EntityComponentType ComponentType => EntityComponentType.ECT_Beacon;

        public BeaconState state
        {
            get { return stateHistoryProperty.Value; }
            set { stateHistoryProperty.Value = value; }
        }

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            // Init makes every child attach material detachable; MaterialFixedUpdate later turns
            // this off for the pad materials.
            padList = new List<SupportPad>(GetComponentsInChildren<SupportPad>());
            foreach (var mat in GetComponentsInChildren<CreatureAttachMaterial>())
            {
                mat.detachableTag = true;
                mat.detachReleaseFrame = detachReleaseFrame;
            }
        }

        /// <summary>
        /// Only stores the value; Tick applies it.
        /// </summary>
        public void ApplyState(INetState apply_state, int tickID)
        {
            SimpleIntState targetState = apply_state as SimpleIntState;
            this.targetState = (BeaconState)(targetState.simpleValue);
        }

        public INetState CaptureState(SnapShot frameSnap)
        {
            SimpleIntState _state = frameSnap.AllocStatus(StatusType.SimpleInt) as SimpleIntState;
            _state.simpleValue = (int)state;
            return _state;
        }

        public override void RecvState(INetState state, int remoteTickID)
        {
            ApplyState(state, remoteTickID);
        }

        public override void Tick(int tickID)
        {
            if (gameAuthority)
            {
                StateFixedUpdate();
                MaterialFixedUpdate();
                TimeFixedUpdate();
                return;
            }
            // Non-authority peers adopt the received state and rerun the material update so the
            // lock edge also happens there; they keep no frame counters.
            if (targetState != state)
            {
                state = targetState;
                MaterialFixedUpdate();
            }
        }

        private void StateFixedUpdate()
        {
            if (state == BeaconState.DEACTIVATE)
            {
                // An empty pad list counts as all active, so such a beacon activates on its first
                // authority tick; nothing in this class moves the authority back to DEACTIVATE.
                var all_pad_activate = true;
                foreach (var pad in padList)
                {
                    if (pad.state != SupportPadState.ACTIVATE)
                    {
                        all_pad_activate = false;
                        break;
                    }
                }
                if (all_pad_activate)
                {
                    state = BeaconState.ACTIVATE;
                }
            }
        }

        private void MaterialFixedUpdate()
        {
            // Acts once, on the tick the state leaves DEACTIVATE.
            if ((state != BeaconState.DEACTIVATE) && (stateHistoryProperty.Prev == BeaconState.DEACTIVATE))
            {
                foreach (var pad in padList)
                {
                    pad.attachMat.detachableTag = false;
                }
            }
        }

        private void TimeFixedUpdate()
        {
            for (int i = 0; i < stateInactiveFrames.Length; i++)
            {
                stateInactiveFrames[i] = ((int)state == i) ? 0 : stateInactiveFrames[i] + 1;
            }
            for (int i = 0; i < stateActiveFrames.Length; i++)
            {
                stateActiveFrames[i] = ((int)state == i) ? stateActiveFrames[i] + 1 : 0;
            }
        }
    }
}
