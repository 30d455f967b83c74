/*
 * Workshop main menu node that opens its workshop entry child panel each time it is shown.
 */
namespace Biped
{
    public class SteamWorkshopUINode : GameUIBaseNode
    {
        public override GameMenuType menuType
        {
            get { return GameMenuType.Game_Menu_Workshop; }
        }

        public override void InitShowMenu()
        {
            base.InitShowMenu();

            ShowChildNodeByChildType(ChildMenuType.ChildMenu_Workshop);
        }
    }
}
