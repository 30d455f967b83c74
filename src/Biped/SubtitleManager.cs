using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Biped
{
    /// <summary>
    /// Shows the subtitles of a cutscene clip while its video plays: Play starts the clock, Tick
    /// (every frame) shows the line whose span holds the time, Close clears the text.
    /// </summary>
    public class SubtitleManager : SimpleSingleton<SubtitleManager>
    {
        List<SubtitleData> lines = new List<SubtitleData>();
        TextMeshProUGUI text;
        float startTime;

        public void Play(int clip, TextMeshProUGUI subtitle)
        {
            lines = SubtitleDataUtils.GetSubtitleDataByClip(clip);
            text = subtitle;
            startTime = Time.realtimeSinceStartup;
            Tick();
        }

        public void Tick()
        {
            if (text == null)
            {
                return;
            }
            float t = Time.realtimeSinceStartup - startTime;
            string shown = "";
            for (int i = 0; i < lines.Count; i++)
            {
                if (t >= lines[i].startSec && t < lines[i].endSec)
                {
                    shown = SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString(lines[i].txt);
                    break;
                }
            }
            text.text = shown;
        }

        public void Close()
        {
            if (text != null)
            {
                text.text = "";
            }
            text = null;
            lines.Clear();
        }
    }
}
