/*
 * A clip span in seconds with its beat count, whose start and end are also converted to fixed-step
 * frames. For example, 3.0 s at a 0.02 s step is frame 150.
 */
using UnityEngine;

namespace Biped
{
    public class RhythmClip
    {
        // 클립
        public int beatCount;
        public float startTime;
        public float endTime;
        public int startFrame;
        public int endFrame;

        // 모드
        public RhythmMode rhythm;

        public RhythmClip(RhythmMode r, float sT, float eT, int bC)
        {
            rhythm = r;
            beatCount = bC;
            startTime = sT;
            endTime = eT;
            startFrame = Mathf.FloorToInt(startTime / TimeCounter.FixedDeltaTime);
            endFrame = Mathf.FloorToInt(endTime / TimeCounter.FixedDeltaTime);
        }
    }
}
