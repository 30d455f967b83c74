/*
 * Drives a pop-up where the player types a room ID and turns submit and cancel input into
 * caller-supplied callbacks. InitShowMenu focuses the input field and subscribes to lobby-search
 * and UI-reset events. The isShowed guard makes repeated calls subscribe only once, and
 * ExitHideMenu unsubscribes and clears the flag. A failed search puts focus back on the input
 * field, and a UI reset acts like cancel.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace Biped
{
	public class PopupRoomIdDialogNode : GameUIChildNode
	{
		public override ChildMenuType menuType
		{
			get
			{
				return ChildMenuType.ChildMenu_PopUp_RoomId;
			}
		}

		private void OpenVirtualKeyboard()
		{
			UnityEngine.Debug.Log("PopupRoomIdDialogNode :: Open Keyboard");
		}

		public void OnSelect()
		{
			// Tells listeners that navigation focus has moved to this dialog.
			SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ENavChange, gameObject);
		}

		public void OnEnable()
		{
			descTxt.ForceMeshUpdate();
		}

		public override void InitShowMenu()
		{
			// Stops a second subscription, which would run each handler twice per event.
			if(isShowed)
				return;

			EventSystem.current.SetSelectedGameObject(ifTxt.gameObject);

			SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELobbySearch, OnSearchResult);
			SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EUIReset, OnUIReset);

			OpenVirtualKeyboard();

			isShowed = true;
		}

		public override void ExitHideMenu()
		{
			base.ExitHideMenu();

			SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELobbySearch, OnSearchResult);
			SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.EUIReset, OnUIReset);

			isShowed = false;
		}

		void OnUIReset(object ev)
		{
			popupCancelRoomId();
		}

		void OnSearchResult(object evt)
		{
			var res = evt as LobbyRoomSearchResult;
			// Any status other than OK returns focus to the field so the player can retype the ID.
			if(res.ret_ != LobbyRoomSearchReturnStatus.OK)
			{
				EventSystem.current.SetSelectedGameObject(ifTxt.gameObject);
			}
		}

		protected override bool FireInputEvent()
		{
			// Returning true marks the input as consumed; submit is checked first, so it wins if
			// both submit and cancel are set in the same frame.
			if (BipedInputControl.isSubmit)
			{
				MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", base.gameObject);
				popupComfirmRoomId();
				return true;
			}
			else if (BipedInputControl.isCancel)
			{
				MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Cancel", base.gameObject);
				popupCancelRoomId();
				return true;
			}
			return base.FireInputEvent();
		}

		public void SetPopupComfirmRoomidCallBack(Action act)
		{
			this.cbComfirm = act;
		}

		public void SetPopupCancelRoomidCallBack(Action act)
		{
			this.cbCancel = act;
		}

		void popupComfirmRoomId()
		{
			// Without a confirm callback nothing happens, not even the log.
			if (this.cbComfirm != null)
			{
				UnityEngine.Debug.Log("PopupRoomIdDialogNode :: popupComfirmRoomId");

				// Selection is cleared before the callback runs, so the input field no longer
				// holds focus during the confirm action.
				EventSystem.current.SetSelectedGameObject(null);

				this.cbComfirm();
			}
		}

		void popupCancelRoomId()
		{
			UnityEngine.Debug.Log("PopupRoomIdDialogNode :: popupCancelRoomId");
			if (this.cbCancel != null)
			{
				UnityEngine.Debug.Log("PopupRoomIdDialogNode :: Cancel");
				this.cbCancel();
			}
			
		}

		public void SetTitleText(string tex)
		{
			if (this.titleTxt != null)
			{
				this.titleTxt.text = tex;
			}
		}

		public string GetPopupInputFieldText()
		{
			// Falls back to an empty string when no input field is assigned.
			string tex = "";
			if (this.ifTxt != null)
			{
				tex = this.ifTxt.text;
			}
			return tex;
		}

		public TextMeshProUGUI titleTxt;
		public TextMeshProUGUI descTxt;
		public TMP_InputField ifTxt;
		public JoystickHint hint;
		public RectTransform blowBar;
		public System.Action cbComfirm;
		public System.Action cbCancel;

		bool isShowed;
	}
}
