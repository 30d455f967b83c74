/*
 * Runs one entity-component-system for Unity levels. Entities found in a level or created at
 * runtime are registered, and their components are queued. On the next PreTick the queued
 * components are initialised in a fixed per-type order and moved into per-type sorted maps. Tick
 * then runs the logic systems and ticks each component type listed in logicComponentsTickOrder,
 * while Render and LateRender drive behaviour components and behaviour systems. The per-type
 * tables built in Init are arrays indexed by the integer value of EntityComponentType,
 * EntitySystemType or GlobalComponentType and sized to that enum's COUNT value. Call Init once,
 * then LevelInit per level, then PreTick and Tick per logic step with Render per frame, and
 * LevelDestory when the level ends.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Profiling;


/*
 * One File ECS
 * */

namespace Biped
{
    /// <summary>
    /// Holds the registered entities, their components grouped by type, the level's global
    /// components and all systems. Static tables fix the init, tick and render order of each
    /// component and system type.
    /// </summary>
    public class ECS
    {
        #region static


        //include ext
        public static EntityComponentType[] entityNetStatusComponentList;
        public static GlobalComponentType[] globalNetStatusComponentList;

        #endregion

        #region static param property

        /// <summary>
        /// Entry i is the name of EntitySystemType value i. For example,
        /// profileSystemName[(int)EntitySystemType.EST_ChatSystem] is "EST_ChatSystem". Init fills
        /// it once, so later lookups are array indexing rather than ToString calls.
        /// </summary>
        public string[] profileSystemName;
        /// <summary>
        /// Component counterpart of profileSystemName, indexed by EntityComponentType and filled in
        /// Init.
        /// </summary>
        public string[] profileComponentName;


        /// <summary>
        /// Points at the active instance. Init and LevelInit set it and Destroy clears it. The
        /// setter also refreshes IsCurrentNull, so assign through this property rather than through
        /// mCurrent.
        /// </summary>
        public static ECS Current {
            get {
                return mCurrent;
            }
            private set {
                mCurrent = value;
                IsCurrentNull = mCurrent == null;
            }
        }

        /// <summary>
        /// Cached null test of Current, starting true. It stays accurate only while Current changes
        /// through its setter.
        /// </summary>
        public static bool IsCurrentNull { get; private set; } = true;

        #endregion

        #region static function

