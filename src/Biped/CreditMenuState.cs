
/*
 * Credits node state: entering shows the Game_Menu_Credit menu and leaving hides it, both through
 * GameMenuManager with the menu type from mainMenuType.
 */
namespace Biped
{
    public class CreditMenuState : GameUINodeState
    {
        public override MenuUINodeState menuNodeState { get { return MenuUINodeState.Game_NodeState_Credit; } }
        public override GameMenuType mainMenuType { get { return GameMenuType.Game_Menu_Credit; } }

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
