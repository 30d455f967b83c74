/*
 * Central singleton that runs the game's menus: it keeps the registry of scene UI nodes by menu
 * type, the list of menus meant to be shown, a queue of menu events, and the active top-level menu
 * state with its stack of node states. Each frame, Update delivers queued events, closes nodes
 * that are no longer listed, activates listed ones, gives input to the focused or first handling
 * node, and then ticks the menu state and any pending transition. Network and platform
 * notifications arrive through OnEventNotify and become one-button dialogs whose callbacks leave
 * rooms or games and reset the menu state. RefreshUINode must run before nodes can be found by
 * GetUINode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Biped
{
    public class GameMenuManager
    {
        /// <summary>
        /// Created lazily by GetInstance; every caller shares this one object and its state.
        /// </summary>
        private static GameMenuManager instance = null;

        /// <summary>
        /// Active top-level menu state; null until SetGameMenuState is first called with a
        /// registered type, and most methods do nothing while it is null.
        /// </summary>
        private GameMenuState curMenuState = null;

        /// <summary>
        /// The first call builds the instance and runs Init, so the state tables are filled and the
        /// notify handler is registered exactly once per instance.
        /// </summary>
        public static GameMenuManager GetInstance()
        {
            if (instance == null)
            {
                instance = new GameMenuManager();
                instance.Init();
            }

            return instance;
        }

        /// <summary>
        /// Registry of scene UI nodes keyed by menu type, filled by RefreshUINode; lookups go
        /// through FindInsData, a linear scan.
        /// </summary>
        private GameMenuTypeGameUIBaseNodeDic dicUINode = new GameMenuTypeGameUIBaseNodeDic(128);

        /// <summary>
        /// Main menu state that was active before the last switch; passed to EnterState and
        /// readable through GetPreMenuState.
        /// </summary>
        private GameMenuStateType preState = GameMenuStateType.Game_MenuState_None;

        /// <summary>
        /// One shared state object per menu state type, built in InitGameMenuState.
        /// </summary>
        private Dictionary<GameMenuStateType, GameMenuState> dicMenuState = new Dictionary<GameMenuStateType, GameMenuState>();
        /// <summary>
        /// One shared node state object per node type; every menu state that pushes or adds a node
        /// type receives this same instance.
        /// </summary>
        private Dictionary<MenuUINodeState, GameUINodeState> dicUINodeState = new Dictionary<MenuUINodeState, GameUINodeState>();
        /// <summary>
        /// Fills both state tables before registering for UI notifications, so a notification
        /// handled later can already switch states.
        /// </summary>
        private void Init()
        {
            InitGameMenuState();
            InitMenuNodeState();
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EUINotify, OnEventNotify);
        }

        /// <summary>
        /// Maps each known notification type to a dialog with one "Button_Yes" label, one callback
        /// and a one-slot icon array holding the enum's default value; types not listed here
        /// produce no dialog.
        /// </summary>
        public void OnEventNotify(object evt)
        {
            UINoitfyParam param = evt as UINoitfyParam;
            Debug.Log("qwe <color=grey>GameMenuManager :: OnEventNotify : </color>" + param.notifyType);

            if (param.notifyType == UINotifyType.UI_NetInGame_DisConnect)
            {
                // The text depends on the local role: a server sees the guest-leave hint, anyone
                // else sees the host-leave hint.
                Popup(PopupType.Dialog, "", SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString(Game.isServer ? "Online_Guest_Leave_Hint" : "Online_Host_Leave_Hint"), new Action[] { OnInGameDisconnect }, new[] { "Button_Yes" }, new JoystickIcon[1]);
            }
            else if (param.notifyType == UINotifyType.UI_NetRoom_OwnerCancel)
            {
                Popup(PopupType.Dialog, "", SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Room_Closed"), new Action[] { OnOwnerRoomCancel }, new[] { "Button_Yes" }, new JoystickIcon[1]);
            }
            else if (param.notifyType == UINotifyType.UI_NetInRoom_DisConnect)
            {
                // A room disconnect only shows a dialog while the game mode is online co-op; in
                // any other mode the notification is ignored.
                if (Game.Instance.CurrentGameMode == Game.GameMode.ONLINE_COOP)
                {
                    Popup(PopupType.Dialog, "", SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Key_SteamNetworkError"), new Action[] { OnInRoomDisconnect }, new[] { "Button_Yes" }, new JoystickIcon[1]);
                }   
            }
            else if (param.notifyType == UINotifyType.UI_NetLobby_PlayerLeave)
            {
                Popup(PopupType.Dialog, "", SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Player_Leave"), new Action[] { OnPlayerLeave }, new[] { "Button_Yes" }, new JoystickIcon[1]);
            }
            else if (param.notifyType == UINotifyType.UI_NetLobby_P2PFail)
            {
                Popup(PopupType.Dialog, "", SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("P2P_Fail"), new Action[] { OnP2PFail }, new[] { "Button_Yes" }, new JoystickIcon[1]);
            }
            else if (param.notifyType == UINotifyType.UI_InGame_SteamLogOut)
            {
                Popup(PopupType.Dialog, "", SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Key_SteamNetworkError"), new Action[] { OnInGameSteamLogOut }, new[] { "Button_Yes" }, new JoystickIcon[1]);
            }
            else if (param.notifyType == UINotifyType.UI_InRoom_SteamLogOut)
            {
                Popup(PopupType.Dialog, "", SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Key_SteamNetworkError"), new Action[] { OnInRoomSteamLogOut }, new[] { "Button_Yes" }, new JoystickIcon[1]);
            }
            else if (param.notifyType == UINotifyType.UI_GLAXY_OVERLAY_DISABLE)
            {
                // The remaining notices only inform, so their button callback is the empty
                // DoDothing and the dialog just closes.
                Popup(PopupType.Dialog, "", SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Please_Enable_GOG_Overlay"), new Action[] { DoDothing }, new[] { "Button_Yes" }, new JoystickIcon[1]);
            }
            else if (param.notifyType == UINotifyType.UI_LOBBY_SINGNIN_FAIL)
            {
                Debug.Log("#BZ# :: GameMenuManager :: OnEventNotify :: UI_LOBBY_SINGNIN_FAIL");
                Popup(PopupType.Dialog, "", SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Online_No_Service_Hint"), new Action[] { DoDothing }, new[] { "Button_Yes" }, new JoystickIcon[1]);
            }
            else if (param.notifyType == UINotifyType.UI_EOS_LOGIN_FAIL)
            {
                Popup(PopupType.Dialog, "", SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("EOS_Login_Fail"), new Action[] { DoDothing }, new[] { "Button_Yes" }, new JoystickIcon[1]);
            }
            else if (param.notifyType == UINotifyType.UI_EOS_LINK_CANCEL)
            {
                Popup(PopupType.Dialog, "", SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Link_Account_Fail"), new Action[] { DoDothing }, new[] { "Button_Yes" }, new JoystickIcon[1]);
            }
        }
        
        /// <summary>
        /// Empty callback for dialogs whose button needs no follow-up action.
        /// </summary>
        public void DoDothing()
        {
            
        }

        /// <summary>
        /// Clients report a lost connection; any other role (for example the host) reports a level
        /// abort instead, so the leave handler can tell the two cases apart.
        /// </summary>
        public void OnInGameDisconnect()
        {
            if (Game.isClient)
            {
                SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELeaveGameOp, ELeaveReason.LostConn);
            }
            else
            {
                SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELeaveGameOp, ELeaveReason.LevelAbort);
            }
        }

        public void OnInGameSteamLogOut()
        {
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELeaveGameOp, ELeaveReason.LostConn);
        }

        /// <summary>
        /// Leaves the room, then switches to the main menu state before replacing its top node with
        /// the Facebook node, since SetNodeState acts on whichever menu state is current.
        /// </summary>
        public void OnInRoomSteamLogOut()
        {
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELeaveRoomOp, false);
            SetGameMenuState(GameMenuStateType.Game_MenuState_MainMenu);
            SetNodeState(MenuUINodeState.Game_NodeState_Facebook);
        }

        /// <summary>
        /// Order matters: keep-alive is called and creature info cleared before the network system
        /// stops, then the room info is cleared, the room is left, the menu returns to the main
        /// menu's Facebook node and the game mode resets to NONE.
        /// </summary>
        public void OnInRoomDisconnect()
        {
            var netWork = MonoSingleton<GameNetWorkSystem>.Instance;
            netWork.KeepAlive();
            SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Clear();

            GameNetWorkSystem.Stop();
            SimpleSingleton<GameRoomInfo>.Instance.Clear();

            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELeaveRoomOp, false);
            SetGameMenuState(GameMenuStateType.Game_MenuState_MainMenu);
            SetNodeState(MenuUINodeState.Game_NodeState_Facebook);
            MonoSingleton<Game>.Instance.CurrentGameMode = Game.GameMode.NONE;
        }

        public void OnOwnerRoomCancel()
        {
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELeaveRoomOp, false);
            SetGameMenuState(GameMenuStateType.Game_MenuState_MainMenu);
            SetNodeState(MenuUINodeState.Game_NodeState_Facebook);
        }

        public void OnPlayerLeave()
        {
            MonoSingleton<Game>.Instance.EnterRoomLobbyReadyUI();
        }

        /// <summary>
        /// Only acts while the cloud state is Lobby: it returns to the main menu Facebook node and
        /// hides the room-id popup; in any other state the button just closes the dialog.
        /// </summary>
        public void OnP2PFail()
        {
            if (GameState.CurState() == CloudVolatileState.Lobby)
            {
                SetGameMenuState(GameMenuStateType.Game_MenuState_MainMenu);
                SetNodeState(MenuUINodeState.Game_NodeState_Facebook);
                HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_PopUp_RoomId);
            }
        }

        /// <summary>
        /// Registers five menu states; a type missing here makes SetGameMenuState and
        /// ChangeMenuState ignore it and GetGameMenuState return null.
        /// </summary>
        private void InitGameMenuState()
        {
            dicMenuState[GameMenuStateType.Game_MenuState_Loading] = (new LoadingMenuState());
            dicMenuState[GameMenuStateType.Game_MenuState_Reloading] = (new ReloadLevelMenuState());
            dicMenuState[GameMenuStateType.Game_MenuState_Rhythm_Note] = (new RhythmModeNoteState());
            dicMenuState[GameMenuStateType.Game_MenuState_MainMenu] = (new GameMainMenuState());
            dicMenuState[GameMenuStateType.Game_MenuState_Gaming] = (new GamingMenuState());
        }

        /// <summary>
        /// Registers eighteen node states; node types missing here are ignored by the push, add and
        /// change methods.
        /// </summary>
        private void InitMenuNodeState()
        {
            dicUINodeState[MenuUINodeState.Game_NodeState_Welcome] = (new WelcomeMenuState());
            dicUINodeState[MenuUINodeState.Game_NodeState_JoystickPerference] = (new JoystickPreferenceMenuState());
            dicUINodeState[MenuUINodeState.Game_NodeState_Facebook] = (new FaceBookMenuState());
            dicUINodeState[MenuUINodeState.Game_NodeState_FaceBook_Option] = (new FaceBookOptionMenuState());
            dicUINodeState[MenuUINodeState.Game_NodeState_Continue] = (new ContinueMenuState());
            dicUINodeState[MenuUINodeState.Game_NodeState_LevelList] = (new LoadLevelMenuState());
            dicUINodeState[MenuUINodeState.Game_NodeState_DocList] = (new LoadDocMenuState());

            dicUINodeState[MenuUINodeState.Game_NodeState_CutScene] = (new AnimMenuState());
            dicUINodeState[MenuUINodeState.Game_NodeState_Credit] = (new CreditMenuState());
            dicUINodeState[MenuUINodeState.Game_NodeState_Store] = (new StoreMenuState());
            dicUINodeState[MenuUINodeState.Game_NodeState_Cinematic] = (new CinematicMenuState());
            dicUINodeState[MenuUINodeState.Game_NodeState_Gaming_Idle] = (new InGamingMenuState());
            dicUINodeState[MenuUINodeState.Game_NodeState_Gaming_Pause] = (new PauseLevelMenuState());
            dicUINodeState[MenuUINodeState.Game_NodeState_Gaming_Finish] = (new LevelFinishMenuState());
            dicUINodeState[MenuUINodeState.Game_NodeState_Popup] = (new PopupMenuState());

            dicUINodeState[MenuUINodeState.Game_NodeState_Tutorial] = (new TutorialMenuState());
            dicUINodeState[MenuUINodeState.Game_NodeState_Workshop] = (new SteamWorkshopState());
            dicUINodeState[MenuUINodeState.Game_NodeState_WorkshopBrowser] = (new SteamWorkshopBrowserState());
        }

        /// <summary>
        /// Returns null for a node type that was never registered.
        /// </summary>
        public GameUINodeState GetUINodeState(MenuUINodeState state)
        {
            GameUINodeState ret = null;

            dicUINodeState.TryGetValue(state, out ret);

            return ret;
        }

        /// <summary>
        /// Per-frame driver; queued menu events are delivered first so nodes see them before
        /// visibility changes and input handling in the same frame.
        /// </summary>
        public void Update()
        {
            HandleMenuEvents();
            int menuNodeCount = dicUINode.GetListLength();
            ///要保证Exit Menu在Enter Menu之前
            for (int n = 0; n < menuNodeCount; n++)
            {
                // For example, with listShowNode = [A] and node B still active, B is closed here
                // (if it accepts) while A is left alone.
                var menu = dicUINode.GetInsData(n);
                bool _continue = false;
                for (int i = 0; i < listShowNode.Count; i++)
                {
                    if (menu.value != null && listShowNode[i] == menu.value.menuType)
                    {
                        _continue = true;
                        break;
                    }
                }

                // Only active nodes that are not listed and agree to close are closed; a node
                // refusing via CanAcceptClose stays open and is checked again next frame.
                if (menu.value != null && menu.value.gameObject != null && !_continue && menu.value.gameObject.activeInHierarchy)
                {
                    if (menu.value.CanAcceptClose())
                    {
                        menu.value.DoCloseMenu();
                    }
                }
            }

            // Listed nodes whose objects are inactive are switched on; nodes missing from the
            // registry are skipped.
            for (int i = 0; i < listShowNode.Count; i++)
            {
                GameUIBaseNode node = GetUINode(listShowNode[i]);

                if (node != null && node.gameObject != null)
                {
                    if (!node.gameObject.activeInHierarchy)
                    {
                        node.gameObject.SetActive(true);
                    }
                }
            }

            // Unity's bool conversion makes a destroyed focus node count as absent; while the
            // focus node is visible it alone receives input.
            if (focusUiNode && focusUiNode.IsVisible())
            {
                focusUiNode.UpdateMenuCore();
            }
            else
            {
                // Without focus, nodes get input in listShowNode order, so menus shown earlier
                // take priority and the first one that reports the event handled stops the loop.
                for (int i = 0; i < listShowNode.Count; i++)
                {
                    GameUIBaseNode node = GetUINode(listShowNode[i]);
                    if (node != null && node.IsVisible())
                    {
                        bool isEvtHandled = node.UpdateMenuCore();
                        if (isEvtHandled)
                        {
                            break;
                        }
                    }
                }
            }

            if (curMenuState != null)
            {
                curMenuState.Update();
            }

            
            // A transition is ticked and then dropped once it reports done, so a finished
            // transition never survives into the next frame.
            if (currentTransition != null)
            {
                currentTransition.Update();
            }
            if (currentTransition != null && currentTransition.IsDone())
            {
                currentTransition = null;
            }

            var manager = GameUIDataUtil.GetInstance();
            manager.Update();
        }

        private AvatarPreview avatarPreview = null;

        /// <summary>
        /// Null until SetupAvatarPreview runs and again after ShutdownAvatarPreview.
        /// </summary>
        public AvatarPreview GetAvatarPreview()
        {
            return avatarPreview;
        }

        /// <summary>
        /// Does nothing while a preview is already held, so repeat calls do not reposition it.
        /// </summary>
        public void SetupAvatarPreview()
        {
            if (avatarPreview == null)
            {
                avatarPreview = SimpleSingleton<SuitManager>.GetInstance().avatarPreview.GetComponent<AvatarPreview>();
                SimpleSingleton<SuitManager>.GetInstance().avatarPreview.SetActive(true);
                avatarPreview.transform.position = AvatarPreview.position;
            }
        }

        /// <summary>
        /// Hides the shared preview object and forgets it, so the next SetupAvatarPreview fetches
        /// and positions it again.
        /// </summary>
        public void ShutdownAvatarPreview()
        {
            if (avatarPreview != null)
            {
                if (Camera.main != null)
                {
                    Camera.main.gameObject.SetActive(true);
                }
                SimpleSingleton<SuitManager>.GetInstance().avatarPreview.SetActive(false);
                avatarPreview = null;
            }
        }

        /// <summary>
        /// Copies the arrays into lists when given and stamps the current time in milliseconds; an
        /// autoCloseSecond of -1 is the default passed on unchanged.
        /// </summary>
        public void Popup(PopupType type, string title, string description, Action[] callback, string[] labels, JoystickIcon[] icons, long autoCloseSecond = -1, PopupIconType iconType = PopupIconType.None)
        {
            var data = new PopupData();

            data.type = type;
            data.title = title;
            data.description = description;
            data.iconType = iconType;
            data.timeStamp = Timestamp.CurrentMs;

            if (callback != null)
            {
                data.callback = new List<Action>(callback);
            }

            if (labels != null)
            {
                data.labels = new List<string>(labels);
            }

            if (icons != null)
            {
                data.icons = new List<JoystickIcon>(icons);
            }

            data.autoCloseSecond = autoCloseSecond;
            // The popup node state is added only when it is not already on top, so stacked popups
            // do not add duplicate states.
            if (GetTopNodeState() != MenuUINodeState.Game_NodeState_Popup)
            {
                AddMenuNodeState(MenuUINodeState.Game_NodeState_Popup);
            }

            // Expects the popup node to be registered through RefreshUINode; it becomes the focus
            // node, so Update sends input only to it while it is visible.
            PopupBaseNode node = GetUINode(GameMenuType.Game_Menu_Popup) as PopupBaseNode;
            SetFocusUINode(node);
            node.Popup(data);
        }

        /// <summary>
        /// Returns the trimmed room id typed into the Facebook menu's room-id popup, or an empty
        /// string when that menu or child is absent.
        /// </summary>
        public string GetPopUpInputFieldText()
        {
            string roomId = "";
            GameUIBaseNode node = GetUINode(GameMenuType.Game_Menu_Facebook);
            if (node != null)
            {
                PopupRoomIdDialogNode popupNode = node.GetChildNodeByChildType(ChildMenuType.ChildMenu_PopUp_RoomId) as PopupRoomIdDialogNode;
                if (popupNode != null)
                {
                    roomId = popupNode.GetPopupInputFieldText();
                }
            }
            return roomId.Trim();
        }

        /// <summary>
        /// Same as GetPopUpInputFieldText but for the workshop browser's room-id child popup.
        /// </summary>
        public string BrowserGetPopUpInputFieldText()
        {
            string roomId = "";
            GameUIBaseNode node = GetUINode(GameMenuType.Game_Menu_WorkshopBrowser);
            if (node != null)
            {
                SteamWorkshopPopupRoomIdDialogNode popupNode = node.GetChildNodeByChildType(ChildMenuType.ChildMenu_WorkshopPopUp_RoomId) as SteamWorkshopPopupRoomIdDialogNode;
                if (popupNode != null)
                {
                    roomId = popupNode.GetPopupInputFieldText();
                }
            }
            return roomId.Trim();
        }

        /// <summary>
        /// Collects nodes from every loaded scene, including inactive children because of the true
        /// argument, so hidden menus are registered too.
        /// </summary>
        public void RefreshUINode()
        {
            List<GameUIBaseNode> nodeList = new List<GameUIBaseNode>();
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                Scene scene = SceneManager.GetSceneAt(i);
                if (scene.IsValid())
                {
                    GameObject[] roots = scene.GetRootGameObjects();
                    for (int j = 0; j < roots.Length; j++)
                    {
                        nodeList.AddRange(roots[j].GetComponentsInChildren<GameUIBaseNode>(true));
                    }
                }
            }

            for (int i = 0; i < nodeList.Count; i++)
            {
                GameMenuType t = nodeList[i].menuType;
                // A menu type not yet stored is added; for duplicates in the scenes the first node
                // found keeps the slot and later ones only get InitMenu.
                int index = dicUINode.FindInsData(t);
                if (index < 0)
                {
                    dicUINode.AddInsData(t, nodeList[i]);
                }

                // A stored entry whose node is missing or destroyed is replaced with the found node.
                if (index >= 0)
                {
                    GameUIBaseNode node = dicUINode.GetValueDataByIndex(index);
                    if (node == null)
                    {
                        node = nodeList[i];
                        dicUINode.GetInsData(index).value = node;
                    }

                    // Unity's == reports a destroyed object as null, so an entry left over from an
                    // unloaded scene is replaced here.
                    if (node != null && node.gameObject == null)
                    {
                        node = nodeList[i];
                        dicUINode.GetInsData(index).value = node;
                    }
                }

                // Every found node is initialised on each refresh, whether newly added, replaced
                // or already stored.
                nodeList[i].InitMenu();
            }
        }

        public bool IsMenuShow(GameMenuType type)
        {
            for (int i = 0; i < listShowNode.Count; i++)
            {
                if (listShowNode[i] == type)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Already-listed types return at once, so InitShowMenu runs only on the first show; the
        /// node object itself is activated in the next Update.
        /// </summary>
        public void ShowMenu(GameMenuType type)
        {
            for (int i = 0; i < listShowNode.Count; i++)
            {
                if (listShowNode[i] == type)
                {
                    return;
                }
            }

            GameUIBaseNode node = GetUINode(type);
            if (node != null)
            {
                node.InitShowMenu();
            }

            // The type is listed even when no node is registered for it, so it can appear later
            // after RefreshUINode.
            listShowNode.Add(type);
        }

        /// <summary>
        /// Disposes every listed node that is registered and empties the list; the next Update then
        /// closes any still-active unlisted nodes.
        /// </summary>
        public void HideAllMenu()
        {
            for (int i = 0; i < listShowNode.Count; i++)
            {
                GameUIBaseNode node = GetUINode(listShowNode[i]);

                if (node != null)
                {
                    node.DisposeMenu();
                }
            }

            listShowNode.Clear();
        }

        /// <summary>
        /// Removes only the first match, which is enough because ShowMenu never lists a type twice.
        /// </summary>
        public void HideMenu(GameMenuType type)
        {
            for (int i = 0; i < listShowNode.Count; i++)
            {
                if (listShowNode[i] == type)
                {
                    GameUIBaseNode node = GetUINode(type);

                    if (node != null)
                    {
                        node.DisposeMenu();
                    }

                    listShowNode.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Returns None while no menu state is active.
        /// </summary>
        public GameMenuStateType GetMenuState()
        {
            GameMenuStateType state = GameMenuStateType.Game_MenuState_None;

            if (curMenuState != null)
            {
                state = curMenuState.mainMenuState;
            }

            return state;
        }

        /// <summary>
        /// Pending node-state change; set by the transition overloads and cleared when done or when
        /// its target node state is added or removed directly.
        /// </summary>
        GameMenuTransition currentTransition = null;
        public GameMenuTransition GetCurrentTransition()
        {
            return currentTransition;
        }

        /// <summary>
        /// With transition set, the stack itself is not changed here: the current top is recorded
        /// and a transition from the current top to the target is started.
        /// </summary>
        public void SetNodeState(MenuUINodeState nodeState, bool transition)
        {
            if (transition)
            {
                if (curMenuState != null)
                {
                    curMenuState.RecordCurNodeState();
                }
                currentTransition = new GameMenuTransition(this.GetTopNodeState(), nodeState);
            }
            else
            {
                SetNodeState(nodeState);
            }
        }

        public void SetNodeState(MenuUINodeState nodeState)
        {
            ChangeTopNodeState(nodeState);
        }

        /// <summary>
        /// Replaces the top of the current state's node stack (record, pop, push); unknown node
        /// types or no active state leave it unchanged.
        /// </summary>
        private void ChangeTopNodeState(MenuUINodeState nodeState)
        {
            if (dicUINodeState.ContainsKey(nodeState) && curMenuState != null)
            {
                curMenuState.RecordCurNodeState();
                curMenuState.PopMenuNodeState();
                curMenuState.PushMenuNodeState(dicUINodeState[nodeState]);
            }
        }

        /// <summary>
        /// Records the current top before popping so GetPreTopMenuUiNodeType can report it
        /// afterwards.
        /// </summary>
        public void PopTopNodeState()
        {
            if (curMenuState != null)
            {
                curMenuState.RecordCurNodeState();
                curMenuState.PopMenuNodeState();
            }
        }

        public void PushNodeState(MenuUINodeState nodeState)
        {
            if (dicUINodeState.ContainsKey(nodeState) && curMenuState != null)
            {
                curMenuState.PushMenuNodeState(dicUINodeState[nodeState]);
            }
        }

        /// <summary>
        /// Returns None when there is no active state or its stack is empty.
        /// </summary>
        public MenuUINodeState GetTopNodeState()
        {
            if (curMenuState != null && curMenuState.GetTopUINodeState() != null)
            {
                return curMenuState.GetTopUINodeState().menuNodeState;
            }

            return MenuUINodeState.Game_NodeState_None;
        }

        /// <summary>
        /// A transition from None marks an addition rather than a replacement of the top node.
        /// </summary>
        public void AddMenuNodeState(MenuUINodeState nodeState, bool transition)
        {
            if (transition)
            {
                currentTransition = new GameMenuTransition(MenuUINodeState.Game_NodeState_None, nodeState);
            }
            else
            {
                AddMenuNodeState(nodeState);
            }
        }

        /// <summary>
        /// Adds the shared node state as a sub-state of the current menu state; a pending
        /// transition aimed at this node is dropped because its target is now reached.
        /// </summary>
        public void AddMenuNodeState(MenuUINodeState nodeState)
        {
            if (dicUINodeState.ContainsKey(nodeState))
            {
                if (curMenuState != null)
                {
                    curMenuState.AddSubState(dicUINodeState[nodeState]);
                }

                if (currentTransition != null 
                    && currentTransition.to == nodeState)
                {
                    currentTransition = null;
                }
            }
        }

        /// <summary>
        /// A transition to None marks a removal of the given node.
        /// </summary>
        public void RemoveNodeState(MenuUINodeState nodeState, bool transition)
        {
            if (transition)
            {
                currentTransition = new GameMenuTransition(nodeState, MenuUINodeState.Game_NodeState_None);
            }
            else
            {
                RemoveNodeState(nodeState);
            }
        }
        /// <summary>
        /// Ignored unless the node state is present in the current menu state.
        /// </summary>
        public void RemoveNodeState(MenuUINodeState nodeState)
        {
            if (curMenuState != null && curMenuState.IsMenuNodeStateExist(nodeState))
            {
                curMenuState.RemoveSubState(dicUINodeState[nodeState]);
                
                if (currentTransition != null
                    && currentTransition.to == nodeState)
                {
                    currentTransition = null;
                }
            }
        }

        /// <summary>
        /// Removes the node from the Loading and MainMenu states even when neither is active, then
        /// from the current state; the node type must be registered or the dictionary lookup
        /// throws.
        /// </summary>
        public void RemoveNodeInAllStates(MenuUINodeState nodeState)
        {
            Logger.LogInfo("<color=orange>RemoveNodeInAllStates : </color>" + nodeState);

            GetGameMenuState(GameMenuStateType.Game_MenuState_Loading).RemoveSubState(dicUINodeState[nodeState]);
            GetGameMenuState(GameMenuStateType.Game_MenuState_MainMenu).RemoveSubState(dicUINodeState[nodeState]);
            if (curMenuState != null && curMenuState.IsMenuNodeStateExist(nodeState))
            {
                curMenuState.RemoveSubState(dicUINodeState[nodeState]);
            }
            if (currentTransition != null
                && currentTransition.to == nodeState)
            {
                currentTransition = null;
            }
        }

        /// <summary>
        /// Returns -1 when there is no active state, which callers can tell apart from an empty
        /// stack of 0.
        /// </summary>
        public int GetUINodeStateCountOfCurrentMenuState()
        {
            int count = -1;
            if (curMenuState != null)
            {
                count = curMenuState.GetUINodeStateCount();
            }
            return count;
        }

        /// <summary>
        /// Both types must be registered or nothing changes; the menu state switches first so the
        /// node change acts on the new state.
        /// </summary>
        public void ChangeMenuState(GameMenuStateType mainState, MenuUINodeState nodeState)
        {
            if (dicMenuState.ContainsKey(mainState) && dicUINodeState.ContainsKey(nodeState))
            {
                SetGameMenuState(mainState);
                SetNodeState(nodeState);
            }
        }

        public void SetGameMenuState(GameMenuStateType state)
        {
            if (dicMenuState.ContainsKey(state))
            {
                SetGameMenuState(dicMenuState[state]);
            }
        }

        public GameMenuState GetGameMenuState(GameMenuStateType state)
        {
            if (dicMenuState.ContainsKey(state))
            {
                return dicMenuState[state];
            }

            return null;
        }

        /// <summary>
        /// Switching to the state already active, or to null, is a no-op, so EnterState is never
        /// run twice in a row for one state.
        /// </summary>
        private void SetGameMenuState(GameMenuState state)
        {
            if (curMenuState != null && state != null)
            {
                if (curMenuState.mainMenuState == state.mainMenuState)
                {
                    return;
                }
            }

            if (state == null)
            {
                return;
            }


            // preState resets to None each switch and only keeps the outgoing type when there was
            // a real one.
            preState = GameMenuStateType.Game_MenuState_None;
            if (curMenuState != null && curMenuState.mainMenuState != GameMenuStateType.Game_MenuState_None)
            {
                preState = curMenuState.mainMenuState;
            }

            if (curMenuState != null)
            {
                // While StartOptimization exists and the save is not yet loaded, exiting is
                // delegated to it; otherwise the state exits itself.
                if (StartOptimization.instance && !SaveLoadSystem.isloaded)
                {
                    StartOptimization.instance.ExitState(curMenuState);
                }
                else
                {
                    curMenuState.ExitState();    
                }
            }

            // The new state is current before EnterState runs, so code called from EnterState sees
            // it through the manager.
            curMenuState = state;

            if (curMenuState != null)
            {
                curMenuState.EnterState(preState);
            }
        }

        /// <summary>
        /// Returns null for types not registered by RefreshUINode.
        /// </summary>
        public GameUIBaseNode GetUINode(GameMenuType type)
        {
            int index = dicUINode.FindInsData(type);
            if (index >= 0)
            {
                return dicUINode.GetValueDataByIndex(index);
            }

            else
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike GetMenuState, this reads the current state directly and needs one to be active.
        /// </summary>
        public GameMenuStateType GetCurrentMenuState()
        {
            return curMenuState.mainMenuState;
        }

        /// <summary>
        /// The HUD is told about the cinematic before the switch to the gaming state and idle node,
        /// so it is already in or out of cinematic mode when shown.
        /// </summary>
        public void EnterLevel(bool showEnterLevelCinematic, float fTime)
        {
            var node = GetUINode(GameMenuType.Game_Menu_Gaming_Idle) as InGameHudNode;
            node.showEnterLevelCinematic = showEnterLevelCinematic;
            if (showEnterLevelCinematic) node.EnterCinematic(fTime);
            else node.ExitCinematic();

            ChangeMenuState(GameMenuStateType.Game_MenuState_Gaming, MenuUINodeState.Game_NodeState_Gaming_Idle);
        }

        public void EnterCinematic(float time = 5f)
        {
            (GetUINode(GameMenuType.Game_Menu_Gaming_Idle) as InGameHudNode).EnterCinematic(time);
        }

        public void ExitCinematic()
        {
            (GetUINode(GameMenuType.Game_Menu_Gaming_Idle) as InGameHudNode).ExitCinematic();
        }

        public void ShowUIMask()
        {
            if (curMenuState != null && curMenuState.IsMenuNodeStateExist(MenuUINodeState.Game_NodeState_Gaming_Idle))
            {
                (GetUINode(GameMenuType.Game_Menu_Gaming_Idle) as InGameHudNode).ShowMask();
            }
        }

        public void HideUIMask()
        {
            if (curMenuState != null && curMenuState.IsMenuNodeStateExist(MenuUINodeState.Game_NodeState_Gaming_Idle))
            {
                (GetUINode(GameMenuType.Game_Menu_Gaming_Idle) as InGameHudNode).HideMask();
            }
        }

        public void AutoPlayCinematic(float fStayTime)
        {
            EnterCinematic(fStayTime);
        }

        public void AutoExitCinematic()
        {
            ExitCinematic();
        }

        /// <summary>
        /// Switches state first, then starts the cinematic on the HUD only if that node is
        /// registered.
        /// </summary>
        public void ChangeToGamingMenuStateAndCinematicNodeState(float fStayTime)
        {
            ChangeMenuState(GameMenuStateType.Game_MenuState_Gaming, MenuUINodeState.Game_NodeState_Gaming_Idle);
            var node = GetUINode(GameMenuType.Game_Menu_Gaming_Idle) as InGameHudNode;
            if (node != null)
            {
                node.EnterCinematic(fStayTime);
            }
        }

        public int GetUINodeCount()
        {
            return dicUINode.GetListLength();
        }

        /// <summary>
        /// Node given exclusive input in Update while it is visible; set by Popup and cleared by
        /// ResetFocusUINode.
        /// </summary>
        GameUIBaseNode focusUiNode = null;
        public void SetFocusUINode(GameUIBaseNode node)
        {
            focusUiNode = node;
        }

        public void ResetFocusUINode()
        {
            focusUiNode = null;
        }

        /// <summary>
        /// Queues one copy of the event per listed menu; delivery happens at the start of the next
        /// Update, and only to nodes visible then.
        /// </summary>
        public void SendCurrentMenuEvent(MenuEventType evt, int param = 0, string strParam = "")
        {
            for (int i = 0; i < listShowNode.Count; i++)
            {
                MenuEventData data = new MenuEventData();
                data.menuType = listShowNode[i];
                data.evtType = evt;
                data.strParam = strParam;
                data.nParam = param;

                listEventData.Add(data);
            }
        }

        /// <summary>
        /// Delivers at once, skipping listed types with no registered or visible node.
        /// </summary>
        public void SendCurrentMenuEventImmediately(MenuEventType evt, int param = 0, string strParam = "")
        {
            for (int i = 0; i < listShowNode.Count; i++)
            {
                int index = dicUINode.FindInsData(listShowNode[i]);
                if (index >= 0 &&
                    dicUINode.GetValueDataByIndex(index) != null &&
                    dicUINode.GetValueDataByIndex(index).IsVisible())
                {
                    dicUINode.GetValueDataByIndex(index).SendMenuEvent(evt, param, strParam);
                }
            }
        }

        /// <summary>
        /// Queued only when the menu type is registered; otherwise the event is dropped silently.
        /// </summary>
        public void SendMenuEvent(GameMenuType menuType, MenuEventType evt, int param = 0, string strParam = "")
        {
            if (dicUINode.ContainsKey(menuType))
            {
                MenuEventData data = new MenuEventData();
                data.menuType = menuType;
                data.evtType = evt;
                data.nParam = param;
                data.strParam = strParam;

                listEventData.Add(data);
            }
        }

        /// <summary>
        /// Count is read on every pass, so events queued while handling are delivered in the same
        /// pass; the list is then cleared, so undelivered events are not retried.
        /// </summary>
        private void HandleMenuEvents()
        {
            for (int i = 0; i < listEventData.Count; i++)
            {
                int index = dicUINode.FindInsData(listEventData[i].menuType);
                if (index >= 0 && dicUINode.GetValueDataByIndex(index).IsVisible())
                {
                    dicUINode.GetValueDataByIndex(index).SendMenuEvent(listEventData[i].evtType, listEventData[i].nParam, listEventData[i].strParam);
                }
                else
                {
                    // Reached both for unregistered types and for registered nodes that are not
                    // visible.
                    Debug.LogFormat("dicUINode dont contain key = {0}", listEventData[i].menuType);
                }
            }

            listEventData.Clear();
        }

        /// <summary>
        /// Menu types meant to be shown, in show order; this order sets input priority in Update.
        /// </summary>
        private List<GameMenuType> listShowNode = new List<GameMenuType>();
        private List<MenuEventData> listEventData = new List<MenuEventData>();
        /// <summary>
        /// Stored level-list play mode for other menus to read back; this class does not use it
        /// itself.
        /// </summary>
        private LevelListPlayMode plyMode = LevelListPlayMode.Level_None_Mode;
        public void SetPlayerMode(LevelListPlayMode mode)
        {
            plyMode = mode;
        }

        public LevelListPlayMode GetPlayerMode()
        {
            return plyMode;
        }

        public GameMenuStateType GetPreMenuState()
        {
            return preState;
        }

        public void ClearPreMenuState()
        {
            preState = GameMenuStateType.Game_MenuState_None;
        }

        /// <summary>
        /// Returns None while no menu state is active.
        /// </summary>
        public MenuUINodeState GetPreTopMenuUiNodeType()
        {
            MenuUINodeState nodeState = MenuUINodeState.Game_NodeState_None;
            if (curMenuState != null)
            {
                return curMenuState.GetPreTopMenuUiNodeState();
            }

            return nodeState;
        }

        public void ShowGameCommandUI(bool bShow)
        {
            if (bShow)
            {
                ShowMenu(GameMenuType.Game_Menu_GameCmdPanel);
            }
            else
            {
                HideMenu(GameMenuType.Game_Menu_GameCmdPanel);
            }
        }

        /// <summary>
        /// Acts only while the parent menu is listed as shown; unlisted menus are left untouched.
        /// </summary>
        public void ShowChildMenuByChildType(GameMenuType menuType, ChildMenuType childType)
        {
            for (int i = 0; i < listShowNode.Count; i++)
            {
                if (listShowNode[i] == menuType)
                {
                    GameUIBaseNode node = GetUINode(menuType);

                    if (node != null)
                    {
                        node.ShowChildNodeByChildType(childType);
                    }
                }
            }
        }

        public void HideChildMenuByChildType(GameMenuType menuType, ChildMenuType childType)
        {
            for (int i = 0; i < listShowNode.Count; i++)
            {
                if (listShowNode[i] == menuType)
                {
                    GameUIBaseNode node = GetUINode(menuType);

                    if (node != null)
                    {
                        node.HideChildNodeByChildType(childType);
                    }
                }
            }
        }

        /// <summary>
        /// The buffer holds 4 bytes per pixel, e.g. 32×32 gives 4096 bytes, filled from the lobby
        /// image handle.
        /// </summary>
        public Texture2D GetLobbyIconImage(int iImage, int nWidth, int nHeight)
        {
            byte[] pBGRA8 = new byte[4 * nWidth * nHeight];
            LobbyUtils.GetImageRGBA(iImage, pBGRA8, pBGRA8.Length);

            Texture2D RawIconImage = new Texture2D(nWidth, nHeight, TextureFormat.RGBA32, false);
            Texture2D IconImage = new Texture2D(nWidth, nHeight, TextureFormat.RGBA32, false);
            if (RawIconImage != null && IconImage != null)
            {
                RawIconImage.LoadRawTextureData(pBGRA8);
                RawIconImage.Apply();
                // Rows are copied vertically flipped: with height 32, source row 0 lands on row
                // 31, since Unity textures count rows from the bottom.
                for (int i = 0; i < nHeight; ++i)
                {
                    for (int j = 0; j < nWidth; ++j)
                    {
                        IconImage.SetPixel(j, (nHeight - 1) - i, RawIconImage.GetPixel(j, i));
                    }
                }
                IconImage.Apply();
            }
            return IconImage;
        }

        /// <summary>
        /// Looks up the lobby user; the sprite is only replaced when the avatar size is known,
        /// while the name is always set, to "NotFound" for unknown users.
        /// </summary>
        public void RefreshPlayerData(UnityEngine.UI.Image img, out string name, ulong Uid)
        {
            FriendInfo friend = SimpleSingleton<LobbySystem>.Instance.GetUserInfo(Uid);
            if (friend != null)
            {
                uint width = 0;
                uint height = 0;
                if (LobbyUtils.GetImageSize(friend.avatarHanlde, out width, out height))
                {
                    Texture2D iconImage = GetLobbyIconImage(friend.avatarHanlde, (int)width, (int)height);
                    // The sprite spans the whole texture with a centred pivot at 100 pixels per
                    // unit.
                    img.sprite = Sprite.Create(iconImage, new Rect(0, 0, iconImage.width, iconImage.height), new Vector2(0.5f, 0.5f), 100.0f);
                }

                name = friend.friendName;
            }
            else
            {
                name = "NotFound";
            }
        }

        /// <summary>
        /// Registry type used for dicUINode, with lookup by menu type.
        /// </summary>
        public class GameMenuTypeGameUIBaseNodeDic : InstanceDataDictionary<GameMenuType, GameUIBaseNode>
        {
            public GameMenuTypeGameUIBaseNodeDic(int size) : base(size) { }
            /// <summary>
            /// Scans the first count slots, skipping empty ones, and returns the first index whose
            /// key matches, or -1 when none does.
            /// </summary>
            public override int FindInsData(GameMenuType type)
            {
                int index = -1;
                for (int i = 0; i < count; i++)
                {
                    if (arrInstance[i] != null && arrInstance[i].key == type)
                    {
                        index = i;
                        break;
                    }
                }
                return index;
            }
        }
    }
}
