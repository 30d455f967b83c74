/*
 * Continue menu node whose OnClickReturn button handler switches GameMenuManager to the following
 * node state.
 */
namespace Biped
{
    public class ContinueUINode : GameUIBaseNode
    {
        public override GameMenuType menuType { get { return GameMenuType.Game_Menu_Continue; } }

        public void OnClickReturn()
        {
            GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_Facebook);
        }

    }
}
