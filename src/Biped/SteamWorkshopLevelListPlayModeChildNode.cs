/*
 * Lobby play-mode panel inside the workshop browser for an online room. It shows the room id,
 * shows the beacon value to the room owner, and keeps the one-player, two-player, add-player and
 * waiting child panels in step with the room's creature list. InitShowMenu plays the enter
 * animation, resets the cached player count and registers lobby event handlers; ExitHideMenu plays
 * the exit animation and removes those handlers. Each frame, UpdateMenu rebuilds the player panels
 * when the creature count changes and, once two creatures are both ready, hides all menus and
 * starts loading the selected level. The panel deactivates itself only when the exit animation
 * reports finishing.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Biped
{
    public class SteamWorkshopLevelListPlayModeChildNode : GameUIChildNode
    {
        public override ChildMenuType menuType { get { return ChildMenuType.ChildMenu_WorkshopLevelList_PlayMode; } }

        public Animator anim;
        public TextMeshProUGUI txRoomId;

        public TextMeshProUGUI txBeaconValue;
        public JoystickHint hint;

        public MouseButton backButton;

        public GameObject beaconNode;
        /// <summary>
        /// Creature count seen at the last panel refresh; -1 forces a refresh on the next
        /// UpdateMenu, since a list count is never negative.
        /// </summary>
        int nOLPlayer = -1;

        public override void InitShowMenu()
        {
            base.InitShowMenu();

            if (anim != null)
            {
                anim.SetTrigger("EnterAnim");
            }

            InitUIChildNode();

            nOLPlayer = -1;

            GameMenuManager.GetInstance().ClearPreMenuState();

            txRoomId.text = GameUIDataUtil.GetInstance().GetOnlineRoomId();

            if (GameState.IsRoomOwner)
            {
                beaconNode.SetActive(true);
                // The beacon value is rounded up to a whole percent; for example, 42.1 becomes
                // "43%".
                txBeaconValue.text = Mathf.CeilToInt(SimpleSingleton<LevelDataUtils>.GetInstance().GetBeaconValue()).ToString() + "%";
            }
            else
            {
                beaconNode.SetActive(false);
            }

            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Ani_Player_Mode_Menu");

            // A player who is not the room owner and is still connecting to the lobby sees the
            // waiting panel instead.
            if (GameState.IsRoomOwner == false && GameState.CurState() == EGameState.LobbyConnect)
            {
                var steamWorkshopMenu = GameMenuManager.GetInstance().GetUINode(GameMenuType.Game_Menu_WorkshopBrowser) as SteamWorkshopBrowserUINode;
                steamWorkshopMenu.ShowChildNodeByChildType(ChildMenuType.ChildMenu_PlayerWaiting);
            }

            // These handlers are removed again in ExitHideMenu.
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELobbyOtherEnter, OnOtherLobbyEnter, false);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELobbyUpdateUserInfo, OnUserInfoUpdate, false);
        }

        public override void ExitHideMenu()
        {
            base.ExitHideMenu();

            if (anim != null)
            {
                anim.SetTrigger("ExitAnim");
            }

            nOLPlayer = -1;

            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELobbyOtherEnter, OnOtherLobbyEnter);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELobbyUpdateUserInfo, OnUserInfoUpdate);
        }

        protected override bool FireInputEvent()
        {
            // Submit and cancel are reported as handled but trigger nothing here; every other
            // input returns false.
            if (BipedInputControl.isSubmit)
            {
                return true;
            }
            else if (BipedInputControl.isCancel)
            {
                return true;
            }

            return false;
        }

        public override void SendMenuEvent(MenuEventType evtType, int nParam = 0, string strParam = "")
        {
            base.SendMenuEvent(evtType, nParam, strParam);

            if (evtType == MenuEventType.Evt_AnimState_Exit)
            {
                // Only the end of the LevelListPlayModeExit state on the base layer hides the
                // object, so the exit animation plays out before the panel disappears.
                if (nParam == Animator.StringToHash("Base Layer.LevelListPlayModeExit"))
                {
                    gameObject.SetActive(false);
                }
            }
        }

        protected override void UpdateMenu()
        {
            base.UpdateMenu();

            // Comparing with the cached count refreshes the panels once per change; going from 1
            // to 2 creatures triggers one refresh, then none until the count changes again.
            if (nOLPlayer != SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count)
            {
                UpdatePlayerData();
                nOLPlayer = SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count;
            }

            // The game starts only with exactly two creatures that are both flagged ready, and
            // this check runs every frame.
            if (SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count == 2)
            {
                if (SimpleSingleton<GameRoomInfo>.Instance.creatureInfos[0].ready &&
                    SimpleSingleton<GameRoomInfo>.Instance.creatureInfos[1].ready)
                {
                    Debug.LogFormat("LANZANDO JUEGO EN RED!!!");

                    MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Enter_Game", gameObject);

                    GameMenuManager.GetInstance().HideAllMenu();
                    GameMenuManager.GetInstance().SetGameMenuState(GameMenuStateType.Game_MenuState_Loading);
                    // The loading menu receives the selected level as the integer parameter of a
                    // button-down event.
                    GameMenuManager.GetInstance().SendMenuEvent(GameMenuType.Game_Menu_Loading,
                        MenuEventType.Evt_Button_Down, (int)SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected);
                }
            }
        }

        void OnUserInfoUpdate(object ev)
        {
            UpdatePlayerData();
        }

        /// <summary>
        /// A count of 1 shows player one and the add-player slot, and a count of 2 shows both
        /// player panels. Any other count, including 0, hides all four panels, and the waiting
        /// panel is hidden in every branch.
        /// </summary>
        void UpdatePlayerData()
        {
            var steamWorkshopMenu = GameMenuManager.GetInstance().GetUINode(GameMenuType.Game_Menu_WorkshopBrowser) as SteamWorkshopBrowserUINode;
            if (steamWorkshopMenu != null)
            {
                var playerPane = steamWorkshopMenu.GetChildNodeByChildType(ChildMenuType.ChildMenu_1Player) as SteamWorkshopOnlineModelPane1Player;
                var player2Pane = steamWorkshopMenu.GetChildNodeByChildType(ChildMenuType.ChildMenu_2Player) as SteamWorkshopOnlineModelPanel2Player;

                if (SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count == 1)
                {
                    steamWorkshopMenu.ShowChildNodeByChildType(ChildMenuType.ChildMenu_1Player);
                    steamWorkshopMenu.ShowChildNodeByChildType(ChildMenuType.ChildMenu_AddPlayer);
                    steamWorkshopMenu.HideChildNodeByChildType(ChildMenuType.ChildMenu_2Player);
                    steamWorkshopMenu.HideChildNodeByChildType(ChildMenuType.ChildMenu_PlayerWaiting);
                    if (playerPane != null)
                    {
                        playerPane.RefreshPlayerData();
                    }
                }
                else if (SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count == 2)
                {
                    steamWorkshopMenu.ShowChildNodeByChildType(ChildMenuType.ChildMenu_1Player);
                    steamWorkshopMenu.ShowChildNodeByChildType(ChildMenuType.ChildMenu_2Player);
                    steamWorkshopMenu.HideChildNodeByChildType(ChildMenuType.ChildMenu_AddPlayer);
                    steamWorkshopMenu.HideChildNodeByChildType(ChildMenuType.ChildMenu_PlayerWaiting);

                    if (playerPane != null)
                    {
                        playerPane.RefreshPlayerData();
                    }

                    if (player2Pane != null)
                    {
                        player2Pane.RefreshPlayerData();
                    }
                }
                else
                {
                    steamWorkshopMenu.HideChildNodeByChildType(ChildMenuType.ChildMenu_1Player);
                    steamWorkshopMenu.HideChildNodeByChildType(ChildMenuType.ChildMenu_2Player);
                    steamWorkshopMenu.HideChildNodeByChildType(ChildMenuType.ChildMenu_AddPlayer);
                    steamWorkshopMenu.HideChildNodeByChildType(ChildMenuType.ChildMenu_PlayerWaiting);
                }
            }
        }

        /// <summary>
        /// Swaps this panel for the online mode panel in the workshop browser.
        /// </summary>
        public void OnOwnerLeave(object evt)
        {
            GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser,
                ChildMenuType.ChildMenu_WorkshopLevelList_PlayMode);

            GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser,
                ChildMenuType.ChildMenu_OnlineModePanel);
        }

        public void OnOtherLobbyEnter(object evt)
        {
            var enterEvt = evt as LobbyRoomEnterEvent;
            // Only a successful room entry acts; other responses, or events of another type, are
            // ignored.
            if (enterEvt != null && enterEvt.response == EnterResponse.k_EChatRoomEnterResponseSuccess)
            {
                GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser,
                    ChildMenuType.ChildMenu_2Player);

                GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Workshop,
                    ChildMenuType.ChildMenu_PlayerWaiting);

                GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Workshop,
                    ChildMenuType.ChildMenu_AddPlayer);
            }
        }
    }

}
