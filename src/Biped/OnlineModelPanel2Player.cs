/*
 * Drives the room panel for the creature in slot 2 from the shared GameRoomInfo singleton and the
 * Photon player list. UpdateMenu reads the slot 2 creature and, for a local player, sets whether
 * the ready and back buttons are displayed. It also switches the player button's animator between
 * Highlighted and Normal to match the ready flag. RefreshPlayerData fills the platform icons and
 * nickname from the Photon player whose ID matches the creature's userID. The buttons' display
 * flags are the state the methods share: UpdateHint turns them into joystick hints, and
 * FireInputEvent acts only on a displayed button, sending ready or leave-room events.
 */
using Biped.Multiplayer.Photon;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Biped
{
    /// <summary>
    /// Room panel for the player in creature slot 2, shown once a second player is in the room.
    /// </summary>
    public class OnlineModelPanel2Player : GameUIChildNode
    {

        public Image imgIcon;
        public Button btnPlayer2;
        public TMP_Text txName;
        public Text txID;

        /// <summary>
        /// The display flags of these two buttons are set by UpdateMenu, turned into joystick hints
        /// by UpdateHint, and checked by FireInputEvent before it acts on input.
        /// </summary>
        public MouseButton readyButton;
        public MouseButton backButton;
        public JoystickHint hint;

        public override ChildMenuType menuType
        {
            get
            {
                return ChildMenuType.ChildMenu_2Player;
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

        /// <summary>
        /// Holds the icon sprite from the first InitShowMenu; later shows keep that first value
        /// because of the null check.
        /// </summary>
        Sprite def_;

        public override void InitShowMenu()
        {
            base.InitShowMenu();
            // Stores the first icon sprite once, as the slot 1 panel does.
            if (def_ == null)
            {
                def_ = imgIcon.sprite;
            }

            // Builds the hints from the current display flags right away, since UpdateMenu only
            // rebuilds them when the ready button's visibility changes.
            UpdateHint();
        }

        /// <summary>
        /// The four branches cover every combination of the two flags, and hint keys pair with
        /// icons by index: B for exit, A for ready. With both hidden, the empty arrays clear the
        /// hint.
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

        protected override void UpdateMenu()
        {
            base.UpdateMenu();

            // An empty creature list skips the whole update. A missing slot 2 creature comes back
            // as null and is handled by the check below.
            if (SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count > 0)
            {
                CreatureInfo creatureInfo = SimpleSingleton<GameRoomInfo>.Instance.GetCreatureByCreatureIdx(2);

                if (creatureInfo != null && btnPlayer2 != null)
                {
                    // The check needs two or more creatures, so with only one in the room the
                    // ready button stays hidden even while unready.
                    bool creatureCountBiggerThan1 = SimpleSingleton<GameRoomInfo>.Instance.GetCreatureCount() >= 2;
                    if (creatureInfo.isLocal)
                    {
                        // Compares the ready button's visibility before and after the update so
                        // hints are rebuilt only on a change. For example, once the local player
                        // readies, display goes from true to false and the hint drops to Exit
                        // alone.
                        bool readyDirty = false;
                        if (readyButton)
                        {
                            bool y = readyButton.display;
                            // Ready is offered only to the local player in slot 2 while unready
                            // with two creatures present.
                            readyButton.display = !creatureInfo.ready && creatureCountBiggerThan1;
                            backButton.display = true;
                            readyDirty = readyButton.display != y;
                        }
                        if (readyDirty)
                        {
                            UpdateHint();
                        }
                    }

                    // Runs for remote as well as local slot 2 players, so the other client's ready
                    // state is also shown on this button.
                    if (creatureInfo.ready)
                    {
                        btnPlayer2.animator.ResetTrigger("Highlighted");
                        btnPlayer2.animator.SetTrigger("Highlighted");
                    }
                    else
                    {
                        btnPlayer2.animator.ResetTrigger("Normal");
                        btnPlayer2.animator.SetTrigger("Normal");
                    }
                }
            }
        }

        public void RefreshPlayerData()
        {
            // Nothing is refreshed until both creatures exist, so the name and icons keep old
            // values with one player.
            if (SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count == 2)
            {
                CreatureInfo creatureInfo = SimpleSingleton<GameRoomInfo>.Instance.GetCreatureByCreatureIdx(2);
                var player = PhotonClient.Instance.GetPlayer(creatureInfo.userID.ToString());
                Debug.Log($"OnlineModelPanel2Player :: Creature info " + creatureInfo.playerName + " " + creatureInfo.userID);
                if (player != null)
                {
                    // Reads the "Platform" custom property and casts it to the enum. Each icon is
                    // active only for its own value, so a value matching none of the four hides
                    // them all.
                    Platform platform = (Platform)player.CustomProperties["Platform"];
                    m_iconGeneric.SetActive(platform == Biped.Multiplayer.Photon.Platform.PC);
                    m_iconPsn.SetActive(platform == Biped.Multiplayer.Photon.Platform.PS);
                    m_iconXbox.SetActive(platform == Biped.Multiplayer.Photon.Platform.XBOX);
                    m_iconSwitch.SetActive(platform == Biped.Multiplayer.Photon.Platform.Switch);
                }

                if (creatureInfo != null && player != null)
                {
                    // Shows only the part of the nickname before the first '#'; names over 18
                    // characters are cut to 17 plus "...".
                    string[] fullName = player.NickName.Split('#');
                    string name = fullName[0]; //Get the user name by removing the platform name
                    if (name.Length > 18) //Add "..." if a name is more than 18 characters
                        name = name.Substring(0, 17) + "...";

                    txName.text = name;
                }
            }
        }

        /// <summary>
        /// No friend-list or popup guard here, unlike the slot 1 panel.
        /// </summary>
        protected override bool FireInputEvent()
        {
            // Submit is checked first and cancel only in the else branch, so a frame with both
            // handles only submit. The base handler runs afterwards either way, and its result is
            // returned.
            if (BipedInputControl.isSubmit)
            {
                if (readyButton && readyButton.display)
                {
                    // Sending the ready event here only happens for a local slot 2 creature,
                    // because ComfirmPlayer checks isLocal again.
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

        private void ComfirmPlayer()
        {
            if (SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count > 0)
            {
                CreatureInfo creatureInfo = SimpleSingleton<GameRoomInfo>.Instance.GetCreatureByCreatureIdx(2);
                if (creatureInfo != null)
                {
                    if (creatureInfo.isLocal)
                    {
                        MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", this.gameObject);
                        // The ready state shown on this panel changes only when UpdateMenu next
                        // reads creatureInfo.ready; clearing the message removes the press-ready
                        // prompt at once.
                        SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELobbyReadyOp, null);
                        m_PressReadyMessage.text = string.Empty;
                    }
                }
            }
        }

        private void PlayerLeaveRoom()
        {
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Cancel", this.gameObject);
            // The leave event is sent before the menus are swapped within Game_Menu_Facebook: the
            // play-mode level list is hidden and the lobby mode panel is shown.
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELeaveRoomOp, null);

            GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_LevelList_PlayMode);
            GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_NewLobbyModePanel);
        }

        /// <summary>
        /// Reads the platform of the creature in slot 2.
        /// </summary>
        public Platform Platform()
        {
            // Uses the same lookup as RefreshPlayerData: the slot 2 userID, as a string, selects
            // the Photon player, and that player's "Platform" custom property is cast to the enum.
            CreatureInfo creatureInfo = SimpleSingleton<GameRoomInfo>.Instance.GetCreatureByCreatureIdx(2);
            var currentPlayer = PhotonClient.Instance.GetPlayer(creatureInfo.userID.ToString());
            return (Platform)currentPlayer.CustomProperties["Platform"];
        }
    }
}
