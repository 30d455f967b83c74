/*
 * Shows one player slot of the room, chosen by slotIndex, by polling GameRoomInfo.Instance every
 * frame. An occupied slot shows the player's name and info, and it shows the ready button until
 * that player is ready. The left and right buttons appear only when the slot belongs to the local
 * user. An empty slot hides all of these, and the action handlers do anything only for the local
 * slot.
 */
using UnityEngine;
using UnityEngine.UI;
using Biped;

public class LobbySlotInfoPanel : MonoBehaviour
{
	public int slotIndex = 0;
	public int creatureType;//创建的角色类型
	public bool ready = false;
	public Text info;
	public Button leftButton;
	public Button rightButton;
	public Text playerName;
	public Dropdown teamSelect;
	public Image background;
	public Button readyButton;
	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		GameRoomInfo roomInfo = GameRoomInfo.Instance;
		if (slotIndex < roomInfo.creatureInfos.Count)
		{
			playerName.text = roomInfo.creatureInfos[slotIndex].playerName;
			ready = roomInfo.creatureInfos[slotIndex].ready;
			info.gameObject.SetActive(true);
			if (isLocalSlot)
			{
				leftButton.gameObject.SetActive(true);
				rightButton.gameObject.SetActive(true);
			}
			else
			{
				leftButton.gameObject.SetActive(false);
				rightButton.gameObject.SetActive(false);
			}
			readyButton.gameObject.SetActive(!ready);
		}
		else
		{
			playerName.text = "";
			info.gameObject.SetActive(false);
			leftButton.gameObject.SetActive(false);
			rightButton.gameObject.SetActive(false);
			readyButton.gameObject.SetActive(false);
		}

    }
	public bool isLocalSlot
	{
		get
		{
			GameRoomInfo roomInfo = GameRoomInfo.Instance;
			// The bounds check runs first, so creatureInfos is never indexed past its end for an
			// empty slot.
			if (!isValidSlot)
			{
				return false;
			}
			// A slot is local when its userID equals the ID that LobbySystem reports for this
			// client.
			return LobbySystem.Instance.LocalUID() == roomInfo.creatureInfos[slotIndex].userID;
		}
	}
	public bool isValidSlot
	{
		get
		{
			GameRoomInfo roomInfo = GameRoomInfo.Instance;
			return slotIndex < roomInfo.creatureInfos.Count;
		}
	}
	void UpdateTypeInfo(int moveIndex)
	{
		GameRoomInfo roomInfo = GameRoomInfo.Instance;
	}
	public void OnReady(bool value)
	{
		if (isLocalSlot)
		{
			EventManager.Instance.SendEvent(EEvent.ELobbyReadyOp);
		}
	}
	public void OnLeft()
	{
		if (isLocalSlot)
		{
		}
	}
	public void OnRight()
	{
		if (isLocalSlot)
		{
		}
	}
	public void OnEndEditName()
	{
		if (isLocalSlot)
		{
			GameRoomInfo roomInfo = GameRoomInfo.Instance;
		}
	}
	public void OnTeamChange()
	{
		if (isLocalSlot)
		{
		}
	}

}