        /// <summary>
        /// Fills the given map from each component enum value to the class that implements it.
        /// Entries are written through the indexer, so assigning a key twice keeps the later type
        /// and raises nothing. Validate and GetComponentType read the result, and
        /// CreateEntity(name, types) uses it to add components by enum value. A new component type
        /// therefore needs a line here before it is listed in any order table or requested by enum.
        /// </summary>
        public static void InitComponentTypeMap(Dictionary<EntityComponentType, Type> map)
        {
            //normal entity component
            map[EntityComponentType.ECT_Ragdoll] = typeof(Ragdoll);
            // Scene entities that already carry a component do not depend on this map for
            // registration: RegisterEntity asks the entity itself for each type and never consults
            // the map.
            map[EntityComponentType.ECT_Skeleton] = typeof(Skeleton);

            //creature
            map[EntityComponentType.ECT_Creature] = typeof(Creature);
            map[EntityComponentType.ECT_NetNPC] = typeof(NetCreature);
            map[EntityComponentType.ECT_NetBody] = typeof(NetBodyComponent);
            map[EntityComponentType.ECT_NetPlayer] = typeof(NetPlayerComponent);
            map[EntityComponentType.ECT_CreatureDrag] = typeof(CreatureDrag);
            map[EntityComponentType.ECT_CreatureAI] = typeof(CreatureAI);

            //Collector
            map[EntityComponentType.ECT_TriggerCollector] = typeof(TriggerCollector);
            map[EntityComponentType.ECT_CollisionCollector] = typeof(CollisionCollector);

            //ground or environment info collector
            map[EntityComponentType.ECT_GroundChekcer] = typeof(GroundChecker);
            map[EntityComponentType.ECT_SphereSensor] = typeof(SphereSensor);
            map[EntityComponentType.ECT_SensorCollector] = typeof(SensorCollector);
            map[EntityComponentType.ECT_AreaSensor] = typeof(AreaSensor);
            map[EntityComponentType.ECT_Area] = typeof(Area);
            //cutscene
            map[EntityComponentType.ECT_Cutscene] = typeof(Cutscene);

            //Bounyancy
            map[EntityComponentType.ECT_BouyancyBody] = typeof(BouyancyBody);
            map[EntityComponentType.ECT_BouyancyFluid] = typeof(BouyancyFluid);

            map[EntityComponentType.ECT_ItemCollector] = typeof(ItemCollector);

            //environmentplatform
            map[EntityComponentType.ECT_RotatePlatform] = typeof(RotatablePlatform);
            map[EntityComponentType.ECT_MoveablePlatform] = typeof(MoveablePlatform);
            map[EntityComponentType.ECT_ScalePlatform] = typeof(ScalePlatform);
            map[EntityComponentType.ECT_UnfiromPlatform] = typeof(UniformPlatform);

            //level map Timeline
            map[EntityComponentType.ECT_Timeline] = typeof(Timeline);
            //interactive UI
            map[EntityComponentType.ECT_InteractiveUI] = typeof(InteractiveUI);
            //counter
            map[EntityComponentType.ECT_Counter] = typeof(Counter);

            //special move object
            map[EntityComponentType.ECT_SimpleMoveObject] = typeof(SimpleMoveObject);
            map[EntityComponentType.ECT_SplineMoveObject] = typeof(SplineMoveObject);
            map[EntityComponentType.ECT_SplineSlider] = typeof(SplineSlider);
            map[EntityComponentType.ECT_RollingRock] = typeof(RollingRock);

            //puzzle
            map[EntityComponentType.ECT_CreatureAttachMaterial] = typeof(CreatureAttachMaterial);
            map[EntityComponentType.ECT_CreatureAttachJoint] = typeof(CreatureAttachJoint);

            //CreatureSupportPad
            map[EntityComponentType.ECT_SupportPad] = typeof(SupportPad);

            map[EntityComponentType.ECT_ColorVanishObject] = typeof(ColorVanishObject);
            map[EntityComponentType.ECT_ColorBlockCluster] = typeof(ColorBlockCluster);
            map[EntityComponentType.ECT_ColorBlock] = typeof(ColorBlock);
            map[EntityComponentType.ECT_ColorPlatform] = typeof(ColorPlatform);
            map[EntityComponentType.ECT_ShrinkNumberPanel] = typeof(ShrinkNumberPanel);

            // Enum names and class names do not always match. Here ECT_Lever maps to GoodLever,
            // and ECT_ControledRoller, ECT_ConveyorBelt and ECT_GroupSwitch likewise map to
            // differently named classes, so look a class up here rather than deriving it from the
            // enum name.
            map[EntityComponentType.ECT_Lever] = typeof(GoodLever);
            map[EntityComponentType.ECT_DoubleLeashLever] = typeof(DoubleLeashLever);
            map[EntityComponentType.ECT_Balloon] = typeof(Balloon);
            map[EntityComponentType.ECT_Beacon] = typeof(Beacon);

            map[EntityComponentType.ECT_BoostZone] = typeof(BoostZone);
            map[EntityComponentType.ECT_Trampoline] = typeof(Trampoline);
            map[EntityComponentType.ECT_GoodSeesaw] = typeof(GoodSeesaw);

            map[EntityComponentType.ECT_BrokenRoller] = typeof(BrokenRoller);
            map[EntityComponentType.ECT_ControledRoller] = typeof(ControlledRoller);
            map[EntityComponentType.ECT_SealedRoller] = typeof(SealedRoller);

            map[EntityComponentType.ECT_GoodTape] = typeof(GoodTape);
            map[EntityComponentType.ECT_GoodGrab] = typeof(GoodGrab);
            map[EntityComponentType.ECT_SymbolButton] = typeof(SymbolButton);

            map[EntityComponentType.ECT_ConveyorBelt] = typeof(ConveyorBeltGroup);

            map[EntityComponentType.ECT_Saw] = typeof(Saw);

            map[EntityComponentType.ECT_SparepartGenerator] = typeof(SparepartGenerator);
            map[EntityComponentType.ECT_SparepartDye] = typeof(SparepartDye);
            map[EntityComponentType.ECT_SparepartPackage] = typeof(SparepartPackage);
            map[EntityComponentType.ECT_Sparepart] = typeof(Sparepart);
            map[EntityComponentType.ECT_SparepartDestructor] = typeof(SparepartDestructor);
            map[EntityComponentType.ECT_JointCover] = typeof(JointCover);

            map[EntityComponentType.ECT_CreatureCountChecker] = typeof(CreatureCountChecker);

            map[EntityComponentType.ECT_VirtualCamera] = typeof(VirtualCameraBehaviour);

            map[EntityComponentType.ECT_OverlayDialog] = typeof(OverlayBubbleDialog);

            map[EntityComponentType.ECT_CreatureLimbChecker] = typeof(CreatureLimbChecker);
            map[EntityComponentType.ECT_CreatureLimbTriggerChecker] = typeof(CreatureLimbTriggerChecker);
            map[EntityComponentType.ECT_CreatureLimbSqueezeProtector] = typeof(CreatureLimbSqueezeProtector);

            map[EntityComponentType.ECT_SequenceTriggerMatch] = typeof(SequenceTriggerMatch);
            map[EntityComponentType.ECT_CreatureLimbStunTrigger] = typeof(CreatureLimbStunTrigger);
            map[EntityComponentType.ECT_CreatureLimbCountSwitch] = typeof(CreatureLimbCountSwitch);
            map[EntityComponentType.ECT_CreatureLimbMatchTrigger] = typeof(CreatureLimbNumberMatchTrigger);
            map[EntityComponentType.ECT_TimerEventTrigger] = typeof(TimerEventTrigger);
            map[EntityComponentType.ECT_CounterSwitch] = typeof(CounterSwitch);
            map[EntityComponentType.ECT_LeverSwitch] = typeof(GoodLeverSwitch);
            map[EntityComponentType.ECT_GoodTapeSwitch] = typeof(GoodTapeSwitch);
            map[EntityComponentType.ECT_GoodGrabSwitch] = typeof(GoodGrabSwitch);

            map[EntityComponentType.ECT_CreatureHitReceiverSwitch] = typeof(CreatureHitReceiverSwitch);
            map[EntityComponentType.ECT_CreatureAttachMaterialSwitch] = typeof(CreatureAttachMaterialSwitch);
            map[EntityComponentType.ECT_CreatureAttachJointSwitch] = typeof(CreatureAttachJointSwitch);
            map[EntityComponentType.ECT_CreatureCountSwitch] = typeof(CreatureCountSwitch);
            map[EntityComponentType.ECT_CreatureLimbTriggerSwitch] = typeof(CreatureLimbTriggerSwitch);

            map[EntityComponentType.ECT_CollisionCollectorSwitch] = typeof(CollisionCollectorSwitch);
            map[EntityComponentType.ECT_SparepartPackageSwitch] = typeof(SparepartPackageSwitch);
            map[EntityComponentType.ECT_SparepartSwitch] = typeof(SparepartSwitch);

            map[EntityComponentType.ECT_TriggerSwitch] = typeof(TriggerSwitch);
            map[EntityComponentType.ECT_EventSwitch] = typeof(EventSwitch);
            map[EntityComponentType.ECT_ToggleSwitch] = typeof(ToggleSwitch);

            map[EntityComponentType.ECT_GroupSwitch] = typeof(SwitchGroup);
            map[EntityComponentType.ECT_DelaySwitch] = typeof(DelaySwitch);
            map[EntityComponentType.ECT_JointBreakSwitch] = typeof(JointBreakSwitch);
            map[EntityComponentType.ECT_TimerSwitch] = typeof(TimerSwitch);

            map[EntityComponentType.ECT_EventSequence] = typeof(EventSequence);

            map[EntityComponentType.ECT_SnapPoint] = typeof(SnapPoint);
            map[EntityComponentType.ECT_SnapLine] = typeof(SnapLine);

            map[EntityComponentType.ECT_CoinBot] = typeof(CoinBot);
            map[EntityComponentType.ECT_CoinContainer] = typeof(CoinContainer);

            map[EntityComponentType.ECT_NiceBoat] = typeof(NiceBoat);
            map[EntityComponentType.ECT_NiceBoatDock] = typeof(NiceBoatDock);
            map[EntityComponentType.ECT_SimpleRope] = typeof(SimpleRope);
            map[EntityComponentType.ECT_Fence] = typeof(Fence);

            map[EntityComponentType.ECT_SimpleInteraction] = typeof(SimpleInteraction);
            map[EntityComponentType.ECT_CollectItem] = typeof(CollectItem);

            map[EntityComponentType.ECT_ForceController] = typeof(ForceController);
            map[EntityComponentType.ECT_LeashController] = typeof(LeashController);
            // ECT_LeashRope maps to RopeLeash, with the words reversed.
            map[EntityComponentType.ECT_LeashRope] = typeof(RopeLeash);

            map[EntityComponentType.ECT_LeashReactor] = typeof(LeashReactor);
            map[EntityComponentType.ECT_SingleLeash] = typeof(SingleLeash);
            map[EntityComponentType.ECT_SimpleSingleLeash] = typeof(SimpleSingleLeash);
            map[EntityComponentType.ECT_SimpleDoubleLeash] = typeof(SimpleDoubleLeash);

            map[EntityComponentType.ECT_VelocityPlaneLimitZone] = typeof(VelocityPlaneLimitZone);

            map[EntityComponentType.ECT_BreakAbleJoint] = typeof(BreakAbleJoint);

            map[EntityComponentType.ECT_CreatureUI] = typeof(CreatureUI);
            map[EntityComponentType.ECT_CreatureAvatar] = typeof(CreatureAvatar);
            map[EntityComponentType.ECT_CreatureOutfit] = typeof(CreatureOutfit);
            map[EntityComponentType.ECT_CreatureBodyBehaviour] = typeof(CreatureBodyBehaviour);
            map[EntityComponentType.ECT_CreatureFootPrint] = typeof(CreatureFootPrint);


            ////scenerio: resort default entity component
            map[EntityComponentType.ECT_CreatureInput] = typeof(CreatureInput);
            map[EntityComponentType.ECT_CreatureAIInput] = typeof(CreatureAIInput);
            map[EntityComponentType.ECT_CreatureRagdoll] = typeof(CreatureRagdoll);
            map[EntityComponentType.ECT_CreatureSensor] = typeof(CreatureSensor);

            map[EntityComponentType.ECT_InputDevice] = typeof(EntityInputDevice);
            map[EntityComponentType.ECT_NetInputDevice] = typeof(EntityNetInputDevice);
            map[EntityComponentType.ECT_CreatureHitReceiver] = typeof(CreatureHitReceiver);
            map[EntityComponentType.ECT_InputVibration] = typeof(InputVibration);

            map[EntityComponentType.ECT_CreatureSkeleton] = typeof(CreatureSkeleton);


            /*
             * 主要用来记录逻辑变化，使得两次逻辑的差值可以被渲染
             * */
            //common
            map[EntityComponentType.ECT_InterplateComponent] = typeof(InterpolateComponent);
            //constraint特殊情况：Entity Component挂载在独立的RootObj上
            map[EntityComponentType.ECT_PointConstraint] = typeof(PointConstraint);
            map[EntityComponentType.ECT_OrientConstraint] = typeof(OrientConstraint);
            map[EntityComponentType.ECT_SizeConstraint] = typeof(SizeConstraint);
            //fly path
            map[EntityComponentType.ECT_FlyPathComp] = typeof(FlyPath);
            map[EntityComponentType.ECT_FlyConnector] = typeof(FlyConnector);
            map[EntityComponentType.ECT_FlyPathObj] = typeof(FlyPathObj);

            //switch test
            map[EntityComponentType.ECT_ToggleEntityComponent] = typeof(ToggleEntityComponent);
            map[EntityComponentType.ECT_TimerEntityComponent] = typeof(TimerEntityComponent);
            map[EntityComponentType.ECT_TimeLimitCollectGroup] = typeof(TimeLimitCollectGroup);
            map[EntityComponentType.ECT_TimerCountDown] = typeof(TimerCountDown);

            map[EntityComponentType.ECT_CreatureCollisionBounceHandler] = typeof(CreatureCollisionBounceHandler);

            map[EntityComponentType.ECT_StepCountDown] = typeof(StepCountDown);
            map[EntityComponentType.ECT_TimeLimitStepCountCheck] = typeof(TimeLimitStepCountCheck);

            map[EntityComponentType.ECT_SequenceStepChecker] = typeof(SequenceStepChecker);

            map[EntityComponentType.ECT_Screw] = typeof(Screw);
            map[EntityComponentType.ECT_ScrewVfx] = typeof(ScrewVfx);

            map[EntityComponentType.ECT_CollisionSoundEffect] = typeof(CollisionSoundEffect);

            map[EntityComponentType.ECT_SpringMill] = typeof(SpringMill);
            map[EntityComponentType.ECT_Mill] = typeof(Mill);

            map[EntityComponentType.ECT_FollowUp] = typeof(FollowUp);
            map[EntityComponentType.ECT_Teleport] = typeof(Teleport);
            map[EntityComponentType.ECT_SyncWithPlatform] = typeof(SyncWithPlatform);

            map[EntityComponentType.ECT_EntityRespawn] = typeof(EntityRespawn);

            map[EntityComponentType.ECT_EntityStatus] = typeof(EntityStatus);

            map[EntityComponentType.ECT_ItemAreaGroup] = typeof(ItemAreaGroup);

            map[EntityComponentType.ECT_BreakPlatform] = typeof(BreakPlatform);

            map[EntityComponentType.ECT_Vehicle] = typeof(Vehicle);
            map[EntityComponentType.ECT_VehicleValve] = typeof(VehicleValve);
            map[EntityComponentType.ECT_VehicleInputSplit] = typeof(VehicleInputSplit);
            map[EntityComponentType.ECT_VehicleInputSingle] = typeof(VehicleInputSingle);

            map[EntityComponentType.ECT_Weapon] = typeof(Weapon);

            map[EntityComponentType.ECT_Challenge] = typeof(Challenge);
            map[EntityComponentType.ECT_ChallengeItem] = typeof(ChallengeItem);

            map[EntityComponentType.ECT_MovingPlatformInput] = typeof(MovingPlatformInput);
            map[EntityComponentType.ECT_CreatureColliderIgnorer] = typeof(CreatureColliderIgnorer);

            map[EntityComponentType.ECT_SubLevel] = typeof(SubLevel);

            map[EntityComponentType.ECT_LeverSwitch] = typeof(GoodLeverSwitch);

            map[EntityComponentType.ECT_BeaconSwitch] = typeof(BeaconSwitch);
            map[EntityComponentType.ECT_SimpleSingleLeashPointSwitch] = typeof(SimpleSingleLeashPointSwitch);
            map[EntityComponentType.ECT_NiceBoatSwitch] = typeof(NiceBoatSwitch);

            map[EntityComponentType.ECT_CoinSprinkle] = typeof(CoinSprinkle);


            // This EntityComponentType member carries an EST_ prefix and is referenced under that
            // name in both component order tables.
            map[EntityComponentType.EST_DisableRBRange] = typeof(DisableRBRangeComponent);
            map[EntityComponentType.ECT_LifeControl] = typeof(LifeControl);
            map[EntityComponentType.ECT_LeashLeverSwitch] = typeof(DoubleLeashLeverSwitch);


        // ECT_FlipIt is also listed in both the init table and the tick table, so it is
        // initialised and ticked.
        map[EntityComponentType.ECT_FlipIt] = typeof(FlipIt);
        }


        #endregion

        #region NONE-UNIT

