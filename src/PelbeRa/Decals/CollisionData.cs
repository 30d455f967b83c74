using UnityEngine;

namespace PelbeRa.Decals {

    /// <summary>
    /// One placement: position and rotation for the decal, the surface transform it attaches to,
    /// and that surface's layer index.
    /// </summary>
    internal struct CollisionData {

        public Vector3 position;
        public Quaternion rotation;
        public Transform surface;
        public int layer;

        public CollisionData(Vector3 Position, Quaternion Rotation, Transform Surface, int Layer)
        {
            position = Position;
            rotation = Rotation;
            surface = Surface;
            layer = Layer;
        } // void CollisionData( Vector3 Position, Quaternion Rotation, Transform Surface, int Layer )

    } // struct CollisionData

} // namespace PelbeRa.Decals
