/*
 * Holds inspector-tunable settings for the rhythm presentation: ring radii and scales, evaluation
 * textures, colors, animation curves and frame counts, vibration frame counts and intensities, and
 * sound clip names and volumes. Beat objects read these values through their rhythmEffect
 * reference, as RhythmHoldingBeat does for its hold ring and sector circle. Only rhythm and
 * decalHeight are kept out of Unity serialization, so code sets them instead of the scene saving
 * them.
 */
using PelbeRa.Decals;
using System;
using UnityEngine;
namespace Biped
{
    public class RhythmEffect : MonoBehaviour
    {
        /// <summary>
        /// Unity does not serialize this field, so it stays null until some code assigns it at
        /// runtime.
        /// </summary>
        [NonSerialized]
        public RhythmMode rhythm;
        public float height;
        public float scaleLerp = 0.1f;
        public float positionLerp = 0.5f;
        public float colorLerp = 0.08f;
        public float centerCircleAlpha = 0.8f;
        public float centerSpinAlpha;
        /// <summary>
        /// Every preset color uses alpha 0.5, so the tints are half transparent unless the
        /// inspector changes them.
        /// </summary>
        public Color centerColor = new Color(0.25f,0.25f,0.25f,0.5f);
        public Color beatNormalColor = new Color(0.25f, 0.25f, 0.25f, 0.5f);
        public Color beatSpinPoorColor = new Color(0.3359375f, 0.17578125f, 0f, 0.5f);
        public Color beatSpinOkColor = new Color(0.54296875f, 0.328125f, 0.01171875f, 0.5f);
        public Color beatSpinGoodColor = new Color(0.77734375f, 0.4921875f, 0.0703125f, 0.5f);
        public Color beatSpinGreatColor = new Color(0.9296875f, 0.6171875f, 0.15234375f, 0.5f);

        public float beatNormalRingStartRadius = 24f;
        public float beatSpinRingStartScale = 32f;
        public float beatNormalRingEndRadius = 8f;
        public float beatSpinRingEndScale = 16f;
        /// <summary>
        /// RhythmHoldingBeat.RenderRing blends each start/end pair linearly. Start values apply
        /// when the countdown begins and end values apply at the input frame, so with these
        /// defaults the hold ring slides from 24 to 16 units out while its scale shrinks from 4 to
        /// 3.
        /// </summary>
        public float beatHoldRingStartRadius = 24;
        public float beatHoldRingEndRadius = 16;
        public float beatHoldRingStartScale = 4f;
        public float beatHoldRingEndScale = 3f;
        public AnimationCurve beatRingAlphaCurve = new AnimationCurve();
        public float beatRingAlphaFade = 0.1f;

        public Texture2D evaluationCrossTex;
        public Texture2D evaluationSingleDownArrowTex;
        public Texture2D evaluationDoubleDownArrowTex;
        public Texture2D evaluationSingleUpArrowTex;
        public Texture2D evaluationDoubleUpArrowTex;
        public Texture2D evaluation300Tex;
        public Texture2D evaluation100Tex;
        public Texture2D evaluation50Tex;
        public Texture2D evaluation20Tex;
        public Texture2D evaluationGreatCircleTex;
        public Texture2D evaluationGoodCircleTex;
        public Texture2D evaluationOkCircleTex;
        public Texture2D evaluationNullTex;
        public Texture2D evaluationSectorTex;

        public int evaluationCrossShakeFrame = 12;
        public float evaluationCrossShakeIntensity = 0.4f;

        public Color evaluationPoorColor = new Color(0.91015625f, 0.19140625f, 0.19140625f, 0.5f);
        public Color evaluationOkColor = new Color(0.05078125f, 0.54296875f, 0.01171875f, 0.5f);
        public Color evaluationGoodColor = new Color(0.11328125f, 0.8125f, 0.17578125f, 0.5f);
        public Color evaluationGreatColor = new Color(0.34375f, 0.99609375f, 0.34765625f, 0.5f);
        public float evaluationCrossScale = 8f;
        public AnimationCurve evaluationCrossAlphaCurve = new AnimationCurve();
        public AnimationCurve evaluationCrossScaleCurve = new AnimationCurve();

