/*
 * Physics settings for ragdoll-like hierarchies. GroupPhysicsState copies its angular limit and
 * drag values to a PhysicsState on every child Rigidbody, adding one where missing. It repeats
 * this whenever limitAngVel changes. PhysicsState caches its Rigidbody, the body's original drag
 * values and its colliders, and mirrors velocity each frame. It can apply its own drag and rebuild
 * a surface-material bitmask by OR-ing the types reported by PhysicsSurfaceMaterial components on
 * the same object. Those components mark the state dirty when they are enabled or disabled, so the
 * mask is rebuilt lazily.
 */
using UnityEngine;
using System;

namespace Biped
{
    public class GroupPhysicsState : MonoBehaviour
    {
        public enum ApplyMode
        {
            DEFAUT, 
            ALL
        }
        public float limitAngVel = 7;

        public bool useSystemDrag = true;
        public float drag = 0f;
        public float angDrag = 0.3f;
        public PhysicsColliderPriority colliderPriority = PhysicsColliderPriority.MEDIUM;

        /// <summary>
        /// DEFAUT only configures PhysicsState components this script adds; ALL also overwrites the
        /// settings of ones already present.
        /// </summary>
        public ApplyMode applyMode; 

        /// <summary>
        /// Holds limitAngVel as of the last Sync; FixedUpdate compares against it to detect
        /// changes.
        /// </summary>
        float lastLimitAngleVel;

        bool lastUseSystemDrag;
        float lastDrag;
        float lastAngDrag;

        void Start()
        {
            Sync();

        }
        void Sync()
        {
            // Includes a Rigidbody on this object itself as well as on children.
            Rigidbody[] bodies = GetComponentsInChildren<Rigidbody>();
            foreach (var body in bodies)
            {
                if (body.GetComponent<PhysicsState>() == null)
                {
                    // AddComponent runs PhysicsState.Awake first, so the body's original drag is
                    // captured before these values are assigned.
                    PhysicsState p = body.gameObject.AddComponent<PhysicsState>();
                    p.limitAngVel = this.limitAngVel;
                    p.useSystemDrag = this.useSystemDrag;
                    p.drag = drag;
                    p.angDrag = angDrag;
                    p.Reset();
                }
                else
                {
                    if (applyMode == ApplyMode.ALL)
                    {
                        PhysicsState p = body.gameObject.GetComponent<PhysicsState>();
                        p.limitAngVel = this.limitAngVel;
                        p.useSystemDrag = this.useSystemDrag;
                        p.drag = drag;
                        p.angDrag = angDrag;
                        p.Reset();
                    }
                }
            }
            lastLimitAngleVel = limitAngVel;
        }
        void FixedUpdate()
        {
            // Only a change to limitAngVel triggers a resync; changing drag or angDrag alone is
            // not picked up here. Any difference at all, even tiny, reruns the full Sync on the
            // next physics step.
            if (lastLimitAngleVel != limitAngVel)
            {
                Sync();
            }

        }



    }

    //all properties that relate to the object's physical material 
    [RequireComponent(typeof(Rigidbody))]
    public class PhysicsState : MonoBehaviour
    {
        public float limitAngVel = 7;
        public bool useSystemDrag = true;
        public float drag = 0f;
        public float angDrag = 0.3f;
        public PhysicsColliderPriority colliderPriority = PhysicsColliderPriority.MEDIUM;
        /// <summary>
        /// Stored as bit flags, so several surface types can be combined in one value.
        /// </summary>
        [BitMaskAttribute(typeof(PhysicsSurfaceMaterialType))]
        public PhysicsSurfaceMaterialType surfaceMaterialType = PhysicsSurfaceMaterialType.NORMAL;
        [System.NonSerialized]
        public Rigidbody rig;
        [System.NonSerialized]
        public Collider[] colliders;
        /// <summary>
        /// Snapshots of the Rigidbody's velocities, refreshed every frame in Update.
        /// </summary>
        public Vector3 velocity, angularyVelocity;
        [System.NonSerialized]
        public bool surfaceMaterialTypeDirty = false;
        /// <summary>
        /// The Rigidbody's own drag values as read in Awake, before any group settings are applied.
        /// </summary>
        float systemDrag;
        float systemAngDrag;

        public void Awake()
        {
            rig = GetComponent<Rigidbody>();
            systemDrag = rig.drag;
            systemAngDrag = rig.angularDrag;
            colliders = rig.GetComponentsInChildren<Collider>();

            Reset();
        }
        /// <summary>
        /// Does not recompute anything; it only flags the surface mask for rebuilding by
        /// SurfaceMaterialTypeUpdate.
        /// </summary>
        public void Reset()
        {
            surfaceMaterialTypeDirty = true;
        }
        public void FixedUpdate()
        {
            
        }
        public void Update()
        {
            velocity = rig.velocity;
            angularyVelocity = rig.angularVelocity;
        }

        void CustomDragFixedUpdate()
        {
            if (!useSystemDrag)
            {
                DragFixedUpdate();
                AngularDragFixedUpdate();
            }
        }
        /// <summary>
        /// Rebuilds only when flagged. The mask starts from NORMAL and ORs in each attached
        /// material's type, so with no materials it stays NORMAL.
        /// </summary>
        void SurfaceMaterialTypeUpdate()
        {
            if (!surfaceMaterialTypeDirty)
            {
                return;
            }
            surfaceMaterialTypeDirty = false;
            surfaceMaterialType = PhysicsSurfaceMaterialType.NORMAL;
            PhysicsSurfaceMaterial[] mats = GetComponents<PhysicsSurfaceMaterial>();
            for (int i = 0; i < mats.Length; i++)
            {
                surfaceMaterialType |= mats[i].MatType();
            }
        }
        /// <summary>
        /// Removes a fixed fraction of speed per call. With drag 0.3, a speed of 10 becomes 7, then
        /// 4.9. With the default 0 it has no effect.
        /// </summary>
        void DragFixedUpdate()
        {
            rig.velocity *= (1 - drag);
        }

        void AngularDragFixedUpdate()
        {
            rig.angularVelocity*=(1 - angDrag);
        }



    }

    /// <summary>
    /// Base marker for a surface material on a physics body; subclasses override MatType to
    /// contribute their flag.
    /// </summary>
    public class PhysicsSurfaceMaterial : MonoBehaviour
    {
        PhysicsState _physicsState;
        /// <summary>
        /// Looks up the PhysicsState lazily and keeps retrying while none is found.
        /// </summary>
        PhysicsState physicsState
        {
            get
            {
                if (_physicsState == null)
                {
                    _physicsState = GetComponent<PhysicsState>();
                }
                return _physicsState;
            }
        }
        void Awake()
        {
            
        }
        public virtual PhysicsSurfaceMaterialType MatType()
        {
            return PhysicsSurfaceMaterialType.NORMAL;
        }
        /// <summary>
        /// Enabling or disabling a material changes the set of contributing types, so the owner's
        /// mask is flagged for rebuilding.
        /// </summary>
        public void OnEnable()
        {
            if (physicsState)
            {
                physicsState.surfaceMaterialTypeDirty = true;
            }
        }
        public void OnDisable()
        {
            if (physicsState)
            {
                physicsState.surfaceMaterialTypeDirty = true;
            }
        }
    }

}
