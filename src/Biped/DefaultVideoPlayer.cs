/*
 * Plays a video from a URL into a RenderTexture through one shared VideoPlayer, with optional
 * start and end sound effects, and reports the end to a PlayDelegate. Either play method stops the
 * current clip, sets up the player and calls Prepare; prepareCompleted then reaches OnPrepare,
 * which starts playback. The end is found in one of two ways: Update sees a prepared player that
 * has stopped while a callback is pending, or OnLoopReach runs out of loops. Both paths go through
 * DoStop, which clears state, finishes the audio and fires the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Playables;
using UnityEngine.Video;

namespace Biped
{

/// <summary>
/// Audio cue for videos: url is matched as a substring of the played URL, startEv plays when the
/// video starts and endEv when it stops.
/// </summary>
[Serializable]
public class VideoAduioConf
{
	public string startEv;
	public string endEv;
	public string url;

}
public static class VideoPlayerExtentions
{
    /// <summary>
    /// Turns frame-ready events on only until the first frame arrives. The handler restores the
    /// earlier sendFrameReadyEvents value and unsubscribes itself, so the callback fires once. The
    /// handler is declared null first so the lambda can refer to itself for removal.
    /// </summary>
    public static void ShowFirstFrame( this VideoPlayer player, Action onCompleteCallback )
    {
        VideoPlayer.FrameReadyEventHandler frameReadyHandler = null;
        bool oldSendFrameReadyEvents = player.sendFrameReadyEvents;
        frameReadyHandler = ( source, index ) =>
        {
            player.sendFrameReadyEvents = oldSendFrameReadyEvents;
            player.frameReady -= frameReadyHandler;
            onCompleteCallback.Invoke();
        };

        player.frameReady += frameReadyHandler; ;
        player.sendFrameReadyEvents = true;
        player.Prepare();
        player.StepForward();
    }

    /// <summary>
    /// Coroutine form of the same one-shot wait: it yields each frame until the handler sets the
    /// captured flag.
    /// </summary>
    public static IEnumerator ShowFirstFrame( this VideoPlayer player )
    {
        VideoPlayer.FrameReadyEventHandler frameReadyHandler = null;
        bool frameReady = false;
        bool oldSendFrameReadyEvents = player.sendFrameReadyEvents;
        frameReadyHandler = ( source, index ) =>
        {
            frameReady = true;
            player.frameReady -= frameReadyHandler;
            player.sendFrameReadyEvents = oldSendFrameReadyEvents;
        };

        player.frameReady += frameReadyHandler; ;
        player.sendFrameReadyEvents = true;
        player.Prepare();
        player.StepForward();

        while( false == frameReady )
            yield return null;
    }
}
public class DefaultVideoPlayer : MonoSingleton<DefaultVideoPlayer>
{
	/// <summary>
	/// Makes Init run only once, so the player handlers are not subscribed twice.
	/// </summary>
	private bool isInited = false;
	public int leftLoop = 0;
	/// <summary>
	/// End sound to play in DoStop; a non-empty value also means UI music was paused and must be
	/// resumed.
	/// </summary>
	private string audioEndUrl = "";

	public VideoPlayer player = null;

	/// <summary>
	/// Pending end callback; non-null means a clip is in progress, which IsPlaying and Update rely
	/// on.
	/// </summary>
	private PlayDelegate endEv_ = null;
	public List<VideoAduioConf> aduioCfg = null;


	public int playSeq = 1;
	void OnDropFrame(VideoPlayer player)
	{
		Logger.LogError("video player dropframe");
	}
	void OnErr(VideoPlayer from, string msg)
	{
		Logger.LogError("video player err:" + msg);
	}
	void OnReSync(VideoPlayer source, double seconds)
	{
		Logger.LogError("video player clock resync:" + seconds.ToString());
	}

	// Use this for initialization
	public void Awake ()
	{
		this.Init();
	}

    public override void Init()
    {
        if (isInited)
        {
            return;
        }
        if (player == null)
        {
            player = this.gameObject.AddComponent<VideoPlayer>();
        }
        player.prepareCompleted += this.OnPrepare;
        player.clockResyncOccurred += this.OnReSync;
        player.errorReceived += this.OnErr;

        isInited = true;
    }

	public int DoPlayURL(string url, RenderTexture target, PlayDelegate endEv)
	{
		// Every ".mp4" becomes ".webm", so "intro.mp4" plays as "intro.webm"; audio entries are
		// matched against the rewritten URL.
		url = url.Replace(".mp4", ".webm");
		Logger.LogInfo("do play " + url + " @time:"
					   + Time.realtimeSinceStartup.ToString());

		player.gameObject.SetActive(true);
		player.Stop();

		player.renderMode = VideoRenderMode.RenderTexture;
		player.source = VideoSource.Url;
		player.url = url;
		player.isLooping = false;

		player.audioOutputMode = VideoAudioOutputMode.None;
		// The first entry whose url occurs in the play URL wins; its start sound plays now and its
		// end sound is kept for DoStop.
		if(aduioCfg != null)
		{
			for(int i = 0 ; i < aduioCfg.Count; ++i)
			{
				if(url.Contains(aduioCfg[i].url))
				{
					SoundManager.Instance.PlaySoundEffect(aduioCfg[i].startEv,this.gameObject);
					audioEndUrl = aduioCfg[i].endEv;
					break;
				}
			}
		}
		if(!string.IsNullOrEmpty(audioEndUrl))
		{
			if(SoundManager.Instance)
			{
				SoundManager.Instance.PauseUIMusic();
			}
		}


		player.targetTexture = target;
		player.Prepare();
		endEv_ = endEv;

		// The counter starts at 1, so the first call returns 2. Each call makes a new token, so
		// Stop with an older token cannot end a newer clip.
		++ playSeq;
		return playSeq;
	}

	public int DoPlayURLLoop(string url, RenderTexture target, PlayDelegate endEv, int loopCnt = -1)
	{
		url = url.Replace(".mp4", ".webm");
		Logger.LogInfo("do play " + url + " loop cnt " + loopCnt.ToString()+ " @time:"
					   + Time.realtimeSinceStartup.ToString());

		player.gameObject.SetActive(true);
		player.Stop();
		if(aduioCfg != null)
		{
			for(int i = 0 ; i < aduioCfg.Count; ++i)
			{
				if(url.Contains(aduioCfg[i].url))
				{
					SoundManager.Instance.PlaySoundEffect(aduioCfg[i].startEv,this.gameObject);
					audioEndUrl = aduioCfg[i].endEv;
					break;
				}
			}
		}
		if(!string.IsNullOrEmpty(audioEndUrl))
		{
			SoundManager.Instance.PauseUIMusic();
		}





		player.renderMode = VideoRenderMode.RenderTexture;
		player.source = VideoSource.Url;
		player.url = url;
		player.targetTexture = target;
		player.isLooping = true;
		player.audioOutputMode = VideoAudioOutputMode.None;
		player.Prepare();

		// The count is of total plays. loopCnt 3 gives leftLoop 2; the first two loop points lower
		// it to 0, and the third stops playback. The default -1 gives -2, which counting down
		// never reaches, so the clip loops until stopped.
		leftLoop = loopCnt - 1;
		endEv_ = endEv;

		++ playSeq;
		return playSeq;
	}

	public bool IsPlaying()
	{
		return player.isPlaying && endEv_ != null;
	}

	void DoPlay()
	{
		player.Play();
	}

	public void Stop(int seq)
	{
		if(this.playSeq == seq)
		{
			this.DoStop();
		}
	}

	public void OnPrepare(VideoPlayer video_player)
	{
		Logger.LogInfo("preapre over try do play @time:"
					   + Time.realtimeSinceStartup.ToString());

		// Subscribes on every prepare of a looping video, replacing any earlier subscription; DoStop
		// removes it only while isLooping is still true.
		if(player.isLooping)
		{
			player.loopPointReached -= OnLoopReach;
			player.loopPointReached += OnLoopReach;
		}

		this.DoPlay();
	}



	void DoStop()
	{
		Logger.LogInfo("stop play " + player.url + " @time:"
					   + Time.realtimeSinceStartup.ToString());

		// The callback is taken and cleared first, so IsPlaying reads false during the callback
		// and a callback that starts another clip keeps its new endEv_.
		var ev = endEv_;
		endEv_ = null;
		leftLoop = 0;

		if(!string.IsNullOrEmpty(audioEndUrl))
		{
			SoundManager.Instance.PlaySoundEffect(audioEndUrl,this.gameObject);
			audioEndUrl = "";
			SoundManager.GetInstance().ResumeUIMusic();
		}
		if(player.isLooping)
			player.loopPointReached -= OnLoopReach;

		player.isLooping = false;

		player.targetTexture = null;

		player.gameObject.SetActive(false);

		if(ev != null)
			ev(this.gameObject, EndReason.Finish);
	}

	void OnLoopReach(VideoPlayer player)
	{
		Logger.LogInfo("auto play video loop reach " + player.url + " loopLeft:" + leftLoop.ToString()+ " @time:"
					   + Time.realtimeSinceStartup.ToString());
		if(!player.isLooping)
		{
			Logger.LogInfo("loop false");
			return;
		}

		if(leftLoop == 0)
		{
			this.DoStop();
			return;
		}

		--leftLoop;
	}

	// Update is called once per frame
	public void Update () {
		if(!player)
		{
			return;
		}

		if(!player.isPrepared)
		{
			return;
		}

		// Non-looping clips end here: prepared, no longer playing and still holding a callback.
		// The isPrepared check keeps a clip that is still preparing from being treated as
		// finished.
		if(!player.isPlaying && endEv_ != null)
		{
			this.DoStop();
		}
	}
}
}
