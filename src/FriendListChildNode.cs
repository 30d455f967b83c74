/*
 * Shows the platform friend list as instantiated rows and drives keyboard or gamepad navigation
 * over them. Init resets selection and scroll, takes the friend system from the lobby's platform
 * interface and fills the list, refetching at most once per 30 seconds while rows exist. Up and
 * down move one selected index and the scrollbar together. Submit starts a coroutine that makes a
 * friend-only room and waits to join it. Cancel or a finished coroutine closes the popup through
 * HidePanel, and mIsCreatingRoom blocks submit and cancel while that coroutine runs.
 */
using System.Collections;
using System.Collections.Generic;
using Biped;
using Biped.Multiplayer.Photon;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Diagnostics;

public class FriendListChildNode : MonoBehaviour, IManageInput {
	public FriendListEntry entryPrefab;

	public Transform parentList;
    [SerializeField] Scrollbar m_ScrollBar;
    List<FriendListEntry> friendList = new List<FriendListEntry>();

	/// <summary>
	/// Position of the highlighted row in friendList; the up and down steps keep it within
	/// 0..Count-1, and other uses check it first because the list can be empty.
	/// </summary>
	int index = 0;

	IFriendSystem friendSystem;

	public int FriendsCount { get { return friendList.Count; } }

    /// <summary>
    /// Set when a submit starts room creation; cleared by Init, by HidePanel, or when the player is
    /// not logged in.
    /// </summary>
    bool mIsCreatingRoom = false;
	bool mInProgress = false;


    public void Init() {

        UnityEngine.Debug.Log("FriendListChildNode :: Init");
        index = 0;
        m_ScrollBar.value = 1;
		mIsCreatingRoom = false;
		friendSystem = LobbySystem.Instance.platformInterface as IFriendSystem;

        GetAllFriends();
	}

	/// <summary>
	/// Time of the last friend fetch, in seconds since startup; starts at 0.
	/// </summary>
	float lastTimeRequest;

	public void Update() {

		// Every frame, hides each sibling of parentList that carries a SimpleLobbyRoomItem, so
		// room rows under the same parent stay off while this list shows.
		for (int i = 0; i < parentList.parent.childCount; i++) {
			if (parentList.parent.GetChild(i).GetComponent<SimpleLobbyRoomItem>() != null) {
				parentList.parent.GetChild(i).gameObject.SetActive(false);
			}
		}
	}

	#region IManageInput Interface
	public void SetAsSelected() {
		if (index >= 0 && index < friendList.Count) {
			friendList[index].SetSelected();
		}
	}

	public void SetAsUnselected() {
		if (index >= 0 && index < friendList.Count) {
			friendList[index].SetUnselected();
		}
	}

	public bool FireInputEvent() {

		if (BipedInputControl.isDown && friendList.Count > 0) {
			// Each step moves the bar by one entry's share, for example 0.2 for five friends. An
			// empty list has no entry to move to, so the step is skipped.
			var amount = 1f / friendList.Count;
			m_ScrollBar.value -= amount;
			friendList[index].SetUnselected();
			index = Math.Min(friendList.Count - 1, index + 1);
			friendList[index].SetSelected();

			return true;
		}

		if (BipedInputControl.isUp && friendList.Count > 0) {
			var amount = 1f / friendList.Count;
			m_ScrollBar.value += amount;

			friendList[index].SetUnselected();
			index = Math.Max(0, index - 1);
			friendList[index].SetSelected();
			return true;
		}

        // Once the confirm sound plays, submit returns true even when the index has no row; the
        // coroutine starts only for a valid index.
        if (BipedInputControl.isSubmit && (!mIsCreatingRoom))
        {
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", gameObject);

            if (index >= 0 && index < friendList.Count)
            {

                FriendListEntry entry = friendList[index];
                UnityEngine.Debug.Log("Select Friend : " + entry.name);
            
                mIsCreatingRoom = true;
                StartCoroutine(CreateRoomForFriendAndInvites(entry));

		    }
			return true;
		}


        if (BipedInputControl.isCancel && (!mIsCreatingRoom))
        {
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Cancel", gameObject);
        
            HidePanel();
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ENavChange, gameObject);

            return true;
        }
    
        // Any other input is reported as handled too, so every path through this method returns
        // true.
        return true;
	}
	#endregion

    void GetAllFriends() {

        UnityEngine.Debug.Log("#BZ# :: FriendListChildNode :: GetAllFriends()");

        // With rows present, a call within 30 s of the last fetch keeps the current rows: fetched
        // at 100 s, skipped at 120 s, fetched again at 131 s. An empty list always refetches.
        if (UnityEngine.Time.realtimeSinceStartup - lastTimeRequest < 30 && friendList.Count > 0) {
            return;
        }

        lastTimeRequest = UnityEngine.Time.realtimeSinceStartup;
        UpdateFriendsList(friendSystem.RequestFriends());
    }

    void OnGetPS5FriendsOnlineStatus() {

		foreach (var f in friendList)
		{
			f.UpdateState();
		} 
    }

    void UpdateFriendsList(List<FriendInfo> friends) {

        UnityEngine.Debug.Log("#BZ# :: FriendListChildNode ::   UpdateFriendsList()");
        // Old rows are destroyed before new ones are built, so each fetch fully replaces the list
        // rather than merging.
        friendList.ForEach(x => Destroy(x.gameObject));
        friendList.Clear();

        foreach (FriendInfo friend in friends) {
            FriendListEntry entry = Instantiate(entryPrefab, parentList);
            // Every row is set up as a PC user from the friend's name and id.
            entry.Setup(new PlatformUser() { UserNick = friend.friendName, UserId = friend.friendID.ToString(), Platform = Platform.PC });
            entry.gameObject.SetActive(true);
            friendList.Add(entry);
        }
    }

    /// <summary>
    /// Runs once per submit. When logged in and not yet in a room, it asks the lobby for a
    /// friend-only room and yields each frame until the Photon client reports Joined, then closes
    /// the panel. Without a login it only clears the flag, so submit works again.
    /// </summary>
    IEnumerator CreateRoomForFriendAndInvites(FriendListEntry friend) {

        UnityEngine.Debug.Log("FriendListChildNode :: CreateRoomForFriendAndInvites : " + PhotonClient.Instance.Client.State.ToString());

        if (LobbySystem.Instance.IsLoggedIn()) {
            XBoxFriends.SentSilentInvitation = true;
            if (PhotonClient.Instance.Client.State != ClientState.Joined) {
                UnityEngine.Debug.Log("#BZ# :: FriendListChildNode :: CreateRoomForFriendAndInvites :: Create Room");
                LobbySystem.Instance.CreateRoom(BipedLobbyType.FriendOnly, false);
                UnityEngine.Debug.Log("#BZ# :: FriendListChildNode :: CreateRoomForFriendAndInvites :: Wait until is on room");

                while (PhotonClient.Instance.Client.State != ClientState.Joined) {
                    yield return null;
                }

                UnityEngine.Debug.Log("#BZ# :: FriendListChildNode :: CreateRoomForFriendAndInvites :: Joined");
            }

            this.HidePanel();
        } else {
            mIsCreatingRoom = false;
        }
    }

    public void ResetScrollBar ()
	{
		m_ScrollBar.value = 1f;
	}








	//----------------------- PRIVATE METHODS ---------------------//
	void HidePanel() {
        UnityEngine.Debug.Log("Hide Friend List");
		GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_SocialPopup);
		mIsCreatingRoom = false;
        SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ENavChange, gameObject);
		// Stopping coroutines here ends a pending wait for the room join when the panel closes
		// early.
		StopAllCoroutines();
    }
}
