/*
 * Drives this button's own Animator with Highlighted, Normal and Pressed triggers on pointer
 * events, and separately plays or stops a set of linked Animators. A click only counts after the
 * pointer has entered. It then asks an OnlineModelPanelAddPlayer on the same object, when one is
 * present, to add an online player.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Biped
{
    public class AnimButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        public Animator[] anim;
        public bool IsAnimPlayed()
        {
            return bAnimPlayed;
        }
        public void PlayAnim()
        {
            for (int i = 0; i < anim.Length; i++)
            {
                if (anim[i] != null)
                {
                    // The opposite trigger is reset first, so a trigger queued earlier cannot fire
                    // after this one.
                    anim[i].ResetTrigger("StopAnim");
                    anim[i].SetTrigger("PlayAnim");
                    // The played flag changes only if at least one entry in anim is non-null.
                    bAnimPlayed = true;
                }
            }
        }
        public void StopAnim()
        {
            for (int i = 0; i < anim.Length; i++)
            {
                if (anim[i] != null)
                {
                    anim[i].ResetTrigger("PlayAnim");
                    anim[i].SetTrigger("StopAnim");
                    bAnimPlayed = false;
                }
            }
        }
        private bool bAnimPlayed;
        private bool mIsOver;
        public void OnPointerEnter(PointerEventData eventData)
        {
            // The guard keeps repeated enter events from re-firing Highlighted while the pointer
            // is already over the button.
            if (mIsOver != true)
            {
                mIsOver = true;
                GetComponent<Animator>().SetTrigger("Highlighted");
            }
        }
        public void OnPointerExit(PointerEventData eventData)
        {
            if (mIsOver)
            {
                mIsOver = false;
                GetComponent<Animator>().SetTrigger("Normal");
            }
        }
        public void OnPointerClick(PointerEventData eventData)
        {
            if (mIsOver)
            {
                GetComponent<Animator>().SetTrigger("Pressed");
                OnlineModelPanelAddPlayer button=GetComponent<OnlineModelPanelAddPlayer>();
                if(button!=null)
                {
                    button.AddOnlinePlayer();
                }
            }
        }

        
    }
}
