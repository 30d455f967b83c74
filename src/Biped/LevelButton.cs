/*
 * Lets one group of UI buttons be cycled with directional input. Select focuses the first button
 * and turns on per-frame handling, and UnSeleted deselects every button and turns it off. While
 * selected, Update moves a wrapping index. isUp decides which input is read: named Up/Down button
 * presses when true, and the BipedInputControl isUp/isDown flags, with reversed direction, when
 * false.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Biped
{
    public class LevelButton : MonoBehaviour
    {
        public UnityEngine.UI.Button[] arrButtonList;
        public int index;

        /// <summary>
        /// Index into arrButtonList of the focused button. It is reset to 0 on each Select.
        /// </summary>
        private int nSelect;
        private bool bSelected;
        public bool isUp;
        // Use this for initialization
        void Awake()
        {

        }
        public void Select()
        {
            if (arrButtonList.Length != 0)
            {
                nSelect = 0;
                // Select gives the button EventSystem focus, and OnSelect runs its selected-state
                // transition so the highlight shows.
                arrButtonList[nSelect].Select();
                arrButtonList[nSelect].OnSelect(null);
                
            }
            // The flag is set even for an empty list, but Update then has nothing to move.
            bSelected = true;
        }
        public void UnSeleted()
        {
            if (arrButtonList.Length != 0)
            {
                for (int i = 0; i < arrButtonList.Length; ++i)
                {
                    arrButtonList[i].OnDeselect(null);
                }
            }
            bSelected = false;
        }
        // Update is called once per frame
        void Update()
        {
            if (bSelected)
            {
                int nCount = arrButtonList.Length;
                if (nCount > 0)
                {
                    if (isUp)
                    {
                        if (BipedInputControl.isButtonDown("Up"))
                        {
                            // Wraps forward: with 3 buttons, index 2 becomes 0.
                            nSelect = (++nSelect) % (nCount);
                            arrButtonList[nSelect].Select();
                            arrButtonList[nSelect].OnSelect(null);
                        }
                        else if (BipedInputControl.isButtonDown("Down"))
                        {
                            // Adding nCount before the modulo keeps the index non-negative: with 3
                            // buttons, index 0 becomes (-1+3)%3 = 2.
                            nSelect = (--nSelect + nCount) % (nCount);
                            arrButtonList[nSelect].Select();
                            arrButtonList[nSelect].OnSelect(null);
                        }
                    }
                    else
                    {
                        // In this branch, up moves back through the list and down moves forward,
                        // the reverse of the isUp branch.
                        if (BipedInputControl.isUp)
                        {
                            nSelect = (--nSelect + nCount) % (nCount);
                            arrButtonList[nSelect].Select();
                            arrButtonList[nSelect].OnSelect(null);
                        }
                        else if (BipedInputControl.isDown)
                        {
                            nSelect = (++nSelect) % (nCount);
                            arrButtonList[nSelect].Select();
                            arrButtonList[nSelect].OnSelect(null);
                        }
                    }
                    
                }
            }
            
        }
    }
}
