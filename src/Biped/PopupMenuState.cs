/*
 * Menu state for popups: entering it shows the popup menu and leaving it hides the menu, while
 * Update only defers to the base.
 */
namespace Biped;

public class PopupMenuState : GameUINodeState
{
  public override MenuUINodeState menuNodeState => MenuUINodeState.Game_NodeState_Popup;

  public override GameMenuType mainMenuType => GameMenuType.Game_Menu_Popup;

  public override void EnterState()
  {
    GameMenuManager.GetInstance().ShowMenu(this.mainMenuType);
  }

  public override void Update() => base.Update();

  public override void ExitState()
  {
    GameMenuManager.GetInstance().HideMenu(this.mainMenuType);
  }
}