        /// <summary>
        /// Builds the per-type containers, creates and initialises every system, fills the
        /// recent-change slots and builds the shared type map on first use. It then sets Current,
        /// validates the order tables and records the required global components. It must run
        /// before LevelInit, because LevelInit writes into the components and globalComponents
        /// arrays allocated here.
        /// </summary>
        public void Init()
        {

            //init globalComponent container
            globalComponents = new GlobalComponent[(int)GlobalComponentType.GCT_COUNT];

            //init component sys data
            entities = new SortedDictionary<EntityID, Entity>();

            // Gives every component type its own sorted map, so components[(int)type] holds each
            // live component of that type.
            components = new SortedComponentMap[(int)EntityComponentType.ECT_COUNT];
            for (int i = 0; i < (int)EntityComponentType.ECT_COUNT; ++i)
            {
                components[i] = new SortedComponentMap();
            }

            //init system sys data
            entitySystems = new EntitySystem[(int)EntitySystemType.EST_COUNT];

            //init temp data
            freshEntities = new List<Entity>();
            // Holds components queued by _AddComponent, keyed by entity, until PreTick hands them
            // to ProcessPendingAddComponents. Because the key is sorted, components of one type
            // initialise in ascending EntityID order.
            pendingAddComponents = new SortedDictionary<EntityID, EntityComponent>[(int)EntityComponentType.ECT_COUNT];
            for (int i = 0; i < (int)EntityComponentType.ECT_COUNT; ++i)
            {
                pendingAddComponents[i] = new SortedDictionary<EntityID, EntityComponent>();
            }

            // Drained by ProcessPendingRemoveComponents, which calls Remove on each entry and then
            // empties the queue.
            pendingDestroyComponents = new SortedDictionary<EntityID, EntityComponent>[(int)EntityComponentType.ECT_COUNT];
            for (int i = 0; i < (int)EntityComponentType.ECT_COUNT; ++i)
            {
                pendingDestroyComponents[i] = new SortedDictionary<EntityID, EntityComponent>();
            }

            // Systems are created and given Init(this) before the recent-change slots are filled,
            // before Current is set and, on the first Init, before ComponentTypeMap exists. A
            // system's Init therefore cannot rely on any of these.
            InitSystem();

            // recentChangeComponents is static, so each Init replaces the slot objects seen by
            // every instance.
            for (int i = 0; i < (int)EntityComponentType.ECT_COUNT; ++i)
            {
                recentChangeComponents[i] = new RecentChange();
            }

            //Compoment TypeMap
            if (ComponentTypeMap == null)
            {
                // The map is static and built only by the first Init that finds it null; later
                // instances reuse it unchanged.
                var compare = new ComponentTypeEqualityCompare();
                ComponentTypeMap = new Dictionary<EntityComponentType, Type>(compare);
                InitComponentTypeMap(ComponentTypeMap);
            }

            //Set current ECS
            Current = this;

            //Validate ECS
            Validate();

            // Scans the assembly for EnsureGlobalComponentAttribute on every Init. ensureGlobal is
            // filled with Dictionary.Add and never cleared here. A second Init on the same
            // instance, or two types naming the same global type, therefore throws
            // ArgumentException.
            GenEnsureGlobalConfig();


            // Uses each enum value from 0 to COUNT-1, so entry order matches the integer indices
            // used everywhere else.
            profileSystemName = new string[(int)EntitySystemType.EST_COUNT];
            for (int i = 0; i < profileSystemName.Length; ++i)
            {
                profileSystemName[i] = ((EntitySystemType)i).ToString();
            }
            profileComponentName = new string[(int)EntityComponentType.ECT_COUNT];
            for (int i = 0; i < profileComponentName.Length; ++i)
            {
                profileComponentName[i] = ((EntityComponentType)i).ToString();
            }

            

        }


        /// <summary>
        /// Only clears Current, which also sets IsCurrentNull. Entities, systems, components and
        /// globals are left as they are.
        /// </summary>
        public void Destroy()
        {
            Current = null;
        }

        /// <summary>
        /// Builds ensureGlobal from every type in this assembly that carries
        /// EnsureGlobalComponentAttribute, mapping the attribute's sureType to the type's full
        /// name. A type carrying several such attributes adds one entry per attribute.
        /// </summary>
        private void GenEnsureGlobalConfig()
        {
            ClassEnumerator g = new ClassEnumerator(typeof(EnsureGlobalComponentAttribute), null, typeof(ECS).Assembly, true, false, false);
            foreach (var t in g.results)
            {
                foreach (var attr in t.GetCustomAttributes(typeof(EnsureGlobalComponentAttribute), true))
                {
                    var ensure = attr as EnsureGlobalComponentAttribute;
                    // Stores the full name rather than the Type. EnsureGlobal resolves it with
                    // Type.GetType, which finds a non-qualified name in the calling assembly, the
                    // same assembly these types were read from.
                    ensureGlobal.Add(ensure.sureType, t.FullName);
                }
            }
        }

        /// <summary>
        /// Called by LevelInit after the scene globals are collected. For each required global type
        /// whose slot is still empty, it adds that class to the level's GameObject, initialises it
        /// and stores it. Each ensured type therefore has a component once LevelInit returns.
        /// </summary>
        private void EnsureGlobal(Level level)
        {
            foreach (var vk in ensureGlobal)
            {
                if (globalComponents[(int)vk.Key] == null)
                {
                    // The as-cast yields null when the resolved class is not a GlobalComponent,
                    // and the Init call below then throws.
                    var com = level.gameObject.AddComponent(Type.GetType(vk.Value)) as GlobalComponent;
                    com.Init();
                    globalComponents[(int)vk.Key] = com;
                }
            }
        }


        /// <summary>
        /// Checks the four component order tables against ComponentTypeMap and only logs. It logs
        /// an error for each unregistered type and a warning when a type sits in the init table
        /// that does not match its base class. It needs ComponentTypeMap to be built first, which
        /// Init does before calling it.
        /// </summary>
        public void Validate()
        {
            //check logic tick entity components
            for (int i = 0; i < logicComponentsTickOrder.Length; ++i)
            {
                var type = logicComponentsTickOrder[i];
                if (!ComponentTypeMap.ContainsKey(type))
                {
                    // Logged, not thrown, so Init still completes. GetComponentType will fail
                    // later for this type.
                    Logger.LogError(type.ToString() + " Not Register @ComponentTypeMap");
                }
            }

            //check render entity components
            for (int i = 0; i < logicOrNormalComponentsInitOrder.Length; ++i)
            {
                var type = logicOrNormalComponentsInitOrder[i];
                if (ComponentTypeMap.ContainsKey(type))
                {
                    // Entries in the logic-or-normal init table must not derive from
                    // EntityBehaviourComponent. IsSubclassOf is false for the class itself, so a
                    // type mapped exactly to EntityBehaviourComponent passes.
                    if (ComponentTypeMap[type].IsSubclassOf(typeof(EntityBehaviourComponent)))
                    {
                        Logger.LogWarn("Invalid LogicOrNormalComponentInitType :" + type.ToString());
                    }
                }
                else
                {
                    Logger.LogError(type.ToString() + " Not Register @ComponentTypeMap");
                }
            }

            for (int i = 0; i < behaviourComponentsInitOrder.Length; ++i)
            {
                var type = behaviourComponentsInitOrder[i];
                if (ComponentTypeMap.ContainsKey(type))
                {
                    // Mirror of the check above: entries in the behaviour init table must derive
                    // from EntityBehaviourComponent.
                    if (!ComponentTypeMap[type].IsSubclassOf(typeof(EntityBehaviourComponent)))
                    {
                        Logger.LogWarn("Invalid BehaviourComponentInitType :" + type.ToString());
                    }
                }
                else
                {
                    Logger.LogError(type.ToString() + " Not Register @ComponentTypeMap");
                }
            }
            // Render entries are checked only for registration, so logic types such as
            // ECT_SimpleMoveObject may appear in the render table.
            for (int i = 0; i < behaviourComponentsRenderOrder.Length; ++i)
            {
                var type = behaviourComponentsRenderOrder[i];
                if (!ComponentTypeMap.ContainsKey(type))
                {
                    Logger.LogError(type.ToString() + " Not Register @ComponentTypeMap");
                }
            }
        }

        /// <summary>
        /// Creates one system per EntitySystemType slot, then calls Init(this) on each in index
        /// order. The final loop has no null check, so every index below EST_COUNT must be assigned
        /// above. A new enum value without a line here makes that loop throw
        /// NullReferenceException.
        /// </summary>
        public void InitSystem()
        {

            entitySystems[(int)EntitySystemType.EST_CreatureDeviceSystem] = new CreatureDeviceInputSystem();

            entitySystems[(int)EntitySystemType.EST_VibrationSystem] = new VibrationSystem();
            entitySystems[(int)EntitySystemType.EST_CreatureAIInputSystem] = new CreatureAIInputSystem();
            entitySystems[(int)EntitySystemType.EST_CreatureRegisterSystem] = new CreatureRegisterSystem();

            entitySystems[(int)EntitySystemType.EST_SnapShotSystem] = new SnapShotSystem();


            entitySystems[(int)EntitySystemType.EST_SpawnSystem] = new EntitySpawnSystem();
            entitySystems[(int)EntitySystemType.EST_IDGeneratorSystem] = new IDGeneratorSystem();

            entitySystems[(int)EntitySystemType.EST_AOISystem] = new AOISystem();

            entitySystems[(int)EntitySystemType.EST_ItemCollectSystem] = new ItemCollectSystem();
            entitySystems[(int)EntitySystemType.EST_ConstantForceSystem] = new ConstantForceSystem();
            entitySystems[(int)EntitySystemType.EST_ForceControllerSystem] = new ForceControllerSystem();
            entitySystems[(int)EntitySystemType.EST_BouyancySystem] = new BouyancySystem();

            entitySystems[(int)EntitySystemType.EST_LimbSqueeseProtectorSystem] = new CreatureLimbSqueezeProtectorSystem();

            entitySystems[(int)EntitySystemType.EST_KeepInDistanceSystem] = new KeepInDistanceSystem();
            entitySystems[(int)EntitySystemType.EST_InteractiveUISystem] = new InteractiveUISystem();
            entitySystems[(int)EntitySystemType.EST_LimbHintSystem] = new LimbHintSystem();
            entitySystems[(int)EntitySystemType.EST_CreatureColliderIgnorerSystem] = new CreatureColliderIgnorerSystem();
            entitySystems[(int)EntitySystemType.EST_VehicleSystem] = new VehicleSystem();

            entitySystems[(int)EntitySystemType.EST_ConstCheckSystem] = new ConstCheckSystem();

            entitySystems[(int)EntitySystemType.EST_CameraSystem] = new CameraSystem();

            entitySystems[(int)EntitySystemType.EST_ECSDebugSystem] = new ECSDebugSystem();

            entitySystems[(int)EntitySystemType.EST_CheckPointSystem] = new CheckPointSystem();

            entitySystems[(int)EntitySystemType.EST_ParticleSystem] = new EntityParticleSystem();

            // Slots are typed as EntitySystem. Tick and SlowTick later cast them to
            // EntityLogicSystem, and Render and LateRender cast them to EntityBehaviourSystem,
            // according to the table that lists them.
            entitySystems[(int)EntitySystemType.EST_FlyPathSystem] = new FlyPathManager();

            entitySystems[(int)EntitySystemType.EST_InterpolateBehaviourSystem] = new InterpolateBehaviourSystem();
            entitySystems[(int)EntitySystemType.EST_InterpolateLogicSystem] = new InterpolateLogicSystem();
            entitySystems[(int)EntitySystemType.EST_RespawnSystem] = new RespawnSystem();
            entitySystems[(int)EntitySystemType.EST_StatusSystem] = new StatusSystem();

            entitySystems[(int)EntitySystemType.EST_SubLevelSystem] = new SubLevelSystem();

            entitySystems[(int)EntitySystemType.EST_CameraRenderSystem] = new CameraRenderSystem();

            entitySystems[(int)EntitySystemType.EST_SaveLoadSystem] = new SaveLoadSystem();

            entitySystems[(int)EntitySystemType.EST_PhysicsSystem] = new PhysicsSystem();


            entitySystems[(int)EntitySystemType.EST_ChatSystem] = new ChatSystem();

            entitySystems[(int)EntitySystemType.EST_ChallengeAreaSystem] = new ChallengeAreaSystem();

            //init each system
            for (int i = 0; i < entitySystems.Length; ++i)
            {
                // Systems initialise in enum index order, not in the order of any of the order
                // tables.
                entitySystems[i].Init(this);
            }
        }

