/*
 * Fires matchEvent when a sibling Counter's count comes to meet a condition against
 * referenceCount, and replicates those firings as a running count. On the authority, Tick checks
 * the condition only on ticks where the counter's countChangeSeq differs from the last recorded
 * one. It fires on a false-to-true change, bumps matchSeq, then records the new seq and the
 * condition result. Other peers receive matchSeq as targetSeq through RecvState or ApplyState and
 * replay the event once per missing step, so matchSeq on each peer counts the firings.
 */
using System;
using UnityEngine;

namespace Biped
{
    [RequireComponent(typeof(Counter))]
    [StatusComponent(EntityComponentType.ECT_CounterSwitch,StatusType.SimpleInt)]
    public class CounterSwitch : Switch,INetComponent
    {
        [Header("Event")]
        public SwitchEvent matchEvent = new SwitchEvent();
        [Header("Basic")]
        public int referenceCount;
        public CondType conditionType;

        [NonSerialized]
        public Counter counter;

        [NonSerialized]
        public int countChangeTickRecord;

        [NonSerialized]
        public bool matchTagRecord;

        /// <summary>
        /// targetSeq is the last firing count received from the authority; matchSeq is how many
        /// firings this peer has raised. The replay loops run while targetSeq is ahead.
        /// </summary>
        public int targetSeq;
        public int matchSeq;

        /// <summary>
        /// Compares counter.count with referenceCount using conditionType, and any other
        /// conditionType value yields false. Example: CondLessEq with referenceCount 3 and count 3
        /// gives true.
        /// </summary>
        public bool matchTag {
            get {
                switch(conditionType)
                {
                    case CondType.CondEQ:
                        return counter.count == referenceCount;
                    case CondType.CondLess:
                        return counter.count < referenceCount;
                    case CondType.CondLessEq:
                        return counter.count <= referenceCount;
                    case CondType.CondMore:
                        return counter.count > referenceCount;
                    case CondType.CondMoreEq:
                        return counter.count >= referenceCount;
                }
                return false;
            }
        }

        public override EntityComponentType ComponentType => EntityComponentType.ECT_CounterSwitch;

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            counter = GetComponent<Counter>();
        }
        public override void Tick(int tickID)
        {
            // The order matters because MatchFixedUpdate must compare against the record from the
            // previous change before RecordFixedUpdate overwrites it. Swapped, no false-to-true
            // change would ever be seen.
            if (gameAuthority)
            {
                MatchFixedUpdate();
                RecordFixedUpdate();
                return;
            }

            // Raises one event per firing the authority reported that this peer has not yet
            // replayed. For example, targetSeq 5 and matchSeq 3 give two invokes.
            while (targetSeq > matchSeq)
            {
                matchEvent.Invoke(counter.count);

                Logger.LogInfo("counter match trigger:" + this.gameObject.name + " " + TimeCounter.TickID, this.gameObject);

                matchSeq++;
            }
        }

        public INetState CaptureState(SnapShot shot)
        {
            SimpleIntState state = shot.AllocStatus(StatusType.SimpleInt) as SimpleIntState;
            // Only the firing count is sent, and replayed events pass the local counter's count.
            state.simpleValue = matchSeq;
            return state;
        }

        public override void RecvState(INetState state,int remoteTickID)
        {
            ApplyState(state, remoteTickID);
        }
        public void ApplyState(INetState apply_state, int tickID)
        {
            SimpleIntState state = apply_state as SimpleIntState;
            // Replays at once on receipt as well as in Tick. Whichever runs first catches matchSeq
            // up, so each firing is raised once.
            targetSeq = state.simpleValue;
            while (targetSeq > matchSeq)
            {
                matchEvent.Invoke(counter.count);

                Logger.LogInfo("apply counter match trigger:" + this.gameObject.name + " " + TimeCounter.TickID, this.gameObject);

                matchSeq++;
            }
        }
        private void MatchFixedUpdate()
        {
            // Skips ticks where the counter has not changed since the last record, so a condition
            // that stays true fires only once.
            if (countChangeTickRecord == counter.countChangeSeq) return;
            // Fires only when the condition holds now and did not hold at the last recorded
            // change.
            if (matchTag && !matchTagRecord)
            {
                matchEvent.Invoke(counter.count);
                matchSeq++;
            }
        }
        private void RecordFixedUpdate()
        {
            if (countChangeTickRecord != counter.countChangeSeq)
            {
                countChangeTickRecord = counter.countChangeSeq;
                matchTagRecord = matchTag;
            }
        }
    }
}
