/*
 * Serializable inspector settings for creature dust effects, grouped into skate, sense and shake
 * sets. Most settings come in Min and Max pairs covering speed, emission rate, burst rate, radius
 * and frame count. The skate material and the sense and dust prefabs sit beside them. The class
 * only holds data and computes nothing.
 */
using System;
using UnityEngine;

namespace Biped
{
    [Serializable]
    public class CreatureDustConfig
    {
        public Material skateMat;

        public float skateSpeedMin = 0;
        public float skateSpeedMax = 4;

        public float skateEmissionRateMin = 30;
        public float skateEmissionRateMax = 60;
        public float skateEmissionRateRange = 10;

        public float skateStepEmissionRate = 0.02f;

        public float skateLerpColor = 0.1f;

        public GameObject senseParticlePrefab;
        public float senseSpeedMin = 0.5f;
        public float senseSpeedMax = 4;

        public float senseBurstRateMin = 10;
        public float senseBurstRateMax = 30;

        public Vector2 particleScale = Vector2.one;

        public bool shakeTag;

        public GameObject dustPrefab;

        public float shakeSpeedMin = 0.5f;
        public float shakeSpeedMax = 4;

        public float shakeRadiusMin = 10;
        public float shakeRadiusMax = 30;

        public float shakeFrameMin = 2;
        public float shakeFrameMax = 5;
    }
}
