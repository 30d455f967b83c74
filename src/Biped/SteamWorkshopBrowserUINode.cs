/*
 * Workshop browser menu that opens on its browser child node. It routes input between a mode
 * selection child, a browser child panel and a cancel that backs out.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Biped
{
    public class SteamWorkshopBrowserUINode : GameUIBaseNode
    {
        public SteamWorksShopBrowserChildPanel childPanel;

        public override GameMenuType menuType { get { return GameMenuType.Game_Menu_WorkshopBrowser; } }

        public override void InitShowMenu()
        {
            base.InitShowMenu();
            base.InitMenu();

            HideAllChildNode();
            ShowChildNodeByChildType(ChildMenuType.ChildMenu_WorkshopBrowser);
        }

        protected override bool FireInputEvent()
        {
            // While the mode selection child is active, the base class handles input and the child
            // panel is skipped.
            if (GetChildNodeByChildType(ChildMenuType.ChildMenu_WorkshopGameModeSelection).isActiveAndEnabled)
            {
                return base.FireInputEvent();
            }

            bool childTakeOver = childPanel.HandleInput();

            // Cancel moves to the Game_NodeState_Facebook node state only if the child panel did
            // not consume the input; it plays the cancel sound and reports the input as handled.
            if (!childTakeOver && BipedInputControl.isCancel)
            {
                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Cancel", gameObject);
                GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_Facebook);
                return true;
            }

            return childTakeOver;
        }
    }
}
