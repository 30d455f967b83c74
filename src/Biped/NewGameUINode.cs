/*
 * Top-level new game menu node; its only action sets the menu state back to the Facebook node.
 */
namespace Biped
{
    public class NewGameUINode:GameUIBaseNode
    {
        public override GameMenuType menuType
        {
            get
            {
                return GameMenuType.Game_Menu_NewGame;
            }
        }

        public void OnClickReturn()
        {
            GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_Facebook);
        }
    }
}
