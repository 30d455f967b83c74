/*
 * Sets the label of the pause menu's second button each time the menu is shown.
 */
using TMPro;

namespace Biped
{
    public class PauseMainPanelNode : GameUIChildNode
    {
        public override ChildMenuType menuType { get { return ChildMenuType.ChildMenu_Pause_MainPanel; } }

        public override void InitShowMenu()
        {
            var group = GetComponent<ButtonGroup>();
            if (group != null)
            {
                group.MarkDirty();

                // Index 1 is the button whose label depends on the session type.
                var button = group.GetButton(1);

                if (button != null)
                {
                    var localization = button.GetComponentInChildren<Localization>();
                    if (localization != null)
                    {
                        // Only the host of a network game gets the lobby label; clients and
                        // offline play both get the main menu label.
                        if (Game.isNetGame)
                        {
                            if (Game.isServer)
                            {
                                localization.localizedKey = "Button_To_Lobby";
                            }
                            else
                            {
                                localization.localizedKey = "Button_MainMenu";
                            }
                        }
                        else
                        {
                            localization.localizedKey = "Button_MainMenu";
                        }
                        // Refresh applies the new key to the displayed text.
                        localization.Refresh();
                    }
                }
            }
        }
    }

}
