/*
 * Room panel that shows the selected level name and the room sequence every frame and lets the
 * level be stepped left or right within the level table. It sends leave, start and level-change
 * events, and only the room owner sees the enter button.
 */
using UnityEngine;
using Biped;
using UnityEngine.UI;

public class LobbySlotsPanel : MonoBehaviour
{

	[SerializeField]
	private Text m_SlotStatusText = null;

	[SerializeField]
	private Image[] m_PlayerSlotImages = null;

	[SerializeField]
	private Button m_DisconnectButton = null;

	public Text sceneName;
	public ulong RoomID;
	public Text RoomSeq;
	public uint sceneID;
	public Button Left;
	public Button Right;
	public Button Enter;
	// Use this for initialization
	void Awake()
	{
	}

	public void OnLeavelRoom()
	{
		EventManager.Instance.SendEvent(EEvent.ELeaveRoomOp);
	}
	public void OnEnterLevel()
	{
		EventManager.Instance.SendEvent(EEvent.EStartGameOp, GameRoomInfo.Instance.curLevelSelected);
	}
	public void Update()
	{
		sceneName.text = Biped.Game.Instance.GetLevelName(GameRoomInfo.Instance.curLevelSelected);
		// The arrows appear only in a local room or room server state; the checks below can still
		// hide one of them at either end of the range.
		if (GameState.CurState() == EGameState.LocalRoom || GameState.CurState() == EGameState.RoomSvr)
		{
			Left.gameObject.SetActive(true);
			Right.gameObject.SetActive(true);
		}
		else
		{
			Left.gameObject.SetActive(false);
			Right.gameObject.SetActive(false);
		}

		if (GameRoomInfo.Instance.curLevelSelected == 0)
			Left.gameObject.SetActive(false);

        LevelDataTableReader reader = ExcelDataManager.GetInstance().GetLevelDataTableReader();
		if ((long)GameRoomInfo.Instance.curLevelSelected >= reader.GetSheetDataLength())
		{
			Right.gameObject.SetActive(false);
		}
		Enter.gameObject.SetActive(GameState.IsRoomOwner);
		RoomSeq.text = GameState.RoomSeq;
	}
	public void OnLeftButton()
	{
		// The selection never steps below 0, and each step sends EChangeLevelOp with the new
		// index.
		if (GameRoomInfo.Instance.curLevelSelected > 0)
		{
			GameRoomInfo.Instance.curLevelSelected--;
			EventManager.Instance.SendEvent(EEvent.EChangeLevelOp, GameRoomInfo.Instance.curLevelSelected);
		}
	}
	public void OnRightButton()
	{
        LevelDataTableReader reader = ExcelDataManager.GetInstance().GetLevelDataTableReader();
		// The selection increments only while it is below the last row, so with 3 levels it stops
		// at 2; each step sends EChangeLevelOp with the new index.
		if ((long)GameRoomInfo.Instance.curLevelSelected < reader.GetSheetDataLength() - 1)
		{
			GameRoomInfo.Instance.curLevelSelected++;
			EventManager.Instance.SendEvent(EEvent.EChangeLevelOp, GameRoomInfo.Instance.curLevelSelected);
		}
	}

}
