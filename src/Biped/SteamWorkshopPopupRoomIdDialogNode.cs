/*
 * Room-id entry popup whose confirm and cancel actions are supplied by the caller as callbacks.
 * Submit and cancel each play a sound and invoke the matching callback if one is set. The caller
 * reads the typed text back with GetPopupInputFieldText.
 */
using System;
using TMPro;
using UnityEngine;

namespace Biped
{
    public class SteamWorkshopPopupRoomIdDialogNode : GameUIChildNode
    {
        public TextMeshProUGUI titleTxt;
        public TextMeshProUGUI descTxt;
        public TMP_InputField ifTxt;
        public JoystickHint hint;
        public RectTransform blowBar;
        public RectTransform backgroundA;
        public RectTransform backgroundB;

        public Action cbComfirm;
        public Action cbCancel;

        /// <summary>
        /// Filled in Awake from the two backgrounds' sizeDelta.y and only stored here.
        /// </summary>
        private float bgAHeight;
        private float bgBHeight;

        public override ChildMenuType menuType { get { return ChildMenuType.ChildMenu_WorkshopPopUp_RoomId; } }

        public void Awake()
        {
            bgAHeight = backgroundA.sizeDelta.y;
            bgBHeight = backgroundB.sizeDelta.y;
        }

        public void OnSelect()
        {
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ENavChange, gameObject);
        }

        public void OnEnable()
        {
            // Makes TextMeshPro rebuild the description mesh each time the popup is enabled.
            descTxt.ForceMeshUpdate();
        }

        public override void InitShowMenu()
        {
            base.InitShowMenu();
        }

        protected override bool FireInputEvent()
        {
            if (BipedInputControl.isSubmit)
            {
                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", this.gameObject);
                popupComfirmRoomId();
                return true;
            }
            else if (BipedInputControl.isCancel)
            {
                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Cancel", this.gameObject);
                popupCancelRoomId();
                return true;
            }
            return base.FireInputEvent();
        }

        public void SetPopupComfirmRoomidCallBack(Action act)
        {
            // Replaces any earlier callback rather than adding to it.
            cbComfirm = act;
        }

        public void SetPopupCancelRoomidCallBack(Action act)
        {
            cbCancel = act;
        }

        private void popupComfirmRoomId()
        {
            // With no callback set, confirming only plays the sound.
            cbComfirm?.Invoke();
        }

        private void popupCancelRoomId()
        {
            cbCancel?.Invoke();
        }

        // UGUI
        public void SetTitleText(string tex)
        {
            if (titleTxt != null)
            {
                titleTxt.text = tex;
            }
        }

        /// <summary>
        /// Returns an empty string when no input field is assigned.
        /// </summary>
        public string GetPopupInputFieldText()
        {
            string txCode = "";
            if (ifTxt != null)
            {
                txCode = ifTxt.text;
            }

            return txCode;
        }
    }
}