        #endregion


        #region Public Inteface

        /// <summary>
        /// Reinitialises the shared iterator field and returns it. The struct is returned by value,
        /// so each caller gets its own copy positioned before the first component; call MoveNext
        /// before reading Current.
        /// </summary>
        public EntityComponentIterator GetComponentIterator(EntityComponentType componentType)
        {
            iterator.Init(this, componentType);
            return iterator;
        }

        /// <summary>
        /// Returns null when the ID is not registered. Otherwise the entity's own lookup decides,
        /// and that result may also be null.
        /// </summary>
        public EntityComponent GetEntityComponent(EntityID entityID, EntityComponentType componentType)
        {
            Entity e;
            if (entities.TryGetValue(entityID, out e))
            {
                return e.GetEntityComponent(componentType);
            }
            return null;
        }

        /// <summary>
        /// Returns null for a global type that no scene object or ensure rule supplied, and for any
        /// type after LevelDestory.
        /// </summary>
        public GlobalComponent GetGlobalComponent(GlobalComponentType globalComponentType)
        {
            return globalComponents[(int)globalComponentType];
        }

        /// <summary>
        /// Indexes entitySystems directly; callers cast the result to the concrete system type.
        /// </summary>
        public EntitySystem GetEntitySystem(EntitySystemType entitySystemType)
        {
            return entitySystems[(int)entitySystemType];
        }

        #endregion

        #region Level Phase

        /*
         * Level Phase
         * VALIDATE
         * INIT
         * PAUSE
         * DESTROY
         * */

        public void LevelValidate(Level level)
        {
            //Validate Entity Component
            var comp = level.GetComponentsInChildren<EntityComponent>();
            // For each EntityComponent under the level, logs an error when its GameObject has no
            // Entity. It also asserts that no other component on that object reports the same
            // ComponentType, because the pending queue keyed by entity keeps only one component
            // per type.
            foreach (var c in comp)
            {
                //check owner
                if (c.GetComponent<Entity>() == null)
                {
                    Logger.LogError("Designer : Invalid Entity , no Entity Component", c.gameObject);
                }

                // Compares every pair on the object, so n components cost n² checks. The other ==
                // c test skips the component itself.
                foreach (var other in c.gameObject.GetComponents<EntityComponent>())
                {
                    Logger.Assert(other == c || other.ComponentType != c.ComponentType, "same entity component " + c.ComponentType.ToString(), c.gameObject);
                }
            }

            //check creature skate: one object,only one skate material
            var skatesms = level.GetComponentsInChildren<CreatureMotionSkateMaterial>();
            // Asserts that each skate material is the only one on its GameObject.
            foreach (var sm in skatesms)
            {
                Logger.Assert(sm.gameObject.GetComponents<CreatureMotionSkateMaterial>().Length == 1, "multi creature skate material not support", sm.gameObject);
            }

        }


        /// <summary>
        /// Rebuilds the level state. It empties the component maps and entity tables, registers
        /// every Entity under the level with a static ID, collects the scene's global components,
        /// creates any missing required globals, and then lets every system run its own LevelInit.
        /// Components of the registered entities are only queued here and initialise on the next
        /// PreTick.
        /// </summary>
        public void LevelInit(Level level)
        {
            Current = this;
            //check
            Logger.Assert(level);

            //Reset
            for (int i = 0; i < (int)EntityComponentType.ECT_COUNT; ++i)
            {
                // New maps replace the old ones instead of clearing them. An iterator copy taken
                // before this call therefore still walks the previous level's map.
                components[i] = new SortedComponentMap();
            }
            entities.Clear();
            sortedEntity.Clear();


            //Entity
            {
                // Called without an argument, GetComponentsInChildren includes the level object
                // itself but skips inactive children, so entities on inactive objects are not
                // registered here.
                var entityArray = level.GetComponentsInChildren<Entity>();
                foreach (var e in entityArray)
                {
                    // Entities tagged MyDoor only log a debug message; their registration below is
                    // unchanged.
                    if (e.CompareTag("MyDoor"))
                    {
                        UnityEngine.Debug.Log("Es mi puerta en el ECS");
                    }

                    // Each entity gets its ID from IDGeneratorSystem.NextStaticID, in the order
                    // the hierarchy search returns them. RegisterEntity asserts that the entity
                    // had no valid ID before.
                    RegisterEntity(new EntityID(IDGeneratorSystem.NextStaticID(e)), e);
                }

                //if there are no physics global context,add
                if (level.GetComponent<PhysicsGlobalContext>() == null)
                {
                    // Adds a PhysicsGlobalContext to the level root when none is present, before
                    // the global-component scan below.
                    level.gameObject.AddComponent<PhysicsGlobalContext>();
                }
            }

            //gc
            {
                // FindObjectsOfType searches all loaded scenes for active objects, not only this
                // level. Each component found fills the slot of its ComponentType and is
                // initialised at once.
                var globalArray = UnityEngine.Object.FindObjectsOfType<GlobalComponent>();
                for (int i = 0; i < globalArray.Length; ++i)
                {
                    var globalType = (int)globalArray[i].ComponentType;
                    // A second global component of the same type in the scene trips this assert.
                    // Slots start empty because Init allocates them and LevelDestory sets them to
                    // null.
                    Logger.Assert(globalComponents[globalType] == null);
                    globalComponents[globalType] = globalArray[i];
                    globalArray[i].Init();
                }
                // Runs after the scene scan, so only required types with no scene instance are
                // created.
                EnsureGlobal(level);

            }

            //AllSystem
            for (int i = 0; i < entitySystems.Length; ++i)
            {
                // Systems see the level only after entities are registered and the globals are in
                // place.
                entitySystems[i].LevelInit(level);
            }
        }


        /// <summary>
        /// Forwards the pause to every system in index order. Components and global components
        /// receive no call.
        /// </summary>
        public void LevelPause(Level level)
        {
            //AllSystem
            for (int i = 0; i < entitySystems.Length; ++i)
            {
                entitySystems[i].LevelPause(level);
            }
        }

        /// <summary>
        /// Resets and drops every global component, lets each system tear down, then empties the
        /// recent-change lists. Entity and component maps are kept until the next LevelInit
        /// rebuilds them.
        /// </summary>
        public void LevelDestory(Level level)
        {
            //gc
            for (int i = 0; i < globalComponents.Length; ++i)
            {
                if (globalComponents[i] != null)
                {
                    // Reset runs before the slot is set to null, so the assert in the next
                    // LevelInit finds the slot empty.
                    globalComponents[i].Reset();
                    globalComponents[i] = null;
                }

            }


            //AllSystem
            for (int i = 0; i < entitySystems.Length; ++i)
            {
                entitySystems[i].LevelDestory(level);
            }

            for (int i = 0; i < recentChangeComponents.Length; ++i)
            {
                // Only the lists are cleared; the RecentChange objects created in Init are kept
                // for the next level.
                recentChangeComponents[i].chList.Clear();
            }
        }

        #endregion

        #region SLOW TICK 

        /// <summary>
        /// Drains the add and remove queues when their static counters are above zero, processing
        /// adds before removals. Each counter is zeroed just before its queue is processed.
        /// </summary>
        public void PreTick(int tickID)
        {
            //very dirty
            if (_nextframePending > 0)
            {
                _nextframePending = 0;
                // Queued components get tickID as their init tick, so scene entities registered in
                // LevelInit take the first PreTick's tick, not the tick they were registered on.
                ProcessPendingAddComponents(tickID);
            }
            if (_nextframeRemoving > 0)
            {
                _nextframeRemoving = 0;
                ProcessPendingRemoveComponents(tickID);
            }
        }


        /*
         * Slow down Tick , take care
         * Enemy AI
         * Check Point Restore
         * Life Time control
         * 
         * other ...
         * 
         * */
        public void SlowTick(int tickID)
        {
            // Runs only the systems listed in logicSystemsSlowTickOrder, in that order, skipping
            // null slots. Each listed system must be an EntityLogicSystem; otherwise the as-cast
            // yields null and the Tick call throws. How often SlowTick runs is up to its caller.
            for (int i = 0; i < logicSystemsSlowTickOrder.Length; ++i)
            {
                var index = (int)logicSystemsSlowTickOrder[i];
                var sys = entitySystems[index];
                if (sys != null)
                {
                    (sys as EntityLogicSystem).Tick(tickID);
                }
            }
        }
        #endregion

        #region FAST TICK

        /// <summary>
        /// Seconds since TickStart while a tick is open, otherwise 0. For example, TickStart at
        /// 12.50 and a read at 12.53 gives 0.03.
        /// </summary>
        public static float CurTickUsed {
            get {
                return isTicking ? Time.realtimeSinceStartup - TickBegin : 0f;
            }
        }

        /// <summary>
        /// Marks the frame start for FrameUsed and zeroes the per-frame snapshot time.
        /// </summary>
        public static void FrameBegin()
        {
            frameBegin_ = Time.realtimeSinceStartup;
            FrameSnapShotProc = 0f;
        }

        /// <summary>
        /// Seconds since the last FrameBegin; the value keeps growing if FrameBegin is not called
        /// each frame.
        /// </summary>
        public static float FrameUsed {
            get {
                return Time.realtimeSinceStartup - frameBegin_;
            }
        }

        /// <summary>
        /// Pair with TickEnd: CurTickUsed is non-zero only between the two calls.
        /// </summary>
        public static void TickStart()
        {
            isTicking = true;
            TickBegin = Time.realtimeSinceStartup;
        }
        /// <summary>
        /// Stores the tick's duration. For example, a start at 5.000 and an end at 5.008 give
        /// LastTickUsed 0.008 seconds.
        /// </summary>
        public static void TickEnd()
        {
            isTicking = false;
            LastTickUsed = Time.realtimeSinceStartup - TickBegin;
        }

        /// <summary>
        /// Reset at the start of each Tick. TickComponentCount counts components actually ticked,
        /// while ComponentCount counts every component visited.
        /// </summary>
        public static int TickComponentCount = 0;
        public static int ComponentCount = 0;
        public static float TickBegin = 0;
        public static bool isTicking = false;
        public static float LastTickUsed = 0;

        private static float frameBegin_ = 0f;

        public static int LeftTick = 0;

        /// <summary>
        /// between each frame
        /// </summary>
        public static float FrameSnapShotProc = 0f;//snapshot time used in 1 frame

