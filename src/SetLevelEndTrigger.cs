/*
 * Ends a level when its collectable item is taken. When coming back from a level editor test play,
 * it stops play mode, waits a second, stops controller vibration, switches the menu to the
 * workshop and loads the editor scene additively. Otherwise it marks the level complete, waits
 * four seconds and returns to the workshop browser. Both paths send a leave-game event, each with
 * its own reason.
 */
using Biped;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SetLevelEndTrigger : MonoBehaviour
{
    static Level levelInstance;

    [SerializeField] CollectItem collectItemScript;

    void Start()
    {
        // The static cache is shared by all instances. Unity's null check treats a destroyed Level
        // as null, so a new scene finds its own Level.
        if(levelInstance == null)
        {
            levelInstance = FindObjectOfType<Level>();
        }

        collectItemScript.OnTaken.AddListener(OnComplete);
    }

    private void OnComplete(int arg0)
    {
        StartCoroutine(HandleLevelEnd());
    }

    IEnumerator HandleLevelEnd()
    {
        if (MenuEventsHandler.m_isComingBackFromGame)
        {
            ManageScapeOnplayFromLevelEditor.Instance.isPlaying = false;

            yield return new WaitForSeconds(1);

            foreach (Rewired.Player player in Rewired.ReInput.players.AllPlayers)
            {
                player.StopVibration();
            }

            GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_Workshop);

            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELeaveGameOp, ELeaveReason.LevelFinish);
            GameMenuManager.GetInstance().HideAllMenu();

            yield return SceneManager.LoadSceneAsync("LevelEditorScene", LoadSceneMode.Additive);

            yield break;
        }

        levelInstance.SetLevelComplete(0.0f);

        yield return new WaitForSeconds(4);

        GameMenuManager.GetInstance().HideAllMenu();
        GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_WorkshopBrowser);

        SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELeaveGameOp, ELeaveReason.LEGame);
    }
}
