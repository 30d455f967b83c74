/*
 * Trigger-driven scripting pieces for a networked scene. CreatureCountChecker runs on the
 * authority and turns the colliders reported by its TriggerCollector into a filtered list of live
 * creatures. CaptureState packs that list into a CreatureCountCheckerNetState as entity ids, and
 * RecvState or ApplyState on other peers resolve the ids back into creatures.
 * CreatureCountListener polls a CreatureCountSwitch each frame and calls Happened once per
 * off-to-on transition; its subclass queues chat messages for the counted creatures.
 * SequenceStepChecker tracks progress through an ordered list of expected step values,
 * synchronised as one integer, and SequenceStepEffect mirrors that progress onto child decals.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    [RequireComponent(typeof(TriggerCollector))]
    [SwitchSynchronizeClassAttribute]
    [StatusComponent(EntityComponentType.ECT_CreatureCountChecker, StatusType.CreatureCountChecker)]
    public class CreatureCountChecker : EntityLogicComponent, INetComponent
    {
        /// <summary>
        /// Fetched in Init; TotalFixedUpdate reads it on every authority tick, so Init must run
        /// before the first Tick.
        /// </summary>
        [System.NonSerialized] private TriggerCollector triggerCollector;

        /// <summary>
        /// Bit flags selecting which creature kinds may count. Players need the PLAYER bit; NPCs
        /// need the NPC bit and must also be in accessibleNPCList.
        /// </summary>
        [Header("Basic")]
        [BitMask(typeof(CreatureCountCheckerAccessMode))]
        public CreatureCountCheckerAccessMode accessMode = CreatureCountCheckerAccessMode.PLAYER;

        [Header("NPC")]
        public List<Creature> accessibleNPCList = new List<Creature>();

        /// <summary>
        /// On the authority this list is rebuilt from triggers; on other peers it is rebuilt from
        /// received entity ids. Its order matters because state comparison is positional.
        /// </summary>
        [ReadOnly] public List<Creature> creatureList = new List<Creature>();

        public override EntityComponentType ComponentType
        {
            get { return EntityComponentType.ECT_CreatureCountChecker; }
        }

        public int creatureCount
        {
            get { return creatureList.Count; }
        }

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            triggerCollector = GetComponent<TriggerCollector>();
        }

        /// <summary>
        /// Collector sequence number seen on the previous authority tick. A different Seq means the
        /// trigger contents changed and the list must be rebuilt.
        /// </summary>
        [NonSerialized] private int prevSeq;

        public override void Tick(int tickID)
        {
            // Only the authority computes membership; other peers receive the list through
            // RecvState or ApplyState.
            if (gameAuthority)
            {
                ServerTick();
            }
        }

        // 服务器tick
        void ServerTick()
        {
            TotalFixedUpdate();
        }

        void TotalFixedUpdate()
        {
            // The rebuild is skipped when nothing entered or left, so the list keeps its contents
            // and order between changes.
            if (triggerCollector.HasChanged(prevSeq))
            {
                creatureList.Clear();
                for (int i = 0; i < triggerCollector.currentTriggerInfoList.Count; i++)
                {
                    Creature tCreature = null;
                    // Colliders with no entry in the collider-to-creature map are ignored.
                    if (PhysicsGlobalContext.Instance.ColliderCreatureMap.TryGetValue(triggerCollector.currentTriggerInfoList[i].triggerCol, out tCreature))
                    {
                        // A creature passes unless it is a player without the PLAYER bit, or an
                        // NPC lacking the NPC bit or missing from accessibleNPCList; other player
                        // types always pass. Example: with accessMode set to PLAYER only, a listed
                        // NPC is still rejected.
                        if ((tCreature.playerType != PlayerType.PT_Player || ((accessMode & CreatureCountCheckerAccessMode.PLAYER) != 0)) &&
                            (tCreature.playerType != PlayerType.PT_NPC || (((accessMode & CreatureCountCheckerAccessMode.NPC) != 0) &&
                             accessibleNPCList.Contains(tCreature))))
                        {

                            // Dead creatures are left out. The Contains check stops a creature
                            // with several colliders inside the trigger from being counted twice.
                            if (!tCreature.creatureStatus.isDead && !creatureList.Contains(tCreature))
                                creatureList.Add(tCreature);
                        }
                    }
                }
            }
            // Updated after every tick, changed or not, so the next HasChanged compares against
            // the latest sequence.
            prevSeq = triggerCollector.Seq;
        }

        /// <summary>
        /// Returns null for an index at or past the count, e.g. index 2 when two creatures are
        /// listed.
        /// </summary>
        public Creature GetCreature(int index)
        {
            if (index < creatureList.Count)
            {
                return creatureList[index];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Writes the count and each creature's entity id, in list order, into a state allocated
        /// from the snapshot. The id list is cleared first because a pooled state may still hold
        /// old ids.
        /// </summary>
        public INetState CaptureState(SnapShot frameSnap)
        {
            var tState = frameSnap.AllocStatus(StatusType.CreatureCountChecker) as CreatureCountCheckerNetState;
            tState.creatureCount = creatureCount;
            tState.creatureEntityIDList.Clear();
            for (int i = 0; i < creatureList.Count; i++)
            {
                tState.creatureEntityIDList.Add(creatureList[i].entityID.id);
            }
            return tState;
        }

        /// <summary>
        /// Comparison is positional, so the same creatures in a different order count as a mismatch
        /// and cause a rebuild.
        /// </summary>
        private bool MatchesState(CreatureCountCheckerNetState targetState)
        {
            if (creatureCount != targetState.creatureCount) return false;
            for (int i = 0; i < creatureCount; ++i)
            {
                if (creatureList[i].entityID.id != targetState.creatureEntityIDList[i]) return false;
            }
            return true;
        }

        public override void RecvState(INetState targetNetState, int targetRemoteTick)
        {
            CreatureCountCheckerNetState targetState = targetNetState as CreatureCountCheckerNetState;
            // Rebuilds only on a mismatch, so identical states leave the list untouched. Ids that
            // no longer resolve to a Creature are skipped, so creatureList can end up shorter than
            // the count that was sent.
            if (!MatchesState(targetState))
            {
                creatureList.Clear();
                for (int i = 0; i < targetState.creatureCount; ++i)
                {
                    EntityID creatureEntityID = new EntityID();
                    creatureEntityID.id = targetState.creatureEntityIDList[i];
                    Creature targetCreature = ECS.Current.GetEntityComponent(creatureEntityID, EntityComponentType.ECT_Creature) as Creature;
                    if (targetCreature)
                    {
                        creatureList.Add(targetCreature);
                    }
                }
            }
        }

        public void ApplyState(INetState targetNetState, int targetRemoteTick)
        {
            CreatureCountCheckerNetState targetState = targetNetState as CreatureCountCheckerNetState;
            if (!MatchesState(targetState))
            {
                creatureList.Clear();
                for (int i = 0; i < targetState.creatureCount; ++i)
                {
                    EntityID creatureEntityID = new EntityID();
                    creatureEntityID.id = targetState.creatureEntityIDList[i];
                    // Each raw uint is wrapped in a fresh EntityID and looked up through ECS as a
                    // Creature component.
                    Creature targetCreature = ECS.Current.GetEntityComponent(creatureEntityID, EntityComponentType.ECT_Creature) as Creature;
                    if (targetCreature)
                    {
                        creatureList.Add(targetCreature);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Wire form of the checker: a count followed by that many uint entity ids. The type is pooled,
    /// so every writer clears the id list before filling it.
    /// </summary>
    [Status(StatusType.CreatureCountChecker)]
    public class CreatureCountCheckerNetState : PoolState<CreatureCountCheckerNetState>, INetState //creatureCount
    {
        public int creatureCount;

        public List<uint> creatureEntityIDList = new List<uint>();

        public override void Encode(WriteStream stream)
        {
            // The count goes first because Decode reads it to learn how many ids follow.
            stream.WriteInt(creatureCount);
            for (int i = 0; i < creatureCount; ++i)
            {
                stream.WriteUInt(creatureEntityIDList[i]);
            }
        }

        public override void Decode(ReadStream stream)
        {
            stream.ReadInt(ref creatureCount);
            // Cleared because a pooled instance may hold ids from an earlier decode.
            creatureEntityIDList.Clear();
            for (int i = 0; i < creatureCount; ++i)
            {
                uint tmpEntityID = 0;
                stream.ReadUInt(ref tmpEntityID);
                creatureEntityIDList.Add(tmpEntityID);
            }
        }

        /// <summary>
        /// Compares ids in order, and only when the counts match, so lists of different length are
        /// never indexed past their end here.
        /// </summary>
        public override bool Equal(CreatureCountCheckerNetState targetNetState)
        {
            bool countEqual = creatureCount == targetNetState.creatureCount;
            bool entityIDEqual = true;
            if (countEqual)
            {
                for (int i = 0; i < creatureCount; ++i)
                {
                    if (creatureEntityIDList[i] != targetNetState.creatureEntityIDList[i])
                    {
                        entityIDEqual = false;
                        break;
                    }
                }
            }
            return countEqual && entityIDEqual;
        }

        public override void Assign(CreatureCountCheckerNetState targetNetState)
        {
            creatureCount = targetNetState.creatureCount;
            creatureEntityIDList.Clear();
            creatureEntityIDList.AddRange(targetNetState.creatureEntityIDList);
        }

        public INetState DumpCreate(SnapShot dumpTo)
        {
            var tState = dumpTo.AllocStatus(StatusType.CreatureCountChecker) as CreatureCountCheckerNetState;
            tState.creatureCount = creatureCount;
            tState.creatureEntityIDList.Clear();
            tState.creatureEntityIDList.AddRange(creatureEntityIDList);
            return tState;
        }

        /// <summary>
        /// Returns null when the target equals this state, meaning nothing needs to be sent.
        /// Otherwise the delta carries the full count and id list, not a per-element difference.
        /// </summary>
        public override CreatureCountCheckerNetState Delta(CreatureCountCheckerNetState targetNetState, SnapShot deltaTo)
        {
            if (targetNetState.Equal(this))
            {
                return null;
            }
            var deltaState = deltaTo.AllocStatus(StatusType.CreatureCountChecker) as CreatureCountCheckerNetState;
            deltaState.creatureCount = this.creatureCount;
            deltaState.creatureEntityIDList.Clear();
            deltaState.creatureEntityIDList.AddRange(this.creatureEntityIDList);

            return deltaState;
        }

        /// <summary>
        /// The reverse delta is a full copy of the given delta state, because each delta already
        /// holds the complete list.
        /// </summary>
        public override CreatureCountCheckerNetState ReDelta(CreatureCountCheckerNetState targetDeltaState, SnapShot reDeltaTo)
        {
            var reverseDeltaState = reDeltaTo.AllocStatus(StatusType.CreatureCountChecker) as CreatureCountCheckerNetState;
            reverseDeltaState.creatureCount = targetDeltaState.creatureCount;
            reverseDeltaState.creatureEntityIDList.Clear();
            reverseDeltaState.creatureEntityIDList.AddRange(targetDeltaState.creatureEntityIDList);

            return reverseDeltaState;
        }
    }

    /// <summary>
    /// Base for reactions to a CreatureCountSwitch. Subclasses override Happened, which Update
    /// calls once each time the switch turns on.
    /// </summary>
    [RequireComponent(typeof(CreatureCountSwitch))]
    public class CreatureCountListener : AOIBehaviour
    {
        protected CreatureCountSwitch checker;

        /// <summary>
        /// Switch state from the previous frame, used to detect the off-to-on edge.
        /// </summary>
        protected bool matched = false;

        void Awake()
        {
            Init();
        }

        public virtual void Init()
        {
            checker = GetComponent<CreatureCountSwitch>();
        }

        public virtual void Happened()
        {

        }

        void Update()
        {
            // Fires only on the rising edge. While IsOn stays true, matched is already true on the
            // next frame, so Happened is not repeated.
            if (checker.IsOn && !matched)
            {
                Happened();
            }

            matched = checker.IsOn;
        }
    }

    public class CreatureCountListenerQueueMessage : CreatureCountListener
    {
        public MessageChatType mood = MessageChatType.None;

        /// <summary>
        /// Queues the configured mood message once for every creature currently in the switch's
        /// countChecker list, each call passing the 2.0f argument.
        /// </summary>
        public override void Happened()
        {
            ChatSystem chatSystem = ECS.Current.GetEntitySystem(EntitySystemType.EST_ChatSystem) as ChatSystem;
            for (int i = 0; i < checker.countChecker.creatureList.Count; i++)
            {
                chatSystem.QueueMessage(mood, checker.countChecker.creatureList[i], 2.0f);
            }
        }
    }

    /// <summary>
    /// Step must receive the values of sequenceSets in order. curStep counts how many have matched
    /// so far and is the only synchronised value, carried as a SimpleInt state.
    /// </summary>
    [StatusComponent(EntityComponentType.ECT_SequenceStepChecker, StatusType.SimpleInt)]
    public class SequenceStepChecker : EntityLogicComponent, INetComponent
    {
        /// <summary>
        /// Number of correct steps so far, from 0 to sequenceSets.Count; reaching Count means
        /// finished.
        /// </summary>
        [NonSerialized]public int curStep = 0;
        public List<int> sequenceSets = new List<int>();
        public bool activated = true;

        public override EntityComponentType ComponentType
        {
            get { return EntityComponentType.ECT_SequenceStepChecker; }
        }

        public SwitchEvent onStepEvent;
        public SwitchEvent onFinishEvent;
        public SwitchEvent onRollbackEvent;

        /// <summary>
        /// Returns to the start and fires the rollback event. Used both after a wrong step and when
        /// a received state is behind the local one.
        /// </summary>
        public void Reset()
        {
            curStep = 0;
            if(onRollbackEvent != null)
                onRollbackEvent.Invoke(1);
        }

        public void Activate()
        {
            activated = true;
        }

        public void DeActivate()
        {
            activated = false;
        }
        public override void RecvState(INetState state, int remoteTickID)
        {
            ApplyState(state, remoteTickID);
        }

        public void ApplyState(INetState state, int tickID)
        {
            var tState = state as SimpleIntState;
            // Example: local 3, received 1: Reset fires rollback and sets 0, the loop fires
            // onStepEvent once, and curStep becomes 1. Local 1, received 3: two step events and no
            // rollback.
            if (curStep != tState.simpleValue)
            {
                if (curStep > tState.simpleValue)
                {
                    Reset();
                }

                if (onStepEvent != null)
                {
                    // Unlike Step, this replay also fires onStepEvent for the final step, before
                    // onFinishEvent.
                    for (int i = curStep; i < tState.simpleValue; ++i)
                    {
                        onStepEvent.Invoke(1);
                    }
                }

                curStep = tState.simpleValue;
                if (curStep == sequenceSets.Count)
                {
                    if (onFinishEvent != null)
                        onFinishEvent.Invoke(1);
                }
            }
        }

        public INetState CaptureState(SnapShot frameSnap)
        {
            var tState = frameSnap.AllocStatus(StatusType.SimpleInt) as SimpleIntState;
            tState.simpleValue = curStep;
            return tState;
        }

        /// <summary>
        /// Ignored while deactivated or off the authority. Example with sequenceSets {2,5,1}:
        /// Step(2) then Step(5) give curStep 2 and two step events; Step(1) makes it 3 and fires
        /// finish. A Step(4) before that point resets to 0.
        /// </summary>
        public void Step(int step)
        {
            if (!activated || !gameAuthority) return;

            // Once curStep equals Count, further calls do nothing until Reset; an empty
            // sequenceSets never advances.
            if (curStep >= 0 && curStep < sequenceSets.Count)
            {
                if (sequenceSets[curStep] == step)
                {
                    curStep++;
                    if(curStep == sequenceSets.Count)
                    {
                        if(onFinishEvent != null)
                            onFinishEvent.Invoke(1);
                    }
                    else
                    {
                        if(onStepEvent != null)
                            onStepEvent.Invoke(1);
                    }
                }
                else
                {
                    Reset();
                }
            }
        }
    }

    /// <summary>
    /// Shows checker progress by switching decals: children of the first curStep transforms get
    /// Active(1), and the rest get Active(-1).
    /// </summary>
    public class SequenceStepEffect: MonoBehaviour
    {
        public SequenceStepChecker checker;

        public List<Transform> colorStepTrans = new List<Transform>();
        /// <summary>
        /// Starts at -1, which differs from the checker's initial curStep of 0, so the first Update
        /// applies colours.
        /// </summary>
        private int step = -1;

        void Awake()
        {
            if (checker == null)
            {
                checker = GetComponent<SequenceStepChecker>();
            }
        }

        void Update()
        {
            // Refreshes only when the step changes, which avoids a GetComponentsInChildren search
            // every frame.
            if (checker != null && step != checker.curStep)
            {
                step = checker.curStep;
                for (int i = 0; i < colorStepTrans.Count; i++)
                {
                    var colorChangeAbles = colorStepTrans[i].GetComponentsInChildren<DecalColorChangeable>();
                    if (colorChangeAbles != null)
                    {
                        if (i < step)
                        {
                            for (int j = 0; j < colorChangeAbles.Length; j++)
                                colorChangeAbles[j].Active(1);
                        }
                        else
                        {
                            for (int j = 0; j < colorChangeAbles.Length; j++)
                                colorChangeAbles[j].Active(-1);
                        }
                    }
                }
            }
        }
    }
}
