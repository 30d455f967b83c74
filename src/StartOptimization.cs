/*
 * Only on low quality settings does Awake register the static instance and pause the game.
 * ExitState resumes the game once levelPrepare and openSectionPrepare are both set and a menu
 * state is known, or whenever a save has loaded. Resuming exits that state, recovers the game,
 * restarts the PlayableDirector and sets sectionOptimizationRunDone. Each call also fires every
 * AkBank handler on akBanks. ImageEffectBloomEnable toggles bloom on the post-processing profile.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.PostProcessing;

using Biped;
using Biped.GameCmd;

public class StartOptimization : MonoBehaviour
{
    private Biped.GameMenuState preState;

    public static StartOptimization instance;

    public bool sectionOptimizationRunDone = false;

    public GameObject akBanks; 

    public PlayableDirector playable;

    public PostProcessingBehaviour postProcess;

    [ReadOnly]
    public bool levelPrepare = false;

    [ReadOnly]
    public bool openSectionPrepare = false;

    void Awake()
    {
        // On other quality settings, instance stays null and the game is not paused.
        if (!Optimizer.IsLowQuality())
            return;

        instance = this;

        //暂停所有逻辑
        GameUIDataUtil.GetInstance().PauseGame();
    }

    private void OnDestroy()
    {
        instance = null;
    }

    public void ExitState(Biped.GameMenuState state = null)
    {
        if (state != null)
        {
            // The state is remembered, so a later call without one can finish once both prepare
            // flags are set.
            preState = state;
        }
        
        bool isLoadSave = false;

        if (SaveLoadSystem.isloaded)
        {
            isLoadSave = true;
        }

        if (levelPrepare && openSectionPrepare && preState != null)
        {
            preState.ExitState();

            //恢复
            GameUIDataUtil.GetInstance().RecoverGame();
            // Stop then Play restarts the timeline from its beginning.
            playable.Stop();
            playable.Play();
            sectionOptimizationRunDone = true;
        }

        if (isLoadSave)
        {
            //恢复
            GameUIDataUtil.GetInstance().RecoverGame();
            playable.Stop();
            playable.Play();
            sectionOptimizationRunDone = true;
        }

        // The banks are handled on every call, whether or not the game was resumed.
        var handlers = akBanks.GetComponents<AkBank>();
        foreach (var bank in handlers)
        {
            bank.HandleEvent(akBanks);
        }
    }

    /// <summary>
    /// 设置Bloom是否开启
    /// </summary>
    /// <param name="ena">是否开启</param>
    public void ImageEffectBloomEnable(bool ena)
    {
        postProcess.profile.bloom.enabled = ena;
    }
}
