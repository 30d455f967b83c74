/*
 * One room row in the lobby list; Join raises EJoinNetGameOp with this row's roomID.
 */
using UnityEngine;
using Biped;
using UnityEngine.UI;

[LobbyMessageSink]
public class LobbyRoomSingleButton : MonoBehaviour
{
	public Text ID;
	public Text Name;
	public Text MumberCount;
	public Button button;
	public ulong roomID;
	public int gameStaus;
	public string host;
	public void Join()
	{
		EventManager.Instance.SendEvent(EEvent.EJoinNetGameOp, roomID);
	}
}
