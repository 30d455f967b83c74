/*
 * Node state for its main menu. Entering closes the level camera, switches audio from the level
 * listener to the UI listener, starts the UI music, shows the menu reported by mainMenuType and
 * hides the confirm panel so it is not left open. Leaving hides both menus.
 */
namespace Biped
{
    public class FaceBookMenuState : GameUINodeState
    {
        public override MenuUINodeState menuNodeState { get { return MenuUINodeState.Game_NodeState_Facebook; } }
        public override GameMenuType mainMenuType { get { return GameMenuType.Game_Menu_Facebook; } }

        public override void EnterState()
        {
            GameUIDataUtil.GetInstance().CloseLevelCamera();
            MonoSingleton<SoundManager>.GetInstance().DisableLevelListener();
            MonoSingleton<SoundManager>.GetInstance().EnableUIListener();
            MonoSingleton<SoundManager>.GetInstance().PlayUIMusic();

            GameMenuManager.GetInstance().ShowMenu(GameMenuType.Game_Menu_Facebook);
            GameMenuManager.GetInstance().HideMenu(GameMenuType.Game_Menu_FaceBook_Confirm_Panel);
        }

        public override void ExitState()
        {
            GameMenuManager.GetInstance().HideMenu(GameMenuType.Game_Menu_Facebook);
            GameMenuManager.GetInstance().HideMenu(GameMenuType.Game_Menu_FaceBook_Confirm_Panel);

        }
    }
}
