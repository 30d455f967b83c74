// Stands in for Unity's Post-processing Stack v1 (UnityEngine.PostProcessing): the profile's models hold their
// settings; no effect is rendered.
using System;

namespace UnityEngine.PostProcessing
{
    [Serializable]
    public abstract class PostProcessingModel
    {
        public bool enabled { get; set; }
    }

    [Serializable]
    public class DepthOfFieldModel : PostProcessingModel
    {
        [Serializable]
        public struct Settings
        {
            public float focusDistance;
        }
        public Settings settings { get; set; }
    }

    [Serializable]
    public class FogModel : PostProcessingModel
    {
        [Serializable]
        public struct Settings
        {
            public bool excludeSkybox;
            public bool distanceFog;
            public bool useRadialDistance;
            public bool heightFog;
            public float height;
            public float heightDensity;
            public float startDistance;
        }
        public Settings settings { get; set; }
    }

    [Serializable]
    public class BloomModel : PostProcessingModel { }

    public class PostProcessingProfile : ScriptableObject
    {
        public DepthOfFieldModel depthOfField = new DepthOfFieldModel();
        public FogModel fog = new FogModel();
        public BloomModel bloom = new BloomModel();
    }

    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }
}
