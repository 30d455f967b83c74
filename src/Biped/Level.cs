/*
 * Drives one level scene from load to teardown and is reachable through the static CurLevel. Awake
 * sets static flags and per-scene helpers, can rebuild a level saved by the level editor, and
 * resolves this scene's level id. Start finds or adds the per-scene singletons, starts the
 * LevelMode and then builds the ECS in Init. Each frame Update turns elapsed time into a whole
 * number of simulation ticks; each Tick steps the ECS, the level mode and an optional sub-level
 * behavior tree before Render draws. SetLevelComplete records results on the side that calls it
 * and, on a server, broadcasts them, and OnLevelComplete applies the same results on receivers.
 * OnDestroy undoes the static and singleton state in roughly reverse order.
 */
using System.Collections.Generic;
using UnityEngine;
using BehaviorDesigner.Runtime;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.IO;
using LevelEditor.Core;
using UnityEngine.Playables;

namespace Biped
{
    [GameMessageSink]
    public class Level : MonoBehaviour
    {
        /// <summary>
        /// UI setup stage value; InitLevelUI is empty and the one field of this type is never read
        /// here, so nothing branches on it.
        /// </summary>
        public enum LevelUIState
        {
            LevelUIState_None,
            LevelUIState_Start,
            LevelUIState_Idle,
        }

        /// <summary>
        /// Subset of creatures whose IsLocalPlayer was true when AddCreature ran; RemoveCreature
        /// does not take entries out of it.
        /// </summary>
        [System.NonSerialized] public List<Creature> localCreatures = new List<Creature>();
        /// <summary>
        /// Every creature passed to AddCreature, in arrival order; OnDestroy destroys each of these
        /// components.
        /// </summary>
        [System.NonSerialized] public List<Creature> creatures = new List<Creature>();
        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so it is null between levels; OnLevelComplete
        /// checks it before touching any instance state.
        /// </summary>
        [System.NonSerialized] public static Level CurLevel = null;

        /// <summary>
        /// Created in Init; the rest of the class mostly goes through ECS.Current rather than this
        /// reference.
        /// </summary>
        [System.NonSerialized] public ECS ecs;

        /// <summary>
        /// When true Unity steps physics itself and FixedUpdate runs Tick and Render; when false
        /// Update runs ticks and calls Physics.Simulate by hand.
        /// </summary>
        public bool useFixedUpdate = false;
        public LevelMode levelMode;
        public List<GameObject> playerPrefab;
        public List<GameObject> entityPrefab;
        [System.NonSerialized] public Scene scene;
        /// <summary>
        /// Starts true, so until other code clears it the level runs unit-test paths: ConfigVar
        /// loading, Timer updates, the UnitTestRoot and unconditional ticking.
        /// </summary>
        [System.NonSerialized] public static bool isUnitTest = true;
        public float AOIPause = 30;
        /// <summary>
        /// Spawn transforms; for editor-made levels Awake appends one more loaded object whose name
        /// marks it as a start position.
        /// </summary>
        public List<Transform> bornPoint;
        public int fps = 60;
        /// <summary>
        /// Ticks advanced per press of the inspector advance flag while ecsDebug is on.
        /// </summary>
        public int stepFrameCount = 1;
        public bool keepDistance = true;
        /// <summary>
        /// Played once at tick 2 of a fresh start, skipped when resuming from a save slot or
        /// reconnecting.
        /// </summary>
        public Timeline initCamreaView;
        /// <summary>
        /// Optional ending director whose play state UpdateLevelTimeLineState copies into
        /// lvTimeLineState every frame.
        /// </summary>
        public PlayableDirector animLevelEnding;
        public enum LevelTimelineState
        {
            LEVEL_TIMELINE_NONE,
            LEVEL_TIMELINE_START,
            LEVEL_TIMELINE_DELAY,
            LEVEL_TIMELINE_PAUSE,
            LEVEL_TIMELINE_PLAYING,
            LEVEL_TIMELINE_END,
        }
        /// <summary>
        /// Initial virtual camera object; Awake disables its Cinemachine component when loading
        /// from a save or reconnecting so the opening view does not override the restored one.
        /// </summary>
        public GameObject initCamrea;
        /// <summary>
        /// Unit-test root found among children; Awake hides it and Start shows and initialises it
        /// only when isUnitTest is set.
        /// </summary>
        [System.NonSerialized] [Header("Runtime")]
        UnitTestRoot unitTest = null;
        public bool ecsDebug = false;
        /// <summary>
        /// Inspector single-step trigger in ECS debug mode; Update consumes it and sets it back to
        /// false.
        /// </summary>
        public bool advance = false;
        public int goalSublLevelIndex;
        public bool isTrainningLevel;
        public bool loadUI;
        /// <summary>
        /// Optional tree that Tick runs by hand only on the side with authority, since Start puts
        /// the BehaviorManager in manual mode.
        /// </summary>
        public BehaviorTree subLevelBT;