        public float evaluationScoreStartScale = 8f;
        public float evaluationScoreEndScale = 10f;
        public AnimationCurve evaluationScoreAlphaCurve = new AnimationCurve();
        public AnimationCurve evaluationScoreScaleCurve = new AnimationCurve();

        public int evaluationSpinScoreFrameCountdown = 24;
        public float evaluationSpinScoreAlphaLerp = 0.5f;
        public float evaluationSpinScoreScaleLerp = 0.5f;
        public AnimationCurve evaluationSpinScoreAlphaCurve = new AnimationCurve();
        public AnimationCurve evaluationSpinScoreScaleCurve = new AnimationCurve();
        public float evaluationSpinScoreFade = 0.05f;

        public float evaluationCircleStartScale = 8f;
        public AnimationCurve evaluationCircleAlphaCurve = new AnimationCurve();
        public AnimationCurve evaluationCircleScaleCurve = new AnimationCurve();
        /// <summary>
        /// Each grade has its own duration in frames, and every grade except poor has its own
        /// circle end scale; the better grades get the longer durations (32, 32, 40, 48).
        /// </summary>
        public int evaluationPoorFrame = 32;
        public int evaluationOkFrame = 32;
        public float evaluationOkCircleEndScale = 12f;
        public int evaluationGoodFrame = 40;
        public float evaluationGoodCircleEndScale = 16f;
        public int evaluationGreatFrame = 48;
        public float evaluationGreatCircleEndScale = 24f;
        /// <summary>
        /// RhythmHoldingBeat uses this pair for its sector circle whatever the grade, except that a
        /// poor grade ends at scale 0 instead of evaluationSectorEndScale.
        /// </summary>
        public float evaluationSectorStartScale = 1f;
        public float evaluationSectorEndScale = 2f;

        public float spinStartScale;
        public float spinEndScale = 16f;
        public AnimationCurve spinAlphaCurve = new AnimationCurve();
        public float spinAlphaFade = 0.05f;

        public float spiralAlpha = 1f;
        public float spiralAlphaFade = 0.05f;

        /// <summary>
        /// Vibration comes in frame/intensity pairs, one pair per grade plus one for spins; great
        /// is both the longest and the strongest, at 18 frames and 1.0.
        /// </summary>
        public int poorVibrationFrame = 8;
        public float poorVibrationIntensity = 0.5f;
        public int okVibrationFrame = 6;
        public float okVibrationIntensity = 0.2f;
        public int goodVibrationFrame = 12;
        public float goodVibrationIntensity = 0.6f;
        public int greatVibrationFrame = 18;
        public float greatVibrationIntensity = 1f;
        public int spinVibrationFrame = 12;
        public float spinVibrationIntensity = 0.6f;

        /// <summary>
        /// The clip fields are plain name strings, not AudioClip references. The volumes step down
        /// from 0.8 for great to 0.36 for spin.
        /// </summary>
        public GameObject evaluationSoundPrefab;
        public string evaluationGreatClip;
        public string evaluationGoodClip;
        public string evaluationMissClip;
        public string evaluationSpinClip;
        public string evaluationComboClip;
        public string evaluationSuperComboClip;
        public string applauseStartClip;
        public string applauseEndClip;
        public float evaluationGreatVolume = 0.8f;
        public float evaluationGoodVolume = 0.72f;
        public float evaluationOkVolume = 0.64f;
        public float evaluationSpinVolume = 0.36f;
        public float ringSize = 2f;
        /// <summary>
        /// This field is also outside serialization, so the inspector cannot change it and every
        /// instance starts at the initializer value of 8.
        /// </summary>
        [NonSerialized]
        public float decalHeight = 8f;
    }
}
