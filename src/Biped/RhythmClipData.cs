/*
 * Component listing authored clip spans as start and end times, with a default of 4 beats per
 * span.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    // ..::: 사운드 데이터 :::..
    public class RhythmClipData : MonoBehaviour
    {
        // 플레이 시간
        public List<RhythmClipInfo> clip = new List<RhythmClipInfo>();        
    }

    [Serializable]
    public class RhythmClipInfo
    {
        public float start;
        public float end;
        public int beats = 4;
    }
}
