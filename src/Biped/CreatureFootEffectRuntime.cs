using PelbeRa.Decals;
using UnityEngine;

namespace Biped
{
    /// <summary>
    /// Per-foot decal state of CreatureFootEffect: the current values step toward the targets.
    /// </summary>
    public struct CreatureFootDecalRuntime
    {
        public GameObject gameObject;
        public ProjectionRenderer renderer;
        public float scale;
        public float targetScale;
        public Color color;
        public Color targetColor;
        public float alpha;
        public float targetAlpha;
        public float fluctuationTime;
        public float alphaFluctuationAmplitude;
        public float scaleFluctuationAmplitude;
    }

    /// <summary>
    /// Per-foot skating dust of CreatureFootEffect.
    /// </summary>
    public struct CreatureDustRuntime
    {
        public GameObject gameObject;
        public ParticleSystem particle;
        public ParticleSystem.ShapeModule particleShape;
        public ParticleSystem.EmissionModule particleEmission;
        public ParticleSystemRenderer particleRenderer;
        public Material particleMat;
        public Color color;
        public Color targetColor;
        public Vector3 velocity;
        public float emissionRate;
        public float targetEmissionRate;
        public GroundCheckerContactType contactType;
    }

    /// <summary>
    /// Per-foot contact and velocity of the last frame, for the landing rumble.
    /// </summary>
    public struct CreatureVibrationLandRuntime
    {
        public GroundCheckerContactType contactType;
        public Vector3 velocity;
    }
}
