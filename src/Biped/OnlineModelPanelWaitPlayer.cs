/*
 * Child panel whose only behaviour is reporting the player-waiting menu type.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Biped
{
    public class OnlineModelPanelWaitPlayer : GameUIChildNode
    {
        public override ChildMenuType menuType
        {
            get { return ChildMenuType.ChildMenu_PlayerWaiting; }
        }
    }
}
