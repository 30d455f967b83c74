/*
 * Keeps a scrollable list of joinable public lobby rooms and polls for updates while it is active.
 * OnEnable requests the room list. Each reply is filtered, the item objects are rebuilt, and a
 * coroutine asks again three seconds later, until OnDisable stops the coroutines. currentIndex
 * tracks the selection, which the internal Select and Handle methods move and act on. Clicking an
 * item joins its room by parsing the room name as a numeric ID.
 */
using System.Collections.Generic;
using UnityEngine;
using Biped.Lobby;
using Biped;
using Biped.Multiplayer.Photon;
using Photon.Realtime;

using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Biped
{
public class SimpleLobbyRoomList : MonoBehaviour {
    #region Fields - Serialized
    [SerializeField] private RectTransform m_Container = null;
	[SerializeField] private SimpleLobbyRoomItem m_ListItemPrefab = null;
	[SerializeField] private UnityEngine.UI.Button m_RefreshButton = null;
	[SerializeField] private List<LobbyRoomInfo> mRoomList = new List<LobbyRoomInfo>();
	[SerializeField] private GameObject m_ScrollBar = null;
	#endregion

	#region Fields
	private List<SimpleLobbyRoomItem> mRoomItems = new List<SimpleLobbyRoomItem>();
	/// <summary>
	/// -1 means no item is selected; otherwise it indexes mRoomItems.
	/// </summary>
	private int currentIndex = -1;
	#endregion

    #region Methods
    public void OnEnable()
	{
		// A scrollbar value of 1 is the top of the list.
		m_ScrollBar.GetComponent<UnityEngine.UI.Scrollbar>().value = 1.0f;
		LaunchRoomInfo();
	}

	private void OnDisable()
	{
		mRoomList.Clear();
		StopAllCoroutines();
	}

	private void LaunchRoomInfo()
	{
		LobbySystem.Instance.GetPublicRoomsAsync(OnReveiceRoomInfoList);
	}

	System.Collections.IEnumerator AutoRefreshList(int waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		LaunchRoomInfo();
	}

	private void OnReveiceRoomInfoList(List<LobbyRoomInfo> roomInfos)
	{
        // A reply that arrives after the object was hidden is dropped, and no further request is
        // scheduled.
        if (!gameObject.activeInHierarchy) {
            return;
        }

		ArchiveManager.data.GetPSOnlyValue();
		mRoomList.Clear();
		
		for(int x = 0 ; x < roomInfos.Count ; x++)
		{
			var info = roomInfos[x];
			string szPBasic_U = (string)info.RoomInfo.CustomProperties["C4"];
			string szPState_C = (string)info.RoomInfo.CustomProperties["C1"];
			Platform szHost = (Platform)info.RoomInfo.CustomProperties["C3"];

			string szBlockedU = (string)info.RoomInfo.CustomProperties["BU"];
			bool isBlockedMe = false;

			if(!string.IsNullOrEmpty(szBlockedU))
			{
				// The room's blocked-user string is matched against the local nickname up to the
				// first '#' with a plain substring check.
				string psLocalPlayer = PhotonClient.Instance.Client.LocalPlayer.NickName.Split('#')[0];
				isBlockedMe = szBlockedU.Contains(psLocalPlayer);
			}
		
			bool isBlocked = ArchiveManager.data.UserIsBlocked(szPBasic_U);
			bool isInMatchOpponent = false;
			
			// A room is kept only if its host is not blocked locally, the local player is not on
			// the room's blocked list, and its C1 state equals "0".
			if(!isBlocked && !isInMatchOpponent && !isBlockedMe && szPState_C.Equals ("0"))
			{
				mRoomList.Add(info);
			}
		}
		
		RefreshList();
		// Each reply schedules exactly one new request.
		StartCoroutine(AutoRefreshList(3));
	}

	void OnJoinRoomButtonClicked(LobbyRoomInfo roomInfo)
	{
		ulong id;
		// Room names are read as numeric IDs; anything else is logged as an error and not joined.
		if(ulong.TryParse(roomInfo.RoomName, out id))
		{
			Debug.Log($"#### OnJoinRoomButtonClicked() :: roomInfo:\n{roomInfo.ToString()}");
			LobbySystem.Instance.JoinRoom(id);
		}
		else
		{
			Debug.LogError($"#### OnJoinRoomButtonClicked() :: roomInfo:\n{roomInfo.ToString()}");
		}
	}

	internal bool NotEmpty()
	{
		return mRoomItems.Count > 0;
	}

	private async Task WaitJoineLobbyStateThenJoinRoom(ulong roomId)
	{
		// Polls every 0.16 seconds until the client reaches JoinedLobby, then joins.
		while(PhotonClient.Instance.CurrentPhotonState != ClientState.JoinedLobby)
		{
			await new WaitForSeconds(0.16f);
		}
		LobbySystem.Instance.JoinRoom(roomId, false);
	}
    private void RefreshList()
	{

		int count = mRoomList.Count;

		// More than six rooms turn on the scrollbar.
		if(count > 6)
		{
			m_ScrollBar.SetActive(true);
		}else
		{
			m_ScrollBar.SetActive(false);
		}
		// Container height is room count times prefab height: 8 rooms with 60-unit rows give 480.
		m_Container.sizeDelta = new Vector2(m_Container.sizeDelta.x, count * m_ListItemPrefab.GetComponent<RectTransform>().sizeDelta.y);
		
		for(int i = 0 ; i < mRoomItems.Count ; ++i)
		{
			// Old items are unsubscribed and destroyed, and the list is rebuilt from mRoomList on
			// each refresh.
			mRoomItems[i].Clicked -= OnJoinRoomButtonClicked;
			Destroy(mRoomItems[i].gameObject);
		}

		mRoomItems.Clear();

		for(int i = 0; i < count; ++i)
		{
			// Rooms whose server ID matches a known user, or that come from the level editor, get
			// no item.
			if(ArchiveManager.data.FindUserById(mRoomList[i].ServerId) == null && !mRoomList[i].isFromLevelEditor)
			{
				var item = Instantiate(m_ListItemPrefab, m_Container);
				item.gameObject.SetActive(true);
				item.SetData(mRoomList[i]);
				item.Clicked += OnJoinRoomButtonClicked;
				mRoomItems.Add(item);
			}

		}

		HandleListIndexOnRefresh();

	}

	public void ClearRoomsList()
	{
		for(int i = 0 ; i < mRoomItems.Count ; ++i)
		{
			mRoomItems[i].Clicked -= OnJoinRoomButtonClicked;
			Destroy(mRoomItems[i].gameObject);
		}

		mRoomItems.Clear();
	}

	private void HandleListIndexOnRefresh()
	{		
		if(currentIndex < 0)
		{
			return;
		}
		
		// Keeps the selection inside the new list: index 5 with 3 items becomes 2, and an empty
		// list gives -1, which selects nothing.
		if(currentIndex >= mRoomItems.Count)
		{
			currentIndex = mRoomItems.Count - 1;
		}
		SelectCurrent();
	}

	internal void SetSelected()
	{
		// With nothing selected, SelectDown moves the index from -1 to the first item.
		if(currentIndex < 0)
			SelectDown();
		else
			SelectCurrent();
	}

	internal void SetUnSelected()
	{
		currentIndex = -1;
	}

	private void SelectCurrent()
	{

		if(currentIndex >= 0 && currentIndex <= mRoomItems.Count - 1)
		{
			UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(mRoomItems[currentIndex].gameObject);
		}
	}

	internal void HandleButtons()
	{
		if(currentIndex >= 0 && currentIndex <= mRoomItems.Count - 1)
		{
			mRoomItems[currentIndex].OnClicked();
		}
	}

	internal void SelectUp()
	{
		// The scrollbar moves by one item's share of its range, 0.25 per step with 4 items; the
		// index stops at 0.
		var dif = 1.0f / mRoomItems.Count;
		m_ScrollBar.GetComponent<UnityEngine.UI.Scrollbar>().value += dif;
		if(currentIndex > 0)
		currentIndex--;
		SelectCurrent();
	}

	internal void SelectDown()
	{
		var dif = 1.0f / (float)mRoomItems.Count;
		m_ScrollBar.GetComponent<UnityEngine.UI.Scrollbar>().value -= dif;
		// The index stops at the last item.
		if(currentIndex < mRoomItems.Count -1)
		currentIndex++;
		SelectCurrent();
	}
    #endregion
}
}
