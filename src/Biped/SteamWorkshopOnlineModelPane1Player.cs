/*
 * Player-one panel of the online workshop room. It shows the creature at index 1 with its icon and
 * a name cut to fit, and lets a local player mark ready or leave the room. UpdateMenu runs each
 * frame: it turns the ready and back buttons on or off from the creature's ready flag and the
 * room's creature count, and redraws the joystick hint only when one of them changes. It also sets
 * the player button's animator to Highlighted when ready and Normal when not. Submit and cancel
 * act only through buttons that are currently displayed, then fall through to the base input
 * handling.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Biped
{
    public class SteamWorkshopOnlineModelPane1Player : GameUIChildNode
    {
        public override ChildMenuType menuType { get { return ChildMenuType.ChildMenu_1Player; } }

        public Image imgIcon;
        public Button btnPlayer1;
        public Text txName;

        public MouseButton readyButton;
        public MouseButton backButton;
        public JoystickHint hint;   

        bool dirty = false;

        /// <summary>
        /// Icon present when the panel is first shown; it is captured only once and put back on
        /// imgIcon before each refresh.
        /// </summary>
        Sprite defaultSprite;

        public override void InitShowMenu()
        {
            base.InitShowMenu();

            if (defaultSprite == null)
            {
                defaultSprite = imgIcon.sprite;
            }

            RefreshPlayerData();

            // Ready starts hidden; UpdateMenu turns it on when the conditions allow.
            readyButton.display = false;
            UpdateHint();
        }

        public void RefreshPlayerData()
        {
            if (SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count > 0)
            {
                // Player one is looked up by creature index 1, not by list position 0.
                var creature = SimpleSingleton<GameRoomInfo>.Instance.GetCreatureByCreatureIdx(1);

                if (creature != null)
                {
                    imgIcon.sprite = defaultSprite;
                    string name;
                    GameMenuManager.GetInstance().RefreshPlayerData(imgIcon, out name, creature.userID);
                    // Names over 18 characters are cut to 17 plus "...", so a 25-character name
                    // shows as 20 characters, while an 18-character name stays whole.
                    if (name.Length > 18)
                    {
                        name = name.Substring(0, 17) + "...";
                    }
                    txName.text = name;
                }
            }
        }

        protected override bool FireInputEvent()
        {
            if (BipedInputControl.isSubmit)
            {
                // Input acts only when the matching button is displayed, so a local player who is
                // already ready can neither leave nor ready again from the pad.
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

        void UpdateHint()
        {
            // The hint lists exit before ready, paired with the B and A icons; with neither button
            // shown, the hint is cleared.
            if (backButton.display && readyButton.display)
            {
                hint.SetHint(new string[2] { "Button_Exit", "Room_Get_Ready" },
                    new JoystickIcon[2] { JoystickIcon.ButtonB, JoystickIcon.ButtonA});
                return;
            }

            if (backButton.display && !readyButton.display)
            {
                hint.SetHint(new string[1] { "Button_Exit" }, new JoystickIcon[1] { JoystickIcon.ButtonB });
                return;
            }

            if (!backButton.display && readyButton.display)
            {
                // Ready alone shows the A button.
                hint.SetHint(new string[1] { "Room_Get_Ready" }, new JoystickIcon[1] { JoystickIcon.ButtonA });
                return;
            }

            if (!backButton.display && !readyButton.display)
            {
                hint.SetHint(new string[0] { }, new JoystickIcon[0] { });
            }

        }

        protected override void UpdateMenu()
        {
            base.UpdateMenu();
            if (SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count > 0)
            {
                var creature = SimpleSingleton<GameRoomInfo>.Instance.GetCreatureByCreatureIdx(1);

                if (creature != null && btnPlayer1 != null)
                {
                    // Ready needs a second creature in the room, so a lone local player sees only
                    // the back button.
                    bool hasRealPlayer2 = SimpleSingleton<GameRoomInfo>.Instance.GetCreatureCount() >= 2;
                    
                    if (creature.isLocal)
                    {
                        // Only a local creature's buttons are driven here; for a remote creature,
                        // the buttons keep whatever state they already had.
                        bool changed = false;

                        if(readyButton)
                        {
                            var originState = readyButton.display;
                            readyButton.display = !creature.ready && hasRealPlayer2;
                            changed = readyButton.display != originState;
                        }

                        if(backButton)
                        {
                            var originState = backButton.display;
                            backButton.display = !creature.ready;
                            changed = changed || backButton.display != originState;
                        }


                        if (changed)
                        {
                            UpdateHint();
                        }
                    }


                    if (creature.ready)
                    {
                        // Each trigger is reset before it is set, clearing any pending copy first.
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

        void ComfirmPlayer()
        {
            if (SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count > 0)
            {
                var creature = SimpleSingleton<GameRoomInfo>.Instance.GetCreatureByCreatureIdx(1);
                if (creature != null)
                {
                    // Only a local creature can send the ready request.
                    if (creature.isLocal)
                    {
                        MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", gameObject);
                        SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELobbyReadyOp);
                    }
                }
            }
        }

        /// <summary>
        /// Sends the leave request, then hides the play-mode, online-mode and mode selection panels
        /// and returns to the browser child.
        /// </summary>
        void PlayerLeaveRoom()
        {
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Cancel", gameObject);
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELeaveRoomOp);

            GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser,
                ChildMenuType.ChildMenu_WorkshopLevelList_PlayMode);

            GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser,
                ChildMenuType.ChildMenu_OnlineModePanel);

            GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser,
                ChildMenuType.ChildMenu_WorkshopGameModeSelection);

            GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser,
                ChildMenuType.ChildMenu_WorkshopBrowser);
        }

    }

}
