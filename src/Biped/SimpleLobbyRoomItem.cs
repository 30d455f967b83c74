/*
 * Displays one lobby room as a button showing the host's nickname, the room name and a platform
 * icon, and reports a click through the Clicked delegate with that room's data.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Biped;
using Biped.Lobby;
using Biped.Multiplayer.Photon;

namespace Biped
{
	public class SimpleLobbyRoomItem : MonoBehaviour
	{
		#region Methods
		private void OnEnable()
		{
			// clicked is static and shared by every item, so enabling any item re-arms clicks for
			// all of them.
			clicked = false;
			// Adding here and removing in OnDisable keeps the listener from being registered
			// twice.
			m_Button.onClick.AddListener(OnClicked);
		}

		private void OnDisable()
		{
			m_Button.onClick.RemoveListener(OnClicked);
		}
		#endregion

		#region Methods - Public
		public void SetData(LobbyRoomInfo roomInfo)
		{
			RoomInfo = roomInfo;
			m_UsernameLabel.text = RoomInfo.PlayerNick;
			m_RoomNameLabel.text = RoomInfo.RoomName;

			// At most one icon is active; a platform other than these four shows none.
			m_iconGeneric.SetActive(roomInfo.platform == Platform.PC);
			m_iconPsn.SetActive(roomInfo.platform == Platform.PS);
			m_iconXbox.SetActive(roomInfo.platform == Platform.XBOX);
			m_iconSwitch.SetActive(roomInfo.platform == Platform.Switch);
		}

        public void OnClicked()
		{
			// After the first click from any item, later clicks are ignored until an item is
			// enabled again, so Clicked fires at most once in between.
			if(!clicked)
			{
				clicked = true;
				Clicked?.Invoke(RoomInfo);
			}
		}

		#endregion

		#region Fields - Serialized
		[SerializeField] private Button m_Button = null;
		[SerializeField] private TMP_Text m_UsernameLabel = null;
		[SerializeField] private TMP_Text m_RoomNameLabel = null;

		[SerializeField] private GameObject m_iconGeneric = null;
		[SerializeField] private GameObject m_iconPsn = null;
		[SerializeField] private GameObject m_iconXbox = null;
		[SerializeField] private GameObject m_iconSwitch = null;
		#endregion

		#region Fields
		public LobbyRoomInfo RoomInfo { get; private set; }

        public System.Action<LobbyRoomInfo>	   Clicked;

		static bool clicked = false;
		#endregion
	}
}
