/*
 * Popup for choosing the access type of a new room from a row of options, then creating the room.
 * Left and right step nOptionIndex around with wraparound, a mouse click selects the clicked
 * option, and RefreshAccessOptionNode turns the chosen option on and the rest off. Submit, when
 * logged in to the lobby, creates a public room for option 0 and a friends room otherwise, hides
 * the popup and sends a navigation-change event. Cancel closes the popup only while no creation is
 * pending.
 */
using TMPro;
using UnityEngine;

namespace Biped
{
    public class SteamWorkshopPopupAccessChildNode : GameUIChildNode
    {
        [SerializeField] private TextMeshProUGUI titleTxt;
        [SerializeField] private AccessOptionChildNode[] arrAccessOpt;

        private int nOptionIndex;
        /// <summary>
        /// Set on submit and cleared on each show and by SetCreateStatus; while it is true, cancel
        /// is ignored.
        /// </summary>
        private bool inCreating = false;

        public override ChildMenuType menuType
        {
            get { return ChildMenuType.ChildMenu_Access; }
        }

        public override void InitShowMenu()
        {
            base.InitShowMenu();

            nOptionIndex = 0;
            inCreating = false;

            for (int nIndex = 0; nIndex < arrAccessOpt.Length; ++nIndex)
            {
                // A listener is added only to options that have none, so showing the popup again
                // does not subscribe OnMouseClick twice.
                if (arrAccessOpt[nIndex].gameObject.GetComponent<UIEventListener>() == null)
                {
                    arrAccessOpt[nIndex].gameObject.AddComponent<UIEventListener>().OnClick += OnMouseClick;
                }
            }

            RefreshAccessOptionNode();
        }

        private void OnMouseClick(object sender)
        {
            // If the sender matches none of the options, the index stays as it was, but the
            // refresh still runs.
            GameObject btn = (GameObject)sender;
            if (btn)
            {
                for (int nIndex = 0; nIndex < arrAccessOpt.Length; ++nIndex)
                {
                    if (arrAccessOpt[nIndex].gameObject == btn)
                    {
                        nOptionIndex = nIndex;
                        break;
                    }
                }
            }

            RefreshAccessOptionNode();
        }

        private void RefreshAccessOptionNode()
        {
            int length = arrAccessOpt.Length;
            // Acts only when the index is in range and the array is not empty.
            if ((nOptionIndex < arrAccessOpt.Length) && (nOptionIndex >= 0) && (length > 0))
            {
                arrAccessOpt[nOptionIndex].SetAccessOption(true);
                // Starting at 1 and adding the index modulo the length turns off every other
                // option exactly once. With length 3 and index 2, it turns off (1+2)%3=0 and
                // (2+2)%3=1.
                for (int nIndex = 1; nIndex < arrAccessOpt.Length; ++nIndex)
                {
                    arrAccessOpt[(nIndex + nOptionIndex) % length].SetAccessOption(false);
                }
            }
        }

        private void OptionLeft()
        {
            int length = arrAccessOpt.Length;
            if (length > 0)
            {
                // Adding length keeps the result non-negative: with index 0 and length 3,
                // (0-1+3)%3 gives 2.
                nOptionIndex = (nOptionIndex - 1 + length) % length;
                RefreshAccessOptionNode();
            }
        }

        private void OptionRight()
        {
            int length = arrAccessOpt.Length;
            if (length > 0)
            {
                // Wraps from the last option back to the first; with length 3, index 2 becomes 0.
                nOptionIndex = (nOptionIndex + 1) % length;
                RefreshAccessOptionNode();
            }
        }

        public void SetCreateStatus(bool success)
        {
            // Clears the pending flag whatever the result, which lets cancel work again.
            inCreating = false;
        }

        protected override bool FireInputEvent()
        {
            if (BipedInputControl.isLeft)
            {
                OptionLeft();
            }
            else if (BipedInputControl.isRight)
            {
                OptionRight();
            }
            else if (BipedInputControl.isSubmit)
            {
                if (SimpleSingleton<LobbySystem>.Instance.IsLoggedIn())
                {
                    MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", this.gameObject);
                    // Option 0 becomes a public lobby; any other option becomes a friends lobby.
                    CreateNewGame(nOptionIndex == 0);//0:public
                    inCreating = true;

                    // remove this popup
                    SetTitleText(SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Online_Create_Room"));
                    GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser, ChildMenuType.ChildMenu_Access);

                    SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ENavChange, gameObject);
                }
            }
            else if (BipedInputControl.isCancel)
            {
                // can not cancel when inCreating
                if (!inCreating)
                {
                    MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Cancel", this.gameObject);
                    GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser, ChildMenuType.ChildMenu_Access);
                    SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ENavChange, gameObject);
                }
            }
            // Always returns true, so the base FireInputEvent never runs while this popup has
            // focus.
            return true;
        }

        public int GetAccessOption()
        {
            return nOptionIndex;
        }

        private void CreateNewGame(bool shouldRoomBePublic)
        {
            SimpleSingleton<LobbySystem>.Instance.CreateRoom(shouldRoomBePublic ? BipedLobbyType.Public : BipedLobbyType.Friends, true);
        }

        // UGUI
        public void SetTitleText(string tex)
        {
            if (titleTxt != null)
            {
                titleTxt.text = tex;
            }
        }
    }
}
