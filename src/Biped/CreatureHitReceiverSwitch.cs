/*
 * Fires blowEvent when hits recorded by the sibling CreatureHitReceiver add up past a threshold,
 * and replicates each firing with the striking creature's entity id. The authority scans this
 * tick's hits and counts only those at or above blowRatioThreshold from creatures not seen within
 * the cooldown window. It adds up their excess over the threshold and fires once the total exceeds
 * blowRatioAccumulation, up to blowEventInvokeLimit times. Each firing's creature id is appended
 * to syncBlowCreatureEntityIDList, which the net state ships; peers append the new tail in
 * RecvState and replay it in ClientTick.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    [StatusComponent(EntityComponentType.ECT_CreatureHitReceiverSwitch, StatusType.CreatureHitReceiverSwitch)]
    public class CreatureHitReceiverSwitch : Switch,INetComponent
    {
        [Header("Ratio")]
        public float blowRatioThreshold = 0.6f;

        /// <summary>
        /// Sets how much above-threshold ratio must build up before a blow fires. The sum must
        /// strictly exceed it, so with 0 the first counted hit fires only if its ratio is above the
        /// threshold.
        /// </summary>
        public float blowRatioAccumulation;

        [Header("Event")]
        public SwitchEvent blowEvent = new SwitchEvent();

        /// <summary>
        /// Caps the total firings on the authority; once blowEventInvokeCount reaches it,
        /// EventFixedUpdate stops scanning.
        /// </summary>
        public int blowEventInvokeLimit = 1;



        /// <summary>
        /// Sets how many ticks a creature stays in blowCreatureList after a counted hit; while it
        /// is listed, its further hits are ignored.
        /// </summary>
        [NonSerialized]
        [Header("Extra")]
        public int blowCreatureCooldownFrame = 6;

        /// <summary>
        /// blowTickList and blowCreatureList are parallel: entry i is the tick at which creature i
        /// was counted, and both entries are removed together.
        /// </summary>
        [NonSerialized]
        public List<int> blowTickList = new List<int>();

        [NonSerialized]
        public List<Creature> blowCreatureList = new List<Creature>();

        

        [NonSerialized]
        public List<uint> syncBlowCreatureEntityIDList = new List<uint>();

        /// <summary>
        /// Holds the excess ratio gathered since the last firing and is reset to 0 when a blow
        /// fires.
        /// </summary>
        [NonSerialized]
        public float blowRatioAccumulationRuntime;

        /// <summary>
        /// blowEventInvokeCount counts the authority's firings and syncBlowEventInvokeCount is the
        /// length of the replicated history. prevSyncBlowEventInvokeCount marks how many history
        /// entries a peer has replayed.
        /// </summary>
        [NonSerialized]
        public int blowEventInvokeCount;
        [NonSerialized]
        public int prevSyncBlowEventInvokeCount;
        [NonSerialized]
        public int syncBlowEventInvokeCount;

        [NonSerialized]
        public CreatureHitReceiver hitReceiver;

        public override EntityComponentType ComponentType => EntityComponentType.ECT_CreatureHitReceiverSwitch;

        public override void Init(EntityID id,int tickID)
        {
            base.Init(id, tickID);
            hitReceiver = GetComponent<CreatureHitReceiver>();
        }
        public override void Tick(int tickID)
        {
            if (gameAuthority)
            {
                ServerTick();
                return;
            }
            ClientTick();
        }
        /// <summary>
        /// SyncFixedUpdate must follow EventFixedUpdate so a firing made this tick enters the
        /// history in the same tick.
        /// </summary>
        private void ServerTick()
        {
            EventFixedUpdate();
            SyncFixedUpdate();
        }
        private void ClientTick()
        {
            ClientEventFixedUpdate();
        }

      
        private void EventFixedUpdate()
        {
            if (!hitReceiver) return;
            if (blowEventInvokeCount >= blowEventInvokeLimit) return;
            // Walks backward so RemoveAt does not shift entries not yet visited. With cooldown 6,
            // a creature counted at tick 100 is dropped at tick 106.
            for (int i = blowCreatureList.Count - 1; i >= 0; i--)
            {
                if(TimeCounter.TickID - blowTickList[i] >= blowCreatureCooldownFrame)
                {
                    blowTickList.RemoveAt(i);
                    blowCreatureList.RemoveAt(i);
                }
            }
            for (int i = 0; i < hitReceiver.infoList.Count; i++)
            {
                // Only hits stamped with the current tick count, so older entries in infoList are
                // not counted again.
                if (hitReceiver.infoList[i].tick != TimeCounter.TickID) continue;
                if (hitReceiver.infoList[i].ratio < blowRatioThreshold) continue;
                if (blowCreatureList.Contains(hitReceiver.infoList[i].creature)) continue;
                // Example: threshold 0.6 and accumulation 0.5. Hits of 0.9 from two creatures add
                // 0.3 each, and the second brings the total to 0.6, which fires.
                blowRatioAccumulationRuntime += hitReceiver.infoList[i].ratio - blowRatioThreshold;

                blowTickList.Add(TimeCounter.TickID);
                blowCreatureList.Add(hitReceiver.infoList[i].creature);
                if (blowRatioAccumulationRuntime > blowRatioAccumulation)
                {
                    blowEvent.Invoke((int)hitReceiver.infoList[i].creature.entityID.id);   
                    blowRatioAccumulationRuntime = 0;
                    blowEventInvokeCount++;
                    // Allows at most one firing per tick, and the remaining hits this tick are not
                    // counted.
                    break;
                }
                    
            }
        }
        private void SyncFixedUpdate()
        {
            // Reads the ids of the newest firings from the tail of blowCreatureList, where each
            // firing's creature was appended just before the break. With one firing per tick, the
            // loop adds one id.
            if (syncBlowEventInvokeCount < blowEventInvokeCount)
            {
                for(var i = 0; i < blowEventInvokeCount - syncBlowEventInvokeCount; i++)
                {
                    syncBlowCreatureEntityIDList.Add(blowCreatureList[blowCreatureList.Count - (blowEventInvokeCount - syncBlowEventInvokeCount) + i].entityID.id);
                }
                prevSyncBlowEventInvokeCount = syncBlowEventInvokeCount;
                syncBlowEventInvokeCount = blowEventInvokeCount;
            } 
        }

        private void ClientEventFixedUpdate()
        {
            // Replays each received firing not yet raised here, passing the synced creature id.
            if(prevSyncBlowEventInvokeCount < syncBlowEventInvokeCount)
            {
                for(var i = prevSyncBlowEventInvokeCount; i < syncBlowEventInvokeCount; i++)
                {
                    blowEvent.Invoke((int)syncBlowCreatureEntityIDList[i]);
                }
                prevSyncBlowEventInvokeCount = syncBlowEventInvokeCount;
            }
        }

        public INetState CaptureState(SnapShot frameSnap)
        {
            CreatureHitReceiverSwitchNetState targetNetState = frameSnap.AllocStatus(StatusType.CreatureHitReceiverSwitch) as CreatureHitReceiverSwitchNetState;
            // The full id history is sent, and receivers append only the entries past their own
            // count.
            targetNetState.blowEventInvokeCount = syncBlowEventInvokeCount;
            targetNetState.blowCreatureEntityIDList.Clear();
            targetNetState.blowCreatureEntityIDList.AddRange(syncBlowCreatureEntityIDList);
            return targetNetState;
        }
      
        public override void RecvState(INetState targetNetState, int targetRemoteTick)
        {
            CreatureHitReceiverSwitchNetState state = targetNetState as CreatureHitReceiverSwitchNetState;
            // Accepts only a longer history whose id list holds at least the claimed count, then
            // appends the missing ids. An equal or lower count is ignored.
            if (syncBlowEventInvokeCount < state.blowEventInvokeCount && state.blowEventInvokeCount <= state.blowCreatureEntityIDList.Count)
            {
                for(int i = syncBlowEventInvokeCount; i < state.blowEventInvokeCount; i++)
                {
                    syncBlowCreatureEntityIDList.Add(state.blowCreatureEntityIDList[i]);
                }
                syncBlowEventInvokeCount = state.blowEventInvokeCount;
            }
        }
       
        public void ApplyState(INetState targetNetState, int targetRemoteTick)
        {
            CreatureHitReceiverSwitchNetState state = targetNetState as CreatureHitReceiverSwitchNetState;
            if (syncBlowEventInvokeCount < state.blowEventInvokeCount && state.blowEventInvokeCount <= state.blowCreatureEntityIDList.Count)
            {
                for (int i = syncBlowEventInvokeCount; i < state.blowEventInvokeCount; i++)
                {
                    syncBlowCreatureEntityIDList.Add(state.blowCreatureEntityIDList[i]);
                }
                syncBlowEventInvokeCount = state.blowEventInvokeCount;
            }
        }
    }
    /// <summary>
    /// Carries the firing count and the creature id of each firing, for the wire and for snapshots.
    /// </summary>
    [Status(StatusType.CreatureHitReceiverSwitch)]
    public class CreatureHitReceiverSwitchNetState : PoolState<CreatureHitReceiverSwitchNetState>, INetState
    {
        public int blowEventInvokeCount;


        public List<uint> blowCreatureEntityIDList = new List<uint>();
        public override void Encode(WriteStream stream)
        {
            // No separate list length is written: Encode writes blowEventInvokeCount ids and
            // Decode reads back that many, so the list must hold at least that many entries.
            stream.WriteInt(blowEventInvokeCount);
            for(var i = 0; i < blowEventInvokeCount; i++)
            {
                stream.WriteUInt(blowCreatureEntityIDList[i]);
            }
        }

        public override void Decode(ReadStream stream)
        {
            stream.ReadInt(ref blowEventInvokeCount);
            blowCreatureEntityIDList.Clear();
            for(var i = 0; i < blowEventInvokeCount; i++)
            {
                uint creatureEntityID = 0;
                stream.ReadUInt(ref creatureEntityID);
                blowCreatureEntityIDList.Add(creatureEntityID);
            }    
        }

        /// <summary>
        /// Equality compares only the count, since the id list grows in step with it.
        /// </summary>
        public override bool Equal(CreatureHitReceiverSwitchNetState targetNetState)
        {
            return blowEventInvokeCount == targetNetState.blowEventInvokeCount;
        }

        public override void Assign(CreatureHitReceiverSwitchNetState targetNetState)
        {
            blowEventInvokeCount = targetNetState.blowEventInvokeCount;
            blowCreatureEntityIDList.Clear();
            blowCreatureEntityIDList.AddRange(targetNetState.blowCreatureEntityIDList);
           
        }

        public INetState DumpCreate(SnapShot dumpTo)
        {
            CreatureHitReceiverSwitchNetState dumpState = dumpTo.AllocStatus(StatusType.CreatureHitReceiverSwitch) as CreatureHitReceiverSwitchNetState;
            dumpState.blowEventInvokeCount = blowEventInvokeCount;
            dumpState.blowCreatureEntityIDList.Clear();
            dumpState.blowCreatureEntityIDList.AddRange(blowCreatureEntityIDList);
            return dumpState;
        }

        /// <summary>
        /// Keeps only the ids after the base count. For example, base 1 and this 3 give count 2
        /// with the ids at indexes 1 and 2. Returns null when the counts match.
        /// </summary>
        public override CreatureHitReceiverSwitchNetState Delta(CreatureHitReceiverSwitchNetState targetNetState, SnapShot deltaTo)
        {
            if (targetNetState.Equal(this))
                return null;
            var deltaState = deltaTo.AllocStatus(StatusType.CreatureHitReceiverSwitch) as CreatureHitReceiverSwitchNetState;

            deltaState.blowEventInvokeCount = this.blowEventInvokeCount - targetNetState.blowEventInvokeCount;
            deltaState.blowCreatureEntityIDList.Clear();
            for(var i = targetNetState.blowEventInvokeCount; i < blowEventInvokeCount; i++)
            {
                deltaState.blowCreatureEntityIDList.Add(blowCreatureEntityIDList[i]);
            }
            return deltaState;
        }

        /// <summary>
        /// Adds the counts and appends the delta's ids to this base's list to rebuild the full
        /// state.
        /// </summary>
        public override CreatureHitReceiverSwitchNetState ReDelta(CreatureHitReceiverSwitchNetState targetDeltaState, SnapShot reDeltaTo)
        {
            CreatureHitReceiverSwitchNetState reDeltaState = reDeltaTo.AllocStatus(StatusType.CreatureHitReceiverSwitch) as CreatureHitReceiverSwitchNetState;

            reDeltaState.blowEventInvokeCount = blowEventInvokeCount + targetDeltaState.blowEventInvokeCount;
            reDeltaState.blowCreatureEntityIDList.Clear();
            reDeltaState.blowCreatureEntityIDList.AddRange(blowCreatureEntityIDList);
            reDeltaState.blowCreatureEntityIDList.AddRange(targetDeltaState.blowCreatureEntityIDList);
            return reDeltaState;
        }
    }
}
