/*
 * Animator state behaviour that, when its state is entered, reports an Evt_AnimState_Init event to
 * the current menu, carrying the state's full path hash and the animator's name. The bImmediately
 * field chooses SendCurrentMenuEventImmediately over SendCurrentMenuEvent.
 */
using UnityEngine;

namespace Biped
{
    public class InitStateMachine : StateMachineBehaviour
    {
        public bool bImmediately = false;

        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (animator != null && animator.gameObject != null)
            {
                if (bImmediately)
                {
                    // fullPathHash equals Animator.StringToHash of the "Layer.State" path, which
                    // lets receivers compare it with hashes of named states, as
                    // LevelDropListChildNode does for its exit events.
                    GameMenuManager.GetInstance().SendCurrentMenuEventImmediately(MenuEventType.Evt_AnimState_Init, stateInfo.fullPathHash, animator.name);
                }
                else
                {
                    GameMenuManager.GetInstance().SendCurrentMenuEvent(MenuEventType.Evt_AnimState_Init, stateInfo.fullPathHash, animator.name);
                }
            }
        }
    }
}
