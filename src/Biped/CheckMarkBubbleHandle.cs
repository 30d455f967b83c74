/*
 * Shows a check-mark bubble over this object for a fixed number of frames, then hides it and
 * returns it to the dialog pool once it reaches HIDE. The dialog is taken from DialogSystem on
 * first Show and anchored to this transform.
 */
using System.CodeDom.Compiler;
using UnityEngine;

namespace Biped {
public class CheckMarkBubbleHandle : MonoBehaviour
{
    private bool showTag=false;
    private int frame;
    private  CheckMarkBubbleDialog dialog;
    /// <summary>
    /// Counted in Update calls, not seconds: 300 frames is about 5 seconds at 60 fps.
    /// </summary>
    public int stayFrame=300;

    public void Show() {
        // While a countdown is running, further Show calls neither restart nor extend it.
        if(showTag)return;
        frame = stayFrame;
        showTag = true;
        if(dialog==null)
        {
            dialog=DialogSystem.Instance.Require<CheckMarkBubbleDialog>();
            dialog.SetAnchorTransform(transform);
            dialog.Show();
        }
        else
        {
            dialog.Show();
        }
    }
    public void Update()
    {
        if(showTag)
        {
            frame--;
        }
        // When the countdown ends, the dialog is only told to Hide. It stays held until its state
        // reaches HIDE.
        if(frame<=0&&showTag)
        {
            if(dialog)
                dialog.Hide();
            showTag=false;
        }
        // Reclaiming deactivates the dialog for reuse by the next Require, and dropping the
        // reference makes the next Show request a fresh one.
        if(dialog&&!showTag&&dialog.state==BubbleDialogState.HIDE)
        {
            DialogSystem.Instance.Reclaim<CheckMarkBubbleDialog>(dialog);
            dialog=null;
        }
    }
}
}
