/*
 * Component holding authored beat data: a beat-marker text asset, a sound event name and a list of
 * beat entries, each with a clip index, position in clip, countdown, angles and target type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    // ..::: 비트 데이터 :::..
    public class RhythmBeatData : MonoBehaviour
    {
        // 사운드
        public TextAsset beatMarker;
        public string soundEventName = "";
        
        // 비트
        public List<RhythmBeatInfo> beats = new List<RhythmBeatInfo>();
    }

    [Serializable]
    public class RhythmBeatInfo
    {
        public int clipIndex;
        public float beatInClip;
        public float countdown = 2.0f;
        public bool use;
        public int startDegree;
        /// <summary>
        /// By default a beat goes from 0 to 360 degrees, which GenerateFeedback treats as a plain
        /// input rather than a spin.
        /// </summary>
        public int endDegree = 360;
        public RhythmBeatTargetType type;
    }
}
