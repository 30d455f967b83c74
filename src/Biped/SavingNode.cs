/*
 * Saving indicator whose position can be restored to where it was at Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Biped
{
    public class SavingNode : GameUIBaseNode
    {
        public override GameMenuType menuType { get { return GameMenuType.Game_Menu_Gaming_Saving; } }

        RectTransform  rect;
        Vector3 pos;

        void Start()
        {
            rect = GetComponent<RectTransform>();
            pos = rect.position;
        }

        /// <summary>
        /// Does nothing before Start has cached the RectTransform.
        /// </summary>
        public void ResetTransform()
        {
            if(rect)
            {
                rect.position = pos;
            }
        }
    }

}
