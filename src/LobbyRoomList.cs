/*
 * Lobby screen controls. Its buttons raise create, join and invite requests through EventManager
 * and LobbySystem. DesplayList rebuilds one LobbyRoomSingleButton row per entry of the static
 * roomList inside the container.
 */
using UnityEngine;
using System.Collections.Generic;
using Biped;
using UnityEngine.UI;

[LobbyMessageSink]
public class LobbyRoomList : MonoBehaviour
{
	public LobbyRoomSingleButton item_prefab;
	public GameObject container;
	private LobbyRoomSingleButton[] m_items;
	private static List<dorbero.RoomInfo> roomList = new List<dorbero.RoomInfo>();
	public InputField m_RoomNo;

	public void CreateNet()
	{
		EventManager.GetInstance().SendEvent(EEvent.ECreateNetGameOp);
	}
	public void CreateLocal()
	{
		EventManager.GetInstance().SendEvent(EEvent.ECreateLocalOp);
	}
	public void JoinNet()
	{
		// The search runs only when a room number has been typed, and the text is passed on
		// unchanged.
		if (!string.IsNullOrEmpty(m_RoomNo.text))
			LobbySystem.Instance.SearchRoom(m_RoomNo.text, false);


	}
	public void InviteFriend()
	{
		LobbySystem.Instance.InviteFriend(0);
	}
	public void DesplayList()
	{
		int count = roomList.Count;
		RectTransform rt = container.GetComponent<RectTransform>();
		// The container is sized to fit every row: 5 rooms with a prefab 60 units tall give a
		// height of 300, and the width is unchanged.
		rt.sizeDelta = new Vector2(rt.sizeDelta.x, count * item_prefab.GetComponent<RectTransform>().sizeDelta.y);
		if (m_items != null)
		{
			// Rows from a previous call are destroyed first, so repeated calls do not stack
			// duplicate rows.
			foreach (LobbyRoomSingleButton item in m_items)
			{
				GameObject.Destroy(item.gameObject);
			}
		}
		m_items = new LobbyRoomSingleButton[count];
		for (int i = 0; i < count; i++)
		{
			m_items[i] = GameObject.Instantiate(item_prefab);
			m_items[i].gameObject.SetActive(true);

			m_items[i].name = roomList[i].szName;
			m_items[i].transform.parent = container.transform;
			m_items[i].ID.text = roomList[i].ullRoomID.ToString();
			m_items[i].Name.text = roomList[i].szName;
			m_items[i].host = roomList[i].szHost;
			m_items[i].roomID = roomList[i].ullRoomID;
			m_items[i].button.onClick.AddListener(() =>
			{
			});
		}
		container.SetActive(true);
	}
}