        /// <summary>
        /// Runs one logic step in four stages: the logic systems in logicSystemsTickOrder, then
        /// every component type in logicComponentsTickOrder, then a snapshot send on a server, and
        /// in any net game the snapshot manager and network counters. Only components that are both
        /// aoiActive and enabled take part. A type missing from the tick table, such as
        /// ECT_CreatureSensor, is never ticked here.
        /// </summary>
        public void Tick(int tickID)
        {
            TickComponentCount = 0;
            ComponentCount = 0;
            int sysLen = logicSystemsTickOrder.Length;
            for (int i = 0; i < sysLen; ++i)
            {
                // As in SlowTick, each listed system must derive from EntityLogicSystem.
                var index = (int)logicSystemsTickOrder[i];
                var sys = entitySystems[index];
                if (sys != null)
                {
                    (sys as EntityLogicSystem).Tick(tickID);
                }
            }
            //tick component, especially for vehicle
            //update player input
            //update other not process in system or entity
            bool isNetGame = Game.isNetGame;
            // Both flags are read once per Tick, so a change made during the component loop takes
            // effect on the next Tick.
            bool hasAuth = Game.hasAuthority;

            // Stays null outside a net game and is used only inside the isNetGame branches.
            RecentChange red = null;
            int len = logicComponentsTickOrder.Length;
            for (int i = 0; i < len; ++i)
            {
                int _componentType = (int)logicComponentsTickOrder[i];
                var mapp = components[_componentType];

                //change list
                if (isNetGame)
                {
                    // The type's change list is cleared right before its components run, so it
                    // holds only this tick's entries.
                    red = recentChangeComponents[_componentType];
                    red.chList.Clear();
                }

                // The count is captured once when the loop starts. All components of one type
                // finish before the next type begins.
                for (int j = 0, k = mapp.components.Count; j < k; ++j)
                {
                    var c = mapp.components[j];
                    ++ComponentCount;
                    // componentIdx is refreshed on every Tick to the component's current position
                    // in its type list, including for inactive components.
                    c.componentIdx = j;
                    if (c.aoiActive && c.enabled)
                    {
                        // With authority, every active component ticks. Without it, components
                        // flagged AuthorityTickOnly are skipped. Example on a client without
                        // authority: 10 components, 7 of them active and 3 of those
                        // AuthorityTickOnly, give ComponentCount 10, TickComponentCount 4 and 7
                        // change-list entries.
                        if (hasAuth || !c.AuthorityTickOnly)
                        {
                            ++TickComponentCount;
                            c.Tick(tickID);
                        }

                        if (isNetGame)
                        {
                            // Active components enter the change list even when the authority
                            // check skipped their Tick.
                            red.chList.Add(c);
                        }
                    }
                }


            }

            // The server sends its snapshot after all components have ticked, so the snapshot
            // reflects this step's state.
            if (Game.isServer)
            {
                SnapShotSystem.SendNetSnap(tickID);
            }

            if (Game.isNetGame)
            {
                //c/s
                SimpleSingleton<SnapShotMgr>.Instance.Tick();
                // Both singletons advance once per logic Tick in any net game, on server and
                // client alike.
                MonoSingleton<GameNetWorkSystem>.Instance.SendRecvCounter();
            }
        }

        #endregion

        #region RENDER

        /**
         * Render in main thread
         * */
        public void Render(float deltaTime, float mix)
        {
            // Components of each type in behaviourComponentsRenderOrder render first, filtered by
            // aoiActive and enabled; the behaviour systems render after them. deltaTime and mix
            // are passed through unchanged.
            for (int j = 0, len = behaviourComponentsRenderOrder.Length; j < len; ++j)
            {
                var _componentType = (int)behaviourComponentsRenderOrder[j];
                var _components = components[_componentType];
                for (int i = 0, k = _components.components.Count; i < k; ++i)
                {
                    var c = _components.components[i];
                    if (c.aoiActive && c.enabled)
                    {
                        c.Render(deltaTime, mix);
                    }
                }
            }



            // Each listed system must be an EntityBehaviourSystem; the assert fires otherwise.
            for (int i = 0; i < behaviourSystemsRenderOrder.Length; ++i)
            {
                var index = (int)behaviourSystemsRenderOrder[i];
                var sys = entitySystems[index];
                if (sys != null)
                {
                    var beh = (sys as EntityBehaviourSystem);
                    Logger.Assert(beh != null);

                    beh.Render(deltaTime, mix);
                }
            }
        }

        /// <summary>
        /// Calls LateRender on the behaviour systems only, in the same order as Render. Components
        /// get no late pass.
        /// </summary>
        public void LateRender(float deltaTime, float mix)
        {
            for (int i = 0; i < behaviourSystemsRenderOrder.Length; ++i)
            {
                var index = (int)behaviourSystemsRenderOrder[i];
                var sys = entitySystems[index];
                if (sys != null)
                {
                    var beh = (sys as EntityBehaviourSystem);
                    Logger.Assert(beh != null);

                    beh.LateRender(deltaTime, mix);
                }
            }

        }

        #endregion

        public void Rollback(int tickID)
        {
        }

        #region COMPONENT

