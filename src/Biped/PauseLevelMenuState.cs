/*
 * Pause state of the level. On entry it pauses the game only for non-network games, then shows the
 * pause menu, pauses the level music, closes the level camera, switches the audio listener from
 * the level to the UI and plays UI music. On exit it restores the game, hides the menu and undoes
 * the audio and camera steps in reverse order.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Biped
{
public class PauseLevelMenuState : GameUINodeState
{
    GameMenuStateType preState;

    PauseLevelUINode UINode;

    StandaloneInputModule standaloneInputModule;

    int playerIndex;

    public override MenuUINodeState menuNodeState
    {
        get { return MenuUINodeState.Game_NodeState_Gaming_Pause; }
    }

    public override GameMenuType mainMenuType
    {
        get { return GameMenuType.Game_Menu_Gaming_Pause; }
    }

    public override void EnterState()
    {
        // In a net game the game is not paused and the pause menu is only drawn over it; ExitState
        // still calls RecoverGame in both cases.
        if (!Game.isNetGame)
        {
            GameUIDataUtil.GetInstance().PauseGame();
        }

        GameMenuManager.GetInstance().ShowMenu(mainMenuType);

        MonoSingleton<SoundManager>.GetInstance().PauseLevelMusic();
        GameUIDataUtil.GetInstance().CloseLevelCamera();

        MonoSingleton<SoundManager>.GetInstance().DisableLevelListener();
        MonoSingleton<SoundManager>.GetInstance().EnableUIListener();
        MonoSingleton<SoundManager>.GetInstance().PlayUIMusic();
    }

    public override void ExitState()
    {
        GameUIDataUtil.GetInstance().RecoverGame();

        GameMenuManager.GetInstance().HideMenu(mainMenuType);

        MonoSingleton<SoundManager>.GetInstance().StopUIMusic();
        MonoSingleton<SoundManager>.GetInstance().DisableUIListener();
        MonoSingleton<SoundManager>.GetInstance().EnableLevelListener();
        MonoSingleton<SoundManager>.GetInstance().ResumeLevelMusic();
        GameUIDataUtil.GetInstance().OpenLevelCamera();
    }
}
}
