/*
 * Menu state for the rhythm notice. Entering pauses the game and shows the notice menu; exiting
 * resumes the game and hides the menu, so the two calls come in pairs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Biped
{
    public class RhythmModeNoteState : GameMenuState
    {
        public override GameMenuStateType  mainMenuState { get { return GameMenuStateType.Game_MenuState_Rhythm_Note; } }


        public override void EnterState(GameMenuStateType state)
        {
            base.EnterState(state);

            GameUIDataUtil.GetInstance().PauseGame();

            GameMenuManager.GetInstance().ShowMenu(GameMenuType.Game_Menu_Gaming_Rhythm_Note);
        }

        public override void ExitState()
        {
            base.ExitState();

            GameUIDataUtil.GetInstance().RecoverGame();

            GameMenuManager.GetInstance().HideMenu(GameMenuType.Game_Menu_Gaming_Rhythm_Note);
        }
    }
}
