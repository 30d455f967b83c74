/*
 * Declares buoyancy data. BouyancyBody holds a body's density, drag settings, drag caps and
 * per-step results, plus a list of BouyancyVoxel sample points that each carry their own size,
 * mass and submersion results. BouyancyFluid is the networked fluid: its local flow velocity is
 * sent as two integers in hundredths and applied on receipt, and its velocity property turns that
 * flow into world space. Its Init collects the colliders on the fluid object and its children into
 * triggerList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Profiling;

namespace Biped
{
    public class BouyancyBody : EntityLogicComponent
    {
        [Header("Basic")]
        public float density = 1f;
        public float verticalDrag = 1f;
        [Header("Drag")] public float horizontalDrag;
        public float angularDrag = 1f;
        /// <summary>
        /// Not serialized, so these caps always start at their initializer values rather than
        /// inspector values.
        /// </summary>
        [NonSerialized] public float maxHorizontalDragAcc = 16.0f;
        [NonSerialized] public float maxVerticalDragAcc = 32.0f;
        [NonSerialized] public float maxAngularDragAcc = 1.0f;
        [Header("Voxel")]
        public List<BouyancyVoxel> voxelList = new List<BouyancyVoxel>();
        [NonSerialized] [Header("Optimization")] public int optimizationInfoSyncFrameInterval = 2;
        [NonSerialized] public int optimizationFluidRaycastFrameInterval = 4;
        [NonSerialized] public Vector3 submergeSpeed = Vector3.zero;
        [NonSerialized] public Vector3 submergeDirection = Vector3.up;
        [NonSerialized] public Vector3 horizontalDragForce = Vector3.zero;
        [NonSerialized] public Vector3 verticalDragForce = Vector3.zero;
        [NonSerialized] public Vector3 angularDragTorque = Vector3.zero;
        [NonSerialized] public Rigidbody rig;
        [NonSerialized] public bool initializeTag = false;
        [NonSerialized] public int initializeIndex = 0;
        [NonSerialized] public float submergeRatio = 0;
        [NonSerialized] public float unitRatio = 0;
        [NonSerialized] public float densityRatio = 0;

        [NonSerialized] public Vector3 position = Vector3.zero;
        [NonSerialized] public Quaternion rotation = Quaternion.identity;
        [NonSerialized] public Vector3 velocity = Vector3.zero;
        [NonSerialized] public Vector3 angularVelocity = Vector3.zero;
        [NonSerialized] public float mass = 1f;
        [NonSerialized] public Vector3 forceBase = Vector3.zero;
        public override EntityComponentType ComponentType {
            get {
                return EntityComponentType.ECT_BouyancyBody;
            }
        }
    }
    [Serializable]
    public class BouyancyVoxel
    {
        /// <summary>
        /// Sample point in the body's local space; weight and size are set in the inspector, while
        /// the non-serialized fields below hold runtime results.
        /// </summary>
        public Vector3 localPosition = Vector3.zero;
        public float weight = 1.0f;
        public float size = 1.0f;
        [NonSerialized] public float mass = 1.0f;
        [NonSerialized] public float volume = 1.0f;
        [NonSerialized] public Vector3 position = Vector3.zero;
        [NonSerialized] public Vector3 velocity = Vector3.zero;
        [NonSerialized] public RaycastHit submergedRaycastHit;
        [NonSerialized] public BouyancyFluid submergedFluid;
        [NonSerialized] public float submergedRatio;
        [NonSerialized] public Vector3 submergedForce = Vector3.zero;
        [NonSerialized] public Vector3 horizontalDragForce = Vector3.zero;
        [NonSerialized] public Vector3 verticalDragForce = Vector3.zero;
    }
    [StatusComponentAttribute(EntityComponentType.ECT_BouyancyFluid, StatusType.SimpleInt2)]
    public class BouyancyFluid : EntityLogicComponent, INetComponent
    {
        [Header("Basic")]
        public float density = 1f;
        /// <summary>
        /// Flow velocity in the fluid's local space; only x and z are sent over the network.
        /// </summary>
        public Vector3 localVelocity = Vector3.forward * 4;
        [NonSerialized] public List<Collider> triggerList;

        public override EntityComponentType ComponentType {
            get {
                return EntityComponentType.ECT_BouyancyFluid;
            }
        }

        /// <summary>
        /// remoteTickID is passed on, but ApplyState does not use it.
        /// </summary>
        public override void RecvState(INetState state, int remoteTickID)
        {
            ApplyState(state, remoteTickID);
        }

        public void ApplyState(INetState state, int tickID)
        {
            var remoteMotionState = state as SimpleIntState2;
            // Values arrive in hundredths, so 123 becomes 1.23.
            SetRightVelocity(remoteMotionState.simpleValue1 / 100.0f);
            SetForwardVelocity(remoteMotionState.simpleValue2 / 100.0f);
        }

        public INetState CaptureState(SnapShot frameSnap)
        {
            var frameMotionState = frameSnap.AllocStatus(StatusType.SimpleInt2) as SimpleIntState2;
            // The int cast truncates toward zero, so 1.237 is sent as 123 and -0.019 as 0; y is
            // never sent, and the receiver keeps its own.
            frameMotionState.simpleValue1 = (int)(localVelocity.x * 100f);
            frameMotionState.simpleValue2 = (int)(localVelocity.z * 100f);
            return frameMotionState;
        }

        public Vector3 velocity
        {
            get
            {
                // Rotates the local flow into world space and keeps its length; (0,0,4) on a fluid
                // turned 90 degrees about Y gives (4,0,0).
                return transform.TransformDirection(localVelocity).normalized * localVelocity.magnitude;
            }
        }

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            // GetComponentsInChildren includes this object's own colliders, trigger or not.
            triggerList = new System.Collections.Generic.List<Collider>(GetComponentsInChildren<Collider>());
        }

        [SwitchSynchronizeMethod]
        public void SetRightVelocity(float targetRightVelocity)
        {
            // Only x changes; y and z keep their current values.
            localVelocity = new Vector3(targetRightVelocity, localVelocity.y, localVelocity.z);
        }

        [SwitchSynchronizeMethod]
        public void SetForwardVelocity(float targetForwardVelocity)
        {
            // Only z changes; x and y keep their current values.
            localVelocity = new Vector3(localVelocity.x, localVelocity.y, targetForwardVelocity);
        }
    }
}
