/*
 * Runs as the single persistent game object that boots and ties together the game's subsystems.
 * Awake reads the version file first, because the crash-report setup and the build-time string
 * need gameVersion. It then awaits the lobby system and quits if that fails, handles lobby invites
 * passed on the command line, creates the remaining singletons, applies resolution and quality
 * from saved preferences and loads the UI scene. Update then ticks the menu, archive, timer and
 * lobby systems each frame. Static properties derive client, server, local and loading status from
 * the current game state and from the loading state's source and target.
 */
using Biped.Multiplayer.Photon;
using DG.Tweening;
using Newtonsoft.Json;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;



namespace Biped
{
    public class Game : MonoSingleton<Game>
    {
#region mono method
        /// <summary>
        /// Parsed from Data/Version.json by ReadConfig, or set to a 0.0.0 fallback. Awake reads its
        /// version numbers and BuildTime, so ReadConfig must run first.
        /// </summary>
        [System.NonSerialized]
        public static GameVersion gameVersion = null;
        public static ExcelDataManager excelDataMgr = null;
        /// <summary>
        /// Build time as a twelve-digit local year, month, day, hour, minute string, set near the
        /// end of Awake.
        /// </summary>
        public static string strVersion;
        /// <summary>
        /// Stops the lobby and snapshot systems when this singleton is being torn down.
        /// </summary>
        public override void BeforeDestroy()
        {
            SimpleSingleton<LobbySystem>.Instance.Stop();
            SimpleSingleton<SnapShotMgr>.Instance.Stop();
        }

        /// <summary>
        /// Confines the cursor again each time the window regains focus; losing focus leaves the
        /// lock mode as it is.
        /// </summary>
        private void OnApplicationFocus(bool focus)
        {
            if (focus == true)
            {
                Cursor.lockState = CursorLockMode.Confined;
            }
        }

        [System.NonSerialized]
        public Level curLevel; // 当前关卡

        public GameObject uiCamera;

        public Texture2D cursorImage = null;
        public Vector2 cursorOffset;

        [SerializeField]
        private PSOnlineHandler m_PSOnlineHandler;

        /// <summary>
        /// Exposes the serialized handler. The setter has an empty body, so assigning through this
        /// property has no effect.
        /// </summary>
        public PSOnlineHandler PlayStationOnlineHandler
        {
            get
            {
                return m_PSOnlineHandler;
            }

            private set
            {
            }
        }

        public XBoxManager XBoxHandler;
        public SwitchHandler SwitchHandler;

        /// <summary>
        /// Lobby id taken from the command line in Awake; zero means none was given or it parsed as
        /// zero.
        /// </summary>
        private static ulong startRequestLobby = 0;
        public GameMode CurrentGameMode = GameMode.NONE;

