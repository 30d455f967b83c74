
/*
 * Continue menu node state: it shows Game_Menu_Continue on enter and hides it on exit. After the
 * base update, each Update checks for submit and switches to the same node state that
 * ContinueUINode.OnClickReturn sets.
 */
namespace Biped
{
    public class ContinueMenuState : GameUINodeState
    {
        public override MenuUINodeState menuNodeState { get { return MenuUINodeState.Game_NodeState_Continue; } }
        public override GameMenuType mainMenuType { get { return GameMenuType.Game_Menu_Continue; } }

        public override void EnterState()
        {
            GameMenuManager.GetInstance().ShowMenu(mainMenuType);
        }

        public override void Update()
        {
            base.Update();

            if (BipedInputControl.isSubmit)
            {
                GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_Facebook);
            }
        }

        public override void ExitState()
        {
            GameMenuManager.GetInstance().HideMenu(mainMenuType);
        }

    }
}
