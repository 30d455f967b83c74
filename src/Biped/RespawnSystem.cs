/*
 * Keeps a static list of respawn tasks that is cleared on each level init. TaskFixedUpdate asks
 * every task to try respawning and removes each one that no longer reports Wait. EntityRespawnTask
 * always reports Wait, so it stays in the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class RespawnSystem : EntityLogicSystem
    {
        public override EntitySystemType GetEntitySystemType()
        {
            return EntitySystemType.EST_RespawnSystem;
        }

        public override void LevelInit(Level level)
        {
            base.LevelInit(level);
            taskList.Clear();
        }

        public override void Tick(int tickID)
        {
        }

        private void TaskFixedUpdate(int tickID)
        {
            for (int i = 0; i < taskList.Count; ++i)
            {
                var status = taskList[i].TryRespawn(tickID);
                if (status != RespawnStatus.Wait)
                {
                    // Indices are collected in ascending order and removed afterwards, so removing
                    // an item does not shift the list during the scan.
                    clearStack.Push(i);
                }
            }

            // Popping yields the largest index first, which keeps the smaller indices valid. For
            // example, indices 1 and 3 are removed as 3 and then 1.
            while (clearStack.Count > 0)
            {
                taskList.RemoveAt(clearStack.Pop());
            }
        }

        /// <summary>
        /// This list is static, so it is shared by every system instance and lasts until LevelInit
        /// clears it.
        /// </summary>
        public static List<IRespawnTask> taskList = new List<IRespawnTask>();

        public System.Collections.Generic.Stack<int> clearStack = new Stack<int>();
    }

    public class EntityRespawnTask : IRespawnTask
    {
        private EntityID id;

        public EntityRespawnTask(EntityID id_)
        {
            id = id_;
        }

        public RespawnStatus TryRespawn(int tickID)
        {
            return RespawnStatus.Wait;
        }
    }
}