        //system sorted by idx
        public static EntityComponentType[] logicOrNormalComponentsInitOrder = {
            //base entity logic
            EntityComponentType.ECT_Ragdoll,
            EntityComponentType.ECT_Skeleton,

            //collector
            EntityComponentType.ECT_TriggerCollector,
            EntityComponentType.ECT_CollisionCollector,
            EntityComponentType.ECT_Cutscene,

            EntityComponentType.ECT_GroundChekcer,
            EntityComponentType.ECT_SphereSensor,
            EntityComponentType.ECT_SensorCollector,
            EntityComponentType.ECT_AreaSensor,
            EntityComponentType.ECT_Area,

            EntityComponentType.ECT_BouyancyBody,
            EntityComponentType.ECT_BouyancyFluid,

            EntityComponentType.ECT_ItemCollector,

            //scenario
            EntityComponentType.ECT_ScalePlatform,
            EntityComponentType.ECT_UnfiromPlatform,
            EntityComponentType.ECT_RotatePlatform,
            EntityComponentType.ECT_MoveablePlatform,

            EntityComponentType.ECT_Timeline,

            EntityComponentType.ECT_OverlayDialog,

            EntityComponentType.ECT_ForceController,
            EntityComponentType.ECT_LeashController,
            EntityComponentType.ECT_LeashRope,

            EntityComponentType.ECT_SingleLeash,
            EntityComponentType.ECT_VelocityPlaneLimitZone,
            EntityComponentType.ECT_LeashReactor,


            EntityComponentType.ECT_SimpleSingleLeash,
            EntityComponentType.ECT_SimpleDoubleLeash,

            EntityComponentType.ECT_InteractiveUI,

            EntityComponentType.ECT_Counter,

            EntityComponentType.ECT_CreatureHitReceiverSwitch,
            EntityComponentType.ECT_CreatureAttachMaterialSwitch,
            EntityComponentType.ECT_CreatureAttachJointSwitch,
            EntityComponentType.ECT_CreatureCountSwitch,
            EntityComponentType.ECT_CreatureLimbTriggerSwitch,


            EntityComponentType.ECT_CollisionCollectorSwitch,

            EntityComponentType.ECT_SparepartPackageSwitch,

            EntityComponentType.ECT_SparepartSwitch,

            EntityComponentType.ECT_TriggerSwitch,

            EntityComponentType.ECT_EventSwitch,

            EntityComponentType.ECT_ToggleSwitch,

            EntityComponentType.ECT_GoodTapeSwitch,

            EntityComponentType.ECT_GoodGrabSwitch,

            EntityComponentType.ECT_CounterSwitch,
            EntityComponentType.ECT_LeverSwitch,
            EntityComponentType.ECT_LeashLeverSwitch,

            EntityComponentType.ECT_BeaconSwitch,

            EntityComponentType.ECT_SimpleSingleLeashPointSwitch,
            EntityComponentType.ECT_NiceBoatSwitch,

            EntityComponentType.ECT_CreatureLimbStunTrigger,
            EntityComponentType.ECT_CreatureLimbCountSwitch,
            EntityComponentType.ECT_CreatureLimbMatchTrigger,

            EntityComponentType.ECT_TimerEventTrigger,

            EntityComponentType.ECT_GroupSwitch,

            EntityComponentType.ECT_DelaySwitch,

            EntityComponentType.ECT_JointBreakSwitch,

            EntityComponentType.ECT_TimerSwitch,

            EntityComponentType.ECT_EventSequence,

            EntityComponentType.ECT_FlipIt,

            EntityComponentType.ECT_SnapPoint,
            EntityComponentType.ECT_SnapLine,

            EntityComponentType.ECT_CoinBot,
            EntityComponentType.ECT_CoinContainer,

            EntityComponentType.ECT_NiceBoatDock,
            EntityComponentType.ECT_NiceBoat,

            EntityComponentType.ECT_SimpleRope,

            EntityComponentType.ECT_Fence,

            EntityComponentType.ECT_SimpleInteraction,
            EntityComponentType.ECT_CollectItem,

            EntityComponentType.ECT_InputDevice,
            EntityComponentType.ECT_NetInputDevice,
            EntityComponentType.ECT_InputVibration,

            EntityComponentType.ECT_CreatureSkeleton,
            EntityComponentType.ECT_CreatureRagdoll,
            EntityComponentType.ECT_CreatureInput,
            EntityComponentType.ECT_CreatureAIInput,
            EntityComponentType.ECT_CreatureHitReceiver,
            EntityComponentType.ECT_CreatureSensor,
            EntityComponentType.ECT_Creature,
            EntityComponentType.ECT_NetNPC,
            EntityComponentType.ECT_NetPlayer,


            //must be exec after Sensor
            EntityComponentType.ECT_CreatureCountChecker,

            EntityComponentType.ECT_EntityStatus,
            EntityComponentType.ECT_EntityRespawn,

            EntityComponentType.ECT_CreatureAI,
            EntityComponentType.ECT_CreatureDrag,

            EntityComponentType.ECT_VirtualCamera,

            EntityComponentType.ECT_NetBody,
            EntityComponentType.ECT_NetNPC,
            EntityComponentType.ECT_NetPlayer,

            EntityComponentType.ECT_InterplateComponent,

            //constraint
            EntityComponentType.ECT_PointConstraint,
            EntityComponentType.ECT_OrientConstraint,
            EntityComponentType.ECT_SizeConstraint,

            //flyPath
            EntityComponentType.ECT_FlyPathComp,
            EntityComponentType.ECT_FlyConnector,
            EntityComponentType.ECT_FlyPathObj,
            EntityComponentType.ECT_ToggleEntityComponent,
            EntityComponentType.ECT_TimerEntityComponent,
            EntityComponentType.ECT_TimeLimitCollectGroup,
            EntityComponentType.ECT_TimerCountDown,

            EntityComponentType.ECT_CreatureCollisionBounceHandler,

            EntityComponentType.ECT_StepCountDown,
            EntityComponentType.ECT_TimeLimitStepCountCheck,

            EntityComponentType.ECT_SequenceStepChecker,

            EntityComponentType.ECT_Screw,
            EntityComponentType.ECT_ScrewVfx,

            EntityComponentType.ECT_CollisionSoundEffect,

            EntityComponentType.ECT_SpringMill,
            EntityComponentType.ECT_Mill,

            EntityComponentType.ECT_FollowUp,
            EntityComponentType.ECT_Teleport,
            EntityComponentType.ECT_SyncWithPlatform,


            //level logic
            EntityComponentType.ECT_SimpleMoveObject,
            EntityComponentType.ECT_SplineMoveObject,
            EntityComponentType.ECT_SplineSlider,
            EntityComponentType.ECT_RollingRock,

            EntityComponentType.ECT_CreatureAttachMaterial,
            EntityComponentType.ECT_CreatureAttachJoint,

            EntityComponentType.ECT_SupportPad,

            EntityComponentType.ECT_ColorVanishObject,
            EntityComponentType.ECT_ColorBlockCluster,
            EntityComponentType.ECT_ColorBlock,
            EntityComponentType.ECT_ColorPlatform,
            EntityComponentType.ECT_ShrinkNumberPanel,
            EntityComponentType.ECT_Lever,
            EntityComponentType.ECT_DoubleLeashLever,
            EntityComponentType.ECT_Balloon,
            EntityComponentType.ECT_Beacon,
            EntityComponentType.ECT_SymbolButton,

            EntityComponentType.ECT_GoodTape,
            EntityComponentType.ECT_GoodGrab,

            EntityComponentType.ECT_ConveyorBelt,

            EntityComponentType.ECT_Saw,

            EntityComponentType.ECT_SparepartGenerator,
            EntityComponentType.ECT_SparepartDye,
            EntityComponentType.ECT_SparepartPackage,
            EntityComponentType.ECT_Sparepart,
            EntityComponentType.ECT_SparepartDestructor,
            EntityComponentType.ECT_JointCover,

            EntityComponentType.ECT_BoostZone,
            EntityComponentType.ECT_Trampoline,
            EntityComponentType.ECT_GoodSeesaw,
            EntityComponentType.ECT_BrokenRoller,
            EntityComponentType.ECT_ControledRoller,
            EntityComponentType.ECT_SealedRoller,

            EntityComponentType.ECT_CreatureLimbChecker,
            EntityComponentType.ECT_CreatureLimbTriggerChecker,
            EntityComponentType.ECT_CreatureLimbSqueezeProtector,

            EntityComponentType.ECT_SequenceTriggerMatch,

            EntityComponentType.ECT_ItemAreaGroup,

            //break
            EntityComponentType.ECT_BreakPlatform,

            EntityComponentType.ECT_SubLevel,

            EntityComponentType.ECT_Vehicle,
            EntityComponentType.ECT_VehicleValve,
            EntityComponentType.ECT_VehicleInputSplit,
            EntityComponentType.ECT_VehicleInputSingle,

            EntityComponentType.ECT_MovingPlatformInput,
            EntityComponentType.ECT_CreatureColliderIgnorer,
            EntityComponentType.ECT_Weapon,

            EntityComponentType.ECT_BreakAbleJoint,

            EntityComponentType.ECT_Challenge,
            EntityComponentType.ECT_ChallengeItem,

            EntityComponentType.ECT_CoinSprinkle,

            EntityComponentType.EST_DisableRBRange,
            EntityComponentType.ECT_LifeControl,
        };
        /// <summary>
        /// Position in this array is the only thing that orders component updates within a step.
        /// Every component of one type ticks before any component of the next type. A registered
        /// type absent from this list is initialised but never ticked.
        /// </summary>
        public static EntityComponentType[] logicComponentsTickOrder = { //system sorted by idx
            //base entity logic
            EntityComponentType.ECT_Ragdoll,
            EntityComponentType.ECT_Skeleton,

            //vehicle input must be exec before vehicle
            EntityComponentType.ECT_Vehicle,
            EntityComponentType.ECT_VehicleInputSplit,
            EntityComponentType.ECT_VehicleInputSingle,

            //collector
            EntityComponentType.ECT_TriggerCollector,
            EntityComponentType.ECT_CollisionCollector,
            EntityComponentType.ECT_Cutscene,
            EntityComponentType.ECT_Weapon,

            EntityComponentType.ECT_InputDevice,
            EntityComponentType.ECT_NetInputDevice,

            EntityComponentType.ECT_GroundChekcer,
            EntityComponentType.ECT_SphereSensor,
            EntityComponentType.ECT_SensorCollector,
            EntityComponentType.ECT_AreaSensor,

            EntityComponentType.ECT_BouyancyBody,
            EntityComponentType.ECT_BouyancyFluid,

            //scenario
            EntityComponentType.ECT_ScalePlatform,
            EntityComponentType.ECT_RotatePlatform,
            EntityComponentType.ECT_MoveablePlatform,
            EntityComponentType.ECT_UnfiromPlatform,
            //TimeLine
            EntityComponentType.ECT_Timeline,
            //Counter
            EntityComponentType.ECT_Counter,
            //PutInButton
            EntityComponentType.ECT_InteractiveUI,

            EntityComponentType.ECT_SimpleMoveObject,
            EntityComponentType.ECT_SplineMoveObject,
            EntityComponentType.ECT_SplineSlider,
            EntityComponentType.ECT_RollingRock,

            EntityComponentType.ECT_CreatureAttachMaterial,
            EntityComponentType.ECT_CreatureAttachJoint,

            EntityComponentType.ECT_SupportPad,

            EntityComponentType.ECT_ColorVanishObject,
            EntityComponentType.ECT_ColorBlockCluster,
            EntityComponentType.ECT_ColorBlock,
            EntityComponentType.ECT_ColorPlatform,
            EntityComponentType.ECT_ShrinkNumberPanel,
            EntityComponentType.ECT_Lever,
            EntityComponentType.ECT_DoubleLeashLever,
            EntityComponentType.ECT_Balloon,
            EntityComponentType.ECT_Beacon,

            EntityComponentType.ECT_BoostZone,
            EntityComponentType.ECT_Trampoline,
            EntityComponentType.ECT_GoodSeesaw,
            EntityComponentType.ECT_BrokenRoller,
            EntityComponentType.ECT_ControledRoller,
            EntityComponentType.ECT_SealedRoller,

            EntityComponentType.ECT_GoodTape,
            EntityComponentType.ECT_GoodGrab,

            EntityComponentType.ECT_ConveyorBelt,

            EntityComponentType.ECT_Saw,

            EntityComponentType.ECT_SparepartGenerator,
            EntityComponentType.ECT_SparepartDye,
            EntityComponentType.ECT_SparepartPackage,
            EntityComponentType.ECT_Sparepart,
            EntityComponentType.ECT_SparepartDestructor,
            EntityComponentType.ECT_JointCover,

            EntityComponentType.ECT_SymbolButton,

            EntityComponentType.ECT_OverlayDialog,

            EntityComponentType.ECT_FlipIt,

            EntityComponentType.ECT_CreatureRagdoll,
            EntityComponentType.ECT_Creature,

            //must be exec after Sensor
            EntityComponentType.ECT_CreatureCountChecker,

            EntityComponentType.ECT_CreatureInput,
            EntityComponentType.ECT_CreatureHitReceiver,
            EntityComponentType.ECT_CreatureAI,
            EntityComponentType.ECT_CreatureDrag,

            EntityComponentType.ECT_NetBody,
            EntityComponentType.ECT_NetNPC,
            EntityComponentType.ECT_NetPlayer,

            //vehicle
            EntityComponentType.ECT_VirtualCamera,

            EntityComponentType.ECT_CreatureLimbChecker,
            EntityComponentType.ECT_CreatureLimbTriggerChecker,
            EntityComponentType.ECT_CreatureLimbSqueezeProtector,

            EntityComponentType.ECT_CounterSwitch,

            //puzzle tool
            EntityComponentType.ECT_SequenceTriggerMatch,

            EntityComponentType.ECT_CreatureLimbStunTrigger,
            EntityComponentType.ECT_CreatureLimbCountSwitch,
            EntityComponentType.ECT_CreatureLimbMatchTrigger,

            EntityComponentType.ECT_TimerEventTrigger,

            EntityComponentType.ECT_GoodTapeSwitch,

            EntityComponentType.ECT_GoodGrabSwitch,


            EntityComponentType.ECT_LeverSwitch,
            EntityComponentType.ECT_LeashLeverSwitch,

            EntityComponentType.ECT_BeaconSwitch,

            EntityComponentType.ECT_SimpleSingleLeashPointSwitch,
            EntityComponentType.ECT_NiceBoatSwitch,

            EntityComponentType.ECT_CreatureHitReceiverSwitch,
            EntityComponentType.ECT_CreatureAttachMaterialSwitch,
            EntityComponentType.ECT_CreatureAttachJointSwitch,
            EntityComponentType.ECT_CreatureCountSwitch,
            EntityComponentType.ECT_CreatureLimbTriggerSwitch,

            EntityComponentType.ECT_CollisionCollectorSwitch,

            EntityComponentType.ECT_SparepartPackageSwitch,
            EntityComponentType.ECT_SparepartSwitch,

            EntityComponentType.ECT_TriggerSwitch,

            EntityComponentType.ECT_EventSwitch,

            EntityComponentType.ECT_ToggleSwitch,

            EntityComponentType.ECT_GroupSwitch,
            EntityComponentType.ECT_DelaySwitch,
            EntityComponentType.ECT_JointBreakSwitch,

            EntityComponentType.ECT_TimerSwitch,

            EntityComponentType.ECT_EventSequence,

            EntityComponentType.ECT_SnapPoint,
            EntityComponentType.ECT_SnapLine,

            EntityComponentType.ECT_CoinBot,
            EntityComponentType.ECT_CoinContainer,

            EntityComponentType.ECT_NiceBoatDock,
            EntityComponentType.ECT_NiceBoat,

            EntityComponentType.ECT_SimpleRope,

            EntityComponentType.ECT_Fence,

            EntityComponentType.ECT_SimpleInteraction,
            EntityComponentType.ECT_CollectItem,

            EntityComponentType.ECT_ForceController,
            EntityComponentType.ECT_LeashController,
            EntityComponentType.ECT_LeashRope,

            EntityComponentType.ECT_SingleLeash,
            EntityComponentType.ECT_VelocityPlaneLimitZone,
            EntityComponentType.ECT_LeashReactor,


            EntityComponentType.ECT_SimpleSingleLeash,
            EntityComponentType.ECT_SimpleDoubleLeash,

            EntityComponentType.ECT_PointConstraint,
            EntityComponentType.ECT_OrientConstraint,
            EntityComponentType.ECT_SizeConstraint,
            EntityComponentType.ECT_FlyPathComp,
            EntityComponentType.ECT_FlyConnector,
            EntityComponentType.ECT_FlyPathObj,
            EntityComponentType.ECT_ToggleEntityComponent,
            EntityComponentType.ECT_TimerEntityComponent,
            EntityComponentType.ECT_TimeLimitCollectGroup,
            EntityComponentType.ECT_TimerCountDown,

            EntityComponentType.ECT_CreatureCollisionBounceHandler,

            EntityComponentType.ECT_StepCountDown,
            EntityComponentType.ECT_TimeLimitStepCountCheck,

            EntityComponentType.ECT_SequenceStepChecker,

            //critical component:do follow up
            EntityComponentType.ECT_EntityRespawn,

            //screw component:update auth
            EntityComponentType.ECT_Screw,
            EntityComponentType.ECT_ScrewVfx,

            EntityComponentType.ECT_CollisionSoundEffect,

            EntityComponentType.ECT_SpringMill,
            EntityComponentType.ECT_Mill,

            EntityComponentType.ECT_FollowUp,
            EntityComponentType.ECT_Teleport,
            EntityComponentType.ECT_SyncWithPlatform,

            EntityComponentType.ECT_ItemAreaGroup,

            //break
            EntityComponentType.ECT_BreakPlatform,

            EntityComponentType.ECT_SubLevel,

            EntityComponentType.ECT_BreakAbleJoint,

            //vehicle valve must be exec after joint break
            EntityComponentType.ECT_VehicleValve,

            EntityComponentType.ECT_MovingPlatformInput,
            EntityComponentType.ECT_CreatureColliderIgnorer,

            EntityComponentType.ECT_CreatureFootPrint,

            EntityComponentType.ECT_ChallengeItem,
            EntityComponentType.ECT_EntityStatus,


            EntityComponentType.ECT_CoinSprinkle,

            EntityComponentType.EST_DisableRBRange,
            EntityComponentType.ECT_Challenge,

            EntityComponentType.ECT_LifeControl,
        };