        async void Awake()
        {
            // Seeds Unity's random generator from the current timestamp cast to int, so runs
            // differ.
            UnityEngine.Random.InitState((int)Timestamp.Current);
            Cursor.SetCursor(cursorImage, cursorOffset, CursorMode.ForceSoftware);
            Cursor.lockState = CursorLockMode.Confined;
            ReadConfig();
            EntityNetState.Init();
            SimpleSingleton<EventManager>.GetInstance();
            SimpleSingleton<SnapShotMgr>.GetInstance();
            SimpleSingleton<ScreenResolutionUtils>.GetInstance();
            if (!File.Exists(Path.Combine(Application.streamingAssetsPath, "Data/skip.json")))
            {
                string[] pathParts = Application.persistentDataPath.Split('/');
                string logPath = pathParts[0];
                for (int i = 1; i < pathParts.Length; i++)
                {
                    logPath = logPath + "\\" + pathParts[i];
                }
                logPath += "\\output_log.txt";
                pathParts = Application.dataPath.Split('/');
                string dataPath = pathParts[0];
                // The loop stops one segment short, dropping the data folder, so
                // D:/Games/Biped/Biped_Data becomes D:\Games\Biped\Biped.exe, the executable
                // beside it.
                for (int i = 1; i < pathParts.Length - 1; i++)
                {
                    dataPath = dataPath + "\\" + pathParts[i];
                }
                dataPath += "\\Biped.exe";
                BugReport.InitBugReport("biped", "biped", dataPath, "Biped.exe", (ushort)gameVersion.MajorVersion, (ushort)gameVersion.MinorVersion, (uint)gameVersion.BuildNo, 1033u);
                BugReport.SetExtRptFilePath("biped", logPath);
            }
            // Awake is async void, so Unity does not wait here. Everything below runs only once
            // the lobby start task completes, which can be after Start and Update have already
            // run. A false result quits before any of it.
            var lobbyResult = await SimpleSingleton<LobbySystem>.GetInstance().Start();
            if (!lobbyResult)
            {
                Debug.LogError("lobby start fail! application quit");
                Application.Quit();
                return;
            }

            // Recognizes three forms of launch invite. The first is +connect_lobby, with the id in
            // the following argument. The second is an argument containing -connect-lobby-, with
            // the id after its last hyphen. The third is an argument containing
            // --rail_connect_to_railid, with the id after its last equals sign. Example:
            // -connect-lobby-123 splits on '-' and the last part, 123, is parsed. A zero id is not
            // forwarded to DelayInvite.
            string[] args = System.Environment.GetCommandLineArgs();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "+connect_lobby")
                {
                    Logger.LogError("start from steam lobby request:" + args[i + 1]);
                    startRequestLobby = ulong.Parse(args[i + 1]);
                    if (startRequestLobby > 0)
                    {
                        SimpleSingleton<LobbySystem>.GetInstance().DelayInvite(startRequestLobby);
                    }
                }
                else if (args[i].Contains("-connect-lobby-"))
                {
                    Logger.LogError("start from gog lobby request:" + args[i]);
                    var str = args[i].Split('-');
                    if (str != null && str.Length > 0)
                    {
                        startRequestLobby = ulong.Parse(str[str.Length - 1]);
                        if (startRequestLobby > 0)
                        {
                            SimpleSingleton<LobbySystem>.GetInstance().DelayInvite(startRequestLobby);
                        }

                    }
                }
                else if (args[i].Contains("--rail_connect_to_railid"))
                {
                    Logger.LogError("start from weegame lobby request:" + args[i]);
                    var str = args[i].Split('=');
                    if (str != null && str.Length > 0)
                    {
                        startRequestLobby = ulong.Parse(str[str.Length - 1]);
                        if (startRequestLobby > 0)
                        {
                            SimpleSingleton<LobbySystem>.GetInstance().DelayInvite(startRequestLobby);
                        }

                    }
                }
            }

            MonoSingleton<Trophy>.GetInstance();
            MonoSingleton<DebugUI>.GetInstance();
            SimpleSingleton<Logger>.GetInstance();
            SimpleSingleton<Timer>.GetInstance();
            MonoSingleton<Timestamp>.GetInstance();

            SimpleSingleton<ArchiveManager>.GetInstance();
            MonoSingleton<GameNetWorkSystem>.GetInstance();
            MonoSingleton<VoiceSystem>.GetInstance();

            // Keeps this object when later scenes load, so the singleton and its subsystems stay
            // alive across levels.
            DontDestroyOnLoad(this);

            excelDataMgr = ExcelDataManager.GetInstance();

