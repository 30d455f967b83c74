using System.Collections.Generic;
using UnityEngine;
using System;

namespace Biped
{
    [StatusComponent(EntityComponentType.ECT_Creature, StatusType.Creature)]
    public class Creature : EntityLogicComponent, AOIComponent, INetComponent
    {
        [NonSerialized][Header("Reference")] public CreatureInput input;
        [NonSerialized] public InputVibration vibration;
        [NonSerialized] public CreatureRagdoll ragdoll;
        [NonSerialized] public CreatureSkeleton skeleton;
        public Ragdoll localRagdoll { get { return ragdoll.localRagdoll; } }
        [NonSerialized] public CreatureStatus creatureStatus;
        [NonSerialized] public CreatureRespawn respawn;
        public CreatureCore core;
        public CreatureLimb leftLimb;
        public CreatureLimb rightLimb;


        public const int COUNT_LIMB = 2;
        public const int INDEX_LIMB_L = 0;
        public const int INDEX_LIMB_R = 1;
        public CreatureLimb[] limbs;                                //current limbs
        public const int COUNT_ID = 5;
        public const int ID_CORE = 0;
        public const int ID_LEG_L = 1;
        public const int ID_FOOT_L = 2;
        public const int ID_LEG_R = 3;
        public const int ID_FOOT_R = 4;
        public static int[] ID_LEGS = { ID_LEG_L, ID_LEG_R };
        public static int[] ID_FEET = { ID_FOOT_L, ID_FOOT_R };

        public const int ID_GROUP_BODY = 0;
        public const int ID_GROUP_LIMB_L = 1;
        public const int ID_GROUP_LIMB_R = 2;
        public static string[] NAME_GROUP_ALL = { NAME_CORE, NAME_LEG_L, NAME_FOOT_L, NAME_LEG_R, NAME_FOOT_R };
        public static string[] NAME_GROUP_LIMB_L = { NAME_LEG_L, NAME_FOOT_L };
        public static string[] NAME_GROUP_LIMB_R = { NAME_LEG_R, NAME_FOOT_R };

        public const int COUNT_INDEX_TAG = 3;
        public const int INDEX_TAG_PLAYER_BOY = 0;
        public const int INDEX_TAG_PLAYER_GIRL = 1;
        public const int INDEX_TAG_NPC = 2;
        public const int INDEX_TAG_NULL = -1;
        public static int[] INDEX_TAG = { INDEX_TAG_PLAYER_BOY, INDEX_TAG_PLAYER_GIRL, INDEX_TAG_NPC };
        public static string[] TAGS = { TAG_PLAYER_BOY, TAG_PLAYER_GIRL, TAG_NPC };

        public const string NAME_RAGDOLL = "Ragdoll";
        public const string NAME_CORE = "CoreBody";
        public const string NAME_LEG_L = "LeftLeg";
        public const string NAME_FOOT_L = "LeftFoot";
        public const string NAME_LEG_R = "RightLeg";
        public const string NAME_FOOT_R = "RightFoot";
        public const string NAME_TRIGGER_GRAVITY = "GravityTrigger";
        public const string NAME_TRIGGER_ATTACH = "AttachTrigger";

        public const float SIZE_FOOT_LENGTH = 0.15f;
        public const float SIZE_FOOT_WIDTH = 0.15f;
        public const float SIZE_FOOT_HEIGHT = 0.15f;
        public const float SIZE_LEG_LENGTH = 0.125f;
        public const float SIZE_LEG_WIDTH = 0.125f;
        public const float SIZE_LEG_HEIGHT = 0.3f;
        public const float SIZE_CORE_LENGTH = 0.35f;
        public const float SIZE_CORE_WIDTH = 0.3f;
        public const float SIZE_CORE_HEIGHT = 0.3f;

