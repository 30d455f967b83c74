using UnityEngine;

namespace Biped
{
    /// <summary>
    /// Drag and angular drag of a rigidbody.
    /// </summary>
    [System.Serializable]
    public struct DragParam
    {
        public float drag;
        public float angularDrag;
    }

    /// <summary>
    /// Rigidbody and PhysicsState settings kept while the rigidbody is destroyed.
    /// </summary>
    public struct RigidbodyInfo
    {
        public GameObject o;
        public float mass;
        public float drag;
        public float angularDrag;
        public bool useGravity;
        public bool isKinematic;
        public float limitAngVel;
        public bool systemDrag;
        public float customDrag;
        public float customAngDrag;
        public PhysicsColliderPriority colliderPriority;
    }
}
