/*
 * Gaming cinematic node state: EnterState shows the Game_Menu_Gaming_Cinematic menu and ExitState
 * hides it again through GameMenuManager, using the menu type reported by mainMenuType.
 */
namespace Biped
{
    public class CinematicMenuState : GameUINodeState
    {
        private GameMenuStateType preState;

        public override MenuUINodeState menuNodeState
        {
            get
            {
                return MenuUINodeState.Game_NodeState_Cinematic;
            }
        }

        public override GameMenuType mainMenuType
        {
            get
            {
                return GameMenuType.Game_Menu_Gaming_Cinematic;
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