        [NonSerialized]
        public CreatureGoodMotion motion;
        [NonSerialized]
        public CreatureGoodAttach attach;
        [NonSerialized]
        public ForceController gravityForceController;
        [NonSerialized] public CreatureSensor sensor;
        [NonSerialized] public CreatureLandRaycast landRaycast;
        [NonSerialized] public CreatureParticle particleSys;
        [NonSerialized] public CreatureHit hit;
        [NonSerialized] public CreatureAttachMaterial attachMaterial;
        [NonSerialized] public ForceZone attachForceZone;
        [NonSerialized]
        public CreatureAvatar avatar_;
        [NonSerialized] private List<CreatureComponent> curCreatureComponents = new List<CreatureComponent>(36);
        [NonSerialized] public List<CollectData> listItem = new List<CollectData>();
        [NonSerialized] public CreatureLogic creatureLogic;
        [NonSerialized] public CreatureComponent[] creatureComponents;

        [Header("Runtime")]
        public uint creatureIdx;
        public PlayerType playerType;
        public PlayerGender playerGender;
        [NonSerialized] private Vector3 gravityDir = Vector3.down;
        [NonSerialized] public BaseCamera attachedCamera; //attached camera
        //reborn
        private ParticleSystem quickMoveFx;
        private ParticleSystem deadFx;
        public GameObject rebornFX;
        public GameObject onDeadFX;
        //sound
        public string quickMoveSoundEv;

        public const string TAG_PLAYER_BOY = "Player/Boy";
        public const string TAG_PLAYER_GIRL = "Player/Girl";
        public const string TAG_NPC = "NPC";
        //触发器隔离检测
        private bool isIgnoreCkpoint;
        [NonSerialized]
        private bool isLocalPlayer_;

        public int teamID;
        [NonSerialized] public int FlagId;
        [NonSerialized] public CreatureRuntimeState runtimeState;
        [NonSerialized] public CreatureVelocityController velocityController;
        [NonSerialized] public CreatureUI creatureUI;

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            creatureIdx = id.id;
            if (this.CompareTag(TAG_PLAYER_BOY))
                playerGender = PlayerGender.PG_Boy;

