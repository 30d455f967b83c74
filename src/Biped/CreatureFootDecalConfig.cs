/*
 * Serializable inspector settings for foot decals. They cover left and right prefabs, and colour,
 * scale and alpha for free decals (with min and max values and an alpha curve) and for attached
 * decals. They also set fluctuation timing and amplitudes, projection scale and offset, and step
 * and lerp amounts. The class only holds data.
 */
using System;
using UnityEngine;

namespace Biped
{
    [Serializable]
    public class CreatureFootDecalConfig
    {
        public GameObject leftDecalPrefab;
        public GameObject rightDecalPrefab;

        [Header("Decal")]
        public Color freeColor = Color.yellow;

        public float freeScaleMin = 0.5f;
        public float freeScaleMax = 1f;

        public float freeAlphaMin = -0.1f;
        public float freeAlphaMax = 0.5f;

        public AnimationCurve freeAlphaCurve = new AnimationCurve();

        public Color attachColor = Color.blue;
        public float attachScale = 0.5f;
        public float attachAlpha = 0.5f;

        public float fluctuationTime = 4;
        public float scaleFluctuationAmplitude = 0.1f;
        public float alphaFluctuationAmplitude = 0.1f;

        public float projectionScale = 0.5f;
        public float projectionOffset = 0.1f;

        public float stepAlpha = 0.05f;
        public float stepScale = 0.05f;
        public float lerpColor = 0.1f;
    }
}
