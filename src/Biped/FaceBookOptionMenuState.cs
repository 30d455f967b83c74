/*
 * Option menu node state: EnterState shows the menu reported by mainMenuType and ExitState hides
 * it again, both through GameMenuManager.
 */
namespace Biped
{
    public class FaceBookOptionMenuState : GameUINodeState
    {
        public override MenuUINodeState menuNodeState { get { return MenuUINodeState.Game_NodeState_FaceBook_Option; } }
        public override GameMenuType mainMenuType { get { return GameMenuType.Game_Menu_FaceBook_Option; } }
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
