/*
 * Plays a PlayableDirector asset as networked state. Do plays the forward asset, ReDo plays the
 * optional reverse asset and DoLoop loops the forward asset. playRef records the result: 0 after
 * construction or ReDo, 1 after Do, 2 after DoLoop. CaptureState sends playRef, and ApplyState
 * replays the matching call when the received value implies one of those transitions. Tick can
 * deactivate the GameObject once the forward phase has elapsed.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace Biped
{
    [RequireComponent(typeof(PlayableDirector))]
    [StatusComponent(EntityComponentType.ECT_Timeline, StatusType.SimpleInt)]
    public class Timeline : EntityLogicComponent, INetComponent
    {
        public override EntityComponentType ComponentType => EntityComponentType.ECT_Timeline;
        [System.NonSerialized]
        [ReadOnly]
        public PlayableDirector playableDirector;
        [System.NonSerialized]
        public PlayableAsset doAsset;
        public PlayableAsset reDoAsset;
        public bool deactiveAfterPlayed = false;

        public int playRef;
        int phaseTickCount;
        int startTick;
        bool activated;
        /// <summary>
        /// Keeps the director's asset as doAsset before anything swaps it. It disables the director
        /// so nothing plays until one of the play calls, and sets Hold so the final frame stays.
        /// </summary>
        public void Awake()
        {
            playableDirector = GetComponent<PlayableDirector>();
            Logger.Assert(playableDirector && playableDirector.playableAsset, "error", base.gameObject);
            playableDirector.timeUpdateMode = DirectorUpdateMode.GameTime;
            playableDirector.enabled = false;
            playableDirector.playOnAwake = false;
            playableDirector.extrapolationMode = DirectorWrapMode.Hold;
            doAsset = playableDirector.playableAsset;
            // Phase length in 60-per-second ticks, truncated. A 2.5-second asset gives 150 ticks.
            phaseTickCount = (int)(playableDirector.playableAsset.duration / TimeUtil.ONE_DIVIDED_BY_SIXTY);
        }

        public override void UpdateAOIFlag(bool flag)
        {
            base.UpdateAOIFlag(flag);
            // Any AOI update enables the director.
            playableDirector.enabled = true;
        }
        public override void Tick(int tickID)
        {
            // Deactivates only after the phase has fully elapsed and only if Do or DoLoop activated it.
            if (startTick + phaseTickCount < TimeCounter.TickID && activated && deactiveAfterPlayed)
            {
                // With startTick 1000 and a phase of 150, deactivation happens on the first tick
                // after 1150. DeActiveSelf clears activated, so it runs once.
                DeActiveSelf();
            }
        }

        void ActiveSelf()
        {
            if (!base.gameObject.activeInHierarchy)
                base.gameObject.SetActive(true);
            activated = true;
        }

        void DeActiveSelf()
        {
            if (base.gameObject.activeInHierarchy)
                base.gameObject.SetActive(false);
            activated = false;
        }

        [SwitchSynchronizeMethod]
        public void Do()
        {
            // Only acts from playRef 0; calls while playing or looping are ignored. It marks
            // activated directly instead of calling ActiveSelf.
            if (playRef == 0)
            {
                playRef = 1;
                startTick = TimeCounter.TickID;
                activated = true;

                playableDirector.enabled = true;
                playableDirector.timeUpdateMode = DirectorUpdateMode.GameTime;
                playableDirector.extrapolationMode = DirectorWrapMode.Hold;
                playableDirector.playableAsset = doAsset;
                playableDirector.Play();
            }
        }

        [SwitchSynchronizeMethod]
        public void ReDo()
        {
            // Only acts from playRef 1. Without a reDoAsset, only playRef and startTick change and
            // nothing plays.
            if (playRef == 1)
            {
                playRef = 0;
                startTick = TimeCounter.TickID;

                if (reDoAsset != null)
                {
                    playableDirector.enabled = true;
                    playableDirector.timeUpdateMode = DirectorUpdateMode.GameTime;
                    playableDirector.extrapolationMode = DirectorWrapMode.Hold;
                    playableDirector.playableAsset = reDoAsset;
                    playableDirector.Play();
                }
            }
        }

        public void Stop()
        {
            playableDirector.Stop();
        }

        [SwitchSynchronizeMethod]
        public void DoLoop()
        {
            ActiveSelf();
            // The GameObject is activated even when playRef is nonzero. Nothing in this class
            // moves playRef from 2 back to 0, and ReDo needs 1.
            if (playRef == 0)
            {
                playRef = 2;
                startTick = TimeCounter.TickID;
                playableDirector.enabled = true;
                playableDirector.timeUpdateMode = DirectorUpdateMode.GameTime;
                playableDirector.extrapolationMode = DirectorWrapMode.Loop;
                playableDirector.playableAsset = doAsset;
                playableDirector.Play();
                
            }
        }
        #region NetState
        /// <summary>
        /// The whole networked state is the single playRef int.
        /// </summary>
        public INetState CaptureState(SnapShot frameSnap)
        {
            var state = frameSnap.AllocStatus(StatusType.SimpleInt) as SimpleIntState;
            state.simpleValue = playRef;
            return state;
        }

        public override void RecvState(INetState state, int remoteTick)
        {
            ApplyState(state, remoteTick);
        }

        public void ApplyState(INetState state, int remoteTick)
        {
            SimpleIntState intState = (state as SimpleIntState);
            // Only the transitions 0 to 1, 1 to 0 and 0 to 2 are replayed. Any other mismatch,
            // such as local 2 and remote 0, is left as is.
            if (playRef != intState.simpleValue)
            {
                if (intState.simpleValue == 1 && playRef == 0)
                {
                    Do();
                }
                else if (intState.simpleValue == 0 && playRef ==1)
                {
                    ReDo();
                }else if (intState.simpleValue == 2 && playRef == 0)
                {
                    DoLoop();
                }
            }
        }
        #endregion
    }
}
