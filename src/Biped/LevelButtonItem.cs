/*
 * Holds the UI parts of one level-list entry: a new-level tip text, the level name, and left and
 * right arrow buttons. SetArrowState maps a state to one arrow's visibility and interactivity, and
 * the Clear methods hide an arrow that is active. Each method null-checks the field it touches, so
 * an unassigned field makes that call do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Biped
{
    public class LevelButtonItem : MonoBehaviour
    {
        public TextMeshProUGUI imgNewTips;
        public TextMeshProUGUI levelNameTxt;
        public Button leftButton;
        public Button rightButton;

        public void SetNewTipsEnable(bool bEnable)
        {
            if (imgNewTips != null)
            {
                imgNewTips.gameObject.SetActive(bEnable);
            }
        }

        /// <summary>
        /// BTN_BLACK shows the arrow and makes it clickable, and BTN_GRAY shows it but disables
        /// clicks. Any other state hides it without touching interactable. Any type other than
        /// BTN_LEFT acts on the right button.
        /// </summary>
        public void SetArrowState(LevelButtonItemType type, LevelButtonItemState state)
        {
            if (type == LevelButtonItemType.BTN_LEFT)
            {
                if (state == LevelButtonItemState.BTN_BLACK)
                {
                    if (leftButton)
                    {
                        leftButton.gameObject.SetActive(true);
                        leftButton.interactable = true;
                    }
                    return;
                }
                else if (state == LevelButtonItemState.BTN_GRAY)
                {
                    if (leftButton)
                    {
                        leftButton.gameObject.SetActive(true);
                        leftButton.interactable = false;
                    }
                    return;
                }
                else
                {
                    if (leftButton)
                    {
                        leftButton.gameObject.SetActive(false);
                    }
                    return;
                }
            }
            else
            {
                if (state == LevelButtonItemState.BTN_BLACK)
                {
                    if (rightButton)
                    {
                        rightButton.gameObject.SetActive(true);
                        rightButton.interactable = true;
                    }
                    return;
                }
                else if (state == LevelButtonItemState.BTN_GRAY)
                {
                    if (rightButton)
                    {
                        rightButton.gameObject.SetActive(true);
                        rightButton.interactable = false;
                    }
                    return;
                }
                else
                {
                    if (rightButton)
                    {
                        rightButton.gameObject.SetActive(false);
                    }
                    return;
                }
            }
        }

        public void ClearLeftArrowImage()
        {
            // activeInHierarchy is false when a parent is inactive, so in that case the button's
            // own active flag is left unchanged.
            if (leftButton && leftButton.gameObject.activeInHierarchy)
            {
                leftButton.gameObject.SetActive(false);
            }
        }

        public void ClearRightArrowImage()
        {
            if (rightButton && rightButton.gameObject.activeInHierarchy)
            {
                rightButton.gameObject.SetActive(false);
            }
        }
    }
}