        /// <summary>
        /// Per-scene setting copied into the static isSlowLevelStatic in Awake so static readers
        /// see it.
        /// </summary>
        [SerializeField]
        private bool isSlowLevel;

        public int nSceneLevelId = -1;

        /// <summary>
        /// True only for slow levels on a server running on Switch; all three conditions must hold.
        /// </summary>
        public static bool IsSlowLevelForNet
        {
            get
            {
                return isSlowLevelStatic && Game.isServer && Application.platform == RuntimePlatform.Switch;
            }
        }
        private LevelUIState bInitLevelUI;

        /// <summary>
        /// Static copy of isSlowLevel for the current level; it keeps the last loaded level's value
        /// after that level is destroyed.
        /// </summary>
        static bool isSlowLevelStatic = false;

        /// <summary>
        /// Becomes true on EAllLoadFinish; net games hold ticks past tick 0 until then.
        /// </summary>
        bool allplayerReady = false;
        /// <summary>
        /// Name of the scene that receives the LoadedLevel root when rebuilding an editor-made
        /// level.
        /// </summary>
        private static string mSceneName = "LevelBaseSingle";
        public static string SceneName
        {
            get => mSceneName;
            internal set => mSceneName = value;
        }

        public LevelTimelineState lvTimeLineState = Level.LevelTimelineState.LEVEL_TIMELINE_NONE;
        [SerializeField]
        public bool isLevelOfLevelEditor;
        /// <summary>
        /// Reset to false by every Awake and set again only when the inspector flag
        /// isLevelOfLevelEditor is on.
        /// </summary>
        public static bool IsLevelOfLevelEditor = false;
        public static bool BackFromLevelEditor = false;
        /// <summary>
        /// Path of the editor save file to load; when null or empty Awake falls back to a file
        /// under persistentDataPath.
        /// </summary>
        public static string LevelName = null;

        void Awake()
        {

            // 在awake阶段赋值给静态值，解决incontrol使用问题
            isSlowLevelStatic = isSlowLevel;

            // Reuses a PopChatSystem already on this object, otherwise adds one, and points the
            // static instance at it before Init.
            PopChatSystem.Instance = gameObject.GetComponent<PopChatSystem>();
            if (PopChatSystem.Instance == null)
                PopChatSystem.Instance = gameObject.AddComponent<PopChatSystem>();
            PopChatSystem.Instance.Init();

            IsLevelOfLevelEditor = false;

            if (isLevelOfLevelEditor)
            {
                IsLevelOfLevelEditor = true;

                if (string.IsNullOrEmpty(LevelName))
                {
                    // Default editor save location inside persistentDataPath, used when no level
                    // name was set beforehand.
                    LevelName = Path.Combine(Application.persistentDataPath + "/testsave/testsave.txt");
                }

                EditorLevelLoader editorLevelLoader = new EditorLevelLoader();
                LE_SaveLoadData loadData = editorLevelLoader.LoadLevel(LevelName);
                // Loaded objects get a shared root moved into the SceneName scene so they live
                // there, not in whatever scene is active.
                GameObject loadedScene = new GameObject("LoadedLevel");
                SceneManager.MoveGameObjectToScene(loadedScene, SceneManager.GetSceneByName(Level.SceneName));
                foreach (var data in loadData.LevelObjects)
                {
                    // Objects carrying AutoRegisterEntity keep their own parent; only the rest are
                    // grouped under LoadedLevel.
                    if (data.Instance != null && data.Instance.gameObject != null)
                        if (data.Instance.gameObject.GetComponent<AutoRegisterEntity>() == null)
                        {
                            data.Instance.gameObject.transform.parent = loadedScene.transform;
                        }
                }

                //预制体特殊赋值
                for (int i = 0; i < loadData.LevelObjects.Length; i++)
                {
                    // Entries with no instance are skipped rather than failing the name test.
                    var gameObejct = loadData.LevelObjects[i].Instance?.gameObject;
                    if(gameObejct == null)
                        continue;
                    if (gameObejct.name.Contains("BornPoint") || gameObejct.name.Contains("PlayerStartPosition"))
                    {
                        bornPoint.Add(gameObejct.transform);
                        // Stops after the first match, so at most one editor start point is
                        // appended even if several exist.
                        break;
                    }
                }

            }

            // Assigned after the editor load so CurLevel is set before the awake event and before
            // Start passes it to the level mode.
            CurLevel = this;

            PS5Manager.PremiumZone = true;
            // allplayerReady changes only through this handler, which OnDestroy unregisters.
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EAllLoadFinish, OnAllLoadFinish);
            SimpleSingleton<AICustomRecord>.Instance.Reset();
            scene = gameObject.scene;
            // Script mode means physics moves only through the Physics.Simulate call in Update's
            // tick loop.
            Physics.simulationMode = useFixedUpdate ? SimulationMode.FixedUpdate : SimulationMode.Script;
            unitTest = GetComponentInChildren<UnitTestRoot>();
            if (unitTest)
            {
                unitTest.gameObject.SetActive(false);
            }
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELevelAwake, this);

