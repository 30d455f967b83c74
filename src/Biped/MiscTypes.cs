/*
 * Collects shared contracts and plain data holders. These cover interpolating a value toward
 * another by a float mix, progress and sync queries, a material selection record, collider
 * priority levels, callback shapes for play end and save/load results, a request record, and
 * shadow settings paired with config variables.
 */
namespace Biped
{
    public interface InterpolateAble<T>
    {
        T Interpolate(T other, float mix);
    }

    public interface IProgress
    {
        float GetProgress();
        bool IsFinished();
        uint GetCreatureID();
    }

    public interface ISyncable
    {
        void SetPercent(float percent);
        float GetPercent();
        bool NeedSync();
        bool NeedRecover();
        bool HasRecoverAurthur();
    }

    [System.Serializable]
    public struct MaterialSelect
    {
        public UnityEngine.Material[] materials;
        public UnityEngine.MeshRenderer meshRenderer;
        /// <summary>
        /// Unity does not serialize this array, so it is not saved with the asset and reads as null
        /// after loading until code assigns it.
        /// </summary>
        [System.NonSerialized]
        public UnityEngine.MeshRenderer[] subRenderers;
        public int subMaterialIndex;
        public float startRatio;
        public float endRatio;
        public UnityEngine.AnimationCurve alphaMaskCurve;
    }

    /// <summary>
    /// Five levels numbered by position, from VERYLOW at 0 to VERYHIGH at 4.
    /// </summary>
    public enum PhysicsColliderPriority
    {
        VERYLOW,
        LOW,
        MEDIUM,
        HIGH,
        VERYHIGH,
    }

    public delegate void PlayDelegate(UnityEngine.GameObject ob, EndReason reason);

    /// <summary>
    /// Groups one outgoing report: tag, content and id, a start time as a long, and the coroutine
    /// and UnityWebRequest that carry it.
    /// </summary>
    public class Report
    {
        public string tag;
        public string content;
        public int uniqueID;
        public long startTime;
        public UnityEngine.Coroutine task;
        public string url;
        public UnityEngine.Networking.UnityWebRequest www;
    }

    public struct SaveHistory
    {
        public string fileName;
        public ulong SaveTime;
    }

    public delegate void SaveLoadDelegate(bool flag, UserSaveData data);

    /// <summary>
    /// Each of the three plain settings has a matching ConfigVar field below it.
    /// </summary>
    [System.Serializable]
    public struct ShadowConfig
    {
        public float shadowDistance;
        public UnityEngine.ShadowResolution shadowResolution;
        public int shadowCascades;
        public ConfigVar shadowDistanceVar;
        public ConfigVar shadowResolutionVar;
        public ConfigVar shadowCascadeVar;
    }
}
