/*
 * Turns changes in the sibling CreatureAttachMaterial's limb count into attach and detach events
 * and replicates them as an append-only history. On each tick where the count differs from
 * attachLimbCountRecord, the authority fires attachEvent or detachEvent, appends the new count to
 * syncLimbCountList, bumps syncEventInvokeCount, and then records the count. CaptureState ships
 * the whole history. Peers append only the entries past their own syncEventInvokeCount, and
 * ClientTick replays from prevSyncEventInvokeCount up to that count. The nested net state encodes
 * the list and supports delta encoding by event count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    [StatusComponent(EntityComponentType.ECT_CreatureAttachMaterialSwitch, StatusType.CreatureAttachMaterialSwitch)]
    public class CreatureAttachMaterialSwitch : Switch, INetComponent
    {
        public SwitchEvent attachEvent = new SwitchEvent();
        public SwitchEvent detachEvent = new SwitchEvent();

        [NonSerialized]
        public CreatureAttachMaterial attachMat;

        /// <summary>
        /// Holds the limb count at the last processed change; the authority refreshes it every
        /// tick, and on peers it follows the replayed history.
        /// </summary>
        [NonSerialized]
        public int attachLimbCountRecord;

        /// <summary>
        /// prevSyncEventInvokeCount marks how many history entries have been replayed on a peer, or
        /// on the authority the count before the latest change; syncEventInvokeCount is the history
        /// length.
        /// </summary>
        [NonSerialized]

        public int prevSyncEventInvokeCount;
        [NonSerialized]
        public int syncEventInvokeCount;

        /// <summary>
        /// Holds one entry per change, the limb count after that change. Index i belongs to firing
        /// number i+1.
        /// </summary>
        [NonSerialized]
        public List<int> syncLimbCountList = new List<int>();

        public override EntityComponentType ComponentType => EntityComponentType.ECT_CreatureAttachMaterialSwitch;

        public override void Init(EntityID id, int tickID)
        {
            if (this.GetComponent<Entity>().CompareTag("MyDoor"))
            {
                Debug.Log("Es mi puerta en el ECS");
            }
            base.Init(id, tickID);
            attachMat = GetComponent<CreatureAttachMaterial>();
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
        /// EventFixedUpdate and SyncFixedUpdate both compare against the previous record, so
        /// RecordFixedUpdate must run last.
        /// </summary>
        private void ServerTick()
        {
            EventFixedUpdate();
            SyncFixedUpdate();
            RecordFixedUpdate();
        }
        private void ClientTick()
        {
            ClientEventFixedUpdate();
        }

      
        private void EventFixedUpdate()
        {
            if (!attachMat) return;
            // The direction comes from the record: 2 limbs after 1 fires attach, 0 after 1 fires
            // detach, and both events pass the current count.
            if (attachLimbCountRecord == attachMat.limbList.Count) return;
            if (attachMat.limbList.Count > attachLimbCountRecord)
            {
                attachEvent.Invoke(attachMat.limbList.Count);
            }
            else
            {
                detachEvent.Invoke(attachMat.limbList.Count);
            }

        }
        private void SyncFixedUpdate()
        {
            if (!attachMat) return;
            if (attachLimbCountRecord == attachMat.limbList.Count) return;
            prevSyncEventInvokeCount = syncEventInvokeCount;
            syncEventInvokeCount++;
            syncLimbCountList.Add(attachMat.limbList.Count);
        }

        private void RecordFixedUpdate()
        {
            // Runs on every authority tick, so the record holds this tick's count for the next
            // comparison.
            attachLimbCountRecord = attachMat.limbList.Count;
        }

        private void ClientEventFixedUpdate()
        {
            // Replays each history entry not yet handled, choosing attach or detach by comparing
            // the entry with the previous entry's count. Example: record 1 with entries [2, 0]
            // gives attach then detach and leaves the record at 0.
            if(prevSyncEventInvokeCount < syncEventInvokeCount)
            {
                for(var i = prevSyncEventInvokeCount; i < syncEventInvokeCount; i++)
                {
                    if (syncLimbCountList[i] > attachLimbCountRecord)
                    {
                        attachEvent.Invoke(attachMat.limbList.Count);
                    }
                    else
                    {
                        detachEvent.Invoke(attachMat.limbList.Count);
                    }
                    attachLimbCountRecord = syncLimbCountList[i];
                }
                prevSyncEventInvokeCount = syncEventInvokeCount;
            }
        }

        public INetState CaptureState(SnapShot frameSnap)
        {
            CreatureAttachMaterialSwitchNetState targetNetState = frameSnap.AllocStatus(StatusType.CreatureAttachMaterialSwitch) as CreatureAttachMaterialSwitchNetState;
            // The full history is sent, not just the new entries, and receivers skip what they
            // already have.
            targetNetState.eventInvokeCount = syncEventInvokeCount;
            targetNetState.limbCountList.Clear();
            targetNetState.limbCountList.AddRange(syncLimbCountList);
            return targetNetState;
        }
      
        public override void RecvState(INetState targetNetState, int targetRemoteTick)
        {
            CreatureAttachMaterialSwitchNetState state = targetNetState as CreatureAttachMaterialSwitchNetState;
            // Accepts only a longer history whose list really holds eventInvokeCount entries, then
            // appends the missing tail. An equal or lower count is ignored, so stale or repeated
            // states change nothing.
            if (syncEventInvokeCount < state.eventInvokeCount && state.eventInvokeCount <= state.limbCountList.Count)
            {
                for(int i = syncEventInvokeCount; i < state.eventInvokeCount; i++)
                {
                    syncLimbCountList.Add(state.limbCountList[i]);
                }
                syncEventInvokeCount = state.eventInvokeCount;
            }
        }
       
        public void ApplyState(INetState targetNetState, int targetRemoteTick)
        {
            // Uses the same append-only merge as RecvState.
            CreatureAttachMaterialSwitchNetState state = targetNetState as CreatureAttachMaterialSwitchNetState;
            if (syncEventInvokeCount < state.eventInvokeCount && state.eventInvokeCount <= state.limbCountList.Count)
            {
                for (int i = syncEventInvokeCount; i < state.eventInvokeCount; i++)
                {
                    syncLimbCountList.Add(state.limbCountList[i]);
                }
                syncEventInvokeCount = state.eventInvokeCount;
            }
        }
    }
    /// <summary>
    /// Carries the history as eventInvokeCount plus the limb count after each change, for the wire
    /// and for snapshots.
    /// </summary>
    [Status(StatusType.CreatureAttachMaterialSwitch)]
    public class CreatureAttachMaterialSwitchNetState : PoolState<CreatureAttachMaterialSwitchNetState>, INetState
    {
        public int eventInvokeCount;

        public List<int> limbCountList = new List<int>();
        public override void Encode(WriteStream stream)
        {
            stream.WriteInt(eventInvokeCount);
            // The list length is written separately from eventInvokeCount, so Decode reads back
            // exactly as many entries as were written.
            stream.WriteInt(limbCountList.Count);
            for(var i = 0; i < limbCountList.Count; i++)
            {
                stream.WriteInt(limbCountList[i]);
            }
        }

        public override void Decode(ReadStream stream)
        {
            stream.ReadInt(ref eventInvokeCount);
            limbCountList.Clear();
            int count = 0;
            stream.ReadInt(ref count);
            for(var i = 0; i < count; i++)
            {
                int limbCount = 0;
                stream.ReadInt(ref limbCount);
                limbCountList.Add(limbCount);
            }
        }

        /// <summary>
        /// Equality looks only at the event count, since the history only grows and the same count
        /// means the same entries.
        /// </summary>
        public override bool Equal(CreatureAttachMaterialSwitchNetState targetNetState)
        {
            return eventInvokeCount == targetNetState.eventInvokeCount;
        }

        public override void Assign(CreatureAttachMaterialSwitchNetState targetNetState)
        {
            eventInvokeCount = targetNetState.eventInvokeCount;
            limbCountList.Clear();
            limbCountList.AddRange(targetNetState.limbCountList);
        }

        public INetState DumpCreate(SnapShot dumpTo)
        {
            CreatureAttachMaterialSwitchNetState dumpState = dumpTo.AllocStatus(StatusType.CreatureAttachMaterialSwitch) as CreatureAttachMaterialSwitchNetState;
            dumpState.eventInvokeCount = eventInvokeCount;
            dumpState.limbCountList.Clear();
            dumpState.limbCountList.AddRange(limbCountList);
            return dumpState;
        }

        /// <summary>
        /// Keeps only the entries after targetNetState's count. For example, base 2 and this 5 give
        /// eventInvokeCount 3 with entries 2 to 4. Returns null when the counts match.
        /// </summary>
        public override CreatureAttachMaterialSwitchNetState Delta(CreatureAttachMaterialSwitchNetState targetNetState, SnapShot deltaTo)
        {
            if (targetNetState.Equal(this))
                return null;
            var deltaState = deltaTo.AllocStatus(StatusType.CreatureAttachMaterialSwitch) as CreatureAttachMaterialSwitchNetState;

            deltaState.eventInvokeCount = this.eventInvokeCount - targetNetState.eventInvokeCount;
            deltaState.limbCountList.Clear();
            for (var i = targetNetState.eventInvokeCount; i < eventInvokeCount; i++)
            {
                deltaState.limbCountList.Add(limbCountList[i]);
            }
            return deltaState;
        }

        /// <summary>
        /// Rebuilds a full state from this base and a delta: the counts add and the delta's entries
        /// are appended, so base 2 plus delta 3 gives 5 entries.
        /// </summary>
        public override CreatureAttachMaterialSwitchNetState ReDelta(CreatureAttachMaterialSwitchNetState targetDeltaState, SnapShot reDeltaTo)
        {
            CreatureAttachMaterialSwitchNetState reDeltaState = reDeltaTo.AllocStatus(StatusType.CreatureAttachMaterialSwitch) as CreatureAttachMaterialSwitchNetState;

            reDeltaState.eventInvokeCount = eventInvokeCount + targetDeltaState.eventInvokeCount;
            reDeltaState.limbCountList.Clear();
            reDeltaState.limbCountList.AddRange(limbCountList);
            reDeltaState.limbCountList.AddRange(targetDeltaState.limbCountList);
            return reDeltaState;
        }
    }
}
