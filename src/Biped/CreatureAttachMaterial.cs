/*
 * Tracks which creature limbs are attached to this object and keeps that list in step across the
 * network. On the authority, Tick only reads limbList: it copies the count into limbCount and
 * records the tick of each change. CaptureState then packs the limbs as two parallel lists of
 * entity ids and limb indices. On other instances, RecvState or ApplyState rebuild limbList from
 * such a state and drop entries whose creature or limb index cannot be resolved. prevLimbList
 * holds limbList as it stood after the previous server tick or before the last rebuild.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    /// <summary>
    /// Creature吸附材料, 提供角色吸附材料的功能
    /// </summary>
    [DisallowMultipleComponent]
    [StatusComponent(EntityComponentType.ECT_CreatureAttachMaterial, StatusType.CreatureAttachMaterial)]
    public class CreatureAttachMaterial : EntityLogicComponent, INetComponent
    {
        /// <summary>
        /// 吸附材料类型
        /// </summary>
        [Header("Basic")]
        [BitMask(typeof(CreatureAttachMaterialType))]
        public CreatureAttachMaterialType type = CreatureAttachMaterialType.REACH;

        /// <summary>
        /// 可以吸附的最大数目
        /// </summary>
        public int capacity = 2;

        /// <summary>
        /// 可以吸附的距离
        /// </summary>
        public float distance = 0.1f;

        /// <summary>
        /// 吸附后可以被挣脱的标记
        /// </summary>
        [Header("Detach")]
        public bool detachableTag = true;

        [Header("Support")]
        public bool grabAbilityGrantTag = true;

        [Header("Reach")]
        public bool grabAbilityRequireTag = true;

        public List<CreatureAttachAim> aimList = new List<CreatureAttachAim>();
        [NonSerialized] public List<CreatureLimb> limbList = new List<CreatureLimb>();
        [NonSerialized] public List<CreatureLimb> prevLimbList = new List<CreatureLimb>();

        /// <summary>
        /// Backing store for limbCount; the server tick compares it against limbList.Count to
        /// detect a change.
        /// </summary>
        [NonSerialized] public HistoryProperty<int> limbCountHistoryProperty = new HistoryProperty<int>(3, 0);

        /// <summary>
        /// Filled in Awake with the ForceZone components on this object and its active children.
        /// </summary>
        [NonSerialized] public List<ForceZone> zoneList;

        /// <summary>
        /// Local tick at which limbCount last changed; on clients it is rebased from the remote
        /// tick when a state is received.
        /// </summary>
        [NonSerialized] public int limbCountUpdateTick;
        /// <summary>
        /// Tick at which the limb count last fell to zero, read by IsRecentAttached; zero means
        /// that has not happened yet.
        /// </summary>
        [NonSerialized] public int limbLastAttachTick;
        public bool doubleAttachTag;
        public int detachReleaseFrame;

        public override EntityComponentType ComponentType
        {
            get
            {
                return EntityComponentType.ECT_CreatureAttachMaterial;
            }
        }

        public int limbCount
        {
            get
            {
                return limbCountHistoryProperty.Value;
            }
            set
            {
                limbCountHistoryProperty.Value = value;
            }
        }

        public void Awake()
        {
            this.zoneList = new List<ForceZone>(GetComponentsInChildren<ForceZone>());
        }

        /// <summary>
        /// Only the instance with game authority recounts limbs; the others take limbCount and
        /// limbList from received states.
        /// </summary>
        public override void Tick(int tickID)
        {
            if (this.gameAuthority)
            {
                ServerTick();
            }
        }

        private void ServerTick()
        {
            CountFixedUpdate();
        }

        /// <summary>
        /// limbCount is rewritten only when it differs from limbList.Count, so limbCountUpdateTick
        /// keeps the tick of the last real change. Example: if the count drops from 1 to 0 at tick
        /// 200, both limbCountUpdateTick and limbLastAttachTick become 200.
        /// </summary>
        private void CountFixedUpdate()
        {
            if (limbCount != limbList.Count)
            {
                limbCount = limbList.Count;
                limbCountUpdateTick = TimeCounter.TickID;
                if (limbCount == 0)
                {
                    limbLastAttachTick = TimeCounter.TickID;
                }
            }
            // The snapshot is taken after the count update, so during the next tick prevLimbList
            // shows the limbs as they were at the end of this one.
            prevLimbList.Clear();
            prevLimbList.AddRange(limbList);
        }

        public void ChangeTypeSupport()
        {
            this.type = CreatureAttachMaterialType.SUPPORT;
        }

        public void ChangeTypeReach()
        {
            this.type = CreatureAttachMaterialType.REACH;
        }

        public void ChangeTypeNone()
        {
            this.type = CreatureAttachMaterialType.NONE;
        }

        /// <summary>
        /// Reads limbList directly, while IsRecentAttached uses the stored limbCount.
        /// </summary>
        public bool Attached()
        {
            return limbList.Count > 0;
        }

        /// <summary>
        /// True while any limb is counted, or for fewer than span ticks after the count last fell
        /// to zero. Example: last zero at tick 100 with span 30 gives 120 - 30 = 90 &lt; 100 at
        /// tick 120, so true, and 100 at tick 130, so false. TickID must exceed span and
        /// limbLastAttachTick must be positive.
        /// </summary>
        public bool IsRecentAttached(int span)
        {
            return limbCount > 0 || (limbLastAttachTick > 0 && TimeCounter.TickID > span && TimeCounter.TickID - span < limbLastAttachTick);
        }

        #region MULTI
        /// <summary>
        /// Writes the type, the change tick, the live limbList count and one entity id and limb
        /// index per limb into a state allocated from the snapshot; the lists are cleared first
        /// because the state object may be reused.
        /// </summary>
        public INetState CaptureState(SnapShot frameSnap)
        {
            CreatureAttachMaterialNetState creatureAttachMaterialNetState = frameSnap.AllocStatus(StatusType.CreatureAttachMaterial) as CreatureAttachMaterialNetState;
            creatureAttachMaterialNetState.type = this.type;
            creatureAttachMaterialNetState.limbCountUpdateTick = this.limbCountUpdateTick;
            creatureAttachMaterialNetState.limbCount = this.limbList.Count;
            creatureAttachMaterialNetState.creatureEntityIDList.Clear();
            creatureAttachMaterialNetState.creatureLimbIndexList.Clear();
            for (int index = 0; index < this.limbList.Count; index++)
            {
                creatureAttachMaterialNetState.creatureEntityIDList.Add(this.limbList[index].creature.entityID.id);
                creatureAttachMaterialNetState.creatureLimbIndexList.Add(this.limbList[index].limbIndex);
            }
            return creatureAttachMaterialNetState;
        }

        /// <summary>
        /// Rebuilds limbList only when the received count differs from the local one; with equal
        /// counts only the type is taken over. The count is first set from the state and then
        /// replaced by the number of limbs that actually resolved, so a missing creature or an
        /// out-of-range index lowers it.
        /// </summary>
        public override void RecvState(INetState targetNetState, int targetRemoteTick)
        {
            CreatureAttachMaterialNetState creatureAttachMaterialNetState = targetNetState as CreatureAttachMaterialNetState;
            this.type = creatureAttachMaterialNetState.type;
            if (this.limbCount != creatureAttachMaterialNetState.limbCount)
            {
                this.limbCount = creatureAttachMaterialNetState.limbCount;
                this.prevLimbList.Clear();
                this.prevLimbList.AddRange(this.limbList);
                this.limbList.Clear();
                // Clamps the loop to both list lengths.
                int stateLimbCount = GetStateLimbCount(creatureAttachMaterialNetState);
                for (int index = 0; index < stateLimbCount; index++)
                {
                    EntityID entityID = new EntityID();
                    entityID.id = creatureAttachMaterialNetState.creatureEntityIDList[index];
                    Creature creature = ECS.Current.GetEntityComponent(entityID, EntityComponentType.ECT_Creature) as Creature;
                    int limbIndex = creatureAttachMaterialNetState.creatureLimbIndexList[index];
                    if (creature && IsValidLimbIndex(creature.limbs, limbIndex))
                    {
                        this.limbList.Add(creature.limbs[limbIndex]);
                    }
                }
                this.limbCount = this.limbList.Count;
                // Keeps the change's age in ticks and rebases it onto the local clock. Example:
                // remote tick 500 with the change at 490 and local LastTick 300 gives 290.
                this.limbCountUpdateTick = TimeCounter.LastTick - (targetRemoteTick - creatureAttachMaterialNetState.limbCountUpdateTick);
                // Only a drop from some limbs to none sets limbLastAttachTick for
                // IsRecentAttached.
                if (this.prevLimbList.Count > 0 && this.limbCount == 0)
                {
                    this.limbLastAttachTick = this.limbCountUpdateTick;
                }
            }
        }

        /// <summary>
        /// Performs the same rebuild as RecvState, step for step, with the same rebasing of the
        /// change tick.
        /// </summary>
        public void ApplyState(INetState targetNetState, int targetRemoteTick)
        {
            CreatureAttachMaterialNetState creatureAttachMaterialNetState = targetNetState as CreatureAttachMaterialNetState;
            this.type = creatureAttachMaterialNetState.type;
            if (this.limbCount != creatureAttachMaterialNetState.limbCount)
            {
                this.limbCount = creatureAttachMaterialNetState.limbCount;
                this.prevLimbList.Clear();
                this.prevLimbList.AddRange(this.limbList);
                this.limbList.Clear();
                int stateLimbCount = GetStateLimbCount(creatureAttachMaterialNetState);
                for (int index = 0; index < stateLimbCount; index++)
                {
                    EntityID entityID = new EntityID();
                    entityID.id = creatureAttachMaterialNetState.creatureEntityIDList[index];
                    Creature creature = ECS.Current.GetEntityComponent(entityID, EntityComponentType.ECT_Creature) as Creature;
                    int limbIndex = creatureAttachMaterialNetState.creatureLimbIndexList[index];
                    if (creature && IsValidLimbIndex(creature.limbs, limbIndex))
                    {
                        this.limbList.Add(creature.limbs[limbIndex]);
                    }
                }
                this.limbCount = this.limbList.Count;
                this.limbCountUpdateTick = TimeCounter.LastTick - (targetRemoteTick - creatureAttachMaterialNetState.limbCountUpdateTick);
                if (this.prevLimbList.Count > 0 && this.limbCount == 0)
                {
                    this.limbLastAttachTick = this.limbCountUpdateTick;
                }
            }
        }

        /// <summary>
        /// Limits the usable entries to limbCount clamped to 0 and the shorter list's length.
        /// Example: limbCount 3 with lists of 2 and 3 entries gives 2; a negative count gives 0.
        /// </summary>
        private static int GetStateLimbCount(CreatureAttachMaterialNetState netState)
        {
            int listCount = Mathf.Min(netState.creatureEntityIDList.Count, netState.creatureLimbIndexList.Count);
            return Mathf.Clamp(netState.limbCount, 0, listCount);
        }

        /// <summary>
        /// A null list or an out-of-range index returns false before creature.limbs is indexed.
        /// </summary>
        private static bool IsValidLimbIndex<T>(IList<T> limbs, int limbIndex)
        {
            return limbs != null && limbIndex >= 0 && limbIndex < limbs.Count;
        }
        #endregion
    }
}
