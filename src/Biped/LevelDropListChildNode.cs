/*
 * Child panel of the level list that fires enter and exit animator triggers and keeps a selected
 * index into arrButtons. Up and down input move that index, wrapping at both ends. Cancel input
 * sends a button-down event to the level list menu, and the first button handler opens the store
 * node. SendMenuEvent only recognises exit events from the init and exit animator states, matched
 * by full path hash.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Biped
{
    public class LevelDropListChildNode : GameUIChildNode
    {
        public Animator anim = null;
        public Button[] arrButtons = null;

        /// <summary>
        /// Index of the selected button. It is reset to 0 on each show and kept within 0 to
        /// arrButtons.Length - 1 by the wrap in the group methods.
        /// </summary>
        private int nButtonsIndex = 0;

        public override ChildMenuType menuType
        {
            get
            {
                return ChildMenuType.ChildMenu_LevelList_LevelDropList;
            }
        }

        /// <summary>
        /// Returns true when a cancel, up or down input was handled on this call. Cancel is checked
        /// first, so it wins when several are set.
        /// </summary>
        protected override bool FireInputEvent()
        {
            if (BipedInputControl.isCancel)
            {
                GameMenuManager.GetInstance().SendMenuEvent(GameMenuType.Game_Menu_Level_List, MenuEventType.Evt_Button_Down, 2, "");
                return true;
            }
            else if (BipedInputControl.isUp)
            {
                ButtonsGroupUp();
                return true;
            }
            else if (BipedInputControl.isDown)
            {
                ButtonsGroupDown();
                return true;
            }

            return false;
        }

        public void HandleButton01()
        {
            GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_Store);
        }

        public void HandleButton02()
        {
            Debug.LogFormat("LevelDropListChildNode HandleButton02");
        }

        public void HandleButton03()
        {
            Debug.LogFormat("LevelDropListChildNode HandleButton03");
        }

        public void HandleButton04()
        {
            Debug.LogFormat("LevelDropListChildNode HandleButton04");
        }

        protected override void UpdateMenu()
        {
            base.UpdateMenu();
        }

        public override void ExitHideMenu()
        {
            base.ExitHideMenu();

            if (anim != null)
            {
                anim.SetTrigger("ExitAnim");
            }
        }

        public override void InitShowMenu()
        {
            base.InitShowMenu();

            if (anim != null)
            {
                anim.SetTrigger("EnterAnim");
            }

            nButtonsIndex = 0;
            RefreshButtons(0);
        }

        public override void SendMenuEvent(MenuEventType evtType, int nParam, string strParam)
        {
            if (evtType == MenuEventType.Evt_AnimState_Exit)
            {
                // nParam carries the animator state's full path hash, compared with hashes built
                // from the same "Base Layer." paths. Other events and other states are ignored.
                if (nParam == Animator.StringToHash("Base Layer.InitState"))
                {
                    Debug.LogFormat("LevelDropListChildNode InitState");
                    return;
                }
                else if (nParam == Animator.StringToHash("Base Layer.ExitState"))
                {
                    Debug.LogFormat("LevelDropListChildNode ExitState");
                    return;
                }
            }
        }

        public void ButtonsGroupDown()
        {
            int nCount = arrButtons.Length;
            if (nCount > 0)
            {
                nButtonsIndex++;
                // Adding nCount before the modulo keeps the result non-negative. Example with 4
                // buttons: down from 3 gives 4 % 4 = 0, and up from 0 gives (-1 + 4) % 4 = 3.
                nButtonsIndex = (nButtonsIndex + nCount) % nCount;
                RefreshButtons(nButtonsIndex);
            }
        }

        public void ButtonsGroupUp()
        {
            int nCount = arrButtons.Length;
            if (nCount > 0)
            {
                nButtonsIndex--;
                nButtonsIndex = (nButtonsIndex + nCount) % nCount;
                RefreshButtons(nButtonsIndex);
            }
        }

        public void RefreshButtons(int btnIndex)
        {
            int nCount = arrButtons.Length;
            // Out-of-range indices are ignored. Select moves the EventSystem selection, and
            // OnSelect is then called directly with no event data so the button runs its own
            // select handling.
            if (nCount > 0 && btnIndex >= 0 && btnIndex < nCount)
            {
                btnIndex = btnIndex % nCount;
                arrButtons[btnIndex].Select();
                arrButtons[btnIndex].OnSelect(null);
            }
        }
    }
}
