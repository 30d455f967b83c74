/*
 * Node state for the workshop menu: entering shows the workshop main menu and exiting hides it,
 * both through mainMenuType.
 */
namespace Biped
{
    public class SteamWorkshopState : GameUINodeState
    {
        public override MenuUINodeState menuNodeState
        {
            get { return MenuUINodeState.Game_NodeState_Workshop; }
        }

        public override GameMenuType mainMenuType
        {
            get { return GameMenuType.Game_Menu_Workshop; }
        }

        public override void EnterState()
        {
            GameMenuManager.GetInstance().ShowMenu(mainMenuType);
        }

        public override void ExitState()
        {
            GameMenuManager.GetInstance().HideMenu(mainMenuType);
        }
    }
}
