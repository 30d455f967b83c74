// Stand-in for the GCloud voice SDK (gcloud_voice.GCloudVoice, IGCloudVoice): one engine per process
// that holds its app info, server, mode, the microphone and speaker switches and the team room joined;
// no audio is captured or sent and nothing leaves the machine. Calls answer 0 (success); a join or
// quit completes on the next Poll.
using System;
using System.Collections.Generic;

namespace gcloud_voice
{
    public static class GCloudVoice
    {
        static readonly IGCloudVoice engine = new IGCloudVoice();

        public static IGCloudVoice GetEngine()
        {
            return engine;
        }
    }

    public class IGCloudVoice
    {
        public enum GCloudVoiceMode
        {
            RealTime = 0,
        }

        public enum GCloudVoiceCompleteCode
        {
            GV_ON_JOINROOM_SUCC = 1,
            GV_ON_QUITROOM_SUCC = 6,
        }

        public delegate void JoinRoomCompleteHandler(GCloudVoiceCompleteCode code, string roomName, int memberID);
        public delegate void QuitRoomCompleteHandler(GCloudVoiceCompleteCode code, string roomName, int memberID);

        public event JoinRoomCompleteHandler OnJoinRoomComplete;
        public event QuitRoomCompleteHandler OnQuitRoomComplete;

        readonly Queue<Action> pending = new Queue<Action>();
        string appID, appKey, openID, serverUrl;
        GCloudVoiceMode mode;
        bool micOpen;
        bool speakerOpen;
        string room = string.Empty;

        internal IGCloudVoice()
        {
        }

        public int SetAppInfo(string appID, string appKey, string openID)
        {
            this.appID = appID;
            this.appKey = appKey;
            this.openID = openID;
            return 0;
        }

        public int Init()
        {
            return 0;
        }

        public int SetServerInfo(string URL)
        {
            serverUrl = URL;
            return 0;
        }

        public int SetMode(GCloudVoiceMode mode)
        {
            this.mode = mode;
            return 0;
        }

        /// <summary>Delivers the completions queued since the last poll.</summary>
        public int Poll()
        {
            for (int count = pending.Count; count > 0; count--)
            {
                pending.Dequeue()();
            }
            return 0;
        }

        public int OpenMic()
        {
            micOpen = true;
            return 0;
        }

        public int CloseMic()
        {
            micOpen = false;
            return 0;
        }

        public int OpenSpeaker()
        {
            speakerOpen = true;
            return 0;
        }

        public int CloseSpeaker()
        {
            speakerOpen = false;
            return 0;
        }

        /// <summary>This process is the room's only member here, so its member id is 0.</summary>
        public int JoinTeamRoom(string roomName, int msTimeout)
        {
            room = roomName ?? string.Empty;
            string joined = room;
            pending.Enqueue(() => OnJoinRoomComplete?.Invoke(GCloudVoiceCompleteCode.GV_ON_JOINROOM_SUCC, joined, 0));
            return 0;
        }

        public int QuitRoom(string roomName, int msTimeout)
        {
            room = string.Empty;
            pending.Enqueue(() => OnQuitRoomComplete?.Invoke(GCloudVoiceCompleteCode.GV_ON_QUITROOM_SUCC, roomName, 0));
            return 0;
        }
    }
}
