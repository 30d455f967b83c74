/*
 * Keeps a single persistent instance that, while isPlaying is set, turns the cancel input into a
 * confirm-to-exit popup. Confirming starts HandleEscape, which leaves play and loads the level
 * editor scene additively. Awake enforces the single instance, Update opens or closes the popup,
 * and the popup's yes button is the only path into HandleEscape.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using BZ.uMyGUI;
using Biped;

/// <summary>
/// 
/// this script is manages scape button on play from level editor
/// </summary>
public class ManageScapeOnplayFromLevelEditor : MonoBehaviour
{
    public static ManageScapeOnplayFromLevelEditor Instance { get; private set; }

    /// <summary>
    /// Update reacts to cancel only while this is true; HandleEscape clears it.
    /// </summary>
    public bool isPlaying = false;

    uMyGUI_PopupButtons _exitPopUp;

    void Awake()
    {
        // The first instance becomes the shared one and survives scene loads; any later copy is
        // destroyed at once, so only one popup handler runs.
        if(Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            DestroyImmediate(this.gameObject);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (isPlaying )
        {
            if (BipedInputControl.isCancel)
            {
                // A cancel press with no popup showing opens a new one; with a popup showing, the
                // else branch closes it, so repeated presses toggle the popup.
                if (_exitPopUp == null || !_exitPopUp.IsShown)
                {
                    var menuObj = GameObject.Find("GameMainUI");
                    _exitPopUp = ((uMyGUI_PopupText)uMyGUI_PopupManager.Instance.ShowPopup("text"))
                                                                                                            .SetLocalizedText("Exit", "Are you sure to exit?",
                                                                                                                              "Key_Exit", "Key_SureExit")
                                                                                                            .ShowLocalizedButton("no", "LevelEditor_Popup_No")
                                                                                                            .ShowLocalizedButton("yes", "LevelEditor_Popup_Yes", () => {
                                                                                                                StartCoroutine(HandleEscape());
                                                                                                            });
                    // The popup is parented under the object named GameMainUI, which is looked up
                    // by name on each open.
                    _exitPopUp.transform.parent = menuObj.transform;
                }
                else
                {
                    // Reached only when the popup exists and is shown.
                    if (_exitPopUp != null && _exitPopUp.IsShown)
                    {
                        _exitPopUp.Hide();
                    }
                }

            }
        }
    }

    IEnumerator HandleEscape()
    {
        // Cleared first so that cancel presses during the scene load no longer open the exit
        // popup.
        isPlaying = false;
        GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_Workshop);
        SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELeaveGameOp, ELeaveReason.LevelFinish);
        GameMenuManager.GetInstance().HideAllMenu();
        // The coroutine waits here until the additive load of LevelEditorScene finishes; it runs
        // on this persistent object, so it keeps going across the load.
        yield return SceneManager.LoadSceneAsync("LevelEditorScene", LoadSceneMode.Additive);
    }
}
