// Stand-in for the Audiokinetic Wwise Unity integration (global namespace): AkSoundEngine and AKRESULT.
// Nothing plays. Posting an event returns a new playing id (0 for an empty name); switches and RTPC values
// are kept as they are set.
using System.Collections.Generic;
using UnityEngine;

public enum AKRESULT
{
    AK_NotImplemented = 0,
    AK_Success = 1,
    AK_Fail = 2,
    AK_InvalidParameter = 31
}

public static class AkSoundEngine
{
    private static uint lastPlayingId;

    public static readonly Dictionary<string, float> RTPCValues = new Dictionary<string, float>();
    public static readonly Dictionary<string, string> Switches = new Dictionary<string, string>();

    public static uint PostEvent(string eventName, GameObject gameObject)
    {
        if (string.IsNullOrEmpty(eventName))
        {
            return 0;
        }
        return ++lastPlayingId;
    }

    public static AKRESULT SetSwitch(string switchGroup, string switchState, GameObject gameObject)
    {
        Switches[switchGroup] = switchState;
        return AKRESULT.AK_Success;
    }

    public static AKRESULT SetRTPCValue(string rtpcName, float value)
    {
        RTPCValues[rtpcName] = value;
        return AKRESULT.AK_Success;
    }

    public static AKRESULT SetRTPCValue(string rtpcName, float value, GameObject gameObject)
    {
        return SetRTPCValue(rtpcName, value);
    }

    public static void StopPlayingID(uint playingId)
    {
    }

    public static void StopAll()
    {
    }

    public static void StopAll(GameObject gameObject)
    {
    }
}
