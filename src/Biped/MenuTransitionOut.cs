/*
 * When the animator leaves this state, flags the menu manager's current transition as having
 * finished its out animation; if there is no current transition, nothing happens.
 */
using UnityEngine;
namespace Biped
{
    public class MenuTransitionOut : StateMachineBehaviour
    {
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (GameMenuManager.GetInstance().GetCurrentTransition() != null)
            {
                GameMenuManager.GetInstance().GetCurrentTransition().transitionOutFinished = true;
            }
        }
    }
}
