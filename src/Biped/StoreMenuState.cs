/*
 * Store menu node state: entering prepares the avatar preview and shows the store menu, and
 * exiting hides it.
 */
using UnityEngine;

namespace Biped
{
    public class StoreMenuState : GameUINodeState
    {
        public override MenuUINodeState menuNodeState
        {
            get { return MenuUINodeState.Game_NodeState_Store; }
        }

        public override GameMenuType mainMenuType
        {
            get { return GameMenuType.Game_Menu_Store; }
        }

        public override void EnterState()
        {
            GameMenuManager.GetInstance().SetupAvatarPreview();
            GameMenuManager.GetInstance().ShowMenu(mainMenuType);
        }

        public override void ExitState()
        {
            GameMenuManager.GetInstance().HideMenu(mainMenuType);
        }
    }
}
