/*
 * Node for the Game_Menu_ReadDoc menu. Its one addition is a return handler, which sets the menu
 * manager's node state to Game_NodeState_Facebook.
 */
using UnityEngine.UI;
using Biped.Multiplayer;
using Biped.Multiplayer.Photon;
using UnityEngine.SceneManagement;

namespace Biped
{
    public class LoadDocUINode : GameUIBaseNode
    {
        public override GameMenuType menuType
        {
            get
            {
                return GameMenuType.Game_Menu_ReadDoc;
            }
        }
        public override void InitShowMenu()
        {
            base.InitShowMenu();
        }
        public void OnClickReturn()
        {
            GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_Facebook);
        }
    }
}
