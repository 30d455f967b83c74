/*
 * Queues additive scene loads and scene unloads and drives them to completion one frame at a time.
 * LoadSceneAsync and UnloadSceneAsync start the Unity operation and put a SceneLoad record in
 * pendingList. Update moves pending records to the static procingList, broadcasts each one's
 * progress through the event manager, releases loads held at 0.9, and calls the callback with true
 * once the operation is done. The progress and state queries look through both lists, treating a
 * pending record as not started.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using Biped;
public delegate void OnLoadDelegate(string name, bool isDone);
public class SceneLoad
{
    public AsyncOperation asynOp;
    public string SceneName;
    public OnLoadDelegate loadCb_;
    public SceneOp op_;
}
public class LoadSceneManager : MonoSingleton<LoadSceneManager>
{
    public OnLoadDelegate loadCb;
    public List<SceneLoad> pendingList = new List<SceneLoad>();
    /// <summary>
    /// Static, so every instance shares the in-progress records.
    /// </summary>
    public static List<SceneLoad> procingList = new List<SceneLoad>();
    /// <summary>
    /// One event object is reused for every record, overwritten before each send.
    /// </summary>
    EventLoadProcess process = new EventLoadProcess();
    public bool isLoading
    {
        get { return procingList.Count > 0 || pendingList.Count > 0; }
    }
    private bool _fastLoad;

    public override void Init()
    {
        base.Init();
    }

	/// <summary>
	/// Returns 0 for an unload still pending, the operation's progress while processing, and 1 when
	/// no unload of that scene is queued; GetLoadProcess follows the same rule for loads.
	/// </summary>
	public float GetUnLoadProcess(string Name)
	{
		for (int i=0;i<pendingList.Count;++i)
    	{
			if (pendingList[i].op_ == SceneOp.UnLoad && pendingList[i].SceneName == Name)
				return 0;
		}
		foreach (var item in procingList)
		{
			if (item.op_ == SceneOp.UnLoad && item.SceneName == Name)
				return item.asynOp.progress;
		}

		return 1;
	}	
	public float GetLoadProcess(string Name)
	{
		for (int i=0;i<pendingList.Count;++i)
    	{
			if (pendingList[i].op_ == SceneOp.Load && pendingList[i].SceneName == Name)
				return 0;
		}
		foreach (var item in procingList)
		{
			if (item.op_ == SceneOp.Load && item.SceneName == Name)
				return item.asynOp.progress;
		}

		return 1;
	}

    /// <summary>
    /// Highest progress among records in processing, loads and unloads alike, or 0 when none is.
    /// </summary>
    public float LoadProcess
    {
        get
        {
            float p = 0;
            foreach (var item in procingList)
            {
                if (item.asynOp.progress > p)
                {
                    p = item.asynOp.progress;
                }
            }
            return p;
        }
    }

    public bool IsRealLoading()
    {
        for (int i = 0; i < pendingList.Count; i++)
        {
            if (pendingList[i].op_ == SceneOp.Load)
            {
                return true;
            }
        }
        foreach (var item in procingList)
        {
            if (item.op_ == SceneOp.Load)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsRealUnLoading()
    {
        for (int i = 0; i < pendingList.Count; i++)
        {
            if (pendingList[i].op_ == SceneOp.UnLoad)
            {
                return true;
            }
        }
        foreach (var item in procingList)
        {
            if (item.op_ == SceneOp.UnLoad)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Matches the file name plus .unity case-insensitively against each build-settings scene path,
    /// ignoring folders, so Level1 matches a path ending in level1.unity.
    /// </summary>
    public bool CheckSceneExist(string strScene)
    {
        strScene += ".unity";
        for (int i = 0; i < SceneManager.sceneCountInBuildSettings; i++)
        {
            string[] path = SceneUtility.GetScenePathByBuildIndex(i).Split('/');
            int length = path.Length;
            if (length > 0)
            {
                if (path[length - 1].ToLower().Equals(strScene.ToLower()))
                {
                    return true;
                }
            }
        }
        return false;
    }
    public void LoadSceneAsync(string strScene, OnLoadDelegate completeFun)
    {
        if (!CheckSceneExist(strScene))
        {
            // A scene missing from build settings is reported through the callback with false
            // right away and never queued.
            Logger.LogError("not exit scene " + strScene);
            if (completeFun != null)
            {
                completeFun(strScene, false);
            }
            return;
        }
        SceneLoad item = new SceneLoad();
        item.SceneName = strScene;
        item.asynOp = SceneManager.LoadSceneAsync(strScene,LoadSceneMode.Additive);
        // Holding activation makes Unity stop the load at 0.9 progress until Update releases it.
        item.asynOp.allowSceneActivation = false;
        item.loadCb_ = completeFun;
        item.op_ = SceneOp.Load;
        pendingList.Add(item);
        _fastLoad = true;
    }
    public void UnloadSceneAsync(string strScene, OnLoadDelegate completeFun)
    {
        SceneLoad item = new SceneLoad();
        item.SceneName = strScene;
        item.asynOp = SceneManager.UnloadSceneAsync(strScene);
        // UnloadSceneAsync returns null when it cannot start, for example for a scene that is not
        // loaded; the callback then gets false.
        if (item.asynOp == null)
        {
            if (completeFun != null)
            {
                completeFun(strScene, false);
            }
            return;
        }
        item.loadCb_ = completeFun;
        item.op_ = SceneOp.UnLoad;
        pendingList.Add(item);
    }
    List<SceneLoad> removeList = new List<SceneLoad>();
    public  void Update()
    {
        //LoadScene
        removeList.Clear();
        // Records added since the last frame join procingList first, so they are processed in this
        // same Update.
        foreach (var item in pendingList)
        {
            procingList.Add(item);
        }
        pendingList.Clear();
        foreach (var item in procingList)
        {
            process.SceneName = item.SceneName;
            process.isDone = item.asynOp.isDone;
            process.process = item.asynOp.progress;
            process.op_ = item.op_;


            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELevelLoadProcess, process);
            // A load waiting at the 0.9 gate: every GameObject already in a scene of that name is
            // sent Start then Awake messages, with no receiver required, before activation is
            // allowed. Unload records are not set to hold activation and skip this.
            if (!item.asynOp.isDone && item.asynOp.progress >= 0.9f && !item.asynOp.allowSceneActivation )
            {
                GameObject[] objs = UnityEngine.Object.FindObjectsOfType<GameObject>();
                foreach (var obj in objs)
                {
                    if (obj.scene.name == item.SceneName)
                    {
                        obj.SendMessage("Start", SendMessageOptions.DontRequireReceiver);
                        obj.SendMessage("Awake", SendMessageOptions.DontRequireReceiver);
                    }
                }
                item.asynOp.allowSceneActivation = true;
            }
            // Finished records get their callback with true and are removed after the loop, since
            // procingList cannot change during the foreach.
            if (item.asynOp.isDone)
            {
                removeList.Add(item);
                if (item.loadCb_ != null)
                {
                    item.loadCb_(item.SceneName, true);
                }
            }
            
        }

        foreach (var item in removeList)
        {
            procingList.Remove(item);
        }
		// _fastLoad, set by LoadSceneAsync, is cleared once nothing is processing.
		if (_fastLoad && procingList.Count == 0)
		{
            _fastLoad = false;
		}
    }


}
