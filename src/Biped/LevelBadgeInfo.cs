/*
 * Shows a badge count as a row of star Animators. The first nMax stars are made visible, and the
 * first nBadge of those are triggered into the enabled state.
 */
using UnityEngine;
using TMPro;

namespace Biped
{
    public class LevelBadgeInfo : MonoBehaviour
    {
        //星级图标
        public Animator[] arrStar;
        public TextMeshProUGUI txtStar;

        private void SetStarMaxCount(int maxCount)
        {
            for(int i = 0;i<arrStar.Length;++i)
            {
                if (arrStar[i] != null)
                {
                    // Stars past maxCount are hidden. With maxCount 0, every star is hidden.
                    if (i < maxCount)
                    {
                        arrStar[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        arrStar[i].gameObject.SetActive(false);
                    }
                }
            }
        }
        public void SetBadgeCount(int nBadge,int nMax)
        {
            SetStarMaxCount(nMax);
            if (txtStar != null)
            {
                txtStar.text = $"{nBadge} / {nMax}";
                // The count text is written but then hidden, so it is not shown.
                txtStar.gameObject.SetActive(false);
            }
            // Example: nBadge 2 and nMax 3 with five stars shows stars 0 to 2, enables stars 0 and
            // 1, and disables stars 2 to 4.
            for (int i = 0; i < arrStar.Length; ++i)
            {
                if(i<nBadge)
                {
                    arrStar[i].SetTrigger("State_Enable");
                }
                else
                {
                    arrStar[i].SetTrigger("State_Disable");
                }
            }
        }
    }
}
