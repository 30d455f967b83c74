/*
 * Drives the online play-mode panel shown inside the Game_Menu_Facebook menu. On show it resets
 * its state and fills in the room id. For the room owner only, it also shows the beacon
 * percentage, rounded up. It subscribes to lobby events and to the PS5WebAPI block notification,
 * and ExitHideMenu removes each of those subscriptions again. UpdateMenu polls
 * GameRoomInfo.creatureInfos and calls UpdatePlayerData whenever the count differs from the cached
 * nOLPlayer, which switches the 1Player, 2Player, AddPlayer and PlayerWaiting sibling nodes to
 * match the room. Submit or square starts a second-player invite while the player is alone, and a
 * block confirmation either kicks the other player (master client) or leaves the room (guest).
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Biped.Multiplayer;
using Biped.Multiplayer.Photon;
using System;

namespace Biped
{
	public class LevelListPlayModeChildNode : GameUIChildNode 
	{
        /// <summary>
        /// Optional; show and hide both check it for null before setting the EnterAnim or ExitAnim
        /// trigger.
        /// </summary>
        public Animator anim;
        /// <summary>
        /// Player count last seen by UpdateMenu; -1 never matches a real count, so resetting it
        /// forces the next UpdateMenu to refresh the player panels.
        /// </summary>
        private int nOLPlayer = -1;
		public TextMeshProUGUI txRoomId;
		public TextMeshProUGUI txBeaconValue;
		public JoystickHint hint;
		public MouseButton backButton;
		/// <summary>
		/// Made visible only for the room owner in InitShowMenu.
		/// </summary>
		public GameObject beaconNode;

        public CanvasGroup m_CanvasGroup;
		/// <summary>
		/// Filled with the localized PressReadyKey text once two players are in the room; its font
		/// is reassigned from the localization manager on every show.
		/// </summary>
		[SerializeField] private TextMeshProUGUI m_PressReadyMessage;

		public override ChildMenuType menuType
		{
			get
			{
                return ChildMenuType.ChildMenu_LevelList_PlayMode;
			}
		}

		public override void InitShowMenu()
		{
			Logger.LogInfo("#### " + this.GetType().Name + " :: InitShowMenu()");
			m_PressReadyMessage.font = SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedTMPFont(false, "");
			UpdatePlayerData();
            m_CanvasGroup.alpha = 1;
			base.InitShowMenu();

			if (anim != null)
				anim.SetTrigger("EnterAnim");

            InitUIChildNode();

            // Reset after UpdatePlayerData so the first UpdateMenu tick refreshes the panels again
            // against the live count.
            nOLPlayer = -1;
            GameMenuManager.GetInstance().ClearPreMenuState();

            txRoomId.text  = GameUIDataUtil.GetInstance().GetOnlineRoomId();
            if (GameState.IsRoomOwner)
            {
                beaconNode.SetActive(true);
                // CeilToInt rounds up, so a beacon value of 42.1 is shown as "43%".
                txBeaconValue.text = Mathf.CeilToInt(SimpleSingleton<LevelDataUtils>.GetInstance().GetBeaconValue()).ToString() + "%";
            }
            else
            {
                beaconNode.SetActive(false);
            }
            
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Ani_Player_Mode_Menu");

            // A guest still in the LobbyConnect state gets the PlayerWaiting node; this requires
            // the Game_Menu_Facebook node to be a FaceBookUINode.
            if (!GameState.IsRoomOwner && GameState.CurState() == EGameState.LobbyConnect)
            {
                var faceBookUIMenu = GameMenuManager.GetInstance().GetUINode(GameMenuType.Game_Menu_Facebook) as FaceBookUINode;
                faceBookUIMenu.ShowChildNodeByChildType(ChildMenuType.ChildMenu_PlayerWaiting);
            }

            // Both handlers stay registered until ExitHideMenu removes them, so any event added
            // here must also be removed there.
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELobbyOtherEnter, OnOtherLobbyEnter);
			SimpleSingleton<EventManager>.Instance.RegisterEvent( EEvent.ELobbyUpdateUserInfo, OnUserInfoUpdate);
			// Plain assignment, so this panel replaces any earlier notification handler;
			// ExitHideMenu sets it back to null.
			PS5WebAPI.OnNotificationEvent = OnBlockConfirmed;
			m_PressReadyMessage.text = string.Empty;
		}

		public override void ExitHideMenu()
		{
			Logger.LogInfo("#### " + this.GetType().Name + " :: ExitHideMenu()");
			base.ExitHideMenu();

            if (anim != null)
                anim.SetTrigger("ExitAnim");

            nOLPlayer = -1;

            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELobbyOtherEnter, OnOtherLobbyEnter);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELobbyUpdateUserInfo, OnUserInfoUpdate);

            PS5WebAPI.OnNotificationEvent = null;
            // While this flag is set, FireInputEvent swallows submit and square without inviting;
            // clearing it on hide lets the next showing invite again.
            XBoxFriends.SentSilentInvitation = false;
        }

		/// <summary>
		/// Invoked through PS5WebAPI.OnNotificationEvent. The other player is whichever of Photon
		/// slots 0 and 1 is not local; if that slot is empty the notification is treated as an
		/// unblock and ignored. The master client kicks the other player from the room, while a
		/// guest leaves the room itself and swaps this panel for the NewLobbyModePanel.
		/// </summary>
		private void OnBlockConfirmed(string blockedUserOnlineId)
		{
			Logger.LogInfo("#### " + this.GetType().Name + " :: OnBlockConfirmed : "+ blockedUserOnlineId);

			Photon.Realtime.Player player1 = MonoSingleton<PhotonClient>.Instance.GetPlayer(0);
			Photon.Realtime.Player player2 = MonoSingleton<PhotonClient>.Instance.GetPlayer(1);
			Photon.Realtime.Player blockedPlayer;

			blockedPlayer = player1.IsLocal ? player2 : player1;
			
			if (blockedPlayer == null) 
			{
				Logger.LogInfo("OnBlockConfirmed : Unblock");
				return;
			}

			Logger.LogInfo("#### blockedPlayer.NickName : " + blockedPlayer.NickName + " IsMasterClient : " + MonoSingleton<PhotonClient>.Instance.Client.LocalPlayer.IsMasterClient + " IsServer : " + Game.isServer);
			if (MonoSingleton<PhotonClient>.Instance.Client.LocalPlayer.IsMasterClient)
			{
				MonoSingleton<PhotonClient>.Instance.KickPlayer(PS5WebAPI.Kick.Room);
			}
			else
			{
				SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELeaveRoomOp, null);
				GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_LevelList_PlayMode);
				GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_NewLobbyModePanel);
			}
		}

        /// <summary>
        /// Returns true when this node consumed the input. While the SocialPopup child is active in
        /// the hierarchy, nothing is consumed. Submit and square behave alike: once a silent
        /// invitation was sent they do nothing more, and otherwise they open the add-player flow
        /// only when the room holds exactly one creature. Cancel is left unconsumed while the
        /// friend list is visible, so that list can handle it.
        /// </summary>
        protected override bool FireInputEvent()
        {
	        
	        var faceBookUIMenu = (GameMenuManager.GetInstance().GetUINode(GameMenuType.Game_Menu_Facebook) as FaceBookUINode);
	        var socialPopupPanel = faceBookUIMenu.GetChildNodeByChildType(ChildMenuType.ChildMenu_SocialPopup) as SocialPanelUINode;
	        var isSocialPopupShown = socialPopupPanel.gameObject.activeInHierarchy;
	        
	        if (isSocialPopupShown)
		        return false;
	        
	        if (BipedInputControl.isSubmit)
	        {
		        if (XBoxFriends.SentSilentInvitation)
			        return true;

			    if (faceBookUIMenu != null && SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count == 1)
			    {
                    var addPlayerObj = faceBookUIMenu.GetChildNodeByChildType(ChildMenuType.ChildMenu_AddPlayer) as OnlineModelPanelAddPlayer;
                    addPlayerObj.AddOnlinePlayer();
                }

                return true;
            }

            if (BipedInputControl.isCancel)
            {
                FriendList uiFriendList = (GameMenuManager.GetInstance().GetUINode(GameMenuType.Game_Menu_Facebook).GetChildNodeByChildType(ChildMenuType.ChildMenu_FriendList) as FriendList);
                if (uiFriendList!=null && uiFriendList.IsVisible())
                {
                    return false;
                }

                return true;
            }

            // Checked only after submit and cancel: on any frame without them, a lost Photon peer
            // sends the UI back to the lobby panel via OnOwnerLeave and the input is reported as
            // unconsumed.
            if(!MonoSingleton<PhotonClient>.Instance.IsPeerConnected)
		        OnOwnerLeave(null);
		    else if(BipedInputControl.isSquare)
		    {
		        if (XBoxFriends.SentSilentInvitation)
			        return true;
		        
		        if (faceBookUIMenu != null && SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count == 1)
		        {
                    var addPlayerObj = faceBookUIMenu.GetChildNodeByChildType(ChildMenuType.ChildMenu_AddPlayer) as OnlineModelPanelAddPlayer;
                    addPlayerObj.AddOnlinePlayer();
                }

                return true;
            }

            return false;
        }

		/// <summary>
		/// Deactivates the GameObject only when the Animator reports leaving the
		/// LevelListPlayModeExit state, so the exit animation triggered in ExitHideMenu plays out
		/// first. nParam carries the full path hash of the state, compared against StringToHash of
		/// the layer-qualified name; LevelListUINode.HandleAnimStateEvent routes these events here
		/// by GameObject name.
		/// </summary>
		public override void SendMenuEvent(MenuEventType evtType, int nParam = 0, string strParam = "")
		{
			base.SendMenuEvent(evtType, nParam, strParam);
            if (evtType == MenuEventType.Evt_AnimState_Exit && nParam == Animator.StringToHash("Base Layer.LevelListPlayModeExit"))
            {
                this.gameObject.SetActive(false);
            }
		}

		/// <summary>
		/// Example: with nOLPlayer at -1 and a count of 1, one refresh runs and nOLPlayer becomes
		/// 1; no further refresh happens until a second player raises the count to 2.
		/// </summary>
		protected override void UpdateMenu()
		{
			base.UpdateMenu();
			
			if (nOLPlayer != SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count)
			{
				UpdatePlayerData();
				nOLPlayer = SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count;
			}	
		}

		/// <summary>
		/// Refreshes on every ELobbyUpdateUserInfo event, even when the player count is unchanged,
		/// which the count check in UpdateMenu would not catch.
		/// </summary>
		private void OnUserInfoUpdate(object ev)
		{
			UpdatePlayerData();
		}

		/// <summary>
		/// Leaves the lobby room, hides the play-mode and lobby panels, returns to the main
		/// Facebook panel and resets the game mode to NONE.
		/// </summary>
		private void OnUserSignOut(object ev)
		{
			SimpleSingleton<LobbySystem>.Instance.LeaveRoom();
			GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_LevelList_PlayMode);
			GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_NewLobbyModePanel);
			GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_FaceBook_Main_Panel);
            MonoSingleton<Game>.Instance.CurrentGameMode = Game.GameMode.NONE;
		}

		/// <summary>
		/// Makes the sibling player nodes match the room size. One creature shows the 1Player and
		/// AddPlayer nodes; two show both player nodes plus the localized ready prompt; any other
		/// count, zero included, hides all four. PlayerWaiting is hidden in every branch, and
		/// InitShowMenu may show it again afterward for a connecting guest. Does nothing if the
		/// menu is not a FaceBookUINode.
		/// </summary>
		private void UpdatePlayerData()
		{
			Logger.LogInfo("#### " + this.GetType().Name + " :: UpdatePlayerData()");
			var faceBookUIMenu = GameMenuManager.GetInstance().GetUINode(GameMenuType.Game_Menu_Facebook) as FaceBookUINode;
			if (faceBookUIMenu != null)
			{
				var onePlayerObj = faceBookUIMenu.GetChildNodeByChildType(ChildMenuType.ChildMenu_1Player) as OnlineModelPanel1Player;
				var twoPlayerObj = faceBookUIMenu.GetChildNodeByChildType(ChildMenuType.ChildMenu_2Player) as OnlineModelPanel2Player;

				Logger.LogInfo("#### "+ this.GetType().Name + " :: GameRoomInfo.Instance.creatureInfos.Count: " + SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count);

				if (SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count == 1)
				{
					faceBookUIMenu.ShowChildNodeByChildType(ChildMenuType.ChildMenu_1Player);
					faceBookUIMenu.HideChildNodeByChildType(ChildMenuType.ChildMenu_2Player);
					faceBookUIMenu.HideChildNodeByChildType(ChildMenuType.ChildMenu_PlayerWaiting);
					faceBookUIMenu.ShowChildNodeByChildType(ChildMenuType.ChildMenu_AddPlayer);

					if (onePlayerObj!=null)
						onePlayerObj.RefreshPlayerData();
				}
				else if (SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count == 2)
				{
					faceBookUIMenu.ShowChildNodeByChildType(ChildMenuType.ChildMenu_1Player);
					faceBookUIMenu.ShowChildNodeByChildType(ChildMenuType.ChildMenu_2Player);
					faceBookUIMenu.HideChildNodeByChildType(ChildMenuType.ChildMenu_AddPlayer);
					faceBookUIMenu.HideChildNodeByChildType(ChildMenuType.ChildMenu_PlayerWaiting);

					if (onePlayerObj!=null)
						onePlayerObj.RefreshPlayerData();

					if (twoPlayerObj!=null)
						twoPlayerObj.RefreshPlayerData();

					m_PressReadyMessage.text = SimpleSingleton<LocalizationManager>.Instance.GetLocalizedString("PressReadyKey");
				}
				else
				{
					faceBookUIMenu.HideChildNodeByChildType(ChildMenuType.ChildMenu_1Player);
					faceBookUIMenu.HideChildNodeByChildType(ChildMenuType.ChildMenu_2Player);
					faceBookUIMenu.HideChildNodeByChildType(ChildMenuType.ChildMenu_AddPlayer);
					faceBookUIMenu.HideChildNodeByChildType(ChildMenuType.ChildMenu_PlayerWaiting);
				}
			}
		}

		/// <summary>
		/// Returns to the lobby panel; the event argument is ignored, and FireInputEvent calls it
		/// with null when the Photon peer is disconnected.
		/// </summary>
		public void OnOwnerLeave(object evt)
		{
			GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_LevelList_PlayMode);
			GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_NewLobbyModePanel);
		}

		/// <summary>
		/// Handles ELobbyOtherEnter: on a successful enter response it shows the second player's
		/// node and hides the waiting and add-player nodes. Any other payload type or response is
		/// ignored.
		/// </summary>
		public void OnOtherLobbyEnter(object evt) 
		{
			LobbyRoomEnterEvent eventParam = evt as LobbyRoomEnterEvent;
			if (eventParam != null)
			{
				if (eventParam.response == EnterResponse.k_EChatRoomEnterResponseSuccess)
				{
					
					GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_2Player);
					GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_PlayerWaiting);
					GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_AddPlayer);
				}
			}
		}
	}
}
