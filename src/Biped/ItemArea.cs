/*
 * An ItemArea records which creature entity has taken its item. UpdateTakeIdx moves the credit
 * from the previous taker to the new one: it adjusts the matching listItem entry of a player
 * creature by takenCount and queues archive collection. For the moon type it also queues a chat
 * message. Index 0 means not taken, and RestoreTakeIdx undoes an earlier credit.
 * ItemTypeEqualityCompare compares item types directly and hashes them by their integer value.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Biped
{
    public class ItemTypeEqualityCompare : IEqualityComparer<ItemType>
    {
        public bool Equals(ItemType first, ItemType second)
        {
            return first == second;
        }

        public int GetHashCode(ItemType instance)
        {
            // Uses the enum's integer value, which agrees with Equals.
            return (int)instance;
        }
    }

    public class ItemArea : Area
    {
        public override AreaType areaType { get { return AreaType.ITEM; } }    

        public ItemType itemType;    
        public int takenCount = 1;
        public int takenReplace = 5;
        [ReadOnlyAttribute]
        public int takenCreatureIndex = -1;// 角色是否拿去过
        public uint uniqueID;    

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
        }

        [ReadOnlyAttribute]
        public long takeTime;
        [ReadOnlyAttribute]
        public bool isEnabled = true;

        [ReadOnlyAttribute]
        public bool CanAutoTaken = true;
        public bool IsCollectedUnique
        {
            get {
                // A uniqueID of 0 marks a non-unique item, and the archive is only consulted for
                // positive ids.
                return uniqueID > 0 && ArchiveManager.data.collectData.IsUniqueCollected(uniqueID);
            }
        }

        public void SetEnabled(bool v)
        {
            isEnabled = v;
            if (areaTrigger!=null)
            {
                areaTrigger.enabled = v;
            }
        }

        public void RestoreTakeIdx(int idx)
        {
            Entity entity = ECS.Current.GetEntity(new EntityID((uint)idx));
            if (entity != null)
            {
                Creature c = entity.GetEntityComponent(EntityComponentType.ECT_Creature) as Creature;
                // Only player creatures are ever credited, and notes are never counted in
                // listItem.
                if (c != null && c.IsPlayer && itemType != ItemType.Item_Type_Note)
                {
                    for (int i = 0; i < c.listItem.Count; ++i)
                    {
                        if (c.listItem[i].type == this.itemType)
                        {
                            // Subtracts from the first entry of this type; if the player has none,
                            // nothing changes.
                            c.listItem[i].collectCount -= takenCount;
                            return;
                        }
                    }
                }
            }
        }

        public void UpdateTakeIdx(int idx)
        {
            // Passing the current index is a no-op, so repeated calls never double-count.
            if (takenCreatureIndex != idx)
            {
                // The old taker is debited before the index is overwritten. Example: moving from 1
                // to 2 subtracts takenCount from creature 1, then adds it to creature 2.
                RestoreTakeIdx(takenCreatureIndex);

                takenCreatureIndex = idx;
                // Index 0 clears the taker but leaves takeTime unchanged.
                if (idx > 0)
                {
                    takeTime = Timestamp.Current;
                }
                Entity entity = ECS.Current.GetEntity(new EntityID((uint)idx));
                if (entity != null)
                {
                    Creature c = entity.GetEntityComponent(EntityComponentType.ECT_Creature) as Creature;
                    if (c != null && c.IsPlayer && itemType != ItemType.Item_Type_Note)
                    {
                        // Moons queue a happy chat line and, when unique, a unique-collect entry,
                        // but skip PendCollect; they are still added to listItem below.
                        if(itemType == ItemType.Item_Type_Moon)
                        {
                            ((ChatSystem)ECS.Current.GetEntitySystem(EntitySystemType.EST_ChatSystem)).QueueMessage(MessageChatType.Happy, c, 2f);
                            if (this.uniqueID > 0)
                            {
                                ArchiveManager.data.collectData.PendUniqueCollect((int)SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected, uniqueID);
                            }
                        }
                        else if (idx > 0 && takenCount > 0 && CanAutoTaken)
                        {
                            ArchiveManager.data.collectData.PendCollect(this.itemType, takenCount);
                        }

                        // Adds to an existing entry of this type, or appends a new entry if none
                        // exists.
                        for (int i = 0; i < c.listItem.Count; ++i)
                        {
                            if (c.listItem[i].type == this.itemType)
                            {
                                c.listItem[i].collectCount += takenCount;
                                ItemCollectSystem.needRefreshItemCount = true;
                                return;
                            }
                        }
                        CollectData cd = new CollectData();
                        cd.type = this.itemType;
                        cd.collectCount = this.takenCount;
                        c.listItem.Add(cd);
                        ItemCollectSystem.needRefreshItemCount = true;
                    }
                }
            }
        }

        /// <summary>
        /// Only positive indices count as taken, because 0 means no taker.
        /// </summary>
        public bool IsTaken()
        {
            return this.takenCreatureIndex > 0;
        }

        public void Reset()
        {
            // Only notes reset. A note was never credited, so this just clears the taker index and
            // re-enables the trigger.
            if (this.itemType == ItemType.Item_Type_Note)
            {
                this.UpdateTakeIdx(0);
                this.SetEnabled(true);
            }
        }

        public override void Tick(int tickID)
        {

        }
    }
}
