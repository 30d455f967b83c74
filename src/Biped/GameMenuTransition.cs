/*
 * Moves the menu from one node state to another, playing the "Close" and "Open" triggers on each
 * node's Animator when they exist. The constructor resolves both nodes through GameMenuManager. If
 * the old node can close, it starts that animation and enters FadeOut; otherwise it removes the
 * old state at once. When not fading out, it adds the new state and may start its open animation
 * (FadeIn). Update must then be called each frame until IsDone returns true: FadeOut waits for
 * transitionOutFinished, then swaps the states and may fade in, and FadeIn ends once the open
 * animation completes a full play.
 */
using UnityEngine;

namespace Biped
{
    public class GameMenuTransition
    {
        public MenuUINodeState from;

        public MenuUINodeState to;
        /// <summary>
        /// No code in this class sets this to true, so Update stays in FadeOut until other code
        /// sets it.
        /// </summary>
        public bool transitionOutFinished = false;
        /// <summary>
        /// Starts at Done, so a transition with no close animation and no open animation is
        /// finished as soon as it is constructed.
        /// </summary>
        public GameMenuTransitionState state = GameMenuTransitionState.Done;

        GameUIBaseNode fromNode;
        GameUIBaseNode toNode;

        /// <summary>
        /// -1 means no baseline yet; TickAnimation records the first whole-number loop count it
        /// sees and then compares against it.
        /// </summary>
        int animLooped = -1;

        public GameMenuTransition(MenuUINodeState f, MenuUINodeState t)
        {
            from = f;
            to = t;

            GameUINodeState fromState = GameMenuManager.GetInstance().GetUINodeState(from);
            GameUINodeState toState = GameMenuManager.GetInstance().GetUINodeState(to);

            if (fromState != null)
            {
                fromNode = GameMenuManager.GetInstance().GetUINode(fromState.mainMenuType);
            }

            if (toState != null)
            {
                toNode = GameMenuManager.GetInstance().GetUINode(toState.mainMenuType);
            }
            if (fromNode != null)
            {
                if (fromNode.transitionAnim != null && HasParameter("Close", fromNode.transitionAnim))
                {
                    state = GameMenuTransitionState.FadeOut;
                    fromNode.transitionAnim.SetTrigger("Close");
                    Debug.Log("Transition Out " + fromNode);
                }
                else
                {
                    GameMenuManager.GetInstance().RemoveNodeState(from);
                }
            }

            // While fading out, adding the target state is deferred to Update so the old node
            // finishes closing first.
            if (state != GameMenuTransitionState.FadeOut && toNode != null)
            {
                if (toNode.transitionAnim != null && HasParameter("Open", toNode.transitionAnim))
                {
                    state = GameMenuTransitionState.FadeIn;
                    GameMenuManager.GetInstance().AddMenuNodeState(to);
                    toNode.transitionAnim.SetTrigger("Open");
                    Debug.Log("Transition In " + toNode);
                }
                else
                {
                    GameMenuManager.GetInstance().AddMenuNodeState(to);
                }
            }
        }

        public static bool HasParameter(string paramName, Animator animator)
        {
            foreach (AnimatorControllerParameter param in animator.parameters)
            {
                if (param.name == paramName)
                    return true;
            }
            return false;
        }

        public void Update()
        {
            switch (state)
            {
                case GameMenuTransitionState.FadeOut:
                    {
                        if (transitionOutFinished)
                        {
                            GameMenuManager.GetInstance().RemoveNodeState(from);
                            GameMenuManager.GetInstance().AddMenuNodeState(to);

                            // Here only an Animator is required, not an "Open" parameter as in the
                            // constructor.
                            if (toNode != null && toNode.transitionAnim != null)
                            {
                                state = GameMenuTransitionState.FadeIn;
                                toNode.transitionAnim.SetTrigger("Open");
                            }
                            else
                            {
                                state = GameMenuTransitionState.Done;
                            }
                        }
                        break;
                    }
                case GameMenuTransitionState.FadeIn:
                    {
                        // FadeIn is only entered when toNode has an Animator, so transitionAnim is
                        // set here.
                        if (TickAnimation(toNode.transitionAnim))
                        {
                            state = GameMenuTransitionState.Done;
                        }
                        break;
                    }
            }

        }

        public bool TickAnimation(Animator anim)
        {
            // Only animator layer 0 is sampled.
            float normalizedTime = anim.GetCurrentAnimatorStateInfo(0).normalizedTime;

            if (animLooped < 0)
            {
                animLooped = Mathf.FloorToInt(normalizedTime);
            }
            // Example: if the first sample is 0.1, the baseline is 0; at 0.95 it still floors to
            // 0, so the animation is not finished; at 1.02 it floors to 1, so the animation is
            // finished after one full play.
            bool finished = Mathf.FloorToInt(normalizedTime) != animLooped;

            return finished;
        }

        public bool IsDone()
        {
            return state == GameMenuTransitionState.Done;
        }
    }
}
