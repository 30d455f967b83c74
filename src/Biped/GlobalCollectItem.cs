/*
 * Keeps coin and metal counts in static fields and syncs them over the network packed into one
 * int, coins in the low 16 bits and metal above them. CaptureState packs the live counts read from
 * ArchiveManager, and ApplyState unpacks a received state into the fields. A separate bitmask
 * records which of the first eight unique collectables the saved data marks as collected;
 * CalcUniqueTaken rebuilds it.
 */
using UnityEngine;

/// <summary>
/// 游戏物品收集数量统计
/// </summary>

namespace Biped
{
    [StatusComponent(GlobalComponentType.GCT_CollectItem, StatusType.SimpleInt)]
    [EnsureGlobalComponent(GlobalComponentType.GCT_CollectItem)]
    public class GlobalCollectItem : GlobalComponent, INetComponent
    {
        /// <summary>
        /// Bit i set means unique collectable i is collected. Only CalcUniqueTaken writes it.
        /// </summary>
        private static int UniqueTakenInitValue;
        private static uint metalCnt_;
        private static uint coinCnt;
        public override GlobalComponentType ComponentType
        {
            get
            {
                return GlobalComponentType.GCT_CollectItem;
            }
        }

        public override void RecvState(INetState state, int remoteTickID)
        {
            ApplyState(state, remoteTickID);
        }

        public void ApplyState(INetState state, int tickID)
        {
            SimpleIntState s = state as SimpleIntState;
            // Example: simpleValue 0x00030005 gives coinCnt 5 and metalCnt_ 3. The cast to uint
            // happens before the shift, so a set top bit does not sign-extend into the metal
            // count.
            coinCnt = (uint)(s.simpleValue & 0xffff);
            metalCnt_ = (uint)s.simpleValue >> 16;
        }

        public INetState CaptureState(SnapShot frameSnap)
        {
            SimpleIntState simpleState = frameSnap.AllocStatus(StatusType.SimpleInt) as SimpleIntState;
            // Both counts must stay below 65536 to survive the round trip; a larger coin count
            // spills into the metal bits.
            simpleState.simpleValue = (int)(MetalCnt << 16 | CoinCnt);
            return simpleState;
        }
        public static bool isUniqueInitTaken(int idx)
        {
            // Example: a mask of 0b101 reports indices 0 and 2 as taken.
            return ((UniqueTakenInitValue & (1 << idx)) > 0);
        }
        public static int GetUniqueTakenInit()
        {
            return UniqueTakenInitValue;
        }

        public static void UniqueTakenInit(int uniqueTaken)
        {

        }

        public static void CalcUniqueTaken()
        {
            // Cleared first so indices no longer collected in the save drop out; only indices 0 to
            // 7 are checked.
            UniqueTakenInitValue = 0;
            for (int i = 0; i < 8; i++)
            {
                if (ArchiveManager.data.collectData.IsUniqueCollected((uint)i))
                {
                    UniqueTakenInitValue |= 1 << i;
                }
            }
        }

        /// <summary>
        /// With an ECS running this counts unique collectables; without one it falls back to the
        /// saved moon item count.
        /// </summary>
        public static uint MetalCnt
        {
            get
            {
                if (ECS.Current != null)
                {
                    return ArchiveManager.data.collectData.UniqueCnt();
                }
                else
                {
                    return (uint)ArchiveManager.data.GetCollectCount(ItemType.Item_Type_Moon);
                }
            }
        }

        public static uint CoinCnt
        {
            get
            {
                return (uint)ArchiveManager.data.GetCollectCount(ItemType.Item_Type_Coin);

            }
        }
    }
}