            InitLevelUI();

            InitLevelSelect();
            // Stored for later use; stays -1 when no table row matches.
            nSceneLevelId = GetLevelIdBySceneName();
            if (SaveLoadSystem.isLoadFromSave || GameState.isReConnect)
            {
                if (initCamrea)
                    initCamrea.GetComponent<Cinemachine.CinemachineVirtualCameraBase>().enabled = false;
            }
        }

        int GetLevelIdBySceneName()
        {
            // Searches the level table in row order and returns the first row whose scene name
            // string contains this scene's name; for scene "Lv01" a row naming "Lv01_A" matches.
            // Returns -1 when nothing matches.
            var sceneName = scene.name;
            if(sceneName != null)
            {
                var levelTable = ExcelDataManager.GetInstance().GetLevelDataTableReader();
                for(int i = 0; i < levelTable.GetSheetDataLength();i++)
                {
                    var data = levelTable.GetLevelSheetData_byIndex(i);
                    if(data != null)
                    {
                        if (data.strLevelSceneName.Contains(sceneName))
                            return data.levelId;
                    }          
                }
            }
            return -1;
        }

        /// <summary>
        /// Matches the other way round from GetLevelIdBySceneName: the scene name must contain a
        /// row's scene name plus ".unity". The first match sets curLevelSelected; with no match or
        /// no table it stays as it was.
        /// </summary>
        void InitLevelSelect()
        {
            var levelDataTableReader = ExcelDataManager.GetInstance().GetLevelDataTableReader();
            if (levelDataTableReader != null)
            {
                for (int i = 0; i < levelDataTableReader.GetSheetDataLength(); i++)
                {
                    var levelDataTableItem = levelDataTableReader.GetLevelSheetData_byIndex(i);
                    if (levelDataTableItem != null)
                    {
                        if (scene.name.Contains(levelDataTableItem.strLevelSceneName + ".unity"))
                        {
                            SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected = (uint)levelDataTableItem.levelId;
                            Logger.LogInfo("cur unit test select lv is:" + SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected.ToString());
                            break;
                        }
                    }
                }
            }
        }

        void InitLevelUI()
        {

        }

        void Init()
        {
            // Init runs from Start after the level mode has started, so the ECS is built only once
            // per-scene singletons and the mode exist.
            SceneManager.SetActiveScene(scene);

            ChangeSkyBox changeSkyBox = GameObject.FindObjectOfType<ChangeSkyBox>();
            if (changeSkyBox != null)
            {
                changeSkyBox.SetLightning();
            }
            // A fresh ECS per level; LevelInit receives this level, and OnDestroy later calls
            // LevelDestory and Destroy on the current ECS.
            ecs = new ECS();
            ecs.Init();
            ECS.Current.LevelInit(this);
            TimeCounter.Init();

            if (Level.isUnitTest)
            {
                // In unit-test runs settings are read from the settings file and any missing
                // entries are written back; OnDestroy saves them again.
                ConfigVar.Load(ConfigVar.SettingFileName);
                ConfigVar.SaveNotExist(ConfigVar.SettingFileName);
            }
        }
        // Use this for initialization
        void Start()
        {
            // Switch presents every second vertical blank and PS5 every one; OnDestroy puts Switch
            // back to 1.
            if (Application.platform == RuntimePlatform.Switch)
            {
                QualitySettings.vSyncCount = 2;
            }
            else if (Application.platform == RuntimePlatform.PS5)
            {
                QualitySettings.vSyncCount = 1;
            }

            Shader.DisableKeyword("_SWITCH");

            // We need to destroy the BehaviorManager for each scene since the behavior refers
            // to game objects within the scene
            BehaviorManager.instance = GetComponent<BehaviorManager>();
            if (BehaviorManager.instance == null)
                BehaviorManager.instance = gameObject.AddComponent<BehaviorManager>();

            // Each per-scene helper reuses a component already on this object or adds one, and the
            // static instance points at it until OnDestroy clears it.
            DialogSystem.Instance = gameObject.GetComponent<DialogSystem>();
            if (DialogSystem.Instance == null)
                DialogSystem.Instance = gameObject.AddComponent<DialogSystem>();
            DialogSystem.Instance.Init(transform);

            PhyMatConfig.Instance = gameObject.GetComponent<PhyMatConfig>();
            if (PhyMatConfig.Instance == null)
                PhyMatConfig.Instance = gameObject.AddComponent<PhyMatConfig>();

            // Touching these singletons only forces their creation at level start; their return
            // values are discarded.
            SimpleSingleton<ArchiveManager>.GetInstance();
            SimpleSingleton<Logger>.GetInstance();
            MonoSingleton<DebugUI>.GetInstance();
            MonoSingleton<BipedInputControl>.GetInstance();
            SimpleSingleton<Timer>.GetInstance();
            MonoSingleton<Timestamp>.GetInstance();
            SceneManager.SetActiveScene(scene);

            // Falls back to a base LevelMode with default limits when none is assigned in the
            // inspector.
            if (levelMode == null)
            {
                levelMode = gameObject.AddComponent<LevelMode>();
            }

            // CurLevel is this level here, since Awake assigned it.
            levelMode.Initialize(CurLevel);
            levelMode.ModeStart();

            if (Level.isUnitTest && unitTest)
            {
                unitTest.gameObject.SetActive(true);
                unitTest.Init();
                MonoSingleton<Trophy>.GetInstance();
            }
            DialogSystem.Instance.RegisterHandler(transform);
            Init();

            if (BehaviorManager.instance)
            {
                // Manual interval stops trees from updating on their own; only the subLevelBT tick
                // inside Tick advances them.
                BehaviorManager.instance.UpdateInterval = UpdateIntervalType.Manual;
            }
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELevelStart, this);

            MonoSingleton<SoundManager>.GetInstance().ResumeLevelMusic();
            GameUIDataUtil.GetInstance().ResetTime();

            // EnterLevelStat reports whether archive data changed, and the archive is saved only
            // then.
            var dirtyBits = ArchiveManager.data.EnterLevelStat((int)SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected);
            if (dirtyBits)
            {
                SimpleSingleton<ArchiveManager>.Instance.Save();
            }

            GameMenuManager.GetInstance().HideMenu(GameMenuType.Game_Menu_Loading);

            // Signals the startup optimisation state that the level is prepared and leaves that
            // state.
            if (StartOptimization.instance)
            {
                StartOptimization.instance.levelPrepare = true;
                StartOptimization.instance.ExitState(null);

                Debug.Log("[Start Optimization] Level Prepare Complete !!!");
            }
        }

        /// <summary>
        /// Inspector flag that switches Update to step-only debugging.
        /// </summary>
        bool DebugECS { get { return ecsDebug; } }

        /// <summary>
        /// Disables device input for the given tick count, through the ECS creature input system;
        /// does nothing when there is no ECS or that system is absent.
        /// </summary>
        public void DisableInput(int tickCount, bool resetInput = false)
        {
            if (ECS.Current != null)
            {
                var cinputs = ECS.Current.GetEntitySystem(EntitySystemType.EST_CreatureDeviceSystem) as CreatureDeviceInputSystem;
                if (cinputs != null)
                {
                    cinputs.DisableInput(tickCount, resetInput);
                }
            }
        }

        /// <summary>
        /// Same lookup as DisableInput; quietly does nothing without a current ECS or input system.
        /// </summary>
        public void EnableInput()
        {
            if (ECS.Current != null)
            {
                var cinputs = ECS.Current.GetEntitySystem(EntitySystemType.EST_CreatureDeviceSystem) as CreatureDeviceInputSystem;
                if (cinputs != null)
                {
                    cinputs.EnableInput();
                }
            }
        }

        /// <summary>
        /// Cancels a pending timed re-enable started by the tick-count DisableInput overload.
        /// </summary>
        public void KillInputDisableTimer()
        {
            if (ECS.Current != null)
            {
                var cinputs = ECS.Current.GetEntitySystem(EntitySystemType.EST_CreatureDeviceSystem) as CreatureDeviceInputSystem;
                if (cinputs != null)
                {
                    cinputs.KillInputDisableTimer();
                }
            }
        }

        /// <summary>
        /// Overload without a tick count, passed straight to the input system.
        /// </summary>
        public void DisableInput(bool resetInput = false)
        {
            if (ECS.Current != null)
            {
                var cinputs = ECS.Current.GetEntitySystem(EntitySystemType.EST_CreatureDeviceSystem) as CreatureDeviceInputSystem;
                if (cinputs != null)
                {
                    cinputs.DisableInput(resetInput);
                }
            }
        }
        void OnAllLoadFinish(object ev)
        {
            allplayerReady = true;
        }
        /// <summary>
        /// Tick 0 is allowed before all players are ready, so the level can take its first tick
        /// while a net game is still loading.
        /// </summary>
        bool CanUpdate { get { return Level.isUnitTest || Game.isLocal || allplayerReady || TimeCounter.TickID == 0; } }
        /// <summary>
        /// Stricter than CanUpdate: in a net game logic counts as running only after readiness and
        /// past tick 0.
        /// </summary>
        public bool LogicIsRunning { get { return Level.isUnitTest || Game.isLocal || (allplayerReady && TimeCounter.TickID > 0); } }
        void Update()
        {
            // Unit-test runs drive the Timer singleton from here.
            if (Level.isUnitTest)
            {
                SimpleSingleton<Timer>.Instance.Update();
            }

            // In fixed-update mode Update only advances the counter and slow ticks; FixedUpdate
            // handles Tick and Render, so the shared frame work below is skipped.
            if (useFixedUpdate)
            {
                TimeCounter.Update();
                ECS.Current.SlowTick(TimeCounter.TickID);
                return;
            }

            float deltaTime = Time.deltaTime;
            // Net games measure real time between frames from realtimeSinceStartup in seconds, so
            // time scale has no effect; e.g. 100.00 then 100.02 gives a 0.02 s step.
            if (Game.isNetGame)
            {
                float currentTime = UnityEngine.Time.realtimeSinceStartup;
                deltaTime = currentTime - TimeCounter.PrevRealTimeMs;
                TimeCounter.PrevRealTimeMs = currentTime;
            }

            if (!DebugECS)
            {
                if (CanUpdate)
                {
                    if (TimeCounter.TickID > 0)
                    {

                        {
                            // TimeCounter turns elapsed time into a whole number of ticks,
                            // possibly zero or several per frame; each tick gets one fixed 1/60 s
                            // physics step right after its logic.
                            int tickCount = TimeCounter.Update(deltaTime);
                            for (int i = 0; i < tickCount; i++)
                            {
                                Tick();
                                Physics.Simulate(1f / 60f);
                            }
                        }

                        //tick进度慢1帧，会导致一些碰撞作用消失（球体检测，射线检测，collider不产生碰撞效果，是collider的bug)

                        {
                            // Slow ticks have their own counter and run after the regular ticks of
                            // the same frame.
                            int tickCount = TimeCounter.SlowUpdate(deltaTime);
                            for (int i = 0; i < tickCount; i++)
                            {
                                ECS.Current.SlowTick(TimeCounter.TickID);
                            }
                        }

                    }
                    else if (TimeCounter.TickID == 0)
                    {
                        // The tick 0 bootstrap runs one Tick straight away, without the time
                        // accumulator or a physics step.
                        Tick();
                    }
                }
            }
            else
            {
                // In debug mode time moves only on request: DebugUpdate yields ticks for
                // stepFrameCount and no physics step is taken.
                if (advance)
                {
                    int tickCount = TimeCounter.DebugUpdate(stepFrameCount);
                    for (int i = 0; i < tickCount; i++)
                    {
                        Tick();
                    }
                    advance = false;
                }
            }


            // Switch events, the timeline state and rendering run every frame whatever the tick
            // branch decided, including in debug mode.
            SimpleSingleton<SwitchEventManager>.GetInstance().Update();
            UpdateLevelTimeLineState();
            Render();



        }

        void LateUpdate()
        {
            // Late rendering uses the same delta and mix values the TimeCounter gave Render.
            ECS.Current.LateRender(TimeCounter.DeltaTime, TimeCounter.MixValue);
        }

        public void FixedUpdate()
        {
            if (useFixedUpdate)
            {
                Tick();
                Render();
            }
        }
        /// <summary>
        /// One simulation step in a fixed order: counter, network pre-tick, ECS PreTick then Tick,
        /// level mode at 1/60 s, then LastTick is recorded before the sub-level tree and the
        /// one-shot checks.
        /// </summary>
        public void Tick()
        {
            TimeCounter.Tick();
            GameNetWorkSystem.NetPrevTick();
            ECS.Current.PreTick(TimeCounter.TickID);
            ECS.Current.Tick(TimeCounter.TickID);

            if (levelMode != null)
            { levelMode.Tick(1f / 60f); }

            TimeCounter.LastTick = TimeCounter.TickID;

            // Only the side with authority runs the sub-level tree.
            if (subLevelBT != null && Game.hasAuthority)
            {
                BehaviorManager.instance.Tick(subLevelBT);
            }

            // Tick 2 of a fresh start (load index 0) triggers the opening camera timeline once,
            // unless reconnecting.
            if (TimeCounter.TickID == 2 && SaveLoadSystem.TargetLoadIndx == 0)
            {
                if (initCamreaView && !GameState.isReConnect)
                {
                    initCamreaView.Do();
                }

            }

            // One-shot beacon check: after tick 20, the first time the gaming menu is shown, a
            // notice appears for a fresh main level with a positive beacon value; beaconNotice is
            // set even when no notice is shown, so the check never repeats.
            if (!beaconNotice && !isUnitTest)
            {
                if (TimeCounter.TickID > 20)
                {
                    if (GameMenuManager.GetInstance().GetCurrentMenuState() == GameMenuStateType.Game_MenuState_Gaming)
                    {
                        if (!SaveLoadSystem.isLoadFromSave && !GameState.isReConnect)
                        {
                            if (SimpleSingleton<LevelDataUtils>.GetInstance().IsMainLevel((int)SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected) &&
                                SimpleSingleton<LevelDataUtils>.GetInstance().GetBeaconValue((int)SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected) > 0)
                            {
                                GameUIDataUtil.GetInstance().AddBeaconNotice(false, 2f);
                            }
                        }
                        beaconNotice = true;
                    }
                }
            }
        }

        /// <summary>
        /// Per-frame drawing for the ECS and then the level mode, with the TimeCounter delta and
        /// mix values.
        /// </summary>
        public void Render()
        {
            ECS.Current.Render(TimeCounter.DeltaTime, TimeCounter.MixValue);
            if (levelMode != null)
                levelMode.Render(TimeCounter.DeltaTime, TimeCounter.MixValue);
        }


        void OnDestroy()
        {
            if (Application.platform == RuntimePlatform.Switch)
            {
                QualitySettings.vSyncCount = 1;
            }

            if (MonoSingleton<SoundManager>.GetInstance())
                MonoSingleton<SoundManager>.GetInstance().StopLevelMusic();

            if (levelMode != null)
                levelMode.Dispose();

            if (ECS.Current != null)
            {
                // Holds the creature register; the value is not used after this call.
                var cpool = ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_CreatureRegister) as CreatureRegister;
                ECS.Current.LevelDestory(this);
            }

            for (int i = 0; i < creatures.Count; i++)
            {
                // Destroys the Creature components in the list, not their GameObjects.
                Object.Destroy(creatures[i]);
            }
            ECS.Current.Destroy();
            SimpleSingleton<SwitchEventManager>.GetInstance().DisposeData();

            // Settings are written before level-flagged config values are cleared, so level values
            // are saved first.
            ConfigVar.Save(ConfigVar.SettingFileName);
            ConfigVar.ClearConfigVar(ConfigVar.Flags.Level);

            PopChatSystem.Instance = null;
            DialogSystem.Instance.OnLevelDestroy();
            DialogSystem.Instance = null;

            BehaviorManager.instance = null;
            // If the level was not completed with authority, pending collectibles are dropped
            // instead of saved, so pickups from an unfinished run are not kept.
            if (IsLevelComplete && Game.hasAuthority)    // 取hasAuthority,保证多端发送相同数据
            {
                SimpleSingleton<ArchiveManager>.Instance.Save();
            }
            else
            {
                ArchiveManager.data.collectData.pendingCollect.Clear();
                ArchiveManager.data.collectData.pendingUnique.Clear();
            }

            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELevelTerm, null);
            // Counter reset, CurLevel cleared and the event handler removed, so no static state
            // points at this destroyed level.
            TimeCounter.Reset();
            CurLevel = null;
            PS5Manager.PremiumZone = false;

            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.EAllLoadFinish, OnAllLoadFinish);
        }

        /// <summary>
        /// Every creature is kept in creatures, but only non-NPCs go to the level mode, which can
        /// refuse them over team limits while they stay in this list.
        /// </summary>
        public void AddCreature(Creature creature)
        {
            creatures.Add(creature);
            if (creature.IsLocalPlayer)
            {
                localCreatures.Add(creature);
            }
            if (!creature.IsNPC)
            {
                levelMode.AddPlayer(creature);
            }
        }

        [System.NonSerialized]
        public bool IsTrainingLevelComplete = false;
        [System.NonSerialized]
        public bool IsMainLevelComplete = false;
        [System.NonSerialized]
        public bool IsLevelComplete = false;
        [System.NonSerialized]
        public int FinishUseTick = 0;
        [System.NonSerialized]
        public int LevelBadgeNum = 0;
        [System.NonSerialized]
        public float BeaconValue = 0;
        [System.NonSerialized]
        public int AvgMatch = 0;
        [System.NonSerialized]
        public int DeadCount = 0;
        /// <summary>
        /// Records the result on this side: the first call fills stats, archives the finish and
        /// schedules sublevel completion; a server also broadcasts it. Every call sends
        /// ELevelFinish, even repeats.
        /// </summary>
        public void SetLevelComplete(float delayTime)
        {
            uint curLevelSelected = SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected;
            int nLevelId = (int)curLevelSelected;
            LevelBadgeNum = ArchiveManager.data.collectData.GetLevelUniqueCollectCount(nLevelId);

            Logger.LogInfo($"SetLevelComplete: {nLevelId}");
            //做点延迟方便看到最终画面
            delayTime += 4f;
            if (!CurLevel.IsLevelComplete)
            {
                SubLevelSystem sublevelSystem = ECS.Current.GetEntitySystem(EntitySystemType.EST_SubLevelSystem) as SubLevelSystem;
                // Adds SaveLoadSystem.prevTick to the current tick; at 60 ticks per second, 5400
                // ticks are stored below as 90 seconds.
                FinishUseTick = TimeCounter.TickID + SaveLoadSystem.prevTick;
                if (SimpleSingleton<LevelDataUtils>.GetInstance().IsMainLevel(nLevelId))
                {
                    GameUIDataUtil.GetInstance().AddBeaconNotice(true, 0f);
                }

                //完成全部主线
                if (SimpleSingleton<LevelDataUtils>.GetInstance().IsMainLevel(nLevelId) && !ArchiveManager.data.IsLevelFinish(nLevelId))
                {
                    int levelGroupID = ExcelDataManager.GetInstance().GetLevelDataTableReader().GetLevelSheetData_byID(nLevelId).nGroupId;
                    int levelGroupCnt = ExcelDataManager.GetInstance().GetLevelGroupDataTableReader().GetSheetDataLength();
                    //最后一关的后一关判定全部完成
                    if (levelGroupID == levelGroupCnt)
                    {
                        IsMainLevelComplete = SimpleSingleton<LevelDataUtils>.GetInstance().GetFinishedMainLevelCnt(levelGroupID) == 0;
                    }
                }

                CreatureRegister cpool = ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_CreatureRegister) as CreatureRegister;
                // Read before this level's FinishLevelStat, so a count of zero means no level was
                // finished before this one.
                IsTrainingLevelComplete = ArchiveManager.data.GetFinishedLevelCount() == 0;
                AvgMatch = (ECS.Current.GetEntitySystem(EntitySystemType.EST_ChallengeAreaSystem) as ChallengeAreaSystem).CalcAverageScore();
                ArchiveManager.data.FinishLevelStat(nLevelId, cpool.deadCount, (int)(FinishUseTick * (1f / 60f)), AvgMatch);

                BeaconValue = SimpleSingleton<LevelDataUtils>.Instance.GetBeaconValue();

                GameState.isLevelComplete = true;
                // Set before scheduling, which blocks the whole block above from running again on
                // later calls.
                CurLevel.IsLevelComplete = true;
                if (delayTime < 1f / 60f)
                {
                    sublevelSystem.ForceLevelComplete();
                }
                else
                {
                    sublevelSystem.SetDelayLevelComplete(delayTime);
                }

                if (Game.isServer)
                {
                    // The server sends the adjusted delay as stayTime so receivers wait the same
                    // time before their sublevel system completes.
                    LevelCompleteMessage msg = Message.CreateMessage(NetMsgId.LevelComplete, true) as LevelCompleteMessage;
                    msg.bTrainingLevelComplete = IsTrainingLevelComplete;
                    msg.bMainLevelComplete = IsMainLevelComplete;
                    msg.avgMatch = AvgMatch;
                    msg.stayTime = delayTime;
                    msg.useTick = FinishUseTick;
                    msg.levelBadgeNum = ArchiveManager.data.collectData.GetLevelUniqueCollectCount(nLevelId);
                    msg.DeadTimes = cpool.deadCount;
                    msg.BeaconValue = BeaconValue;
                    msg.LevelID = nLevelId;
                    GameNetWorkSystem.BroadcastMessage(msg);
                }
            }

            Logger.LogInfo($"SetLevelComplete SendEvent EEvent.ELevelFinish  CompletedLevel:{nLevelId}");
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELevelFinish, nLevelId);
        }

        /// <summary>
        /// Receiver side of SetLevelComplete. It sets GameState.isLevelComplete even when no level
        /// is loaded. The badge count and beacon value come from local data, not from the message.
        /// </summary>
        [GameMessageHandler(NetMsgId.LevelComplete)]
        public static void OnLevelComplete(NetHost svr_, Message msg)
        {
            var completedMsg = msg as LevelCompleteMessage;
            GameState.isLevelComplete = true;
            if (CurLevel)
            {
                CurLevel.IsTrainingLevelComplete = completedMsg.bTrainingLevelComplete;
                CurLevel.IsMainLevelComplete = completedMsg.bMainLevelComplete;
                CurLevel.IsLevelComplete = true;
                CurLevel.FinishUseTick = completedMsg.useTick;
                if (ECS.Current != null)
                {
                    int nLevelId = completedMsg.LevelID;
                    CurLevel.LevelBadgeNum = ArchiveManager.data.collectData.GetLevelUniqueCollectCount(nLevelId);
                    if (SimpleSingleton<LevelDataUtils>.GetInstance().IsMainLevel(nLevelId))
                    {
                        GameUIDataUtil.GetInstance().AddBeaconNotice(true, 0f);
                    }

                    SubLevelSystem sublevelSystem = ECS.Current.GetEntitySystem(EntitySystemType.EST_SubLevelSystem) as SubLevelSystem;
                    // Uses stayTime as sent, which already includes the sender's extra four
                    // seconds.
                    sublevelSystem.SetDelayLevelComplete(completedMsg.stayTime);
                    // Ticks are turned into whole seconds the same way as on the sender; 3630
                    // ticks become 60 s after truncation.
                    ArchiveManager.data.FinishLevelStat(nLevelId, completedMsg.DeadTimes, (int)(completedMsg.useTick * (1f / 60f)), completedMsg.avgMatch);
                    CurLevel.BeaconValue = SimpleSingleton<LevelDataUtils>.Instance.GetBeaconValue();
                    CurLevel.AvgMatch = completedMsg.avgMatch;
                    CurLevel.DeadCount = completedMsg.DeadTimes;
                    Logger.LogInfo($"OnLevelComplete SendEvent EEvent.ELevelFinish CompletedLevel:{nLevelId}");
                    SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELevelFinish, nLevelId);
                }
            }
        }

        /// <summary>
        /// Removes the creature only from the level mode; creatures and localCreatures keep it.
        /// </summary>
        public void RemoveCreature(Creature creature)
        {
            levelMode.RemovePlayer(creature);
        }

        public void EnterUIMask()
        {
            GameMenuManager.GetInstance().ShowUIMask();
        }

        public void ExitUIMask()
        {
            GameMenuManager.GetInstance().HideUIMask();
        }

        public void EnterCinematicState(float stayTime)
        {
            GameMenuManager.GetInstance().AutoPlayCinematic(stayTime);
        }

        public void ExitCinematicState()
        {
            GameMenuManager.GetInstance().AutoExitCinematic();
        }

        /// <summary>
        /// Copies the ending director's playing, paused or delayed state into lvTimeLineState; any
        /// other state leaves the previous value, and no director leaves it unchanged.
        /// </summary>
        public void UpdateLevelTimeLineState()
        {
            if (animLevelEnding != null)
            {
                if (animLevelEnding.state == PlayState.Playing)
                {
                    lvTimeLineState = LevelTimelineState.LEVEL_TIMELINE_PLAYING;
                }
                else if (animLevelEnding.state == PlayState.Paused)
                {
                    lvTimeLineState = LevelTimelineState.LEVEL_TIMELINE_PAUSE;
                }
                else if (animLevelEnding.state == PlayState.Delayed)
                {
                    lvTimeLineState = LevelTimelineState.LEVEL_TIMELINE_DELAY;
                }
            }
        }
        /// <summary>
        /// One-shot guard for the beacon notice check in Tick; it is not reset within this
        /// instance.
        /// </summary>
        bool beaconNotice = false;
    }


}
