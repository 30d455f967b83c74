/*
 * Exit-loading menu state: entering, whatever state it is given, shows Game_Menu_ExitLoading, and
 * leaving hides it through GameMenuManager.
 */
namespace Biped
{
    public class ExitLoadingState : GameMenuState
    {
        public override GameMenuStateType mainMenuState { get { return GameMenuStateType.Game_MenuState_ExitLoading; } }
        public override void EnterState(GameMenuStateType state)
        {
            GameMenuManager.GetInstance().ShowMenu(GameMenuType.Game_Menu_ExitLoading);
        }

        public override void ExitState()
        {
            GameMenuManager.GetInstance().HideMenu(GameMenuType.Game_Menu_ExitLoading);
        }
    }
}
