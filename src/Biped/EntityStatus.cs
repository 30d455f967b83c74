/*
 * Holds an entity's life state, respawn step and play status, and drives the transitions between
 * them. Die moves the entity to DEAD and the Delay step. Hatch moves a dead entity to Prepare, and
 * Respawn returns it to NORMAL and the Idle step. Each transition records the tick, calls the
 * matching EntityRespawn hook, can hide or show a transform, fires events and saves or restores
 * the attach materials. Network state is packed as three ints. Incoming state is replayed through
 * Die, Respawn and Hatch rather than written into the fields, so remote changes trigger the same
 * side effects as local ones.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Biped
{
    [StatusComponent(EntityComponentType.ECT_EntityStatus, StatusType.EntityStatus)]
    public class EntityStatus : EntityLogicComponent, INetComponent
    {
        [BitMask(typeof(DeadTriggerType))]
        public DeadTriggerType deadTrigger = DeadTriggerType.EnterDeadArea;

        [System.NonSerialized] public int attachDisableDeadFrame = 60;

        /// <summary>
        /// Takes effect only when hideTransform is set. Die deactivates that transform's GameObject
        /// and Respawn reactivates it.
        /// </summary>
        [Header("Activate")] public bool deactiveOnDead = false;

        public Transform hideTransform;

        [Header("Dead")] public bool ignoreDeadAreaTag = false;

        [Header("Respawn")]
        public bool autoRespawnTag = true;

        public int respawnPrepareFrame = 60;

        public int respawnDelayFrame = 60;


        [Header("Event")] public UnityEvent onDieEvent = new UnityEvent();

        public UnityEvent onRespawnEvent = new UnityEvent();

        #region Respawn

        /// <summary>
        /// Backs the liveType property, starting at NORMAL.
        /// </summary>
        public HistoryProperty<EntityLiveType> liveTypeHistoryProperty =
            new HistoryProperty<EntityLiveType>(3, EntityLiveType.NORMAL);

        /// <summary>
        /// Holds the tick at which each live type last became active, indexed by the enum's int
        /// value. The array has two slots, so NORMAL and DEAD must cast to 0 and 1.
        /// </summary>
        [System.NonSerialized] public int[] liveTypeActiveTicks = new int[2];

        [System.NonSerialized] public int[] liveTypeInactiveTicks = new int[2];

        /// <summary>
        /// Respawn info
        /// </summary>
        public HistoryProperty<RespawnStep> respawnStepHistoryProperty =
            new HistoryProperty<RespawnStep>(3, RespawnStep.Idle);

        /// <summary>
        /// Holds the tick at which each respawn step became active, indexed by (int)RespawnStep.
        /// The three slots cover Delay, Prepare and Idle, so their int values must fall in 0 to 2.
        /// </summary>
        [System.NonSerialized] public int[] respawnStepActiveTicks = new int[3];

        [System.NonSerialized] public int[] respawnStepInactiveTicks = new int[3];

        #endregion

        #region Play State

        public HistoryProperty<CreaturePlayStatus> playStatusHistoryProperty =
            new HistoryProperty<CreaturePlayStatus>(3, CreaturePlayStatus.NORMAL);

        #endregion

        public void SetAutoRespawn(bool flag)
        {
            autoRespawnTag = flag;
        }

        #region Reproduce Event code

        /// <summary>
        /// Set in Init and may be null. Die checks for it before starting the Delay step.
        /// </summary>
        [System.NonSerialized] public EntityRespawn entityRespawn;

        [System.NonSerialized] public AreaSensor areaSensor;

        public EntityLiveType liveType
        {
            get => this.liveTypeHistoryProperty.Value;
            set => this.liveTypeHistoryProperty.Value = value;
        }

        public RespawnStep respawnStep
        {
            get => this.respawnStepHistoryProperty.Value;
            set => this.respawnStepHistoryProperty.Value = value;
        }

        public CreaturePlayStatus playStatus
        {
            get => this.playStatusHistoryProperty.Value;
            set => this.playStatusHistoryProperty.Value = value;
        }

        public override EntityComponentType ComponentType => EntityComponentType.ECT_EntityStatus;

        [System.NonSerialized] private CreatureAttachMaterial[] attachList;

        [System.NonSerialized] private CreatureAttachMaterialType[] def_attachType;

        public void Awake()
        {
            // The attach components are gathered once here, so attach materials added later are
            // not saved or restored.
            attachList = this.GetComponentsInChildren<CreatureAttachMaterial>();
            // With no attach components the saved-type array stays null, and the loops in
            // DisableAttach and EnableAttach run zero times.
            if (attachList.Length != 0)
                def_attachType = new CreatureAttachMaterialType[attachList.Length];
        }

        public override void Init(EntityID entityID, int tickID)
        {
            base.Init(entityID, tickID);
            // Only an EntityRespawn or a subclass of it is found. CreatureRespawn and LeashRespawn
            // derive from Respawn instead, so they are not picked up here.
            entityRespawn = GetComponent<EntityRespawn>();
            areaSensor = GetComponentInChildren<AreaSensor>();
        }

        public INetState CaptureState(SnapShot frameSnap)
        {
            // The state object is allocated from the frame snapshot, and each enum is stored as
            // its int value.
            var state = frameSnap.AllocStatus(StatusType.EntityStatus) as EntityStatusNetState;
            state.liveTypeInt = (int) liveType;
            state.respawnStepInt = (int) respawnStep;
            state.playStatusInt = (int) playStatus;
            return state;
        }

        /// <summary>
        /// Transitions are replayed in a fixed order: live type first, then step, then play status.
        /// For example, a local NORMAL/Idle entity that receives DEAD/Prepare runs Die, which sets
        /// Delay and calls OnDelay, and then Hatch, which sets Prepare and calls OnPrepare. A
        /// target step of Delay or Idle is reached only through Die or Respawn.
        /// </summary>
        public override void RecvState(INetState targetNetState, int targetRemoteTick)
        {
            EntityStatusNetState st = targetNetState as EntityStatusNetState;
            EntityLiveType tar_live = (EntityLiveType) st.liveTypeInt;
            if (this.liveType != tar_live)
            {
                if (tar_live == EntityLiveType.NORMAL)
                {
                    this.Respawn();
                }
                else if (tar_live == EntityLiveType.DEAD)
                {
                    Die();
                }
            }

            RespawnStep tar_spp = (RespawnStep) st.respawnStepInt;
            if (tar_spp != this.respawnStep)
            {
                if (tar_spp == RespawnStep.Prepare)
                {
                    Hatch();
                }
            }

            CreaturePlayStatus tar_ps = (CreaturePlayStatus) st.playStatusInt;
            if (tar_ps != this.playStatus)
            {
                // Play status has no transition logic and is copied directly.
                this.playStatus = tar_ps;
            }
        }

        /// <summary>
        /// Follows the same replay steps as RecvState, so the same incoming state produces the same
        /// hooks and events by either path.
        /// </summary>
        public void ApplyState(INetState targetNetState, int targetRemoteTick)
        {
            EntityStatusNetState st = targetNetState as EntityStatusNetState;
            EntityLiveType tar_live = (EntityLiveType) st.liveTypeInt;
            if (this.liveType != tar_live)
            {
                if (tar_live == EntityLiveType.NORMAL)
                {
                    this.Respawn();
                }
                else if (tar_live == EntityLiveType.DEAD)
                {
                    Die();
                }
            }

            RespawnStep tar_spp = (RespawnStep) st.respawnStepInt;
            if (tar_spp != this.respawnStep)
            {
                if (tar_spp == RespawnStep.Prepare)
                {
                    Hatch();
                }
            }

            CreaturePlayStatus tar_ps = (CreaturePlayStatus) st.playStatusInt;
            if (tar_ps != this.playStatus)
            {
                this.playStatus = tar_ps;
            }
        }

        /// <summary>
        /// Each attach type is saved before it is cleared so EnableAttach can restore it. Die
        /// returns early while already dead, so the saved types are never overwritten with the
        /// cleared ones.
        /// </summary>
        protected void DisableAttach()
        {
            for (int i = 0; i < attachList.Length; ++i)
            {
                def_attachType[i] = attachList[i].type;
                attachList[i].ChangeTypeNone();
            }
        }

        /// <summary>
        /// Reached only through Respawn, which returns early unless the entity is dead. As a result
        /// it always follows a DisableAttach that filled the saved types.
        /// </summary>
        protected void EnableAttach()
        {
            for (int i = 0; i < attachList.Length; ++i)
            {
                attachList[i].type = def_attachType[i];
            }
        }

        public virtual bool CanDie()
        {
            return this.liveType == EntityLiveType.NORMAL;
        }

        /// <summary>
        /// A repeat call while already DEAD returns at once, so hooks, events and attach saving run
        /// only once per death.
        /// </summary>
        public virtual void Die()
        {
            if (liveType == EntityLiveType.DEAD)
                return;
            // The tick bookkeeping is done before liveType changes.
            this.liveTypeInactiveTicks[(int) EntityLiveType.NORMAL] = TimeCounter.TickID;
            this.liveTypeActiveTicks[(int) EntityLiveType.DEAD] = TimeCounter.TickID;
            this.liveType = EntityLiveType.DEAD;
            // The Delay step is skipped when there is no EntityRespawn component or the entity is
            // already in Delay.
            if (this.respawnStep != RespawnStep.Delay && this.entityRespawn)
            {
                this.respawnStepInactiveTicks[(int) this.respawnStep] = TimeCounter.TickID;
                this.respawnStepActiveTicks[(int) RespawnStep.Delay] = TimeCounter.TickID;
                this.respawnStep = RespawnStep.Delay;
                entityRespawn.OnDelay();
            }

            if (this.deactiveOnDead && this.hideTransform)
            {
                this.hideTransform.gameObject.SetActive(false);
            }

            // The die event fires after the transform is hidden and before the attach materials
            // are cleared.
            this.onDieEvent.Invoke();

            DisableAttach();
        }

        /// <summary>
        /// Does nothing while the entity is alive. A second call while in Prepare does not call
        /// OnPrepare again.
        /// </summary>
        public virtual void Hatch()
        {
            if (this.liveType == EntityLiveType.NORMAL)
            {
                return;
            }

            if (this.respawnStep != RespawnStep.Prepare)
            {
                this.respawnStepInactiveTicks[(int) this.respawnStep] = TimeCounter.TickID;
                this.respawnStepActiveTicks[(int) RespawnStep.Prepare] = TimeCounter.TickID;
                this.respawnStep = RespawnStep.Prepare;
                entityRespawn.OnPrepare();
            }
            //! NOT EVENT INVOKE
        }

        /// <summary>
        /// The order is: live state, step and the OnIdle hook first, then the respawn event, then
        /// showing the transform, then restoring the attach materials.
        /// </summary>
        public virtual void Respawn()
        {
            if (this.liveType == EntityLiveType.NORMAL)
            {
                return;
            }

            this.liveTypeInactiveTicks[(int) EntityLiveType.DEAD] = TimeCounter.TickID;
            this.liveTypeActiveTicks[(int) EntityLiveType.NORMAL] = TimeCounter.TickID;
            this.liveType = EntityLiveType.NORMAL;
            // The step is reset to Idle and OnIdle runs only if the entity is not already in Idle.
            if (this.respawnStep != RespawnStep.Idle)
            {
                this.respawnStepInactiveTicks[(int) this.respawnStep] = TimeCounter.TickID;
                this.respawnStepActiveTicks[(int) RespawnStep.Idle] = TimeCounter.TickID;
                this.respawnStep = RespawnStep.Idle;
                entityRespawn.OnIdle();
            }

            this.onRespawnEvent.Invoke();

            if (this.deactiveOnDead && this.hideTransform)
            {
                this.hideTransform.gameObject.SetActive(true);
            }

            EnableAttach();
        }

        #endregion

        #region EntityStatus Interface

        public bool isDead
        {
            get => this.liveType == EntityLiveType.DEAD;
        }

        public bool isAlive
        {
            get => this.liveType == EntityLiveType.NORMAL;
        }

        #endregion
    }
}
