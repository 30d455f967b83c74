// Stand-in for the GCloud voice SDK (gcloud_voice.IGCloudVoice): holds the microphone and
// speaker switches and the room joined; no audio is captured or sent. Calls answer 0 (success).
namespace gcloud_voice
{
    public class IGCloudVoice
    {
        public enum GCloudVoiceCompleteCode
        {
            GV_ON_JOINROOM_SUCC = 1,
            GV_ON_QUITROOM_SUCC = 6,
        }

        bool micOpen;
        bool speakerOpen;
        string room = string.Empty;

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

        public int JoinTeamRoom(string roomName, int msTimeout)
        {
            room = roomName ?? string.Empty;
            return 0;
        }

        public int QuitRoom(string roomName, int msTimeout)
        {
            room = string.Empty;
            return 0;
        }
    }
}
