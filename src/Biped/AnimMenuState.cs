/*
 * Cut-scene menu node state: entering shows the Game_Menu_Anim menu and leaving hides it, both
 * through GameMenuManager using mainMenuType.
 */
namespace Biped
{
    public class AnimMenuState : GameUINodeState
    {
        public override MenuUINodeState menuNodeState { get { return MenuUINodeState.Game_NodeState_CutScene; } }
        public override GameMenuType mainMenuType { get { return GameMenuType.Game_Menu_Anim; } }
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
