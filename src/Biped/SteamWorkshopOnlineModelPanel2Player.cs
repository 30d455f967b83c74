/*
 * Shows the second player's slot in an online room: avatar, name and ready state, plus ready and
 * back buttons when player 2 is local. UpdateMenu reads the room info on each update and sets the
 * buttons from the player's ready flag and the creature count. It rebuilds the joystick hint only
 * when a button's visibility changes, and sets the slot animator to Highlighted or Normal. Submit
 * sends a lobby ready event; cancel leaves the room and returns to the workshop browser. Player 2
 * is always looked up by creature index 2.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Biped
{
    public class SteamWorkshopOnlineModelPanel2Player : GameUIChildNode
    {
        public Image imgIcon;
        public Button btnPlayer2;
        public Text txName;

        public MouseButton readyButton;
        public MouseButton backButton;
        public JoystickHint hint;

        /// <summary>
        /// The icon's sprite as it was on the first show. It is restored before each refresh, so
        /// RefreshPlayerData always starts from the original sprite.
        /// </summary>
        private Sprite defaultIcon;

        public override ChildMenuType menuType => ChildMenuType.ChildMenu_2Player;

        public override void InitShowMenu()
        {
            base.InitShowMenu();

            // Captured only once, so later shows never store a player's avatar as the default.
            if (defaultIcon == null)
            {
                defaultIcon = imgIcon.sprite;
            }

            RefreshPlayerData();
            UpdateHint();
        }

        /// <summary>
        /// Four cases: both buttons shown gives exit and ready, back only gives exit, ready only
        /// gives the ready label, and neither gives an empty hint.
        /// </summary>
        private void UpdateHint()
        {
            if (backButton.display && readyButton.display)
            {
                hint.SetHint(new[] { "Button_Exit", "Room_Get_Ready" }, new JoystickIcon[] { JoystickIcon.ButtonB, JoystickIcon.ButtonA });
            }
            else if (backButton.display && !readyButton.display)
            {
                hint.SetHint(new[] { "Button_Exit" }, new JoystickIcon[] { JoystickIcon.ButtonB });
            }
            else if (!backButton.display && readyButton.display)
            {
                // new JoystickIcon[1] holds a single element with the enum's default value.
                hint.SetHint(new[] { "Room_Get_Ready" }, new JoystickIcon[1]);
            }
            else if (!backButton.display && !readyButton.display)
            {
                hint.SetHint(new string[] { }, new JoystickIcon[] { });
            }
        }

        protected override void UpdateMenu()
        {
            base.UpdateMenu();

            // Needs at least one room entry; player 2 may still be null if index 2 is not present.
            if (SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count > 0)
            {
                CreatureInfo playerlever_two = SimpleSingleton<GameRoomInfo>.Instance.GetCreatureByCreatureIdx(2);
                if (playerlever_two != null)
                {
                    if (btnPlayer2 != null)
                    {
                        // whether can be ready
                        bool bCanReady = (SimpleSingleton<GameRoomInfo>.Instance.GetCreatureCount() >= 2);

                        // show button if local is local player
                        if (playerlever_two.isLocal)
                        {
                            // bChanged tracks whether either button's visibility flipped, so the
                            // hint is rebuilt only on a change rather than on every update.
                            bool bChanged = false;
                            if (readyButton)
                            {
                                bool bOld = readyButton.display;
                                // Ready shows only while the player is not ready and the count
                                // allows it. Back is hidden once the player is ready.
                                readyButton.display = !playerlever_two.ready && bCanReady;
                                bChanged = (readyButton.display != bOld);
                            }
                            if (backButton)
                            {
                                bool bOld = backButton.display;
                                backButton.display = !playerlever_two.ready;
                                bChanged = bChanged || (backButton.display != bOld);
                            }
                            if (bChanged)
                            {
                                UpdateHint();
                            }
                        }

                        // update highlighted
                        if (playerlever_two.ready)
                        {
                            // This runs on every update, so the trigger matching the current ready
                            // state is set again each frame.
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
        }

        public void RefreshPlayerData()
        {
            // Needs more than one entry here, while UpdateMenu needs only one.
            if (SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count > 1)
            {
                CreatureInfo player2 = SimpleSingleton<GameRoomInfo>.Instance.GetCreatureByCreatureIdx(2);
                if (player2 != null)
                {
                    // The default sprite goes back first, and RefreshPlayerData then fills the
                    // image and username for player 2's user ID.
                    imgIcon.sprite = defaultIcon;

                    string username;
                    GameMenuManager.GetInstance().RefreshPlayerData(imgIcon, out username, player2.userID);
                    // Names longer than 18 characters are cut to their first 17 plus "...". For
                    // example, a 20-character name becomes 17 characters followed by "...".
                    if (username.Length > 18)
                    {
                        username = username.Substring(0, 17) + "...";
                    }
                    txName.text = username;
                }
            }
        }

        /// <summary>
        /// Submit acts only while the ready button is shown, and cancel only while the back button
        /// is shown. Either way the input still goes on to the base class.
        /// </summary>
        protected override bool FireInputEvent()
        {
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
        /// Sends the ready event only when player 2 exists and is the local player.
        /// </summary>
        private void ComfirmPlayer()
        {
            if (SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count > 0)
            {
                var player2 = SimpleSingleton<GameRoomInfo>.Instance.GetCreatureByCreatureIdx(2);
                if (player2 != null)
                {
                    if (player2.isLocal)
                    {
                        MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", this.gameObject);
                        SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELobbyReadyOp);
                    }
                }
            }
        }

        /// <summary>
        /// Leaves the room, then hides the play mode list, online panel and mode selection, and
        /// shows the workshop browser.
        /// </summary>
        private void PlayerLeaveRoom()
        {
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Cancel", this.gameObject);
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELeaveRoomOp);
            GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser, ChildMenuType.ChildMenu_WorkshopLevelList_PlayMode);
            GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser, ChildMenuType.ChildMenu_OnlineModePanel);
            GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser, ChildMenuType.ChildMenu_WorkshopGameModeSelection);
            GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser, ChildMenuType.ChildMenu_WorkshopBrowser);
        }
    }
}
