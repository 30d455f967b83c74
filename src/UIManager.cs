/*
 * Scene-wide UI switcher, stored in the static Instance on Awake. Every frame it reads
 * GameState.CurState and turns panels on or off for that state. The room list shows in idle and
 * lobby-connect states, the slots panel in room and loading states, and the in-game HUD during
 * play. A level load then hides all of them, and the back-quote key toggles the debug area in any
 * state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Biped;
using System.Collections;

public class UIManager : MonoBehaviour
{
    public static UIManager Instance;
    [SerializeField]
    private LobbySlotsPanel m_LobbySlotsPanel = null;

    [SerializeField]
    private GameObject m_LobbyConnectionPanel =null;

    [SerializeField]
    private GameObject mRoomList = null;


    public GameObject m_PauseMenu;


    public GameObject m_DebugArea;
    public GameObject m_InGameHUD;
    
    public GameObject m_Intro;

		#region fade

    public bool bShowFadeImg = true;
	// Use this for initialization
	void Awake()
	{
        Instance = this;
    }

	void Start()
	{
	}
	void Update()
	{
		EGameState state = GameState.CurState();
		switch (state)
		{
			case EGameState.Idle:
				{

					m_LobbyConnectionPanel.gameObject.SetActive(false);
					m_LobbySlotsPanel.gameObject.SetActive(false);
					mRoomList.gameObject.SetActive(true);
					m_PauseMenu.SetActive(false);
					m_InGameHUD.SetActive(false);
				}
				break;
			case EGameState.LobbyConnect:
				{
					m_LobbyConnectionPanel.gameObject.SetActive(false);
					m_LobbySlotsPanel.gameObject.SetActive(false);
					mRoomList.gameObject.SetActive(true);
					m_PauseMenu.SetActive(false);
					m_InGameHUD.SetActive(false);
				}
				break;

			case EGameState.LocalRoom:
			case EGameState.RoomSvr:
			case EGameState.RoomClient:
			case EGameState.GameLoading:
				{
					m_LobbyConnectionPanel.gameObject.SetActive(false);
					m_LobbySlotsPanel.gameObject.SetActive(true);
					mRoomList.gameObject.SetActive(false);
					m_PauseMenu.SetActive(false);
					m_InGameHUD.SetActive(false);
				}
				break;
			case EGameState.LocalGame:
			case EGameState.GameSvr:
			case EGameState.GameClient:
				{
					m_LobbyConnectionPanel.gameObject.SetActive(false);
					m_LobbySlotsPanel.gameObject.SetActive(false);
					mRoomList.gameObject.SetActive(false);
					bool show = m_PauseMenu.activeSelf;
					// During play the pause menu keeps its current visibility across frames and
					// flips only when the Escape key is released.
					if (Input.GetKeyUp(KeyCode.Escape))
					{
						show = !show;
						m_PauseMenu.SetActive(show);
					}
						m_InGameHUD.SetActive(true);
				}
				break;
			default:
				{
					m_LobbyConnectionPanel.gameObject.SetActive(false);
					m_LobbySlotsPanel.gameObject.SetActive(false);
					mRoomList.gameObject.SetActive(false);
					m_PauseMenu.SetActive(false);
					m_InGameHUD.SetActive(false);
				}
				break;
		}
		// This runs after the switch, so a loading level overrides whatever the state chose.
		if (MonoSingleton<Biped.Game>.GetInstance().IsLevelLoading())
		{
			m_LobbyConnectionPanel.gameObject.SetActive(false);
			m_LobbySlotsPanel.gameObject.SetActive(false);
			mRoomList.gameObject.SetActive(false);
			m_PauseMenu.SetActive(false);
			m_InGameHUD.SetActive(false);
		}
		// The debug area sits outside the state switch, so its visibility persists across state
		// changes.
		if (Input.GetKeyUp(KeyCode.BackQuote))
		{
			m_DebugArea.SetActive(!m_DebugArea.activeSelf);
		}
	}
    public void OnCancleBtn()
    {
        
    }

    IEnumerator DisableCancleBtn()
    {
        // Clears bShowFadeImg and hides the pause menu at once; the two-second wait follows with
        // no further step.
        bShowFadeImg = false;
        m_PauseMenu.SetActive(false);
        yield return new WaitForSeconds(2f);

    }
    public void OnExitBtn()
    {
    }


	#endregion
}
