/*
 * Animator state behaviour that reports each exit from its state to the current menu as
 * Evt_AnimState_Exit, with the state's full path hash and the animator's name. It uses the
 * Immediately variant when bImmediately is set, and SendCurrentMenuEvent otherwise.
 */
using UnityEngine;

namespace Biped
{
    public class ExitStateMachine : StateMachineBehaviour
    {
        public bool bImmediately;
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (animator != null && animator.gameObject != null)
            {
                if (bImmediately)
                {
                    GameMenuManager.GetInstance().SendCurrentMenuEventImmediately(MenuEventType.Evt_AnimState_Exit, stateInfo.fullPathHash, animator.name);
                }
                else
                {
                    GameMenuManager.GetInstance().SendCurrentMenuEvent(MenuEventType.Evt_AnimState_Exit, stateInfo.fullPathHash, animator.name);
                }
            }

        }
    }
}
