using UnityEngine;

namespace PelbeRa.Decals {

    /// <summary>
    /// Marker only, with no members; it can sit only on a GameObject that has a Camera.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class ProjectionBlocker : MonoBehaviour {

    } // class ProjectionBlocker

} // namespace PelbeRa.Decals
