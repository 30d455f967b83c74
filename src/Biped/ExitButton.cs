/*
 * A game UI child node that reports itself as the exit-button menu type.
 */
using UnityEngine;

namespace Biped
{
    public class ExitButton : GameUIChildNode
    {
        public override ChildMenuType menuType
        { get { return ChildMenuType.ChildMenu_ExitButton; } }
  
        // Use this for initialization
        void Awake()
        {
        }
	
    }
}
