/*
 * Network snapshot of a CreatureAttachMaterial: its attach type, the tick of the last limb-count
 * change, the count, and parallel lists that pair each attached limb's creature entity id with its
 * limb index. Encode and Decode use the same order. Delta sends only the tick as a difference from
 * a base state and ReDelta adds it back; every other field is sent in full. Equal, which ignores
 * the tick, decides whether Delta sends anything.
 */
using System.Collections.Generic;

namespace Biped
{
    [Status(StatusType.CreatureAttachMaterial)]
    /// <summary>
    /// 吸附系统网络状态
    /// </summary>
    public class CreatureAttachMaterialNetState : PoolState<CreatureAttachMaterialNetState>, INetState
    {
        public CreatureAttachMaterialType type;
        public int limbCountUpdateTick;
        public int limbCount;
        public List<uint> creatureEntityIDList = new List<uint>();
        public List<int> creatureLimbIndexList = new List<int>();

        public override void Encode(WriteStream stream)
        {
            // Wire order is the type as an int, the change tick, the count, then one entity id and
            // limb index per counted limb; Decode must read in exactly this order.
            stream.WriteInt((int)this.type);
            stream.WriteInt(this.limbCountUpdateTick);
            stream.WriteInt(this.limbCount);
            // Only the first limbCount entries of each list are written.
            for (int i = 0; i < this.limbCount; i++)
            {
                stream.WriteUInt(this.creatureEntityIDList[i]);
                stream.WriteInt(this.creatureLimbIndexList[i]);
            }
        }

        public override void Decode(ReadStream stream)
        {
            int tempType = 0;
            stream.ReadInt(ref tempType);
            this.type = (CreatureAttachMaterialType)tempType;
            stream.ReadInt(ref this.limbCountUpdateTick);
            stream.ReadInt(ref this.limbCount);
            // Cleared before filling so that a reused state keeps no entries from an earlier
            // decode.
            this.creatureEntityIDList.Clear();
            this.creatureLimbIndexList.Clear();
            for (int i = 0; i < this.limbCount; i++)
            {
                uint entityID = 0;
                int limbIndex = 0;
                stream.ReadUInt(ref entityID);
                stream.ReadInt(ref limbIndex);
                this.creatureEntityIDList.Add(entityID);
                this.creatureLimbIndexList.Add(limbIndex);
            }
        }

        /// <summary>
        /// Compares the type, the count and the first limbCount list entries, stopping at the first
        /// mismatched id or limb index. limbCountUpdateTick is not compared, so two states that
        /// differ only in that tick count as equal.
        /// </summary>
        public override bool Equal(CreatureAttachMaterialNetState targetNetState)
        {
            bool equalBaseAttr = (type == targetNetState.type && limbCount == targetNetState.limbCount);
            bool equalListValue = true;
            if (equalBaseAttr)
            {
                for (int i = 0; i < limbCount; i++)
                {
                    if (creatureEntityIDList[i] != targetNetState.creatureEntityIDList[i])
                    {
                        equalListValue = false;
                        break;
                    }
                    if (creatureLimbIndexList[i] != targetNetState.creatureLimbIndexList[i])
                    {
                        equalListValue = false;
                        break;
                    }
                }
            }
            return equalBaseAttr && equalListValue;
        }

        /// <summary>
        /// Copies every field into this instance, list contents included.
        /// </summary>
        public override void Assign(CreatureAttachMaterialNetState targetNetState)
        {
            this.type = targetNetState.type;
            this.limbCountUpdateTick = targetNetState.limbCountUpdateTick;
            this.limbCount = targetNetState.limbCount;
            this.creatureEntityIDList.Clear();
            this.creatureEntityIDList.AddRange(targetNetState.creatureEntityIDList);
            this.creatureLimbIndexList.Clear();
            this.creatureLimbIndexList.AddRange(targetNetState.creatureLimbIndexList);
        }

        /// <summary>
        /// Copies this state into a new status allocated from dumpTo.
        /// </summary>
        public INetState DumpCreate(SnapShot dumpTo)
        {
            CreatureAttachMaterialNetState creatureAttachMaterialNetState = dumpTo.AllocStatus(StatusType.CreatureAttachMaterial) as CreatureAttachMaterialNetState;
            creatureAttachMaterialNetState.type = this.type;
            creatureAttachMaterialNetState.limbCountUpdateTick = this.limbCountUpdateTick;
            creatureAttachMaterialNetState.limbCount = this.limbCount;
            creatureAttachMaterialNetState.creatureEntityIDList.Clear();
            creatureAttachMaterialNetState.creatureEntityIDList.AddRange(this.creatureEntityIDList);
            creatureAttachMaterialNetState.creatureLimbIndexList.Clear();
            creatureAttachMaterialNetState.creatureLimbIndexList.AddRange(this.creatureLimbIndexList);
            return creatureAttachMaterialNetState;
        }

        /// <summary>
        /// Returns null when the target equals this state, so nothing is sent. Otherwise only the
        /// tick is made relative: a current 130 against a base of 100 yields 30, and the type,
        /// count and lists are copied in full.
        /// </summary>
        public override CreatureAttachMaterialNetState Delta(CreatureAttachMaterialNetState targetNetState, SnapShot delta)
        {
            if (targetNetState.Equal(this))
            {
                return null;
            }
            CreatureAttachMaterialNetState creatureAttachMaterialNetState = delta.AllocStatus(StatusType.CreatureAttachMaterial) as CreatureAttachMaterialNetState;
            creatureAttachMaterialNetState.type = this.type;
            creatureAttachMaterialNetState.limbCountUpdateTick = this.limbCountUpdateTick - targetNetState.limbCountUpdateTick;
            creatureAttachMaterialNetState.limbCount = this.limbCount;
            creatureAttachMaterialNetState.creatureEntityIDList.Clear();
            creatureAttachMaterialNetState.creatureEntityIDList.AddRange(this.creatureEntityIDList);
            creatureAttachMaterialNetState.creatureLimbIndexList.Clear();
            creatureAttachMaterialNetState.creatureLimbIndexList.AddRange(this.creatureLimbIndexList);
            return creatureAttachMaterialNetState;
        }

        /// <summary>
        /// Inverse of Delta, called on the base state: the tick is restored by adding the delta
        /// (100 + 30 = 130), and all other fields come from the delta unchanged.
        /// </summary>
        public override CreatureAttachMaterialNetState ReDelta(CreatureAttachMaterialNetState targetDeltaState, SnapShot result)
        {
            CreatureAttachMaterialNetState creatureAttachMaterialNetState = result.AllocStatus(StatusType.CreatureAttachMaterial) as CreatureAttachMaterialNetState;
            creatureAttachMaterialNetState.type = targetDeltaState.type;
            creatureAttachMaterialNetState.limbCountUpdateTick = this.limbCountUpdateTick + targetDeltaState.limbCountUpdateTick;
            creatureAttachMaterialNetState.limbCount = targetDeltaState.limbCount;
            creatureAttachMaterialNetState.creatureEntityIDList.Clear();
            creatureAttachMaterialNetState.creatureEntityIDList.AddRange(targetDeltaState.creatureEntityIDList);
            creatureAttachMaterialNetState.creatureLimbIndexList.Clear();
            creatureAttachMaterialNetState.creatureLimbIndexList.AddRange(targetDeltaState.creatureLimbIndexList);
            return creatureAttachMaterialNetState;
        }
    }
}
