/*
 * Debug panel that steps the player through checkpoints and unlocks levels, and can log memory and
 * draw-call figures from profiler recorders. Awake keeps one instance alive across scene loads and
 * destroys duplicates. The checkpoint buttons adjust a counter, show it, and send it as a move
 * command to the game command system.
 */
using System;
using Rewired;
using Biped;
using Biped.GameCmd;
using Biped.Multiplayer.Photon;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Unity.Profiling;

public class CheatPanel : MonoBehaviour
{
	public static CheatPanel Instance;

	[SerializeField]
	private GameObject m_Panel;

	[SerializeField]
	private TMP_Text m_CheckpointNum;

	[SerializeField]
	private Button m_ButtonUnlockAll;

	[SerializeField]
	private Button m_ButtonCheckpointNext;

	[SerializeField]
	private Button m_ButtonCheckpointPrev;

	private int m_CurrentCheckpoint;

	private Player player;

    ProfilerRecorder _totalMemory;
    ProfilerRecorder _systemMemoryRecorder;
    ProfilerRecorder _totalUsedRecorder;
    ProfilerRecorder _textureMemory;
    ProfilerRecorder _meshMemory;
    ProfilerRecorder _gcMemoryRecorder;
    ProfilerRecorder _drawCallsCountRecorder;
    ProfilerRecorder _vertsRecorder;
    /// <summary>
    /// Bytes per megabyte; integer division truncates, so 1572864 bytes prints as 1.
    /// </summary>
    const long MB_SCALE = 1048576;

	private void Awake()
	{
		if (Instance != null)
		{
			Destroy(gameObject);
		}
		else
		{
			Instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	private void Start()
	{
		 Destroy(gameObject);

		m_ButtonUnlockAll.onClick.AddListener(UnlockAll);
		m_ButtonCheckpointNext.onClick.AddListener(NextCheckpoint);
		m_ButtonCheckpointPrev.onClick.AddListener(PrevCheckpoint);
	}

	private void OnCheckpoint(int num)
	{
		Logger.LogInfo($"<color=cyan>Checkpoint: {num}</color>");
		m_CurrentCheckpoint = num;
		m_CheckpointNum.text = num.ToString();
	}

	private void OnSceneLoaded(UnityEngine.SceneManagement.Scene arg0, UnityEngine.SceneManagement.LoadSceneMode arg1)
	{
		m_CurrentCheckpoint = 1;
		m_CheckpointNum.text = "1";
	}

    private void ShowInfoResources()
    {
		Debug.Log($"SystemMemory: {_systemMemoryRecorder.LastValue / MB_SCALE} MB ,totalReservedMemory: {_totalMemory.LastValue / MB_SCALE} , GC:{_gcMemoryRecorder.LastValue / MB_SCALE}");

		Debug.Log($"DrawCalls:{_drawCallsCountRecorder.LastValue} textureMem: {_textureMemory.LastValue / MB_SCALE} meshMem:{_meshMemory.LastValue / MB_SCALE}");
    }

	private void UnlockAll()
	{
		// Unlocks indices 0 through 30, 31 calls in all.
		for (var i = 0; i < 31; i++)
		{
			LevelUnlockMgr.Instance.UnLockLevel(i, false);
		}
	}

	private void NextCheckpoint()
	{
		m_CurrentCheckpoint++;
		SetCheckpoint();
	}

	private void PrevCheckpoint()
	{
		m_CurrentCheckpoint--;
		// Clamps the counter at 1; NextCheckpoint has no upper bound.
		if (m_CurrentCheckpoint < 1)
		{
			m_CurrentCheckpoint = 1;
		}
		SetCheckpoint();
	}

	private void SetCheckpoint()
	{
		m_CheckpointNum.text = m_CurrentCheckpoint.ToString();
		// Checkpoint 3 becomes the command "mv 3".
		GameCommandSystem.Instance.ExecuteGameCommand("mv " + m_CurrentCheckpoint, true);
	}
}
