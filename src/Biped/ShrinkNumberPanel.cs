/*
 * Drives a panel that reacts to how many creature limbs stand on it, with all logic running only
 * where the component has game authority. Each tick, ServerTick debounces the limbs reported by a
 * CreatureLimbChecker into a valid-limb count and checks for creatures overlapping the shrunk
 * panel. It then advances a state machine and turns state changes into collider, platform-motion
 * and protector-box changes, before updating per-state frame counters and copying state and count
 * into sync fields. A count equal to senseLimbNumber holds the panel, any other non-zero count
 * shrinks it, and zero lets it expand. CaptureState sends the two sync fields, and RecvState or
 * ApplyState write them back on receivers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    [StatusComponent(EntityComponentType.ECT_ShrinkNumberPanel, StatusType.SimpleInt2)]
    [SelectionBase]
    public class ShrinkNumberPanel : EntityLogicComponent, INetComponent
    {
        public override EntityComponentType ComponentType
        {
            get
            {
                return EntityComponentType.ECT_ShrinkNumberPanel;
            }
        }
        /// <summary>
        /// Backed by stateHistoryProperty, whose Prev value the collider, motion and protector
        /// steps compare against so that they act only when the state changes.
        /// </summary>
        public ShrinkNumberPanelState state
        {
            get
            {
                return stateHistoryProperty.Value;
            }
            set
            {
                stateHistoryProperty.Value = value;
            }
        }
        public int validLimbCount
        {
            get
            {
                return validLimbCountHistoryProperty.Value;
            }
            set
            {
                validLimbCountHistoryProperty.Value = value;
            }
        }

        /// <summary>
        /// Needs a Rigidbody child with a BoxCollider and a child named Protector holding a
        /// BoxCollider. A panel set to wait for a challenge starts in PRECHALLENGE with its
        /// collider off until ColliderFixedUpdate turns it back on.
        /// </summary>
        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            limbChecker = GetComponentInChildren<CreatureLimbChecker>();
            squeeseProtector = GetComponentInChildren<CreatureLimbSqueezeProtector>();
            scalePlatform = GetComponentInChildren<ScalePlatform>();
            movePlatform = GetComponentInChildren<MoveablePlatform>();
            panelRig = GetComponentInChildren<Rigidbody>();
            panelCollider = panelRig.GetComponentInChildren<BoxCollider>();
            protectorCollider = transform.Find("Protector").GetComponentInChildren<BoxCollider>();
            state = (challengeWaitTag ? ShrinkNumberPanelState.PRECHALLENGE : ShrinkNumberPanelState.EXPANDED);
            if (state == ShrinkNumberPanelState.PRECHALLENGE)
            {
                panelCollider.enabled = false;
            }
            // Only the Creature layer takes part in the wake-up overlap test.
            wakeUpCollideMask = LayerMask.GetMask("Creature");
        }

        public override void Tick(int tickID)
        {
            // Without authority no logic runs; only the sync fields set by RecvState or ApplyState
            // change.
            if (!base.gameAuthority)
                return;
            ServerTick();
        }

        /// <summary>
        /// The order is needed: the count from SenseFixedUpdate and the overlap flag from
        /// WakeUpFixedUpdate feed StateFixedUpdate, and the later steps react to the state it set
        /// in the same tick.
        /// </summary>
        private void ServerTick()
        {
            SenseFixedUpdate();
            WakeUpFixedUpdate();
            StateFixedUpdate();
            ColliderFixedUpdate();
            MotionFixedUpdate();
            ProtectorFixedUpdate();
            TimeFixedUpdate();
            SyncFixedUpdate();
        }

        /// <summary>
        /// Debounces the checker's raw limb list. senseLimbList and its two counter lists are
        /// parallel, with one entry per tracked limb. The active counter counts consecutive ticks
        /// present, up to senseActiveThresholdFrame, and the inactive counter counts consecutive
        /// ticks absent, up to senseInactiveThresholdFrame. A limb absent for that many ticks is
        /// dropped, so with the defaults a lifted foot whose partner is not tracked still counts
        /// for 11 ticks and is removed on the 12th.
        /// </summary>
        private void SenseFixedUpdate()
        {
            if (!limbChecker)
                return;
            if (state == ShrinkNumberPanelState.PRECHALLENGE)
                return;
            foreach (var limb in limbChecker.limbList)
            {
                senseLimbEnterList.Add(limb);
            }
            // Walks backwards so that RemoveAt does not shift entries still to be visited.
            for (int i = senseLimbList.Count - 1; i >= 0; i--)
            {
                var limb = senseLimbList[i];
                if (senseLimbEnterList.Contains(limb))
                {
                    senseLimbActiveFrameList[i] = Mathf.Min(senseLimbActiveFrameList[i] + 1, senseActiveThresholdFrame);
                    senseLimbInactiveFrameList[i] = 0;
                    continue;
                }
                else
                {
                    senseLimbActiveFrameList[i] = 0;
                    senseLimbInactiveFrameList[i] = Mathf.Min(senseLimbInactiveFrameList[i] + 1, senseInactiveThresholdFrame);
                    if (senseLimbInactiveFrameList[i] >= senseInactiveThresholdFrame)
                    {
                        senseLimbList.RemoveAt(i);
                        senseLimbActiveFrameList.RemoveAt(i);
                        senseLimbInactiveFrameList.RemoveAt(i);
                    }
                }
            }
            // Newly seen limbs join with both counters at zero. They already count below whenever
            // their partner limb is not tracked.
            foreach (var limb in senseLimbEnterList)
            {
                if (!senseLimbList.Contains(limb))
                {
                    senseLimbList.Add(limb);
                    senseLimbActiveFrameList.Add(0);
                    senseLimbInactiveFrameList.Add(0);
                }
            }
            senseLimbEnterList.Clear();
            validLimbList.Clear();
            for (int i = 0; i < senseLimbList.Count; i++)
            {
                bool isValid = false;
                // A limb not yet steady counts only if its partner is untracked, or the partner
                // has been absent longer, or both are equal and this one comes earlier in the
                // list. Example: a foot lifted 3 ticks ago (inactive 3) next to the same
                // creature's foot just placed (inactive 0) gives a count of 1, from the placed
                // foot.
                if (senseLimbActiveFrameList[i] >= senseActiveThresholdFrame)
                {
                    isValid = true;
                }
                else
                {
                    // The same creature's other limb sits at index 1 - limbIndex.
                    var oppositeLimb = senseLimbList[i].creature.limbs[1 - senseLimbList[i].limbIndex];
                    if (senseLimbList.Contains(oppositeLimb))
                    {
                        var oppositeIndex = senseLimbList.IndexOf(oppositeLimb);
                        if (senseLimbInactiveFrameList[i] < senseLimbInactiveFrameList[oppositeIndex])
                        {
                            isValid = true;
                        }
                        else if (senseLimbInactiveFrameList[i] == senseLimbInactiveFrameList[oppositeIndex] && i < oppositeIndex)
                        {
                            isValid = true;
                        }
                    }
                    else
                    {
                        isValid = true;
                    }
                }
                if (isValid)
                    validLimbList.Add(senseLimbList[i]);
            }
            // Setting the property stores the count in validLimbCountHistoryProperty.
            validLimbCount = validLimbList.Count;
        }

        /// <summary>
        /// Only in SHRINKED, it tests a box using the panel collider's world centre, rotation and
        /// local size against creature colliders, ignoring triggers. Any hit blocks re-expansion in
        /// StateFixedUpdate. wakeUpColliders holds at most 16 hits, but only whether one exists is
        /// used.
        /// </summary>
        private void WakeUpFixedUpdate()
        {
            if (state == ShrinkNumberPanelState.SHRINKED)
            {
                var center = panelCollider.transform.position + panelCollider.transform.TransformVector(panelCollider.center);
                var extents = panelCollider.size;
                var count = Physics.OverlapBoxNonAlloc(center, extents * 0.5f, wakeUpColliders, panelCollider.transform.rotation, wakeUpCollideMask, QueryTriggerInteraction.Ignore);
                wakeUpOverlapTag = count > 0;
            }
            else
            {
                wakeUpOverlapTag = false;
            }
        }

        /// <summary>
        /// A valid count equal to senseLimbNumber means HOLD, and any other non-zero count means
        /// SHRINK: with senseLimbNumber 2, one foot shrinks, two hold and three shrink. SHRINK
        /// settles into SHRINKED, and EXPAND into EXPANDED, only once scalePlatform reports it has
        /// stopped moving.
        /// </summary>
        private void StateFixedUpdate()
        {
            if (state == ShrinkNumberPanelState.EXPANDED)
            {
                if (validLimbCount > 0)
                {
                    if (validLimbCount == senseLimbNumber)
                        state = ShrinkNumberPanelState.HOLD;
                    else
                        state = ShrinkNumberPanelState.SHRINK;
                }
            }
            else if (state == ShrinkNumberPanelState.EXPAND)
            {
                if (validLimbCount > 0)
                {
                    if (validLimbCount == senseLimbNumber)
                        state = ShrinkNumberPanelState.HOLD;
                    else
                        state = ShrinkNumberPanelState.SHRINK;
                }
                else if (!scalePlatform.isMoving)
                {
                    state = ShrinkNumberPanelState.EXPANDED;
                }
            }
            else if (state == ShrinkNumberPanelState.SHRINKED)
            {
                // A shrunk panel re-expands only when no limb counts and no creature collider
                // overlaps its box.
                if (validLimbCount <= 0)
                {
                    if (!wakeUpOverlapTag)
                        state = ShrinkNumberPanelState.EXPAND;
                }
            }
            else if (state == ShrinkNumberPanelState.SHRINK)
            {
                if (validLimbCount > 0)
                {
                    if (validLimbCount == senseLimbNumber)
                        state = ShrinkNumberPanelState.HOLD;
                    else if (!scalePlatform.isMoving)
                        state = ShrinkNumberPanelState.SHRINKED;
                }
                else
                {
                    // Leaving SHRINK or HOLD for EXPAND also waits until the squeeze protector's
                    // trigger collector holds nothing.
                    if (squeeseProtector.triggerCollector.CollectCount == 0)
                        state = ShrinkNumberPanelState.EXPAND;
                }
            }
            else if (state == ShrinkNumberPanelState.HOLD)
            {
                if (validLimbCount > 0)
                {
                    if (validLimbCount != senseLimbNumber)
                        state = ShrinkNumberPanelState.SHRINK;
                }
                else
                {
                    if (squeeseProtector.triggerCollector.CollectCount == 0)
                        state = ShrinkNumberPanelState.EXPAND;
                }
            }
            else if (state == ShrinkNumberPanelState.PRECHALLENGE)
            {
                // challengeStartTag is set by StartChallenge.
                if (challengeStartTag)
                    state = ShrinkNumberPanelState.EXPANDED;
            }
        }

        /// <summary>
        /// Turns on the panel collider that Init disabled, acting while Prev still reads
        /// PRECHALLENGE after the state has moved on.
        /// </summary>
        private void ColliderFixedUpdate()
        {
            if (state == ShrinkNumberPanelState.PRECHALLENGE)
                return;
            if (stateHistoryProperty.Prev == ShrinkNumberPanelState.PRECHALLENGE)
                panelCollider.enabled = true;
        }

        /// <summary>
        /// Issues platform commands on entry to EXPAND, SHRINK or HOLD, detected by Prev differing
        /// from the current state; EXPANDED and SHRINKED issue none. EXPAND undoes both scale and
        /// move, SHRINK scales while stopping the move, and HOLD stops scaling and runs the move.
        /// </summary>
        private void MotionFixedUpdate()
        {
            if (state == ShrinkNumberPanelState.PRECHALLENGE)
                return;
            if (state == ShrinkNumberPanelState.EXPAND)
            {
                if (stateHistoryProperty.Prev != ShrinkNumberPanelState.EXPAND)
                {
                    scalePlatform.UnDo();
                    movePlatform.UnDo();
                }
            }
            else if (state == ShrinkNumberPanelState.SHRINK)
            {
                if (stateHistoryProperty.Prev != ShrinkNumberPanelState.SHRINK)
                {
                    scalePlatform.Do();
                    movePlatform.Stop();
                }
            }
            else if (state == ShrinkNumberPanelState.HOLD)
            {
                if (stateHistoryProperty.Prev != ShrinkNumberPanelState.HOLD)
                {
                    scalePlatform.Stop();
                    movePlatform.Do();
                }
            }
        }

        /// <summary>
        /// Swaps the protector box between its default and shrunk centre, height and depth on
        /// entering or leaving SHRINKED, keeping its width. In local units the default box spans y
        /// from -1.125 to 0.375, and the shrunk one from -0.875 to 1.125.
        /// </summary>
        private void ProtectorFixedUpdate()
        {
            if (state == ShrinkNumberPanelState.PRECHALLENGE)
                return;
            if (state == ShrinkNumberPanelState.SHRINKED)
            {
                if (stateHistoryProperty.Prev != ShrinkNumberPanelState.SHRINKED)
                {
                    protectorCollider.center = protectorShrinkedCenter;
                    protectorCollider.size = new Vector3(protectorCollider.size.x, protectorShrinkedSize.y, protectorShrinkedSize.z);
                }
            }
            else
            {
                if (stateHistoryProperty.Prev == ShrinkNumberPanelState.SHRINKED)
                {
                    protectorCollider.center = protectorDefaultCenter;
                    protectorCollider.size = new Vector3(protectorCollider.size.x, protectorDefaultSize.y, protectorDefaultSize.z);
                }
            }
        }

        /// <summary>
        /// Per-state counters indexed by the state's int value. The current state's active count
        /// grows by one and its inactive count resets; every other state's active count resets and
        /// its inactive count grows. After three ticks in one state, that state's active count is
        /// 3.
        /// </summary>
        private void TimeFixedUpdate()
        {
            for (int i = 0; i < stateInactiveFrames.Length; i++)
            {
                stateInactiveFrames[i] = ((int)state == i) ? (0) : (stateInactiveFrames[i] + 1);
            }
            for (int i = 0; i < stateActiveFrames.Length; i++)
            {
                stateActiveFrames[i] = ((int)state == i) ? (stateActiveFrames[i] + 1) : (0);
            }
        }

        /// <summary>
        /// These copies are what CaptureState sends and what the effect component reads.
        /// </summary>
        private void SyncFixedUpdate()
        {
            syncState = state;
            syncValidLimbCount = validLimbCount;
        }

        /// <summary>
        /// Packs the state as its int value together with the valid count into a two-int status
        /// allocated from the snapshot.
        /// </summary>
        public INetState CaptureState(SnapShot frameSnap)
        {
            var netstate = frameSnap.AllocStatus(StatusType.SimpleInt2) as SimpleIntState2;
            netstate.simpleValue1 = (int)syncState;
            netstate.simpleValue2 = syncValidLimbCount;
            return netstate;
        }

        /// <summary>
        /// Receivers update only the sync fields; state and validLimbCount stay as they are,
        /// because Tick does nothing there.
        /// </summary>
        public override void RecvState(INetState instate, int remoteTick)
        {
            SimpleIntState2 statenew = instate as SimpleIntState2;
            this.syncState = (ShrinkNumberPanelState)statenew.simpleValue1;
            this.syncValidLimbCount = statenew.simpleValue2;
        }

        public void ApplyState(INetState instate, int remoteTick)
        {
            SimpleIntState2 statenew = instate as SimpleIntState2;
            this.syncState = (ShrinkNumberPanelState)statenew.simpleValue1;
            this.syncValidLimbCount = statenew.simpleValue2;
        }

        /// <summary>
        /// Takes effect only on panels configured with challengeWaitTag, and only once. The flag is
        /// read by StateFixedUpdate's PRECHALLENGE branch on the next authority tick, which moves
        /// the panel to EXPANDED.
        /// </summary>
        public void StartChallenge()
        {
            if (challengeWaitTag==false) 
                return;
            if (challengeStartTag) 
                return;
            challengeStartTag = true;
        }

        /// <summary>
        /// Valid-limb count that puts the panel into HOLD.
        /// </summary>
        [Header("Sense")]
        public int senseLimbNumber = 1;

        /// <summary>
        /// Ticks a limb must be present in a row to count regardless of its partner.
        /// </summary>
        [NonSerialized]
        public int senseActiveThresholdFrame = 4;

        /// <summary>
        /// Ticks a limb may be absent before it stops being tracked.
        /// </summary>
        [NonSerialized]
        public int senseInactiveThresholdFrame = 12;

        [NonSerialized]
        [Header("Protector")]
        public Vector3 protectorDefaultCenter = new Vector3(0f, -0.375f, 0f);

        [NonSerialized]
        public Vector3 protectorDefaultSize = new Vector3(3.75f, 1.5f, 1.25f);

        [NonSerialized]
        public Vector3 protectorShrinkedCenter = new Vector3(0f, 0.125f, 0f);

        [NonSerialized]
        public Vector3 protectorShrinkedSize = new Vector3(3.75f, 2f, 1.25f);

        public HistoryProperty<ShrinkNumberPanelState> stateHistoryProperty = new HistoryProperty<ShrinkNumberPanelState>(5, ShrinkNumberPanelState.EXPANDED);

        /// <summary>
        /// One slot per state value, indexed by (int)state.
        /// </summary>
        [NonSerialized]
        public int[] stateActiveFrames = new int[6];
        [NonSerialized]
        public int[] stateInactiveFrames = new int[6];

        [NonSerialized]
        public List<int> senseLimbActiveFrameList = new List<int>();

        [NonSerialized]
        public List<int> senseLimbInactiveFrameList = new List<int>();

        [NonSerialized]
        public List<CreatureLimb> senseLimbList = new List<CreatureLimb>();

        /// <summary>
        /// Scratch list refilled from the checker each tick and cleared after merging.
        /// </summary>
        [NonSerialized]
        public List<CreatureLimb> senseLimbEnterList = new List<CreatureLimb>();

        [NonSerialized]
        public List<Creature> validCreatureList = new List<Creature>();

        [NonSerialized]
        public List<CreatureLimb> validLimbList = new List<CreatureLimb>();

        [NonSerialized]
        public HistoryProperty<int> validLimbCountHistoryProperty = new HistoryProperty<int>(3, 0);

        /// <summary>
        /// Result buffer for the non-allocating overlap query.
        /// </summary>
        [NonSerialized]
        public Collider[] wakeUpColliders = new Collider[16];

        /// <summary>
        /// Holds -1 until the first authority tick or received state writes it.
        /// </summary>
        [NonSerialized]
        public int syncValidLimbCount = -1;

        /// <summary>
        /// Set in the inspector to start in PRECHALLENGE and wait for StartChallenge.
        /// </summary>
        [Header("Challenge")]
        public bool challengeWaitTag;

        [NonSerialized]
        public CreatureLimbChecker limbChecker;

        [NonSerialized]
        public CreatureLimbSqueezeProtector squeeseProtector;

        [NonSerialized]
        public ScalePlatform scalePlatform;

        [NonSerialized]
        public MoveablePlatform movePlatform;

        [NonSerialized]
        public Rigidbody panelRig;
        [NonSerialized]
        public BoxCollider panelCollider;
        [NonSerialized]
        public BoxCollider protectorCollider;

        [NonSerialized]
        public bool wakeUpOverlapTag;

        [NonSerialized]
        public LayerMask wakeUpCollideMask;

        [NonSerialized]
        public bool challengeStartTag;

        [NonSerialized]
        public ShrinkNumberPanelState syncState;
    }
}