        /// <summary>
        /// One slot per component type, null until Init fills it. In a net game Tick refills each
        /// ticked type's list with that step's active components, and LevelDestory empties the
        /// lists.
        /// </summary>
        public static RecentChange[] recentChangeComponents = new RecentChange[(int)EntityComponentType.ECT_COUNT];

        /// <summary>
        /// ProcessPendingAddComponents initialises these after every logic-or-normal type in the
        /// same batch. Validate warns about any entry whose class does not derive from
        /// EntityBehaviourComponent.
        /// </summary>
        public static EntityComponentType[] behaviourComponentsInitOrder = {
            EntityComponentType.ECT_CreatureUI,
            EntityComponentType.ECT_CreatureAvatar,
            EntityComponentType.ECT_CreatureBodyBehaviour,
            EntityComponentType.ECT_CreatureFootPrint,
            EntityComponentType.ECT_CreatureOutfit,
        };

        /// <summary>
        /// Component types whose Render runs each frame, in this order. SimpleMoveObject and the
        /// three constraint types are also in the logic tick table, so those types both tick and
        /// render.
        /// </summary>
        public static EntityComponentType[] behaviourComponentsRenderOrder = {

            EntityComponentType.ECT_CreatureUI,
            EntityComponentType.ECT_CreatureAvatar,
            EntityComponentType.ECT_CreatureBodyBehaviour,
            EntityComponentType.ECT_CreatureFootPrint,
            EntityComponentType.ECT_CreatureOutfit,

            EntityComponentType.ECT_SimpleMoveObject,
            EntityComponentType.ECT_PointConstraint,
            EntityComponentType.ECT_OrientConstraint,
            EntityComponentType.ECT_SizeConstraint,
        };

        /// <summary>
        /// These arrays are indexed by the component-type integer and sized to the enum's _COUNT.
        /// </summary>
        public static int[] ComponentNetStatusIdx = new int[(int)EntityComponentType.ECT_COUNT];

        /// <summary>
        /// Global-component counterpart of ComponentNetStatusIdx, sized to GCT_COUNT.
        /// </summary>
        public static int[] GComponentNetStatusIdx = new int[(int)GlobalComponentType.GCT_COUNT];
        #endregion

        #region SYSTEM

        /// <summary>
        /// Lists logic systems together with inline notes on the precedence they need relative to
        /// each other.
        /// </summary>
        public static EntitySystemType[] logicSystemsInitOrder = {
            //create hand must be exec before camera
            EntitySystemType.EST_CameraSystem,
            //must be exec before device system
            EntitySystemType.EST_CreatureAIInputSystem,
            EntitySystemType.EST_CreatureRegisterSystem,
            EntitySystemType.EST_CreatureDeviceSystem,

            EntitySystemType.EST_ForceControllerSystem,

            EntitySystemType.EST_BouyancySystem,

            EntitySystemType.EST_LimbSqueeseProtectorSystem,

            EntitySystemType.EST_ECSDebugSystem,

            EntitySystemType.EST_CheckPointSystem,
            EntitySystemType.EST_VibrationSystem,


            EntitySystemType.EST_InterpolateLogicSystem,

            //single component
            EntitySystemType.EST_VehicleSystem,

            EntitySystemType.EST_StatusSystem,
            EntitySystemType.EST_RespawnSystem,

            EntitySystemType.EST_SubLevelSystem,

            EntitySystemType.EST_SaveLoadSystem,

            EntitySystemType.EST_PhysicsSystem,


            EntitySystemType.EST_ChatSystem,


            EntitySystemType.EST_ChallengeAreaSystem,
        };
        /// <summary>
        /// SlowTick runs these systems in this order. None of them appears in
        /// logicSystemsTickOrder, so each is updated only through SlowTick.
        /// </summary>
        public static EntitySystemType[] logicSystemsSlowTickOrder = {
            EntitySystemType.EST_ItemCollectSystem,

            EntitySystemType.EST_InteractiveUISystem,
            EntitySystemType.EST_KeepInDistanceSystem,

            EntitySystemType.EST_LimbHintSystem,

            EntitySystemType.EST_ParticleSystem,

            EntitySystemType.EST_CheckPointSystem,

            EntitySystemType.EST_ChallengeAreaSystem,

            EntitySystemType.EST_RespawnSystem,


            EntitySystemType.EST_SaveLoadSystem,
        };

        //all order is follow level layer design
        public static EntitySystemType[] logicSystemsTickOrder = {
            //must be exec before device system
            EntitySystemType.EST_CreatureRegisterSystem,
            //create hand must be exec before camera
            EntitySystemType.EST_CameraSystem,
            //must be exec before device system
            EntitySystemType.EST_CreatureAIInputSystem,

            EntitySystemType.EST_CreatureDeviceSystem,
            EntitySystemType.EST_VibrationSystem,

            EntitySystemType.EST_ConstantForceSystem,

            EntitySystemType.EST_ForceControllerSystem,
            EntitySystemType.EST_BouyancySystem,

            //critical must be exec after force controller
            EntitySystemType.EST_LimbSqueeseProtectorSystem,
            EntitySystemType.EST_CreatureColliderIgnorerSystem,


            EntitySystemType.EST_InterpolateLogicSystem,
            EntitySystemType.EST_VehicleSystem,
            EntitySystemType.EST_FlyPathSystem,

            EntitySystemType.EST_SpawnSystem,
         
            EntitySystemType.EST_StatusSystem,
            EntitySystemType.EST_SubLevelSystem,

            EntitySystemType.EST_ChatSystem,

            EntitySystemType.EST_AOISystem,
        };

        public static EntityComponentType[] netSyncComponents = {
        };

        //AUTOGEN:NOT USE NOW
        //system sorted by idx
        public static EntitySystemType[] behaviourSystemsInitOrder = {
             EntitySystemType.EST_CameraRenderSystem,
        };

        /// <summary>
        /// Both Render and LateRender iterate this table, with InterpolateBehaviourSystem ahead of
        /// the camera render system.
        /// </summary>
        public static EntitySystemType[] behaviourSystemsRenderOrder = {
             EntitySystemType.EST_InterpolateBehaviourSystem,
             EntitySystemType.EST_CameraRenderSystem,
        };

        #endregion

        #region Dynamic

        /// <summary>
        /// Static and built by the first Init; it is null until then, so GetComponentType and
        /// Validate must not run before any Init.
        /// </summary>
        public static Dictionary<EntityComponentType, Type> ComponentTypeMap = null;
        #endregion

        #region Component command

        /// <summary>
        /// Empties the entity table and each component map in place. The pending add and remove
        /// queues, freshEntities and the global components are left as they are.
        /// </summary>
        public void Clear()
        {
            entities.Clear();

            for (int i = 0; i < (int)EntityComponentType.ECT_COUNT; ++i)
            {
                components[i].Clear();
            }
        }



        /// <summary>
        /// Looks the entity up before removing it so its GameObject can still be destroyed. The
        /// Unity bool check skips an ID that was never registered or whose object is already
        /// destroyed. Unity defers Object.Destroy to the end of the frame, while the ECS tables
        /// drop the entity immediately.
        /// </summary>
        public void DestroyEntity(EntityID entityID)
        {
            var e = GetEntity(entityID);
            RemoveEntity(entityID);

            if (e)
            {
                UnityEngine.Object.Destroy(e.gameObject);
            }
        }

        #endregion

        #region COMPONENT SYSTEM EXTERN

        /// <summary>
        /// Drops the entity from the entity table and from every per-type map. Remove is called on
        /// each map whether or not the entity has that component type. Component Remove callbacks
        /// and the pending queues are not touched here.
        /// </summary>
        protected void RemoveEntity(EntityID entityID)
        {
            entities.Remove(entityID);

            for (int i = 0; i < (int)EntityComponentType.ECT_COUNT; ++i)
            {
                components[i].Remove(entityID);
            }
        }
        #endregion

        #region ENTITIES COMMAND


        /// <summary>
        /// Turns queued components into live ones. Systems are notified first; then each
        /// logic-or-normal type and then each behaviour type is initialised with its entity ID and
        /// added to its map; finally every system receives the entities registered since the last
        /// call. Each type's queue is cleared after its pass, so a type listed twice in an init
        /// table, such as ECT_NetNPC, initialises only on its first appearance.
        /// </summary>
        public void ProcessPendingAddComponents(int tickID)
        {
            //1.sys first
            for (int i = 0; i < (int)EntitySystemType.EST_COUNT; ++i)
            {
                // Systems receive the whole pending array before any entry is initialised or
                // cleared, so they see every component queued in this batch. GetEntitySystem has
                // no null check, so every system slot must be filled.
                GetEntitySystem((EntitySystemType)i).OnPendingComment(pendingAddComponents);
            }

            //getecomp,createecomp,registercomp
            //like a dependency chain

            //3.init logicOrNormal component
            //can get logic or normal component only
            for (int i = 0; i < logicOrNormalComponentsInitOrder.Length; ++i)
            {
                int _componentType = (int)logicOrNormalComponentsInitOrder[i];
                var dict = pendingAddComponents[_componentType];

                foreach (var pair in dict)
                {
                    var component = pair.Value;
                    Logger.Assert(component != null);
                    if (component != null)
                    {
                        // Init runs before the component enters components[type], so during its
                        // own Init it is not yet visible to an iterator over its type. Components
                        // of types earlier in the order are already visible.
                        component.Init(pair.Key, tickID);
                        components[_componentType].Add(pair.Key, component);
                    }
                }

                dict.Clear();
            }

            //2.init behaviour component
            //behaviour component can not get  normal logic component
            for (int i = 0; i < behaviourComponentsInitOrder.Length; ++i)
            {
                int _componentType = (int)behaviourComponentsInitOrder[i];
                var dict = pendingAddComponents[_componentType];
                foreach (var pair in dict)
                {
                    var component = pair.Value;
                    Logger.Assert(component != null);

                    // Unlike the pass above, a null entry is not skipped here; the assert is the
                    // only guard.
                    component.Init(pair.Key, tickID);
                    components[_componentType].Add(pair.Key, component);
                }

                dict.Clear();
            }

            // Systems receive the fresh entities only after all of those entities' queued
            // components are initialised and stored.
            for (int i = 0; i < entitySystems.Length; ++i)
            {
                entitySystems[i].RegisterEntities(freshEntities);
            }
            //4. opt:because  freshEntities alway empty in next frame
            freshEntities.Clear();
        }

