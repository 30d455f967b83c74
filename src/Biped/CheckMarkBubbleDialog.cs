/*
 * Drives a pooled check-mark bubble anchored to a transform. Show and Hide set the base bubble
 * state and fire the matching icon animator trigger. On each update, after the base update, the
 * canvas group's alpha is forced to 0 in HIDE and 1 in SHOW, while the animator owns the APPEAR
 * and DISAPPEAR phases.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Biped {
public class CheckMarkBubbleDialog : AnchorBubble
{
    Animator iconAnimator;
    CanvasGroup group;

    public override void Init() {
        base.Init();
        iconAnimator = GetComponentInChildren<Animator>();
        group = GetComponentInChildren<CanvasGroup>();
        // Overrides the base bubble's disappearTime with 1 after base.Init has run.
        disappearTime = 1f;
    }

    public void Show() {
        // Calls during APPEAR or SHOW are ignored, so repeated Show calls do not restart the
        // animation.
        if (state == BubbleDialogState.APPEAR || state == BubbleDialogState.SHOW)  {
            return;
        }
        state = BubbleDialogState.APPEAR;
        // Clearing a pending trigger first means only the one set next can fire.
        iconAnimator.ResetTrigger("Show");
        iconAnimator.SetTrigger("Show");
        // Positions the bubble at its anchor right away rather than waiting for the next update.
        AnchorUpdate();
    }

    public override void OnUpdate() {
        base.OnUpdate();
        AlphaUpdate();
    }

    /// <summary>
    /// APPEAR and DISAPPEAR leave alpha untouched, so the animator controls it during those phases.
    /// </summary>
    public void AlphaUpdate() {
        if (state == BubbleDialogState.HIDE) {
            group.alpha = 0f;
            return;
        }
        if (state == BubbleDialogState.SHOW) {
            group.alpha = 1f;
            return;
        }
    }

    public void Hide() {
        // Mirrors Show: a bubble already leaving or hidden ignores further Hide calls.
        if (state == BubbleDialogState.DISAPPEAR || state == BubbleDialogState.HIDE) {
            return;
        }
        state = BubbleDialogState.DISAPPEAR;
        iconAnimator.ResetTrigger("Hide");
        iconAnimator.SetTrigger("Hide");
    }
}
}
