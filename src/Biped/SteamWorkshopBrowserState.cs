/*
 * Node state for the workshop browser; it shows its menu on entry and hides it on exit, both keyed
 * by mainMenuType.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Biped
{
    public class SteamWorkshopBrowserState : GameUINodeState
    {
        public override MenuUINodeState menuNodeState { get { return MenuUINodeState.Game_NodeState_WorkshopBrowser; } }
        public override GameMenuType mainMenuType { get { return GameMenuType.Game_Menu_WorkshopBrowser;} }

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
