/*
 * Numbers entity component kinds, entity system kinds and a few small entity-related enums.
 * EntityComponentType and EntitySystemType each keep -1 as a null value and end with a count
 * member. Their real members therefore run from 0 up to count minus one, which lets them index an
 * array sized by the count. Every other value comes from position, so inserting or reordering a
 * member renumbers all later ones and changes any number stored elsewhere.
 */
namespace Biped
{
    public enum EntityComponentType
    {
        /// <summary>
        /// Because this sentinel is -1, ECT_Ragdoll gets 0 and each later member is one higher than
        /// the line before it.
        /// </summary>
        ECT_NULL = -1,
        ECT_Ragdoll,
        ECT_Skeleton,
        ECT_TriggerCollector,
        ECT_CollisionCollector,
        ECT_GroundChekcer,
        ECT_SphereSensor,
        ECT_SensorCollector,
        ECT_AreaSensor,
        ECT_Area,
        ECT_CreatureLimbChecker,
        ECT_CreatureLimbTriggerChecker,
        ECT_CreatureLimbSqueezeProtector,
        ECT_SequenceTriggerMatch,
        ECT_Cutscene,
        ECT_LifeControl,
        ECT_CreatureCountChecker,
        ECT_ForceController,
        ECT_BouyancyBody,
        ECT_BouyancyFluid,
        ECT_ItemCollector,
        ECT_Timeline,
        ECT_RotatePlatform,
        ECT_MoveablePlatform,
        ECT_ScalePlatform,
        ECT_UnfiromPlatform,
        ECT_SimpleMoveObject,
        ECT_SplineMoveObject,
        ECT_SplineSlider,
        ECT_RollingRock,
        ECT_CreatureAttachMaterial,
        ECT_CreatureAttachJoint,
        ECT_SupportPad,
        ECT_ColorVanishObject,
        ECT_ColorBlockCluster,
        ECT_ColorBlock,
        ECT_ColorPlatform,
        ECT_ShrinkNumberPanel,
        ECT_Lever,
        ECT_DoubleLeashLever,
        ECT_Balloon,
        ECT_Beacon,
        ECT_SymbolButton,
        ECT_GoodTape,
        ECT_GoodGrab,
        ECT_ConveyorBelt,
        ECT_Saw,
        ECT_SparepartGenerator,
        ECT_SparepartDye,
        ECT_SparepartPackage,
        ECT_Sparepart,
        ECT_SparepartDestructor,
        ECT_JointCover,
        ECT_BoostZone,
        ECT_Trampoline,
        ECT_GoodSeesaw,
        ECT_BrokenRoller,
        ECT_ControledRoller,
        ECT_SealedRoller,
        ECT_CoinBot,
        ECT_CoinContainer,
        ECT_Fence,
        ECT_SimpleInteraction,
        ECT_CollectItem,
        ECT_SimpleSingleLeash,
        ECT_SimpleDoubleLeash,
        ECT_SingleLeash,
        ECT_LeashRope,
        ECT_LeashReactor,
        ECT_FlipIt,
        ECT_Counter,
        ECT_InteractiveUI,
        ECT_GroupSwitch,
        ECT_DelaySwitch,
        ECT_JointBreakSwitch,
        ECT_TimerSwitch,
        ECT_CreatureHitReceiverSwitch,
        ECT_CreatureAttachMaterialSwitch,
        ECT_CreatureAttachJointSwitch,
        ECT_CreatureCountSwitch,
        ECT_CreatureLimbTriggerSwitch,
        ECT_CollisionCollectorSwitch,
        ECT_SparepartPackageSwitch,
        ECT_SparepartSwitch,
        ECT_TriggerSwitch,
        ECT_EventSwitch,
        ECT_ToggleSwitch,
        ECT_GoodTapeSwitch,
        ECT_GoodGrabSwitch,
        ECT_CounterSwitch,
        ECT_LeverSwitch,
        ECT_LeashLeverSwitch,
        ECT_BeaconSwitch,
        ECT_SimpleSingleLeashPointSwitch,
        ECT_NiceBoatSwitch,
        ECT_CreatureLimbStunTrigger,
        ECT_CreatureLimbCountSwitch,
        ECT_CreatureLimbMatchTrigger,
        ECT_TimerEventTrigger,
        ECT_EventSequence,
        ECT_SnapPoint,
        ECT_SnapLine,
        ECT_NiceBoatDock,
        ECT_NiceBoat,
        ECT_SimpleRope,
        ECT_InputDevice,
        ECT_InputVibration,
        ECT_NetInputDevice,
        ECT_Creature,
        ECT_CreatureInput,
        ECT_CreatureAIInput,
        ECT_CreatureRagdoll,
        ECT_CreatureMotion,
        ECT_CreatureSensor,
        ECT_CreatureSkeleton,
        ECT_CreatureHitReceiver,
        ECT_CreatureAI,
        ECT_CreatureDrag,
        ECT_CreatureUI,
        ECT_CreatureAvatar,
        ECT_CreatureBodyBehaviour,
        ECT_CreatureFootPrint,
        ECT_VirtualCamera,
        ECT_PhysicsState,
        ECT_BreakAbleJoint,
        ECT_NetBody,
        ECT_NetNPC,
        ECT_NetPlayer,
        ECT_PointConstraint,
        ECT_OrientConstraint,
        ECT_SizeConstraint,
        ECT_InterplateComponent,
        ECT_FlyPathComp,
        ECT_FlyConnector,
        ECT_FlyPathObj,
        ECT_ToggleEntityComponent,
        ECT_TimerEntityComponent,
        ECT_TimeLimitCollectGroup,
        ECT_TimerCountDown,
        ECT_CreatureCollisionBounceHandler,
        ECT_StepCountDown,
        ECT_TimeLimitStepCountCheck,
        ECT_SequenceStepChecker,
        ECT_EntityStatus,
        ECT_EntityRespawn,
        ECT_PoolGenerator,
        ECT_Screw,
        ECT_ScrewVfx,
        ECT_CollisionSoundEffect,
        ECT_SpringMill,
        ECT_Mill,
        ECT_FollowUp,
        ECT_Teleport,
        ECT_SyncWithPlatform,
        ECT_LeashController,
        ECT_VelocityPlaneLimitZone,
        ECT_SubLevel,
        ECT_OverlayDialog,
        ECT_HintDialog,
        ECT_ObjectDialog,
        ECT_IconDialog,
        ECT_ItemAreaGroup,
        ECT_BreakPlatform,
        ECT_Vehicle,
        ECT_VehicleValve,
        ECT_VehicleInputSplit,
        ECT_VehicleInputSingle,
        ECT_MovingPlatformInput,
        ECT_CreatureColliderIgnorer,
        ECT_Weapon,
        ECT_CreatureOutfit,       
        ECT_Challenge,
        ECT_ChallengeItem,
        ECT_CoinSprinkle,
        /// <summary>
        /// Despite its prefix, this member belongs to EntityComponentType, holds 173 and is counted
        /// by ECT_COUNT.
        /// </summary>
        EST_DisableRBRange,
        /// <summary>
        /// Holds 174, one per member from ECT_Ragdoll (0) through EST_DisableRBRange (173). An
        /// array of length ECT_COUNT has one slot per component kind, and ECT_NULL must be ruled
        /// out before a value is used as an index.
        /// </summary>
        ECT_COUNT
    }

