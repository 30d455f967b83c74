/*
 * Moves the selection across a row of LevelButtons with Left and Right presses, wrapping at both
 * ends. After each press, one button is selected and all the others are deselected.
 */
using UnityEngine;

namespace Biped
{
    public class LevelButtonGroup : MonoBehaviour
    {
        public LevelButton[] arrLevelButtonList;

        /// <summary>
        /// Starts at 0, but no button is selected until the first Left or Right press.
        /// </summary>
        private int nSelection;
        // Use this for initialization
        void Awake()
        {
        
        }

        // Update is called once per frame
        void Update()
        {
            int nCount = arrLevelButtonList.Length;
            if (nCount > 0)
            {
                if (BipedInputControl.isButtonDown("Left"))
                {
                    nSelection--;  
                    // Adding nCount keeps the index non-negative: with 4 buttons, index 0 becomes
                    // 3.
                    nSelection = (nSelection + nCount) % nCount;
                    SelectLevelButton(nSelection);
                }
                else if (BipedInputControl.isButtonDown("Right"))
                {
                    nSelection++;
                    nSelection = nSelection %  nCount;
                    SelectLevelButton(nSelection);
                }
            } 
        }

        private void SelectLevelButton(int nSel)
        {
            for (int i = 0; i < arrLevelButtonList.Length;++i)
            {
                // Deselecting the others also stops their Update from reading input, so only one
                // group reacts to Up/Down.
                if(i == nSel)
                {
                    arrLevelButtonList[i].Select();
                }
                else
                {
                    arrLevelButtonList[i].UnSeleted();
                }
            }
        }
    }
}
