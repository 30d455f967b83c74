/*
 * Wraps the GCloud Voice engine for real-time team voice chat: Init configures the engine and
 * subscribes the join and quit callbacks, Update polls it each frame, OnJoinRoom requests a team
 * room, and the game's leave-room event triggers OnLeaveVoiceChannel to quit it. The room state
 * reaches InRoomState only when JoinRoomCb reports success, which also opens the speaker and mic.
 * A successful quit callback closes both.
 */
using Biped;
using gcloud_voice;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pairs an EEvent with an arbitrary payload object, both set once through the constructor.
/// </summary>
public struct VoiceEvent
{
    EEvent ev;
    System.Object data;

    public VoiceEvent(EEvent ev_, System.Object data_)
    {
        ev = ev_;
        data = data_;
    }
}

/// <summary>
/// Init sets up sVoiceEngine for the local user and leaves the voice room when the game room is
/// left; the mic, speaker and room methods dereference it directly.
/// </summary>
public class VoiceSystem : MonoSingleton<VoiceSystem>
{
    public IGCloudVoice sVoiceEngine = null;
    private bool IsInited = false;

    private static string AppID = "YOUR_APP_ID";
    private static string AppKey = "YOUR_APP_KEY";
    private static string URL = "udp://cn.voice.gcloudcs.com:10001";
    private static int timeOutms = 6000;
    private bool IsGamePaused = true;

    private VoiceRoomState roomState;
    private Queue<VoiceEvent> evList = new Queue<VoiceEvent>();
    private bool isMicOpen = false;
    private bool isSpeakerOpen = false;
    private string curRoomName = "";
    /// <summary>
    /// The engine is identified by the local lobby UID as its user string, so LobbySystem must
    /// already know the local user before Init runs.
    /// </summary>
    public override void Init()
    {
        sVoiceEngine = GCloudVoice.GetEngine();
        sVoiceEngine.SetAppInfo(AppID, AppKey, SimpleSingleton<LobbySystem>.Instance.LocalUID().ToString());
        sVoiceEngine.Init();
        sVoiceEngine.SetServerInfo(URL);
        sVoiceEngine.SetMode(IGCloudVoice.GCloudVoiceMode.RealTime);
        sVoiceEngine.OnJoinRoomComplete += JoinRoomCb;
        sVoiceEngine.OnQuitRoomComplete += QuitRoomCb;
        // Hooks the game's leave-room event, so leaving the game room also quits the voice room.
        SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELeaveRoomOp, OnLeaveVoiceChannel);
        IsInited = true;
    }

    void Update()
    {
        // Polling waits for IsInited, so nothing is polled before Init completes.
        if (IsInited)
        {
            sVoiceEngine.Poll();
        }
    }
    public void OpenMic()
    {
       int ret= sVoiceEngine.OpenMic();
        // A return of 0 means success; any other code is logged and leaves isMicOpen unchanged,
        // and the speaker and close methods follow the same pattern.
        if (ret == 0)
        {
            Logger.LogInfo("open mic succ!");
            isMicOpen = true;
        }
        else
        {
            Logger.LogInfo("open mic fail err:"+ret.ToString());
        }
    }
    public void OpenSpeaker()
    {
       int ret= sVoiceEngine.OpenSpeaker();
        if (ret == 0)
        {
            Logger.LogInfo("open speaker succ!");
            isSpeakerOpen = true;
        }
        else
        {
            Logger.LogInfo("open speaker fail err:" + ret.ToString());
        }
    }
    public void CloseSpeaker()
    {
       int ret= sVoiceEngine.CloseSpeaker();
       if (ret == 0)
       {
           Logger.LogInfo("close speaker succ!");
           isSpeakerOpen = false;
       }
       else
       {
           Logger.LogInfo("close speaker fail err:" + ret.ToString());
       }
    }

    public void CloseMic()
    {
       int ret= sVoiceEngine.CloseMic();
       if (ret == 0)
       {
           isMicOpen = false;
           Logger.LogInfo("close mic succ!");
       }
       else
       {
           Logger.LogInfo("close mic fail err:" + ret.ToString());
       }
    }

    void JoinRoomCb(IGCloudVoice.GCloudVoiceCompleteCode code, string roomName, int memberID)
    {
        if (code != IGCloudVoice.GCloudVoiceCompleteCode.GV_ON_JOINROOM_SUCC)
        {
            Logger.LogInfo("Join room fail.\t Room name is " + roomName + ".\tCode is " + code.ToString());
        }
        else
        {
            Logger.LogInfo("Join room success.\t Room name is " + roomName);
            roomState = VoiceRoomState.InRoomState;
            // The speaker is opened before the mic once the room is joined; each call logs and
            // records its own result independently.
            OpenSpeaker();
            OpenMic();
        }
    }

    void QuitRoomCb(IGCloudVoice.GCloudVoiceCompleteCode code, string roomName, int memberID)
    {
        if (code == IGCloudVoice.GCloudVoiceCompleteCode.GV_ON_QUITROOM_SUCC)
        {
            Logger.LogInfo("Quit room success.\t Room name is  " + roomName);
            roomState = VoiceRoomState.NoneState;
            // On a successful quit the state returns to NoneState and the mic and speaker are
            // closed; a failed quit only logs.
            CloseMic();
            CloseSpeaker();
        }
        else
        {
            Logger.LogInfo("Quit room fail.\t Room name is " + roomName + ".\tCode is " + code.ToString());
        }
    }

    public void OnJoinRoom(System.Object room)
    {
        // A non-string argument yields null, which is still passed to JoinTeamRoom.
        string roomStr = room as string;

        Logger.LogInfo("try join team voice room .\t Room name is " + roomStr);
        int ret= sVoiceEngine.JoinTeamRoom(room as string, timeOutms);
        // A zero return only means the request was accepted; the room counts as joined once
        // JoinRoomCb reports success.
        if (ret == 0)
        {
            roomState = VoiceRoomState.JoinRoomState;
            curRoomName = roomStr;
        }
        
    }

    public void OnLeaveVoiceChannel(System.Object ev)
    {
        if (IsInited)
        {
            // curRoomName is set only when a join request is accepted and cleared when a quit
            // request is accepted, so repeated leave events send at most one quit.
            if (!string.IsNullOrEmpty(curRoomName))
            {
                int ret = sVoiceEngine.QuitRoom(curRoomName, timeOutms);
                if (ret == 0)
                {
                    roomState = VoiceRoomState.QuitRoomState;
                    curRoomName = "";
                }
            }
        }
    }
}