    public enum EntitySystemType
    {
        /// <summary>
        /// Uses the same -1 sentinel scheme as the component enum, so EST_CreatureDeviceSystem is
        /// 0.
        /// </summary>
        EST_NULL = -1,
        EST_CreatureDeviceSystem,
        EST_CreatureRegisterSystem,
        EST_CreatureAIInputSystem,
        EST_ForceControllerSystem,
        EST_BouyancySystem,
        EST_LimbSqueeseProtectorSystem,
        EST_VibrationSystem,
        EST_SnapShotSystem,
        EST_SpawnSystem,
        EST_IDGeneratorSystem,
        EST_ConstCheckSystem,
        EST_CameraSystem,
        EST_CameraRenderSystem,
        EST_AOISystem,
        EST_ItemCollectSystem,
        EST_ConstantForceSystem,
        EST_InteractiveUISystem,
        EST_KeepInDistanceSystem,
        EST_LimbHintSystem,
        EST_CreatureColliderIgnorerSystem,
        EST_ECSDebugSystem,
        EST_CheckPointSystem,
        EST_ParticleSystem,
        EST_FlyPathSystem,
        EST_InterpolateLogicSystem,
        EST_InterpolateBehaviourSystem,
        EST_StatusSystem,
        EST_RespawnSystem,
        EST_SubLevelSystem,
        EST_SaveLoadSystem,
        EST_PhysicsSystem,
        EST_ChatSystem,
        EST_VehicleSystem,
        EST_ChallengeAreaSystem,
        /// <summary>
        /// Equals 34, one past EST_ChallengeAreaSystem (33), which is the number of real system
        /// kinds.
        /// </summary>
        EST_COUNT,
    }

    public enum EntityTag
    {
        FOOT // a marker for foot to detect what character is hitting.
    }

    /// <summary>
    /// Numbered by position: JOYSTICK 0, MOUSE 1, KEYBOARD 2.
    /// </summary>
    public enum EntityInputDeviceType
    {
        JOYSTICK,
        MOUSE,
        KEYBOARD
    }

    /// <summary>
    /// COUNT is 2, the number of live states listed before it.
    /// </summary>
    public enum EntityLiveType
    {
        NORMAL,
        DEAD,
        COUNT
    }

    /// <summary>
    /// NONE is 0, the value of an unset field, and the six directions follow as 1 to 6.
    /// </summary>
    public enum FollowUpAxis
    {
        NONE,
        UP,
        FORWARD,
        BACKWARD,
        DOWN,
        LEFT,
        RIGHT
    }

    /// <summary>
    /// UP is 0, so an unset fence state reads as UP.
    /// </summary>
    public enum FenceState
    {
        UP,
        DOWN
    }

    /// <summary>
    /// FLY_END is listed first and so is 0, the default of an unset field, while FLY_INIT is 2.
    /// </summary>
    public enum FlyObjState
    {
        FLY_END,
        FLY_FLYING,
        FLY_INIT
    }

    /// <summary>
    /// Four ranges numbered 0 to 3 in declared order: RangeCompoent, RangeObject, RangePlayer,
    /// RangeWorld.
    /// </summary>
    public enum EventRange
    {
        RangeCompoent,
        RangeObject,
        RangePlayer,
        RangeWorld
    }
}