            // Both of these read the first preference entry from ArchiveManager.data, whose
            // manager is created above; resolution is applied before quality.
            InitReolution();
            InitQuality();
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELevelAwake, OnLevelAwake);
            UIInit();
            GameState.Init();

            SimpleSingleton<LevelUnlockMgr>.GetInstance();

            // gameVersion.BuildTime is taken as seconds since the Unix epoch in UTC and converted
            // to local time for strVersion.
            DateTime time1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            DateTime localDateTime = time1970.AddSeconds(gameVersion.BuildTime).ToLocalTime();

            SimpleSingleton<SuitManager>.GetInstance().Prepare();
            SimpleSingleton<OutfitManager>.GetInstance().Prepare();

            SimpleSingleton<LocalizationManager>.GetInstance().Prepare();

            strVersion = localDateTime.ToString("yyyyMMddHHmm");

            ConfigVar.Load(ConfigVar.SettingFileName);
            ConfigVar.SaveNotExist(ConfigVar.SettingFileName);

            SimpleSingleton<MessageCreator>.GetInstance();
        }

        void Start()
        {
        }

        /// <summary>
        /// Logs the GPU and graphics API capabilities reported by SystemInfo, one per line.
        /// </summary>
        void PrintGPUInfo()
        {
            Debug.Log("supports3DTextures:" + SystemInfo.supports3DTextures);
            Debug.Log("supports2DArrayTextures:" + SystemInfo.supports2DArrayTextures);
            Debug.Log("supports3DRenderTextures:" + SystemInfo.supports3DRenderTextures);
            Debug.Log("supportsCubemapArrayTextures:" + SystemInfo.supportsCubemapArrayTextures);
            Debug.Log("supportsComputeShaders:" + SystemInfo.supportsComputeShaders);
            Debug.Log("supportsInstancing:" + SystemInfo.supportsInstancing);
            Debug.Log("supportsSparseTextures:" + SystemInfo.supportsSparseTextures);
            Debug.Log("supportedRenderTargetCount:" + SystemInfo.supportedRenderTargetCount);
            Debug.Log("supportsMultisampledTextures:" + SystemInfo.supportsMultisampledTextures);
            Debug.Log("supportsTextureWrapMirrorOnce:" + SystemInfo.supportsTextureWrapMirrorOnce);
            Debug.Log("usesReversedZBuffer :" + SystemInfo.usesReversedZBuffer);
            Debug.Log("maxTextureSize :" + SystemInfo.maxTextureSize);
            Debug.Log("maxCubemapSize:" + SystemInfo.maxCubemapSize);
            Debug.Log("supportsImageEffects:" + SystemInfo.supportsImageEffects);
            Debug.Log("supportsRenderToCubemap       :" + SystemInfo.supportsRenderToCubemap);
            Debug.Log("supportsMotionVectors         :" + SystemInfo.supportsMotionVectors);
            Debug.Log("graphicsMemorySize            :" + SystemInfo.graphicsMemorySize);
            Debug.Log("supportsAsyncCompute          :" + SystemInfo.supportsAsyncCompute);
            Debug.Log("graphicsDeviceVendor          :" + SystemInfo.graphicsDeviceVendor);
            Debug.Log("graphicsDeviceName            :" + SystemInfo.graphicsDeviceName);
            Debug.Log("graphicsDeviceVendorID        :" + SystemInfo.graphicsDeviceVendorID);
            Debug.Log("graphicsDeviceType            :" + SystemInfo.graphicsDeviceType);
            Debug.Log("graphicsUVStartsAtTop         :" + SystemInfo.graphicsUVStartsAtTop);
            Debug.Log("graphicsDeviceVersion         :" + SystemInfo.graphicsDeviceVersion);
            Debug.Log("graphicsShaderLevel           :" + SystemInfo.graphicsShaderLevel);
            Debug.Log("graphicsMultiThreaded         :" + SystemInfo.graphicsMultiThreaded);
            Debug.Log("supportsShadows               :" + SystemInfo.supportsShadows);
            Debug.Log("supportsRawShadowDepthSampling:" + SystemInfo.supportsRawShadowDepthSampling);
            Debug.Log("graphicsDeviceID              :" + SystemInfo.graphicsDeviceID);
            Debug.Log("supportsGPUFence              :" + SystemInfo.supportsGraphicsFence);
        }

        /// <summary>
        /// Uses the first preference entry. With no entry, or a stored resolution of -1, the
        /// closest resolution index is picked and stored through ChangeResolution. The second Count
        /// check applies a resolution only when an entry exists.
        /// </summary>
        void InitReolution()
        {
            if (ArchiveManager.data.UserPref.Count == 0 ||
                ArchiveManager.data.UserPref[0].Resolution == -1)
            {
                int index = SimpleSingleton<ScreenResolutionUtils>.GetInstance().GetClosetResolution();
                ArchiveManager.data.ChangeResolution(index);
            }
            if (ArchiveManager.data.UserPref.Count > 0)
            {
                SimpleSingleton<ScreenResolutionUtils>.GetInstance().ApplyResolution(ArchiveManager.data.UserPref[0].Resolution, ArchiveManager.data.UserPref[0].FullScreen);
            }
        }

        /// <summary>
        /// Without the capabilities that SupportGPUPipeline requires, quality is forced to 0
        /// whatever is saved. Otherwise the saved value is used, or 3 when there are no
        /// preferences.
        /// </summary>
        void InitQuality()
        {
            int quality = 0;
            if (!SupportGPUPipeline())
            {
                quality = 0;
            }
            else
            {
                quality = ArchiveManager.data.UserPref.Count > 0 ? ArchiveManager.data.UserPref[0].Quality : 3;
            }

            SetQuality(quality);
        }

        /// <summary>
        /// Maps the menu's quality index to a QualitySettings level index: 0 to 0, 1 to 1, 2 to 4
        /// and 3 to 5. Any other value leaves the level unchanged. Frame pacing is then set per
        /// platform regardless of quality.
        /// </summary>
        public void SetQuality(int quality)
        {
            switch (quality)
            {
                case 0://低
                    QualitySettings.SetQualityLevel(0);
                    break;

                case 1://中
                    QualitySettings.SetQualityLevel(1);
                    break;

                case 2://高
                    QualitySettings.SetQualityLevel(4);
                    break;
                case 3://超高
                    QualitySettings.SetQualityLevel(5);
                    break;
            }
            // Switch runs at a 30 fps target without vsync. PS4 syncs to every vertical blank and
            // leaves targetFrameRate untouched. All other platforms target 60 fps without vsync.
            if (Application.platform == RuntimePlatform.Switch)
            {
                QualitySettings.vSyncCount = 0;
                Application.targetFrameRate = 30;
            }
            else if (Application.platform == RuntimePlatform.PS4)
            {
                QualitySettings.vSyncCount = 1;
            }
            else
            {
                QualitySettings.vSyncCount = 0;
                Application.targetFrameRate = 60;
            }
            // Refreshes the quality label only if an AppVersion instance exists.
            AppVersion.I?.UpdateQualityLabel();
        }

        // 响应关卡初始化完成事件
        void OnLevelAwake(object ev)
        {
            // The event payload is cast with as, so a payload that is not a Level leaves curLevel
            // null.
            curLevel = ev as Level;

            // A level started through this game object is not a unit test; this flag feeds isLocal
            // and hasAuthority.
            Level.isUnitTest = false;

            // 关闭UI摄像机
            if (uiCamera)
            {
                Camera cmr = uiCamera.GetComponent<Camera>();
                cmr.enabled = false;
            }
        }

        /// <summary>
        /// A missing file, or any exception while parsing, falls back to version 0.0.0. If parsing
        /// yields a null Version, Split throws inside the try and the same fallback applies.
        /// </summary>
        public void ReadConfig()
        {
            string path = System.IO.Path.Combine(Application.streamingAssetsPath, "Data/Version.json");
            if (System.IO.File.Exists(path))
            {
                string JsonContent = System.IO.File.ReadAllText(path);
                try
                {
                    gameVersion = JsonUtility.FromJson<GameVersion>(JsonContent);
                    string[] verStrs = gameVersion.Version.Split('.');
                }
                catch (System.Exception)
                {
                    gameVersion = new GameVersion();
                    gameVersion.Version = "0.0.0";
                }
            }
            else
            {
                gameVersion = new GameVersion();
                gameVersion.Version = "0.0.0";
            }
        }


        /// <summary>
        /// Static initializer: captured once when the Game type is first initialized, not per
        /// scene.
        /// </summary>
        public static long StartTime = Timestamp.Current;
        public bool UseCircleToConfirm = false;
        /// <summary>
        /// isClient and isServer are true in that game state and also while loading into or out of
        /// it, so they hold throughout level transitions. isShippingLocal below checks only the
        /// current and target states.
        /// </summary>
        public static bool isClient { get { return GameState.CurState() == EGameState.GameClient || LevelLoadingState.targetState == EGameState.GameClient || LevelLoadingState.fromState == EGameState.GameClient; } }
        public static bool isServer { get { return GameState.CurState() == EGameState.GameSvr || LevelLoadingState.targetState == EGameState.GameSvr || LevelLoadingState.fromState == EGameState.GameSvr; } }
        public static bool isShippingLocal { get { return GameState.CurState() == EGameState.LocalGame || LevelLoadingState.targetState == EGameState.LocalGame; } }

        /// <summary>
        /// Same as isShippingLocal, plus unit-test mode.
        /// </summary>
        public static bool isLocal { get { return (Level.isUnitTest || GameState.CurState() == EGameState.LocalGame || LevelLoadingState.targetState == EGameState.LocalGame); } }
        public static bool inNetRoom { get { return GameState.CurState() == EGameState.RoomClient || GameState.CurState() == EGameState.RoomSvr || LevelLoadingState.targetState == EGameState.RoomClient || LevelLoadingState.targetState == EGameState.RoomSvr; } }
        public static bool isNetGame { get { return isServer || isClient; } }

        /// <summary>
        /// Unlike isNetGame, only the current state counts here; loading targets and sources are
        /// ignored.
        /// </summary>
        public static bool isInNetGame { get { return GameState.CurState() == EGameState.GameSvr || GameState.CurState() == EGameState.GameClient; } }
        /// <summary>
        /// Reduces to: level loading, or a client whose snapshot system has not yet been
        /// initialized from the server. A client that is in game but still waiting for the first
        /// server snapshot counts as loading.
        /// </summary>
        public static bool isLoading
        {
            get
            {
                return (isClient && (!SnapShotSystem.hasInitFromServer || Game.Instance.IsLevelLoading())) || Game.Instance.IsLevelLoading();
            }
        }
        /// <summary>
        /// Unloading is read from LoadSceneManager's isLoading, while level loading comes from
        /// GameState.isLoading.
        /// </summary>
        public static bool isUnLoading
        {
            get
            {
                return Game.Instance.IsLevelUnLoading();
            }
        }

        public bool IsLevelLoading()
        {
            return GameState.isLoading;
        }

        public bool IsLevelUnLoading()
        {
            return LoadSceneManager.Instance.isLoading;
        }

        /// <summary>
        /// Returns the scene manager's load progress while it is busy, else 1, so callers see
        /// completion when nothing is loading.
        /// </summary>
        public float GetLevelLoadingOrUnloadingProcess()
        {
            if (LoadSceneManager.Instance.isLoading)
            {
                return LoadSceneManager.Instance.LoadProcess;
            }
            else
            {
                return 1f;
            }
        }

        /// <summary>
        /// True for the server, for local play or for unit tests; a pure client has no authority.
        /// </summary>
        static public bool hasAuthority
        {
            get
            {
                return isServer || isLocal || Level.isUnitTest;
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Ticks these managers in a fixed order each frame: menus, archive, timers, lobby.
            GameMenuManager.GetInstance().Update();
            SimpleSingleton<ArchiveManager>.Instance.Update();
            SimpleSingleton<Timer>.Instance.Update();
            SimpleSingleton<LobbySystem>.Instance.Update();
        }

        /// <summary>
        /// Defaults to locked when the table reader or the row is missing. An existing row is
        /// locked only when relayOnLevelList is non-empty.
        /// </summary>
        public bool IsLevelConfigLock(int levelIndex)
        {
            bool ret = true;
            LevelDataTableReader reader = ExcelDataManager.GetInstance().GetLevelDataTableReader();
            if (reader != null)
            {
                LevelDataTableItem itemLevelSheetNode = reader.GetLevelSheetData_byID(levelIndex);
                if (itemLevelSheetNode != null)
                {
                    ret = !string.IsNullOrEmpty(itemLevelSheetNode.relayOnLevelList);
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns an empty string when the reader or the row is missing, so an empty result means
        /// no scene was found.
        /// </summary>
        public string GetLevelScene(int levelId)
        {
            string ret = "";
            LevelDataTableReader reader = ExcelDataManager.GetInstance().GetLevelDataTableReader();
            if (reader != null)
            {
                LevelDataTableItem itemLevelSheetNode = reader.GetLevelSheetData_byID(levelId);
                if (itemLevelSheetNode != null)
                {
                    ret = itemLevelSheetNode.strLevelSceneName;
                }
            }
            return ret;

        }
        /// <summary>
        /// Returns null when the reader or the row is missing. The uint id is cast to int, so ids
        /// above int.MaxValue wrap to negative lookups.
        /// </summary>
        public LevelDataTableItem GetLevelInfo(uint levelId)
        {
            LevelDataTableItem itemLevelSheetNode = null;
            LevelDataTableReader reader = ExcelDataManager.GetInstance().GetLevelDataTableReader();
            if (reader != null)
            {
                itemLevelSheetNode = reader.GetLevelSheetData_byID((int)levelId);
            }
            return itemLevelSheetNode;

        }

        public string GetLevelName(uint levelId)
        {
            string ret = "";
            LevelDataTableReader reader = ExcelDataManager.GetInstance().GetLevelDataTableReader();
            if (reader != null)
            {
                LevelDataTableItem itemLevelSheetNode = reader.GetLevelSheetData_byID((int)levelId);
                if (itemLevelSheetNode != null)
                {
                    ret = itemLevelSheetNode.levelName;
                }
            }
            return ret;

        }

        /// <summary>
        /// Refreshes UI nodes, then switches to the main menu state and the welcome node.
        /// </summary>
        public void EnterWelComeUI(string strLevelName)
        {
            GameMenuManager.GetInstance().RefreshUINode();
            GameMenuManager.GetInstance().SetGameMenuState(GameMenuStateType.Game_MenuState_MainMenu);
            GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_Welcome);
        }

        public void EnterFacebookUI(string strName = "")
        {
            GameMenuManager.GetInstance().RefreshUINode();
            GameMenuManager.GetInstance().SetGameMenuState(GameMenuStateType.Game_MenuState_MainMenu);
            GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_Facebook);

            // When a lobby join is pending, this goes straight into online co-op. If the client is
            // already in the lobby, the join callback is invoked now; then the mode panel's
            // OnlineCoop runs.
            if (PhotonClient.IsAwaitJoiningLobby)
            {
                var node = GameMenuManager.GetInstance().GetUINode(GameMenuType.Game_Menu_Facebook) as FaceBookUINode;
                var modelSelectionPanelNode = node.GetChildNodeByChildType(ChildMenuType.ChildMenu_ModeSelectionPanel) as ModelSelectionPanelNode;
                if (MonoSingleton<PhotonClient>.Instance.Client.InLobby)
                {
                    PhotonClient.OnJoinLobby?.Invoke();
                }
                modelSelectionPanelNode.OnlineCoop();
            }
        }

        public void EnterCreditUI()
        {
            GameMenuManager.GetInstance().SetGameMenuState(GameMenuStateType.Game_MenuState_MainMenu);
            GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_Credit);
        }
        /// <summary>
        /// 进入选关界面
        /// </summary>
        public void EnterSelectUI()
        {
            GameMenuManager.GetInstance().SetGameMenuState(GameMenuStateType.Game_MenuState_MainMenu);
            GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_LevelList);
        }

        /// <summary>
        /// Opens the online menu with only the play-mode level list visible, by hiding each other
        /// child panel of that menu.
        /// </summary>
        public void EnterRoomLobbyReadyUI()
        {
            GameMenuManager.GetInstance().SetGameMenuState(GameMenuStateType.Game_MenuState_MainMenu);
            GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_Facebook);
            GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_LevelList_PlayMode);
            GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_FaceBook_Main_Panel);
            GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_ModeSelectionPanel);
            GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_OnlineModePanel);
            GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_PlayerWaiting);
            GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_OnlineModePanel);
            GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_PopUp_RoomId);
        }

        public void EnterLevelListSelectionUI()
        {
            GameMenuManager.GetInstance().SetGameMenuState(GameMenuStateType.Game_MenuState_MainMenu);
            GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_LevelList);
        }

        /// <summary>
        /// Loads the UI scene additively so it sits beside the current scene, then initializes UI
        /// data and opens the main menu on the joystick preference node.
        /// </summary>
        public void UIInit()
        {
            SceneManager.LoadScene("BipedGameUI", LoadSceneMode.Additive);
            GameUIDataUtil.GetInstance().InitializeUIScene();
            GameMenuManager.GetInstance().RefreshUINode();
            GameMenuManager.GetInstance().ChangeMenuState(GameMenuStateType.Game_MenuState_MainMenu, MenuUINodeState.Game_NodeState_JoystickPerference);
        }

        /// <summary>
        /// Lazily caches the manager, so callers get it even before Awake has set excelDataMgr.
        /// </summary>
        public static ExcelDataManager GetExcelDataManager()
        {
            if (excelDataMgr == null) excelDataMgr = ExcelDataManager.GetInstance();
            return excelDataMgr;
        }

        /// <summary>
        /// NONE is 0, so a fresh CurrentGameMode means no mode has been chosen; the other modes
        /// follow as 1, 2 and 3.
        /// </summary>
        public enum GameMode
        {
            NONE = 0,
            LOCAL_COOP,
            ONLINE_COOP,
            SOLO,
        }

        /// <summary>
        /// Requires all five capabilities; if any one is missing, InitQuality forces level 0.
        /// </summary>
        static public bool SupportGPUPipeline()
        {
            return SystemInfo.supports2DArrayTextures &&
                    SystemInfo.supportsComputeShaders &&
                    SystemInfo.supportsInstancing &&
                    SystemInfo.supportsShadows &&
                    SystemInfo.supportsCubemapArrayTextures;
        }
#endregion
    }
}