        /// <summary>
        /// Calls Remove(tickID) on each queued component, type by type in enum index order, then
        /// empties that type's queue. Taking components out of the per-type maps is left to
        /// RemoveEntity and _RemoveComponent.
        /// </summary>
        public void ProcessPendingRemoveComponents(int tickID)
        {

            //process destroyed entities
            for (int i = 0; i < pendingDestroyComponents.Length; ++i)
            {
                var dict = pendingDestroyComponents[i];
                foreach (var pair in dict)
                {
                    var component = pair.Value;
                    Logger.Assert(component != null);
                    component.Remove(tickID);
                }

                dict.Clear();
            }
        }





        public void SweepGarbage()
        {

        }

        #endregion

        #region ENTITIES




        /// <summary>
        /// Returns null for an unknown ID; it does two lookups, ContainsKey and then the indexer.
        /// </summary>
        public Entity GetEntity(EntityID entityID)
        {
            return entities.ContainsKey(entityID) ? entities[entityID] : null;
        }

        /// <summary>
        /// Initialises the entity with the current tick, stores it, marks it fresh for the systems
        /// and queues every component it reports. Components are found by asking the entity for
        /// each type from 0 to ECT_COUNT-1, one per type. Raising _nextframePending makes the next
        /// PreTick process the queue.
        /// </summary>
        public void RegisterEntity(EntityID id, Entity e)
        {
            Logger.Assert(!e.entityID.IsValid, "entity is already init");

            e.Init(id, TimeCounter.TickID);
            // Keyed by e.entityID as set by Init, not by the id argument directly.
            entities[e.entityID] = e;
            freshEntities.Add(e);

            for (int i = 0; i < (int)EntityComponentType.ECT_COUNT; ++i)
            {
                var c = e.GetEntityComponent((EntityComponentType)i);

                if (c == null) { continue; }

                _AddComponent(e.entityID, c);
            }

            // The queued components are processed on the next PreTick, not during this call.
            ++_nextframePending;
        }

        /// <summary>
        /// Instantiates the prefab and registers its root Entity under the caller's ID. When the
        /// root has no Entity, the copy is destroyed and null is returned. Entities on child
        /// objects of the copy are not registered.
        /// </summary>
        public Entity CreateEntity(GameObject prefab, uint Id)
        {
            var newE = UnityEngine.Object.Instantiate(prefab);
            var e = newE.GetComponent<Entity>();
            if (e == null)
            {
                UnityEngine.Object.Destroy(newE);
                return null;
            }

            RegisterEntity(new EntityID(Id), e);
            return e;
        }

        /// <summary>
        /// Builds an entity at runtime. It adds Entity first, then the class mapped to each
        /// requested type, and registers the result with a dynamic ID so RegisterEntity picks up
        /// those components. For example, passing {ECT_Counter} adds a Counter and queues it for
        /// the next PreTick.
        /// </summary>
        public Entity CreateEntity(string name, EntityComponentType[] addedComponent)
        {
            var gobj = new GameObject(name);
            var e = gobj.AddComponent<Entity>();
            for (int i = 0; i < addedComponent.Length; ++i)
            {
                gobj.AddComponent(GetComponentType(addedComponent[i]));
            }

            RegisterEntity(new EntityID(IDGeneratorSystem.NextDynamicID()), e);
            return e;
        }




        #endregion

        #region TEMP CACHE 

        //temp data
        private List<Entity> freshEntities;

        private SortedDictionary<EntityID, EntityComponent>[] pendingAddComponents;//temp cache:just add 1 frame
        private SortedDictionary<EntityID, EntityComponent>[] pendingDestroyComponents;//temp cache:just remove 1 frame

        #endregion

        #region DYNAMIC ACCESS

        /// <summary>
        /// The assert reports an unregistered type. If execution continues past it, the indexer
        /// throws KeyNotFoundException.
        /// </summary>
        public static Type GetComponentType(EntityComponentType type)
        {
            Logger.Assert(ComponentTypeMap.ContainsKey(type));
            return ComponentTypeMap[type];
        }

        #endregion

        #region COMPONENT EDIT - EXTERN FUNCTION

        //unsafe ,since this function call directly
        public EntityComponent GetOrCreateEntityComponent(Entity e, EntityComponentType componentType)
        {
            //if exist
            EntityComponent c = e.GetEntityComponent(componentType);
            // Unity's bool conversion also treats a destroyed component as missing, so a new
            // component is added in that case.
            if (c) { return c; }

            //else
            return AddEntityComponent(e, componentType);
        }

        //unsafe ,since this function call directly
        public EntityComponent AddEntityComponent(Entity e, EntityComponentType componentType)
        {
            // The entity must already be registered. The assert message names the GameObject and
            // the component type.
            Logger.Assert(entities.ContainsKey(e.entityID), "GameObj:" + e.name + "|Component:" + componentType.ToString());

            // The entity creates the component itself; a null result leaves the ECS tables
            // untouched.
            var c = e._AddEntityComponent(componentType);
            if (c == null) { return null; }

            _AddComponent(e.entityID, c);
            return c;
        }

        /// <summary>
        /// Queues a component under its own ComponentType and entity ID; a second queue for the
        /// same pair before PreTick replaces the first. Queuing alone does not schedule processing.
        /// PreTick drains the queues only while _nextframePending is above zero, and RegisterEntity
        /// is what raises it.
        /// </summary>
        private void _AddComponent(EntityID id, EntityComponent component)
        {
            Logger.Assert(component != null);
            var intCType = (int)component.ComponentType;
            pendingAddComponents[intCType][id] = component;
        }





        //unsafe ,since this function call directly
        private void _RemoveComponent(Entity e, EntityComponentType _componentType)
        {
            // Removes from both the live map and the add queue, so a component added and removed
            // before PreTick is never initialised.
            int type = (int)_componentType;
            components[type].Remove(e.entityID);
            pendingAddComponents[type].Remove(e.entityID);
        }

        //unsafe ,since this function call directly
        public bool RemoveEntityComponent(Entity e, EntityComponentType componentType)
        {
            Logger.Assert(entities.ContainsKey(e.entityID), "GameObj:" + e.name + "|Component:" + componentType.ToString());
            // The ECS tables are updated before the entity is asked, so they no longer list the
            // component even when the entity returns false.
            _RemoveComponent(e, componentType);

            //remove component in Entity
            if (!e._RemoveEntityComponent(componentType))
            {
                return false;
            }

            return true;
        }

        #endregion






        #region GLOBAL COMPONENT

        /// <summary>
        /// Indexed by GlobalComponentType. LevelInit fills it from the scene and from EnsureGlobal,
        /// and LevelDestory resets each slot to null.
        /// </summary>
        public GlobalComponent[] globalComponents;

        #endregion

        #region Sorted ENTITY
        public Dictionary<string, int> simpleKV = new Dictionary<string, int>();
        public List<EntityID> sortedEntity = new List<EntityID>();

        private uint maxEntityID = 1;
        #endregion

        #region public

        /// <summary>
        /// Indexed by EntitySystemType; filled once in InitSystem and kept across levels.
        /// </summary>
        public EntitySystem[] entitySystems;
        #endregion


        /// <summary>
        /// Registered entities sorted by ID; LevelInit clears it and RegisterEntity fills it.
        /// </summary>
        public SortedDictionary<EntityID, Entity> entities;
        /// <summary>
        /// components[(int)type] is the live map for that type; LevelInit replaces every map with a
        /// new one.
        /// </summary>
        public SortedComponentMap[] components;




        /// <summary>
        /// Maps each required global type to the full name of the class that provides it.
        /// GenEnsureGlobalConfig builds it and EnsureGlobal reads it.
        /// </summary>
        public Dictionary<GlobalComponentType, string> ensureGlobal = new Dictionary<GlobalComponentType, string>();

        /// <summary>
        /// Static, so the pending counts are shared by every ECS instance. PreTick on any instance
        /// zeroes them and drains only that instance's own queues.
        /// </summary>
        private static int _nextframeRemoving = 0;
        private static int _nextframePending = 0;
        /// <summary>
        /// Cursor over one type's map by position; GetSibling reads another type's component for
        /// the entity under the cursor. It assumes the map keeps components and sortedID at
        /// matching indices.
        /// </summary>
        public struct EntityComponentIterator
        {
            ECS ecs;
            SortedComponentMap dict;

            public void Init(ECS ecs, EntityComponentType componentType)
            {
                this.ecs = ecs;
                this.dict = ecs.components[(int)componentType];
                // -1 places the cursor before the first entry.
                this.index = -1;
            }

            private int index;
            public EntityComponent Current {
                get {
                    // Valid only after MoveNext has returned true; at -1 or past the end, the list
                    // index throws.
                    return dict.components[index];
                }
            }
            private EntityID curKey;
            /// <summary>
            /// Advances and records the entity ID at the new position for GetSibling. Returns false
            /// once the last entry has been passed, leaving the cursor on that last entry.
            /// </summary>
            public bool MoveNext()
            {
                if (index + 1 < dict.sortedID.Count)
                {
                    ++index;
                    curKey.id = dict.sortedID[index];
                    return true;
                }

                return false;
            }

            public EntityComponent GetSibling(EntityComponentType componentType)
            {
                // Looks up the current entity's component of another type; GetComponentDirect
                // decides what a missing entry returns.
                return ecs.components[(int)componentType].GetComponentDirect(curKey);
            }
        }

        /// <summary>
        /// Shared cursor reused by GetComponentIterator; callers receive value copies.
        /// </summary>
        public EntityComponentIterator iterator;

        /// <summary>
        /// Backing field for Current; assigning it directly skips the IsCurrentNull update.
        /// </summary>
        public static ECS mCurrent = null;
    }
}