            if (this.CompareTag(TAG_PLAYER_GIRL))
                playerGender = PlayerGender.PG_Girl;
            Entity e = ECS.Current.GetEntity(id);
            input = ECS.Current.GetOrCreateEntityComponent(e, EntityComponentType.ECT_CreatureInput) as CreatureInput;
            vibration = GetComponent<InputVibration>();
            ragdoll = ECS.Current.GetOrCreateEntityComponent(e, EntityComponentType.ECT_CreatureRagdoll) as CreatureRagdoll;
            skeleton = ECS.Current.GetOrCreateEntityComponent(e, EntityComponentType.ECT_CreatureSkeleton) as CreatureSkeleton;
            core = new CreatureCore(this);
            runtimeState = new CreatureRuntimeState();
            leftLimb = new CreatureLimb(this, INDEX_LIMB_L);
            rightLimb = new CreatureLimb(this, INDEX_LIMB_R);
            limbs = new CreatureLimb[] { leftLimb, rightLimb };
            creatureStatus = ECS.Current.GetOrCreateEntityComponent(e, EntityComponentType.ECT_EntityStatus) as CreatureStatus;
            respawn = ECS.Current.GetOrCreateEntityComponent(e, EntityComponentType.ECT_EntityRespawn) as CreatureRespawn;
            gravityForceController = this.GetComponent<ForceController>();
            motion = GetComponent<CreatureGoodMotion>();
            attach = GetComponent<CreatureGoodAttach>();
            avatar_ = this.GetComponent<CreatureAvatar>();
            creatureUI = GetComponent<CreatureUI>();
            landRaycast = GetComponent<CreatureLandRaycast>();
            sensor = GetComponent<CreatureSensor>();
            if (!particleSys)
            {
                particleSys = this.gameObject.AddComponent<CreatureParticle>();
            }
            hit = GetComponent<CreatureHit>();
            attachMaterial = ragdoll.GetPart(ID_CORE).transform.GetComponent<CreatureAttachMaterial>();
            attachForceZone = (ragdoll.GetPart(ID_CORE).transform.GetComponentInChildren<ForceZone>());
            // The attach force zone must not collide with either limb's attach trigger, or the
            // creature would pull on itself.
            if (attachForceZone)
            {
                if (leftLimb.attachTriggerCollector != null)
                {
                    Physics.IgnoreCollision(attachForceZone.GetComponent<Collider>(), leftLimb.attachTriggerCollector.GetComponent<Collider>());
                }
                if(rightLimb.attachTriggerCollector!=null)
                {
                    Physics.IgnoreCollision(attachForceZone.GetComponent<Collider>(), rightLimb.attachTriggerCollector.GetComponent<Collider>());
                }
            }
            //creature Components
            var components = GetComponentsInChildren<CreatureComponent>();
            // Components are stored by their ComponentType value, so each type has one slot; if
            // two children share a type, the later one found overwrites the earlier.
            int count = (int)CreatureComponentType.MAX;
            creatureComponents = new CreatureComponent[count];
            foreach (var i in components)
            {
                creatureComponents[(int)i.ComponentType] = i;
            }
            // Walking the array rather than the found list gives init and tick order by component
            // type, not by hierarchy order, and skips empty slots.
            foreach (var i in creatureComponents)
            {
                if (i == null)
                    continue;
                i.Init(entityID, tickID);
                curCreatureComponents.Add(i);
            }
            creatureLogic = ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_CreatureLogic) as CreatureLogic;
            if (playerType == PlayerType.PT_Player)
            {
                creatureLogic.initializePlayerCount++;
            }
            else if (playerType == PlayerType.PT_NPC)
            {
                creatureLogic.initializeNPCCount++;
            }
            // The reborn effect is preferred; the resource prefab is loaded only when no effect
            // was found.
            if (quickMoveFx == null && rebornFX)
            {
                GameObject effect = GameObject.Instantiate(rebornFX, this.gameObject.transform);
                quickMoveFx = effect.GetComponentInChildren<ParticleSystem>();
            }
            if (quickMoveFx == null)
            {
                GameObject quickMoveEffect = GameObject.Instantiate(Resources.Load("Prefab/FX/spon_point02"), this.gameObject.transform) as GameObject;
                this.quickMoveFx = quickMoveEffect.GetComponent<ParticleSystem>();
            }
            // Effects are spawned stopped so nothing plays at spawn time.
            if (quickMoveFx)
            {
                quickMoveFx.Stop();
            }

