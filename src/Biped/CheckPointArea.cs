/*
 * Checkpoint area that describes where creatures land when moved to it: per-gender offsets for the
 * two players, paired NPC and offset lists, a vehicle offset and entity respawn lists. Teleport
 * reads triggerCreatureCount, the offsets, npcList and the player and NPC access lists from it.
 * Awake logs an error when subLv is 0, strips null NPC entries and empties the three access lists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    [BipedGizmo(typeof(CheckPointArea),
                1f, 0f, 1f, "CheckError")]
    public class CheckPointArea : Area
    {
        [Header("Basic")]
        public int                     subLv;
        public int                     triggerCreatureCount = 2;
        public CheckPointType          pointType;
        public CheckPointAreaTriggerMode triggerMode = CheckPointAreaTriggerMode.ALL;

        [Header("Player")]
        [BitMask(typeof(CheckPointAreaAccessMode))]
        public CheckPointAreaAccessMode accessMode = CheckPointAreaAccessMode.PLAYER_BOY | CheckPointAreaAccessMode.PLAYER_GIRL;
        /// <summary>
        /// Offsets are added to this area's position in world axes: by default the boy lands at
        /// (-0.5,0,0) from it and the girl at (0.5,0,0).
        /// </summary>
        public Vector3                  boyOffset  = -Vector3.right * 0.5f;
        public Vector3                  girlOffset = Vector3.right * 0.5f;

        [Header("NPC")]
        public List<Creature> npcList       = new List<Creature>();
        /// <summary>
        /// Teleport pairs these offsets with NPCs by their index in the source area's access list,
        /// not by their index in npcList.
        /// </summary>
        public List<Vector3>  npcOffsetList = new List<Vector3>();

        [Header("Vehicle")]
        public Vector3 vehicleOffset = Vector3.zero;

        [Header("Debug")]
        public int     nCkpAreaIndex;
        public float   vehicleDirection;

        [Header("Entity")]
        public List<EntityRespawn> entityRespawnList = new List<EntityRespawn>();
        public List<Transform> entityTransformList = new List<Transform>();

        [ReadOnly] public List<Creature> accessPlayerList  = new List<Creature>();
        [ReadOnly] public List<Creature> accessNPCList     = new List<Creature>();
        [ReadOnly] public List<Vehicle>  accessVehicleList = new List<Vehicle>();


        public void Awake()
        {
            if (subLv == 0)
                Logger.LogError("check point area must has subLv config > 0",
                                gameObject);
            // Iterating backwards keeps the remaining indices valid while removing entries.
            for (int i = npcList.Count - 1; i >= 0; i--)
            {
                if (npcList[i] == null)
                {
                    npcList.RemoveAt(i);
                }
            }

            accessPlayerList.Clear();
            accessNPCList.Clear();
            accessVehicleList.Clear();
        }

        public override AreaType areaType { get { return AreaType.CHECKPOINT; } }

        public override void Tick(int tickID) { }
    }
}
