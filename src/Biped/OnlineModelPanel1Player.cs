/*
 * Shows the room member in creature slot 1 of an online room: the name, a platform icon, a leader
 * icon when both players are on PS, and a ready animation. RefreshPlayerData reads the Photon
 * player for that slot. UpdateMenu runs each frame to set the ready and back buttons for the local
 * player and keep the hint in step. Input is ignored while the Facebook menu's friend list or
 * social popup is visible; otherwise submit sends the ready event and cancel leaves the room and
 * returns to the lobby mode panel.
 */
using Biped.Multiplayer.Photon;
using Photon.Realtime;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Biped
{
    public class OnlineModelPanel1Player : GameUIChildNode
    {

        public Image imgIcon;
        public Button btnPlayer1;

        public TMP_Text txName;
        public Text txID;

        public MouseButton readyButton;
        public MouseButton backButton;
        public JoystickHint hint;

        public GameObject leaderIcon;
        bool dirty = false;

        /// <summary>
        /// Sprite that imgIcon held at the first show; later shows keep that first value.
        /// </summary>
        Sprite defaultSprite;

        public override ChildMenuType menuType
        {
            get
            {
                return ChildMenuType.ChildMenu_1Player;
            }
        }

        /// <summary>
        /// PC platform icon
        /// </summary>
        [SerializeField] private GameObject m_iconGeneric;

        /// <summary>
        /// PSN platform icon
        /// </summary>
        [SerializeField] private GameObject m_iconPsn;

        /// <summary>
        /// Xbox platform icon
        /// </summary>
        [SerializeField] private GameObject m_iconXbox;

        /// <summary>
        /// Switch platform icon
        /// </summary>
        [SerializeField] private GameObject m_iconSwitch;

        [SerializeField] private TextMeshProUGUI m_PressReadyMessage;

        public override void InitShowMenu()
        {
            base.InitShowMenu();
            if (defaultSprite == null)
            {
                defaultSprite = imgIcon.sprite;
            }
            // The ready button starts hidden on each show, and UpdateMenu turns it on once its
            // conditions hold.
            readyButton.display = false;

            UpdateHint();
        }

        public void RefreshPlayerData()
        {
            // The leader icon starts hidden on each refresh and is shown only by the two-PS check
            // below.
            leaderIcon.SetActive(false);
            if (SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count > 0)
            {
                CreatureInfo creatureInfo = SimpleSingleton<GameRoomInfo>.Instance.GetCreatureByCreatureIdx(1);
                Debug.Log($"OnlineModelPanel1Player :: Creature info " + creatureInfo.playerName + " " + creatureInfo.userID);
                // The Photon player is looked up by the creature's user id as a string; with no
                // match, the icons and name keep their previous state.
                Player player = PhotonClient.Instance.GetPlayer(creatureInfo.userID.ToString());
                if (player != null)
                {
                    // Exactly one icon is active for PC, PS, XBOX or Switch; any other platform
                    // value hides all four.
                    Platform platform = (Platform)player.CustomProperties["Platform"];
                    m_iconGeneric.SetActive(platform == Biped.Multiplayer.Photon.Platform.PC);
                    m_iconPsn.SetActive(platform == Biped.Multiplayer.Photon.Platform.PS);
                    m_iconXbox.SetActive(platform == Biped.Multiplayer.Photon.Platform.XBOX);
                    m_iconSwitch.SetActive(platform == Biped.Multiplayer.Photon.Platform.Switch);
                }

                if (creatureInfo != null && player != null)
                {
                    // Keeps only the text before the first '#'. Names of up to 18 characters are
                    // kept whole; a 20-character name becomes its first 17 characters plus "...".
                    string[] fullName = player.NickName.Split('#');
                    string name = fullName[0]; //Get the user name by removing the platform name
                    if (name.Length > 18) //Add "..." if a name is more than 18 characters
                        name = name.Substring(0, 17) + "...";

                    txName.text = name;
                }
            }


            // With exactly two creatures, the Photon players at index 0 and 1 are compared, and
            // the leader icon shows only if both are on PS.
            if (SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count == 2)
            {
                Player playerHost = PhotonClient.Instance.GetPlayer(0);
                Player playerJoin = PhotonClient.Instance.GetPlayer(1);
                Platform platformHost = (Platform)playerHost.CustomProperties["Platform"];
                Platform platformJoin = (Platform)playerJoin.CustomProperties["Platform"];
                Debug.Log($"OnlineModelPanel1Player :: platform1: " + ((Platform)playerHost.CustomProperties["Platform"]).ToString() + " ,platform2: " + ((Platform)playerJoin.CustomProperties["Platform"]).ToString());
                if (platformHost == Biped.Multiplayer.Photon.Platform.PS && platformJoin == Biped.Multiplayer.Photon.Platform.PS)
                {
                    leaderIcon.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Returns false without calling the base handler while the friend list or social popup is
        /// shown. Submit and cancel act only when their button is displayed, and the base handler
        /// still runs afterwards.
        /// </summary>
        protected override bool FireInputEvent()
        {
            GameUIBaseNode uiNode = GameMenuManager.GetInstance().GetUINode(GameMenuType.Game_Menu_Facebook);
            FriendList fl = uiNode.GetChildNodeByChildType(ChildMenuType.ChildMenu_FriendList) as FriendList;

            if (fl != null && fl.IsVisible()) //Disable input on ready button when the friend list is shown 
            {
                return false;
            }

            if (uiNode.GetChildNodeByChildType(ChildMenuType.ChildMenu_SocialPopup).IsVisible()) //Disable input on ready button when the social popup is shown 
            {
                return false;
            }

            if (BipedInputControl.isSubmit)
            {
                if (readyButton && readyButton.display)
                {
                    ComfirmPlayer();
                }
            }
            else if (BipedInputControl.isCancel)
            {
                if (backButton && backButton.display)
                {
                    PlayerLeaveRoom();
                }
            }

            return base.FireInputEvent();
        }

        /// <summary>
        /// Picks the hint set that matches which of back and ready is displayed; with neither
        /// displayed, the hint is emptied.
        /// </summary>
        private void UpdateHint()
        {
            if (backButton.display && readyButton.display)
            {
                hint.SetHint(new string[] { "Button_Exit", "Room_Get_Ready" }, new JoystickIcon[] { JoystickIcon.ButtonB, JoystickIcon.ButtonA });
            }
            else if (backButton.display && !readyButton.display)
            {
                hint.SetHint(new string[] { "Button_Exit" }, new JoystickIcon[] { JoystickIcon.ButtonB });
            }
            else if (!backButton.display && readyButton.display)
            {
                hint.SetHint(new string[] { "Room_Get_Ready"}, new JoystickIcon[] {JoystickIcon.ButtonA});
            }
            else if (!backButton.display && !readyButton.display)
            {
                hint.SetHint(new string[] { }, new JoystickIcon[] { });
            }
        }

        /// <summary>
        /// Each frame, when slot 1 holds the local player, ready is shown only while that player is
        /// not ready and the room has two or more creatures; back is always shown. UpdateHint runs
        /// only when the ready visibility flips.
        /// </summary>
        protected override void UpdateMenu()
        {
            base.UpdateMenu();
            if (SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count > 0)
            {
                CreatureInfo creatureInfo = SimpleSingleton<GameRoomInfo>.Instance.GetCreatureByCreatureIdx(1);

                if (creatureInfo != null && btnPlayer1 != null)
                {
                    bool creatureCountBiggerThan1 = SimpleSingleton<GameRoomInfo>.Instance.GetCreatureCount() >= 2;
                    if (creatureInfo.isLocal)
                    {
                        bool readyDirty = false;
                        if (readyButton)
                        {
                            bool y = readyButton.display;
                            readyButton.display = !creatureInfo.ready && creatureCountBiggerThan1;
                            backButton.display = true;
                            readyDirty = readyButton.display != y;
                        }
                        if(readyDirty)
                        {
                            UpdateHint();
                        }
                    }

                    // Ready state drives the slot's button animator for local and remote players
                    // alike: Highlighted when ready, Normal otherwise. Resetting the trigger first
                    // clears any pending trigger of that name before it is set again.
                    if (creatureInfo.ready)
                    {
                        btnPlayer1.animator.ResetTrigger("Highlighted");
                        btnPlayer1.animator.SetTrigger("Highlighted");
                    }
                    else
                    {
                        btnPlayer1.animator.ResetTrigger("Normal");
                        btnPlayer1.animator.SetTrigger("Normal");
                    }
                }
            }
        }

        /// <summary>
        /// Only the local player of slot 1 can ready up; doing so sends ELobbyReadyOp and clears
        /// the press-ready prompt.
        /// </summary>
        private void ComfirmPlayer()
        {
            if (SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count > 0)
            {
                CreatureInfo creatureInfo = SimpleSingleton<GameRoomInfo>.Instance.GetCreatureByCreatureIdx(1);
                if (creatureInfo != null)
                {
                    if (creatureInfo.isLocal)
                    {
                        MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", this.gameObject);
                        SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELobbyReadyOp, null);
                        m_PressReadyMessage.text = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Sends the leave request, hides the LevelList_PlayMode child and shows the lobby mode
        /// panel.
        /// </summary>
        private void PlayerLeaveRoom()
        {
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Cancel", this.gameObject);
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELeaveRoomOp, null);

            GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_LevelList_PlayMode);
            GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_NewLobbyModePanel);
        }

        /// <summary>
        /// Reads the Platform custom property of the slot-1 player, the same property
        /// RefreshPlayerData uses for the icons.
        /// </summary>
        public Platform Platform()
        {
            CreatureInfo creatureInfo = SimpleSingleton<GameRoomInfo>.Instance.GetCreatureByCreatureIdx(1);
            var currentPlayer = PhotonClient.Instance.GetPlayer(creatureInfo.userID.ToString());
            return (Platform)currentPlayer.CustomProperties["Platform"];
        }
    }
}
