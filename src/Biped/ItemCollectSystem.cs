/*
 * On each authority tick, walks every ItemCollector whose aoiActive flag is set and lets it claim
 * item areas its sensor overlaps. Claimed areas with a positive uniqueID go into the static
 * collectedUnique list. For each level it subscribes to the auto-take coin event, which queues one
 * coin in the saved collect data. It also sums the takenCount of every item area per type into
 * dicMax, which GetItemMax reads. Instance is set in Init so other code can reach the system
 * statically.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class ItemCollectSystem : EntityLogicSystem
    {
        public static ItemCollectSystem Instance;
        public static bool needRefreshItemCount = false;
        /// <summary>
        /// Item type mapped to the summed takenCount of every area of that type in the level;
        /// filled by RefreshItemMax.
        /// </summary>
        Dictionary<ItemType, int> dicMax = new Dictionary<ItemType, int>(new ItemTypeEqualityCompare());
        Dictionary<ItemType, int> dicSum = new Dictionary<ItemType, int>(new ItemTypeEqualityCompare());
        public override void Init(ECS _ecs)
        {
            base.Init(_ecs);
            Instance = this;
        }

        public override void LevelInit(Level level)
        {
            base.LevelInit(level);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EAutoTakeTrackCoin, OnTackTaken);
            dicMax.Add(ItemType.Item_Type_Moon, 0);
            dicMax.Add(ItemType.Item_Type_Star, 0);
            dicMax.Add(ItemType.Item_Type_Coin, 0);
            dicMax.Add(ItemType.Item_Type_Note, 0);
            dicSum.Add(ItemType.Item_Type_Moon, 0);
            dicSum.Add(ItemType.Item_Type_Star, 0);
            dicSum.Add(ItemType.Item_Type_Coin, 0);

            RefreshItemMax();

            // collectedUnique is static, so it is emptied per level to drop areas from the
            // previous level.
            collectedUnique.Clear();
        }

        public override void LevelDestory(Level level)
        {
            // Removes the handler added in LevelInit so coin events after the level ends no longer
            // queue coins.
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.EAutoTakeTrackCoin, OnTackTaken);
        }

        public void OnTackTaken(object ev)
        {
            ArchiveManager.data.collectData.PendCollect(ItemType.Item_Type_Coin, 1);
        }

        public override EntitySystemType GetEntitySystemType()
        {
            return EntitySystemType.EST_ItemCollectSystem;
        }

        public override void Tick(int tickID)
        {
            if (EntitySystem.gameAuthority)
            {
                TickItemCollector();
            }
        }

        public void TickItemCollector()
        {
            ECS.EntityComponentIterator iterator = ECS.Current.GetComponentIterator(EntityComponentType.ECT_ItemCollector);

            while (iterator.MoveNext())
            {
                ItemCollector cur = (ItemCollector)iterator.Current;

                if (cur.aoiActive)
                {
                    List<Area> list = cur.Sensor.GetAreaList(AreaType.ITEM);
                    for (int j = 0; j < list.Count; j++)
                    {
                        ItemArea area = (ItemArea)list[j];
                        // Only untaken, enabled, auto-takeable areas are offered. UpdateTakeIdx
                        // decides the claim from the collector's creature index, so IsTaken is
                        // checked again afterwards.
                        if (!area.IsTaken() && area.isEnabled && area.CanAutoTaken)
                        {
                            area.UpdateTakeIdx(cur.GetCreatureIdx());
                            if(area.IsTaken() && area.uniqueID > 0)
                            {
                                // Later ticks skip areas already taken, so this loop adds an area
                                // only on the tick it becomes taken.
                                collectedUnique.Add(area);
                            }
                        }
                    }
                }
            }
        }

        public void RefreshItemMax()
        {
            if (ECS.Current != null)
            {
                var entityIterator = ECS.Current.GetComponentIterator(EntityComponentType.ECT_Area);

                // Zeroes types 0 to 4 before summing so repeated refreshes do not accumulate.
                ResetDic(dicMax);

                while (entityIterator.MoveNext())
                {
                    // Walks every area component; areas that are not ItemArea fail the cast and
                    // are skipped.
                    ItemArea item = entityIterator.Current as ItemArea;
                    if (item != null)
                    {
                        if (dicMax.ContainsKey(item.itemType))
                        {
                            // Example: three coin areas with takenCount 1, 1 and 5 give a coin
                            // maximum of 7.
                            dicMax[item.itemType] += item.takenCount;
                        }
                        else
                        {
                            dicMax.Add(item.itemType, 0);
                        }
                    }
                }
            }
        }

        void ResetDic(Dictionary<ItemType, int> dic)
        {
            for (int i = 0; i < 5; ++i)
            {
                dic[(ItemType)i] = 0;
            }
        }
        public int GetItemMax(ItemType type)
        {
            int count = 0;
            // Types with no entry return 0, because TryGetValue leaves count at its default.
            dicMax.TryGetValue(type, out count);
            return count;
        }

        public static List<ItemArea> collectedUnique = new List<ItemArea>();
    }
}
