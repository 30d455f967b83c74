/*
 * Pairs an AreaSensor with a creature index: the fixed relativeCreatureIdx when it is non-zero,
 * otherwise indices handed out round-robin from a static counter that all collectors share.
 */
using UnityEngine;

namespace Biped
{
    [RequireComponent(typeof(AreaSensor))]
    public class ItemCollector : EntityComponent
    {
        public int relativeCreatureIdx;

        public bool canChangeRelativeCreature;

        public AreaSensor Sensor;

        public override EntityComponentType ComponentType
        {
            get
            {
                return EntityComponentType.ECT_ItemCollector;
            }
        }

        public static int idx;

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            Sensor = GetComponent<AreaSensor>();
        }

        public int GetCreatureIdx()
        {
            if(relativeCreatureIdx == 0)
            {
                // With three creature infos this yields 1, 2, 3, 1 and so on; the count must not
                // be zero.
                return idx++%SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count + 1;
            }
            else
            {
                return relativeCreatureIdx;
            }
        }
    }
}
