/*
 * Holds the state and tuning for one groove. The runtime position, target, scale, color and start
 * markers are kept out of serialization, while the timing windows, spin settings and scores can be
 * edited in the inspector.
 */
using System;
using UnityEngine;
namespace Biped
{
    public class RhythmGroove
    {
        [NonSerialized]
        public Vector3 positionRuntime = Vector3.zero;
        [NonSerialized]
        public Vector3 positionTarget = Vector3.zero;
        [NonSerialized]
        public float targetScale = 8f;
        [NonSerialized]
        public Color targetColor = Color.white;
        [NonSerialized]
        public bool startTag;
        [NonSerialized]
        public int startFrame;

        /// <summary>
        /// The frame windows are nested: great 5 lies inside good 10, which lies inside ok 16.
        /// </summary>
        public int frameOkTolerance = 16;
        public int frameGoodTolerance = 10;
        public int frameGreatTolerance = 5;
        public float framePostEvaluate = 120f;
        public float spinIncrementAngle = 2f;
        public float spinAccumulateAngle = 360f;
        /// <summary>
        /// Evaluates to 9.6.
        /// </summary>
        public float spinImpulse = 2.4f * 4f;

        public int scoreOk = 50;
        public int scoreGood = 100;
        public int scoreGreat = 300;

        [NonSerialized]
        public bool coinShowup;
    }
}
