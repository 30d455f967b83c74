/*
 * Turns the limbs reported by a CreatureLimbChecker into a debounced valid-limb count, then uses
 * that count to drive a SLEEP/AWAKE state and a MATCH/CONFLICT/NONE status, firing UnityEvents
 * when either changes. Each Tick runs the same order: sensing (only with game authority), then
 * state, status and the per-state frame counters, and each later step reads the validLimbCount
 * written earlier. Instances without authority never sense: their validLimbCount comes only from
 * RecvState or ApplyState, but they still derive state and status locally from it. CaptureState
 * sends only that one integer, so state, status and timers are never replicated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using Newtonsoft.Json;

namespace Biped
{
    /// <summary>
    /// The SimpleInt status type matches CaptureState and RecvState, which carry only
    /// validLimbCount.
    /// </summary>
    [StatusComponent(EntityComponentType.ECT_CreatureLimbMatchTrigger, StatusType.SimpleInt)]
    public class CreatureLimbNumberMatchTrigger : EntityLogicComponent, INetComponent
    {
        public CreatureLimbChecker limbChecker;
        /// <summary>
        /// Limbs currently tracked; index i here lines up with index i in senseLimbActiveFrameList
        /// and senseLimbInactiveFrameList, so all three lists are added to and removed from
        /// together.
        /// </summary>
        [NonSerialized]
        public List<CreatureLimb> senseLimbList = new List<CreatureLimb>();
        /// <summary>
        /// Scratch list, filled from limbChecker.limbList at the start of each sense step and
        /// cleared before it ends.
        /// </summary>
        [NonSerialized]
        public List<CreatureLimb> senseLimbEnterList = new List<CreatureLimb>();
        /// <summary>
        /// Consecutive ticks a limb must be seen before it counts as valid on its own; the active
        /// counter stops rising at this value.
        /// </summary>
        [NonSerialized]
        public int senseActiveThresholdFrame = 4;
        /// <summary>
        /// Consecutive ticks a tracked limb may be missing before it and its counters are dropped.
        /// </summary>
        [NonSerialized]
        public int senseInactiveThresholdFrame = 12;
        [NonSerialized]
        public List<int> senseLimbActiveFrameList = new List<int>();
        [NonSerialized]
        public List<int> senseLimbInactiveFrameList = new List<int>();
        [NonSerialized]
        public List<Creature> validCreatureList = new List<Creature>();
        [NonSerialized]
        public List<CreatureLimb> validLimbList = new List<CreatureLimb>();
        /// <summary>
        /// Backing store for validLimbCount; the property reads and writes only its Value.
        /// </summary>
        [NonSerialized]
        public HistoryProperty<int> validLimbCountHistoryProperty = new HistoryProperty<int>(3, 0);

        /// <summary>
        /// Compared against validLimbCount using MatchType inside IsLimbMatch.
        /// </summary>
        public int limbMatchRequirement = 4;

        public LimbMatchCond MatchType;

        /// <summary>
        /// Copied into state in Awake; status is not set from it.
        /// </summary>
        public CreatureLimbNumberMatchTriggerState startState;

        [NonSerialized]
        public CreatureLimbNumberMatchTriggerState state;

        [NonSerialized]
        public CreatureLimbNumberMatchTriggerStatus status;

        /// <summary>
        /// With the tag false, SLEEP never turns to AWAKE; with it true, sleepToAwakeFrame
        /// consecutive matching ticks are needed.
        /// </summary>
        public bool sleepToAwakeTag = true;
        public int sleepToAwakeFrame = 12;

        /// <summary>
        /// With the tag false, AWAKE never returns to SLEEP; with it true, awakeToSleepFrame
        /// consecutive ticks with no valid limbs are needed.
        /// </summary>
        public bool awakeToSleepTag = true;
        public int awakeToSleepFrame = 12;

        [NonSerialized]
        public int sleepToAwakeFrameRuntime;

        [NonSerialized]
        public int awakeToSleepFrameRuntime;

        /// <summary>
        /// Indexed by the integer value of state: stateActiveFrames counts ticks spent in each
        /// state, and stateInactiveFrames counts ticks since that state was last current, so a
        /// value of 1 marks the first tick after it was left.
        /// </summary>
        [NonSerialized]
        public int[] stateActiveFrames = new int[2];
        [NonSerialized]
        public int[] stateInactiveFrames = new int[2];

        public int validLimbCount
        {
            get { return validLimbCountHistoryProperty.Value; }
            set { validLimbCountHistoryProperty.Value = value; }
        }

        public override EntityComponentType ComponentType => EntityComponentType.ECT_CreatureLimbMatchTrigger;

        public void ChangeRequirement(int newNum)
        {
            limbMatchRequirement = newNum;
        }

        /// <summary>
        /// Unlike the one-argument overload, this also replaces the comparison used by IsLimbMatch.
        /// </summary>
        public void ChangeRequirement(LimbMatchCond cond, int newNum)
        {
            MatchType = cond;
            limbMatchRequirement = newNum;
        }

        #region state method

        /// <summary>
        /// onAwakeEvent fires once on each SLEEP to AWAKE change, and onSleepEvent once on each
        /// AWAKE to SLEEP change.
        /// </summary>
        [Header("State Event")]
        public UnityEvent onAwakeEvent;

        public UnityEvent onSleepEvent;
        #endregion

        #region status method

        /// <summary>
        /// These fire only while AWAKE, and only on the tick the status changes.
        /// </summary>
        [Header("Status Event")]
        public UnityEvent onMatchEvent;

        public UnityEvent onConflictEvent;

        public UnityEvent onNoneEvent;
        #endregion


        private void Awake()
        {
            OnAwake();
        }

        private void OnAwake()
        {
            state = startState;
        }

        /// <summary>
        /// State and status read the count that sensing just wrote, and TimeFixedUpdate runs last
        /// so that its counters see this tick's final state.
        /// </summary>
        public override void Tick(int tickID)
        {
            if (gameAuthority)
            {
                SenseFixedUpdate();
            }
            StateFixedUpdate();
            StatusFixedUpdate();
            TimeFixedUpdate();
        }

        private void SenseFixedUpdate()
        {
            // With no checker the tracked lists and validLimbCount keep last tick's values.
            if (!limbChecker) return;
            foreach (CreatureLimb limb in limbChecker.limbList)
            {
                senseLimbEnterList.Add(limb);
            }
            //update limb already on list
            for (int i = senseLimbList.Count - 1; i >= 0; i--)
            {
                // The loop runs backwards so that RemoveAt(i) only shifts entries that have
                // already been visited.
                CreatureLimb limb = senseLimbList[i];
                if (senseLimbEnterList.Contains(limb))
                {
                    // A limb seen this tick gains one active tick and loses all inactive ticks;
                    // with a threshold of 4 the counter reads 1, 2, 3, 4, 4...
                    senseLimbActiveFrameList[i] = Mathf.Min(senseLimbActiveFrameList[i] + 1, senseActiveThresholdFrame);
                    senseLimbInactiveFrameList[i] = 0;
                }
                else
                {
                    senseLimbActiveFrameList[i] = 0;
                    // A missing limb loses its active streak; after 12 missing ticks (the default)
                    // it is removed, together with its two counters at the same index.
                    senseLimbInactiveFrameList[i] = Mathf.Min(senseLimbInactiveFrameList[i] + 1, senseInactiveThresholdFrame);
                    if (senseLimbInactiveFrameList[i] >= senseInactiveThresholdFrame)
                    {
                        //remove limb
                        senseLimbList.RemoveAt(i);
                        senseLimbActiveFrameList.RemoveAt(i);
                        senseLimbInactiveFrameList.RemoveAt(i);
                    }
                }
            }
            // New limbs are appended after the update loop with both counters at 0, so their first
            // increment comes on the next tick.
            foreach (CreatureLimb limb in senseLimbEnterList)
            {
                if (!senseLimbList.Contains(limb))
                {
                    senseLimbList.Add(limb);
                    senseLimbActiveFrameList.Add(0);
                    senseLimbInactiveFrameList.Add(0);
                }
            }
            senseLimbEnterList.Clear();
            // The valid list is rebuilt from scratch each sensing tick.
            validLimbList.Clear();
            for (int i = 0; i < senseLimbList.Count; i++)
            {
                bool isValidLimb = false;
                // A limb past the active threshold counts no matter what its partner is doing.
                if (senseLimbActiveFrameList[i] >= senseActiveThresholdFrame)
                {
                    isValidLimb = true;
                }
                else
                {
                    // A limb below the threshold is compared with its creature's other limb,
                    // limbs[1 - limbIndex]. If the partner is not tracked, this limb counts; a
                    // limb that has just entered therefore counts at once. If both are tracked,
                    // the one missing for fewer ticks counts, and on a tie the one earlier in
                    // senseLimbList counts. Example: inactive 0 against 3 means this limb counts
                    // and the partner does not. Only the inactive counters are compared, so a
                    // partner past the threshold does not by itself exclude this limb.
                    CreatureLimb otherLimb = senseLimbList[i].creature.limbs[1 - senseLimbList[i].limbIndex];

                    if (senseLimbList.Contains(otherLimb))
                    {
                        int otherLimbIndex = senseLimbList.IndexOf(otherLimb);
                        if (senseLimbInactiveFrameList[i] < senseLimbInactiveFrameList[otherLimbIndex])
                        {
                            isValidLimb = true;
                        }
                        else if (senseLimbInactiveFrameList[i] == senseLimbInactiveFrameList[otherLimbIndex])
                        {
                            if (i < otherLimbIndex)
                            {
                                isValidLimb = true;
                            }
                        }
                    }
                    else
                    {
                        isValidLimb = true;
                    }
                }

                if (isValidLimb)
                {
                    validLimbList.Add(senseLimbList[i]);
                }
            }

            // This is the only place the authority writes the count, and it is the value sent by
            // CaptureState.
            validLimbCount = validLimbList.Count;
        }


        /// <summary>
        /// Example: CondMoreEq with a requirement of 4 matches at 4 or more valid limbs. An
        /// unlisted MatchType never matches.
        /// </summary>
        public bool IsLimbMatch
        {
            get
            {
                switch (MatchType)
                {
                    case LimbMatchCond.CondEq: return validLimbCount == limbMatchRequirement;
                    case LimbMatchCond.CondLess: return validLimbCount < limbMatchRequirement;
                    case LimbMatchCond.CondMore: return validLimbCount > limbMatchRequirement;
                    case LimbMatchCond.CondLessEq: return validLimbCount <= limbMatchRequirement;
                    case LimbMatchCond.CondMoreEq: return validLimbCount >= limbMatchRequirement;
                    default: return false;
                }
            }
        }

        /// <summary>
        /// In SLEEP, consecutive matching ticks are counted and any non-matching tick restarts the
        /// count. In AWAKE, only ticks with zero valid limbs are counted, so a count that fails
        /// IsLimbMatch but is above zero keeps the trigger awake.
        /// </summary>
        private void StateFixedUpdate()
        {
            if (state == CreatureLimbNumberMatchTriggerState.SLEEP)
            {
                if (IsLimbMatch)
                {
                    if (sleepToAwakeTag)
                    {
                        // The counter is capped at the target. With 12, the 12th consecutive
                        // matching tick switches state and resets the counter to 0, and the
                        // transition progress shown by the effect script goes back to 0. A target
                        // of 0 or less switches on the first matching tick.
                        sleepToAwakeFrameRuntime = Mathf.Min(sleepToAwakeFrameRuntime + 1, sleepToAwakeFrame);

                        if (sleepToAwakeFrameRuntime >= sleepToAwakeFrame && sleepToAwakeTag)
                        {
                            sleepToAwakeFrameRuntime = 0;
                            state = CreatureLimbNumberMatchTriggerState.AWAKE;
                            onAwakeEvent.Invoke();
                        }
                    }
                }
                else
                {
                    sleepToAwakeFrameRuntime = 0;
                }
            }
            else
            {
                // Leaving AWAKE depends on the count reaching zero, not on IsLimbMatch.
                if (validLimbCount == 0)
                {
                    if (awakeToSleepTag)
                    {
                        // Capped and reset the same way as the sleep-to-awake counter: with 12,
                        // twelve empty ticks in a row switch to SLEEP.
                        awakeToSleepFrameRuntime = Mathf.Min(awakeToSleepFrameRuntime + 1, awakeToSleepFrame);
                        if (awakeToSleepFrameRuntime >= awakeToSleepFrame)
                        {
                            awakeToSleepFrameRuntime = 0;
                            state = CreatureLimbNumberMatchTriggerState.SLEEP;
                            onSleepEvent.Invoke();
                        }
                    }
                }
                else
                {
                    awakeToSleepFrameRuntime = 0;
                }
            }
        }

        /// <summary>
        /// status is left untouched while asleep, so on the first AWAKE tick it is compared with
        /// the status held when the trigger last slept.
        /// </summary>
        private void StatusFixedUpdate()
        {
            if (state != CreatureLimbNumberMatchTriggerState.AWAKE) return;
            CreatureLimbNumberMatchTriggerStatus storeStatus = status;
            CreatureLimbNumberMatchTriggerStatus newStatus = status;
            // A match takes priority, so a condition such as CondLess can yield MATCH even with
            // zero limbs. Otherwise any limbs give CONFLICT and none give NONE.
            if (IsLimbMatch)
            {
                if (status != CreatureLimbNumberMatchTriggerStatus.MATCH)
                {
                    newStatus = CreatureLimbNumberMatchTriggerStatus.MATCH;
                }
            }
            else
            {
                if (validLimbCount > 0)
                {
                    if (status != CreatureLimbNumberMatchTriggerStatus.CONFLICT)
                    {
                        newStatus = CreatureLimbNumberMatchTriggerStatus.CONFLICT;
                    }
                }
                else
                {
                    if (status != CreatureLimbNumberMatchTriggerStatus.NONE)
                    {
                        newStatus = CreatureLimbNumberMatchTriggerStatus.NONE;
                    }
                }
            }
            if (newStatus != status)
            {
                status = newStatus;
            }
            // Exactly one event fires per status change, and none while the status stays the same.
            if (storeStatus != status)
            {
                if (status == CreatureLimbNumberMatchTriggerStatus.MATCH)
                {
                    onMatchEvent.Invoke();
                }
                else if (status == CreatureLimbNumberMatchTriggerStatus.CONFLICT)
                {
                    onConflictEvent.Invoke();
                }
                else
                {
                    onNoneEvent.Invoke();
                }
            }
        }

        /// <summary>
        /// Example: if state changes on this tick, the slot for the old state gets an inactive
        /// count of 1 and an active count of 0, and the new state's inactive slot becomes 0.
        /// </summary>
        private void TimeFixedUpdate()
        {
            for (int i = 0; i < stateInactiveFrames.Length; i++)
            {
                if (((int)state) == i)
                {
                    stateInactiveFrames[i] = 0;
                }
                else
                {
                    stateInactiveFrames[i] += 1;
                }
            }
            for (int i = 0; i < stateActiveFrames.Length; i++)
            {
                if (((int)state) == i)
                {
                    stateActiveFrames[i] += 1;
                }
                else
                {
                    stateActiveFrames[i] = 0;
                }
            }
        }

        /// <summary>
        /// Only validLimbCount goes into the snapshot; receivers rebuild state and status from it.
        /// </summary>
        public INetState CaptureState(SnapShot frameSnap)
        {
            var state = frameSnap.AllocStatus(StatusType.SimpleInt) as SimpleIntState;
            state.simpleValue = validLimbCount;
            return state;
        }

        /// <summary>
        /// Writing validLimbCount on the receiver makes its local state and status updates follow
        /// the remote count.
        /// </summary>
        public override void RecvState(INetState instate, int remoteTick)
        {
            var state = instate as SimpleIntState;
            validLimbCount = state.simpleValue;
        }

        /// <summary>
        /// Applying a snapshot state behaves exactly like receiving a remote state.
        /// </summary>
        public void ApplyState(INetState instate, int remoteTick)
        {
            RecvState(instate, remoteTick);
        }
    }
}
