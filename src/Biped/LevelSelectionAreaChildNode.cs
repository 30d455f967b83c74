/*
 * Shows the level-group selector, where each GameObject in arrImage has an Animator driven through
 * the Normal, HightLight and Disable bools. Bit i of the unlock mask decides whether group i looks
 * normal or disabled, and the selected index is highlighted on top of that. The last selection and
 * mask are cached, so OnEnable and InitShowMenu can replay them.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Biped
{
    public class LevelSelectionAreaChildNode : GameUIChildNode
    {
        public GameObject[] arrImage;
        public Color colDis = Color.black;
        /// <summary>
        /// Unlock mask; the default of 1 leaves only group 0 unlocked until the first
        /// SetLevelSelection call.
        /// </summary>
        private int nLvGroupMask = 1;
        /// <summary>
        /// Last selected group index, 0 until set.
        /// </summary>
        private int nPreGroupSel;

        public override ChildMenuType menuType
        {
            get
            {
                return ChildMenuType.ChildMenu_LevelList_LevelSelection;
            }
        }

        protected override bool FireInputEvent()
        {
            return base.FireInputEvent();
        }

        protected override void UpdateMenu()
        {
            base.UpdateMenu();
        }

        public void OnEnable()
        {
            SetLevelSelection(nPreGroupSel, nLvGroupMask);
        }

        public override void InitShowMenu()
        {
            base.InitShowMenu();
            SetLevelSelection(nPreGroupSel, nLvGroupMask);
        }

        /// <summary>
        /// Applies the mask alone, with no highlight, and leaves the cached selection and mask
        /// untouched, so a later OnEnable or InitShowMenu restores the cached state. Every entry
        /// must carry an Animator.
        /// </summary>
        public void SetLevelSelectionLock(int nCountUnLockMask)
        {
            for (int i = 0; i < arrImage.Length; ++i)
            {
                Animator AnimComp = arrImage[i].GetComponent<Animator>();
                if ((nCountUnLockMask & (1 << i)) != 0)
                {
                    AnimComp.SetBool("Normal", true);
                    AnimComp.SetBool("HightLight", false);
                    AnimComp.SetBool("Disable", false);
                }
                else
                {
                    AnimComp.SetBool("Normal", false);
                    AnimComp.SetBool("HightLight", false);
                    AnimComp.SetBool("Disable", true);
                }
            }
        }

        /// <summary>
        /// Example: nSel 1 with mask 5 (binary 101) leaves groups 0 and 2 normal, disables any
        /// group from 3 on, and highlights group 1 even though its bit is clear. A negative
        /// selection or an empty array changes nothing, not even the cache; a selection past the
        /// end is cached but highlights nothing.
        /// </summary>
        public void SetLevelSelection(int nSel, int nCountUnLockMask)
        {
            if (arrImage.Length == 0)
                return;
            if (nSel < 0)
                return;
            nPreGroupSel = nSel;
            nLvGroupMask = nCountUnLockMask;
            for (int i = 0; i < arrImage.Length; ++i)
            {
                if (i != nSel)
                {
                    Animator AnimComp = arrImage[i].GetComponent<Animator>();
                    if (AnimComp != null)
                    {
                        if ((nCountUnLockMask & (1 << i)) != 0)
                        {
                            AnimComp.SetBool("Normal", true);
                            AnimComp.SetBool("HightLight", false);
                            AnimComp.SetBool("Disable", false);
                        }
                        else
                        {
                            AnimComp.SetBool("Normal", false);
                            AnimComp.SetBool("HightLight", false);
                            AnimComp.SetBool("Disable", true);
                        }
                    }
                }
            }

            if (nSel >= 0 && nSel < arrImage.Length)
            {
                Animator AnimComp = arrImage[nSel].GetComponent<Animator>();
                if (AnimComp != null)
                {
                    AnimComp.SetBool("Normal", false);
                    AnimComp.SetBool("Disable", false);
                    AnimComp.SetBool("HightLight", true);
                }
            }
        }
    }
}