            if (deadFx == null && onDeadFX)
            {
                GameObject effect = GameObject.Instantiate(onDeadFX, this.gameObject.transform);
                deadFx = effect.GetComponentInChildren<ParticleSystem>();
            }
            if (deadFx)
            {
                deadFx.Stop();
            }
            //gravity
            gravityDir = Physics.gravity.normalized;
            // On a networked game only the NetPlayerComponent decides; in a local game every
            // player-type creature counts as local.
            isLocalPlayer_ = GetComponent<NetPlayerComponent>() && GetComponent<NetPlayerComponent>().isLocal;
            if (Game.isLocal)
            {
                if (this.playerType == PlayerType.PT_Player)
                {
                    isLocalPlayer_ = true;
                }
            }
            if (IsNPC)
            {
                var coreRb = core.coreRig.GetComponent<ConstantForce>();
                if (coreRb)
                {
                    var forceVect = coreRb.force;
                    // The vertical constant force is scaled by 60 × fixedDeltaTime, so at a 1/60 s
                    // step it is unchanged, and at a 1/30 s step it is doubled.
                    forceVect.y *= 60f * Time.fixedDeltaTime;
                    coreRb.force = forceVect;
                }
            }
        }

        public override EntityComponentType ComponentType { get { return EntityComponentType.ECT_Creature; } }

        public override void Tick(int tickID)
        {
            // The first creature ticked in a new frame resets the shared per-frame counters, so
            // each frame counts executions from zero.
            if (creatureLogic.executionTick != TimeCounter.TickID)
            {//current frame
                creatureLogic.executionTick = TimeCounter.TickID;
                creatureLogic.executionPlayerCount = 0;
                creatureLogic.executionNPCCount = 0;
            }
            for (int i = 0, count = curCreatureComponents.Count; i < count; i++)
            {
                curCreatureComponents[i].Tick(tickID);
            }
            if (playerType == PlayerType.PT_Player)
            {
                creatureLogic.executionPlayerCount++;
            }
            else if (playerType == PlayerType.PT_NPC)
            {
                creatureLogic.executionNPCCount++;
            }
        }

        public CreatureComponent GetCreatureComponent(CreatureComponentType type)
        {
            // Out-of-range types return null instead of throwing; in-range types may also be null
            // when no child has that component.
            if (type >= 0 && type < CreatureComponentType.MAX)
            {
                return creatureComponents[(int)type];
            }
            return null;
        }

        public override void UpdateAOIFlag(bool flag)
        {
            base.UpdateAOIFlag(flag);
            for (int i = 0; i < creatureComponents.Length; i++)
            {
                if (creatureComponents[i] == null)
                    continue;
                creatureComponents[i].UpdateAOIFlag(flag);
            }

            // The local ragdoll simulation follows the AOI flag, after every sub-component has
            // been told.
            if (flag)
            {
                localRagdoll.Resume();
            }
            else
            {
                localRagdoll.Pause();
            }
        }

        #region Callback
        public void OnReset()
        {
            for (int i = 0; i < creatureComponents.Length; i++)
            {
                if (creatureComponents[i] == null)
                    continue;
                creatureComponents[i].OnReset();
            }
            leftLimb.Reset();
            rightLimb.Reset();
        }

        public void OnDie()
        {
            {
                foreach (var i in creatureComponents)
                {
                    if (i == null)
                        continue;
                    i.OnDie();
                }
                if (deadFx)
                {
                    deadFx.transform.position = core.corePart.position;
                    deadFx.Play();
                }
            }
        }

        public void OnRespawn()
        {
            {
                foreach (var i in creatureComponents)
                {
                    if (i == null)
                        continue;
                    i.OnRespawn();
                }
            }
        }
        #endregion

        #region Tag expression
        public static int GetTagIndex(GameObject tagobject)
        {
            for (int i = 0; i < COUNT_INDEX_TAG; i++)
            {
                if (tagobject.CompareTag(TAGS[i]))
                {
                    return INDEX_TAG[i];
                }
            }
            return INDEX_TAG_NULL;
        }

        public static int GetTagIndex(Creature targetCreature)
        {
            if (!targetCreature)
            {
                return INDEX_TAG_NULL;
            }
            GameObject tagobject = targetCreature.core.coreRig.gameObject;
            return GetTagIndex(tagobject);
        }

        public bool IsNPC
        {
            get
            {
                return playerType == PlayerType.PT_NPC;
            }
        }

        public bool IsPlayer
        {
            get
            {
                return playerType == PlayerType.PT_Player;
            }
        }
        #endregion

        #region Vertical hori gap
        /// <summary>
        /// Returns 0 for an invalid id or a missing part, which cannot be told apart from a point
        /// at the same height.
        /// </summary>
        public float GetVerticalGap(int targetPartId, Vector3 targetPoint)
        {
            if (targetPartId < 0 || targetPartId >= COUNT_ID)
                return 0;
            RagdollPart targetPart = ragdoll.GetPart(targetPartId);
            if (targetPart == null)
                return 0;


            // A ForceController's direction wins over world gravity, so gaps follow custom gravity
            // zones.
            var gravity = gravityForceController != null ? gravityForceController.forceDirection : gravityDir;
            Vector3 delta = targetPoint - targetPart.rigidbody.position;
            // Signed distance along gravity: positive when the point lies below the part in
            // gravity terms. For example, a delta of (0,-2,0) with gravity down gives 2.
            return delta.magnitude * Vector3.Dot(delta.normalized, gravity.normalized);
        }
        public void SetAttachedCamera(BaseCamera camera)
        {
            attachedCamera = camera;
        }
        /// <summary>
        /// Always Return Positive
        /// </summary>
        public float GetUnsignedVerticalGap(int targetPartId, Vector3 targetPoint)
        {
            return Mathf.Abs(GetVerticalGap(targetPartId, targetPoint));
        }

        public Vector3 GetHorizontalGap(int targetPartId, Vector3 targetPoint)
        {
            if (targetPartId < 0 || targetPartId >= COUNT_ID)
                return Vector3.zero;
            RagdollPart targetPart = ragdoll.GetPart(targetPartId);
            if (targetPart == null)
                return Vector3.zero;

            var gravity = gravityForceController != null ? gravityForceController.forceDirection : gravityDir;
            // The offset is flattened onto the plane normal to gravity, leaving only the sideways
            // part.
            return Vector3.ProjectOnPlane(targetPoint - targetPart.position, gravity);
        }

        public Vector3 GetHorizontalDirection(int targetPartId, Vector3 targetPoint)
        {
            // A zero gap normalizes to the zero vector, not to NaN.
            return GetHorizontalGap(targetPartId, targetPoint).normalized;
        }

        public float GetHorizontalDistance(int targetPartId, Vector3 targetPoint)
        {
            return GetHorizontalGap(targetPartId, targetPoint).magnitude;
        }
        #endregion

        #region Ragdoll
        /// <summary>
        /// Both branches give radius 1; the limb checks only count moving limbs and do not change
        /// the result.
        /// </summary>
        public static void GetMotionBoundSphere(Creature creature, ref Transform centerTransfrom, ref float radius)
        {
            int limbCount = 0;
            if (creature.leftLimb.moveType.Value == CreatureLimbMoveType.MOVE)
            {
                Transform footTransform = creature.rightLimb.footPart.transform;
                limbCount++;
            }
            if (creature.rightLimb.moveType.Value == CreatureLimbMoveType.MOVE)
            {
                Transform footTransform = creature.leftLimb.footPart.transform;
                limbCount++;
            }
            CreatureAvatar avatar = creature.GetComponent<CreatureAvatar>();
            if (avatar)
            {
                centerTransfrom = avatar.GetPart(ID_CORE);
                radius = 1f;

            }
            else
            {
                centerTransfrom = creature.ragdoll.corePart.transform;
                radius = 1f;
            }

        }

        public void MoveToPosition(Vector3 position, Quaternion orient)
        {
            Logger.LogInfo("MoveToPosition move to postion" + position.ToString(), null);
            // Moving uses physics placement, while TransformToPosition sets the transform
            // directly; both play the quick-move effect first.
            BeforeQuickMove(position);
            localRagdoll.MoveTo(ID_CORE, position, Vector3.zero);
        }

        public void BeforeQuickMove(Vector3 position)
        {
            if (quickMoveFx)
            {
                quickMoveFx.transform.position = position;
                quickMoveFx.Play();
                if (!string.IsNullOrEmpty(quickMoveSoundEv))
                    SoundManager.Instance.PlaySoundEffect(quickMoveSoundEv, quickMoveFx.gameObject);
            }
        }

        public void TransformToPosition(Vector3 position, Quaternion orient)
        {
            BeforeQuickMove(position);
            Logger.LogInfo("TransformTo move to postion" + position.ToString(), null);
            localRagdoll.TransformMoveTo(ID_CORE, position, Vector3.zero);
        }

        /// <summary>
        /// Unlike TransformToPosition, this plays no effect or sound.
        /// </summary>
        public void Teleport2Postion(Vector3 position, Quaternion orient)
        {
            localRagdoll.TransformMoveTo(ID_CORE, position, Vector3.zero);
        }

        public bool InArea(AreaType areaType)
        {
            return sensor.InArea(areaType);
        }

        public Area GetArea(AreaType areaType)
        {
            return sensor.GetArea(areaType);
        }

        public void AddAccForce(Vector3 dir, float force)
        {
            motion.AddAccelerationForce(dir, force);
        }
        #endregion

        #region networking
        public INetState CaptureState(SnapShot snap)
        {
            CreatureNetState netState = snap.AllocStatus(StatusType.Creature) as CreatureNetState;
            if (motion)
            {
                netState.motionBodyMotionStateInt = motion.body.syncStateInt;
            }
            if (attach)
            {
                netState.attachLeftLimbAttachStateInt = attach.leftLimb.syncStateInt;
                netState.attachRightLimbAttachStateInt = attach.rightLimb.syncStateInt;
            }
            if (hit)
            {
                netState.hitBlowVibrationPlayTick = hit.body.syncBlowVibrationTick;
                netState.hitBlowVibrationRatio = hit.body.syncBlowVibrationRatio;

                netState.hitParticleHitPlayTick = hit.body.syncParticleHitPlayTick;
                netState.hitParticleHitRatio = hit.body.syncParticleHitRatio;
                netState.hitParticleHitPoint = hit.body.syncParticleHitPoint;
                netState.hitParticleHitDirection = hit.body.syncParticleHitDirection;

                netState.hitNpcHitSoundPlayTick = hit.body.syncNpcHitSoundPlayTick;
                netState.hitNpcHitEntityID = hit.body.syncNpcHitEntityID;
            }
            if (respawn)
            {
                netState.respawnRespawnPos = respawn.respawnPos;
            }
            return netState;
        }
        public override void RecvState(INetState targetNetState, int targetRemoteTick)
        {
            CreatureNetState cmpState = targetNetState as CreatureNetState;
            if (motion)
            {
                // Only the pending state is written; the motion component applies it on its own
                // tick.
                if (motion.body.pendingSyncStateInt != cmpState.motionBodyMotionStateInt)
                {
                    motion.body.pendingSyncStateInt = cmpState.motionBodyMotionStateInt;
                }
            }
            if (attach)
            {
                if (attach.leftLimb.pendingSyncStateInt != cmpState.attachLeftLimbAttachStateInt)
                {
                    attach.leftLimb.pendingSyncStateInt = cmpState.attachLeftLimbAttachStateInt;
                }
                if (attach.rightLimb.pendingSyncStateInt != cmpState.attachRightLimbAttachStateInt)
                {
                    attach.rightLimb.pendingSyncStateInt = cmpState.attachRightLimbAttachStateInt;
                }

            }
            if (hit)
            {
                // Each hit event is keyed by its play tick, so the data is copied only when a new
                // tick arrives, and the same event is not replayed.
                if (hit.body.syncBlowVibrationTick != cmpState.hitBlowVibrationPlayTick)
                {
                    hit.body.syncBlowVibrationTick = cmpState.hitBlowVibrationPlayTick;
                    hit.body.syncBlowVibrationRatio = cmpState.hitBlowVibrationRatio;
                }
                if (hit.body.syncParticleHitPlayTick != cmpState.hitParticleHitPlayTick)
                {
                    hit.body.syncParticleHitPlayTick = cmpState.hitParticleHitPlayTick;
                    hit.body.syncParticleHitRatio = cmpState.hitParticleHitRatio;
                    hit.body.syncParticleHitPoint = cmpState.hitParticleHitPoint;
                    hit.body.syncParticleHitDirection = cmpState.hitParticleHitDirection;
                }
                if (hit.body.syncNpcHitSoundPlayTick != cmpState.hitNpcHitSoundPlayTick)
                {
                    hit.body.syncNpcHitSoundPlayTick = cmpState.hitNpcHitSoundPlayTick;
                    hit.body.syncNpcHitEntityID = cmpState.hitNpcHitEntityID;
                }
            }
            if (respawn)
            {
                // The respawn position is copied every time, with no tick check.
                respawn.respawnPos = cmpState.respawnRespawnPos;
            }
        }
        /// <summary>
        /// Does the same as RecvState.
        /// </summary>
        public void ApplyState(INetState targetNetState, int targetRemoteTick)
        {
            CreatureNetState cmpState = targetNetState as CreatureNetState;
            if (motion)
            {
                if (motion.body.pendingSyncStateInt != cmpState.motionBodyMotionStateInt)
                {
                    motion.body.pendingSyncStateInt = cmpState.motionBodyMotionStateInt;
                }
            }
            if (attach)
            {
                if (attach.leftLimb.pendingSyncStateInt != cmpState.attachLeftLimbAttachStateInt)
                {
                    attach.leftLimb.pendingSyncStateInt = cmpState.attachLeftLimbAttachStateInt;
                }
                if (attach.rightLimb.pendingSyncStateInt != cmpState.attachRightLimbAttachStateInt)
                {
                    attach.rightLimb.pendingSyncStateInt = cmpState.attachRightLimbAttachStateInt;
                }

            }
            if (hit)
            {
                if (hit.body.syncBlowVibrationTick != cmpState.hitBlowVibrationPlayTick)
                {
                    hit.body.syncBlowVibrationTick = cmpState.hitBlowVibrationPlayTick;
                    hit.body.syncBlowVibrationRatio = cmpState.hitBlowVibrationRatio;
                }
                if (hit.body.syncParticleHitPlayTick != cmpState.hitParticleHitPlayTick)
                {
                    hit.body.syncParticleHitPlayTick = cmpState.hitParticleHitPlayTick;
                    hit.body.syncParticleHitRatio = cmpState.hitParticleHitRatio;
                    hit.body.syncParticleHitPoint = cmpState.hitParticleHitPoint;
                    hit.body.syncParticleHitDirection = cmpState.hitParticleHitDirection;
                }
                if (hit.body.syncNpcHitSoundPlayTick != cmpState.hitNpcHitSoundPlayTick)
                {
                    hit.body.syncNpcHitSoundPlayTick = cmpState.hitNpcHitSoundPlayTick;
                    hit.body.syncNpcHitEntityID = cmpState.hitNpcHitEntityID;
                }
            }
            if (respawn)
            {
                respawn.respawnPos = cmpState.respawnRespawnPos;
            }
        }
        #endregion
        private string _playName;
        public string PlayerName
        {
            get { return _playName; }
            set { _playName = value; }
        }
        public Vector3 InputDir()
        {
            // The average of both sticks, so one stick alone gives half its length.
            return (motion.leftLimb.inputStickCamVector + motion.rightLimb.inputStickCamVector) / 2;
        }
        public bool SelfControl
        {
            get { return true; }
        }
        [ReadOnly]
        public bool AOICulling;

        public void Resume()
        {
            AOICulling = false;
        }

        /// <summary>
        /// Only NPCs get culled; players stay active when far away.
        /// </summary>
        public void Pause()
        {
            if (IsNPC)
            {
                AOICulling = true;
            }
        }

        public float AOIDistance()
        {
            return Level.CurLevel.AOIPause;
        }

        public Vector3 GetPos()
        {
            return localRagdoll.GetPart(ID_CORE).position;
        }

        public bool IsLocalPlayer
        {
            get { return isLocalPlayer_; }
        }

        public uint nextPart = 1;
        public uint GetNextPartId()
        {
            // Each call returns creatureIdx × 100 plus nextPart, then advances nextPart.
            return creatureIdx * 100 + nextPart++;
        }
    }
}
