/*
 * Menu state that ties node state Game_NodeState_DocList to the Game_Menu_ReadDoc menu. Entering
 * the state shows that menu and exiting hides it, with nothing else kept between the two calls.
 */
namespace Biped
{
    public class LoadDocMenuState : GameUINodeState
    {
        public override MenuUINodeState menuNodeState
        {
            get
            {
                return MenuUINodeState.Game_NodeState_DocList;
            }
        }
        public override GameMenuType mainMenuType
        {
            get
            {
                return GameMenuType.Game_Menu_ReadDoc;
            }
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
