/*
 * Keeps a rigidbody in step across the network. The authority side packs position, velocity and
 * rotation into a pooled NetBodyState through CaptureState. Elsewhere, RecvState compares each
 * received state with the body. It snaps the body when it is more than one unit off; otherwise it
 * stores a target that Tick writes into the body for up to 20 ticks. Non-authority bodies are held
 * kinematic, and Pause and Resume toggle that flag for area-of-interest culling.
 */
using System;
using UnityEngine;
namespace Biped
{
    [RequireComponent(typeof(Rigidbody))]
    [DisallowMultipleComponent]
    [StatusComponentAttribute(EntityComponentType.ECT_NetBody , StatusType.NetBody)]
    public class NetBodyComponent : EntityLogicComponent , INetComponent , AOIComponent
    {
        /// <summary>
        /// The kinematic flag as set on the body, captured in Awake so Resume can restore it.
        /// </summary>
        private bool defaultisKinematic;
        [NonSerialized]
        public Rigidbody body;
       
        public bool isAOI = true;
       
        private Vector3 prevPos = Vector3.zero;
        private Quaternion prevRot = Quaternion.identity;
        public Vector3 targetPos = Vector3.zero;
        public Quaternion targetRot = Quaternion.identity;
        public Vector3 targetVel = Vector3.zero;
        [NonSerialized]
        private int SyncTick;
        /// <summary>
        /// Last state accepted by RecvState; an identical repeat is dropped before any work.
        /// </summary>
        public PhysStateData prevState_ = PhysStateData.def;

        public override EntityComponentType ComponentType
        {
            get
            {
                return EntityComponentType.ECT_NetBody;
            }
        }


        public void Awake()
        {
            body = gameObject.GetComponent<Rigidbody>();
            
            defaultisKinematic = body.isKinematic;

            // Without authority the body is driven from received states, so the physics engine
            // must not move it.
            if(!Game.hasAuthority)
            {
                body.isKinematic = true;    
            }
        }

        /// <summary>
        /// The authority does nothing here. Otherwise a pending target is rewritten into the body
        /// each tick while SyncTick counts down from 20, and the body is then held kinematic.
        /// </summary>
        public override void Tick(int tickID)
        {
            if (!gameAuthority)
            {
                if (SyncTick > 0)
                {
                    InterpolateFixedUpdate();
                    --SyncTick;
                }

                KinematicFixedUpdate();
            }
        }
        
       private void InterpolateFixedUpdate()
        {
            if(!body.isKinematic)
                body.velocity = targetVel;
            body.position = targetPos;
            body.rotation = targetRot;
        }

        private void KinematicFixedUpdate()
        {
            if(!body.isKinematic)
                body.isKinematic = true;
        }

        public void Resume()
        {
            // Restores the captured flag only on the authority and only for AOI-managed bodies;
            // other bodies stay kinematic.
            if (gameAuthority && isAOI)
            {
                body.isKinematic = defaultisKinematic;
            }
        }

        public void Pause()
        {
            if(isAOI)   
                body.isKinematic = true;
        }

        public bool SelfControl { get { return true; } }
        public Vector3 GetPos()
        {
            return body.position;
        }

        public float AOIDistance()
        {
            return Level.CurLevel.AOIPause;
        }

        public INetState CaptureState(SnapShot frameSnap)
        {
            var state = frameSnap.AllocStatus(StatusType.NetBody) as NetBodyState;

            state.state_.postion = new NetVector3(gameObject.transform.position);
            state.state_.lineVel = new NetVector3(body.velocity);
            state.state_.rotation = NetQuaternion.Quantize(transform.rotation);

            return state;
        }

        public override void RecvState(INetState instate, int remoteTick)
        {
            NetBodyState state = instate as NetBodyState;

            if(prevState_ == state.state_)
                return;

            prevState_ = state.state_;
            // The squared distance is above 1 only when the body is more than one unit away. A
            // body at (0,0,0) receiving (2,0,0) gives 4 and snaps; receiving (0.5,0,0) gives 0.25
            // and becomes a 20-tick target.
            if ((body.position - prevState_.postion.DeQuantize()).sqrMagnitude > 1f)
            {
                body.position = prevState_.postion.DeQuantize();
                body.rotation = prevState_.rotation.Dequantize();
                if(!body.isKinematic)
                {
                    body.velocity = prevState_.lineVel.DeQuantize();
                    body.angularVelocity = prevState_.angularVel.DeQuantize();
                }

                // Clearing the target and SyncTick stops Tick from pulling the body back toward an
                // older target after the snap.
                targetPos = Vector3.zero;
                targetRot = Quaternion.identity;
                targetVel = Vector3.zero;
                SyncTick = 0;
            }
            else
            {
                SyncTick = 20;
                targetPos = prevState_.postion.DeQuantize();
                targetRot = prevState_.rotation.Dequantize();
                targetVel = prevState_.lineVel.DeQuantize();
            }
        }

        /// <summary>
        /// Unlike RecvState, this always snaps, with no duplicate check and no distance test.
        /// </summary>
        public void ApplyState(INetState instate, int remoteTick)
        {
            NetBodyState state = instate as NetBodyState;
            body.position = state.state_.postion.DeQuantize();
            body.rotation = state.state_.rotation.Dequantize();
            if(!body.isKinematic)
            {
                body.velocity = state.state_.lineVel.DeQuantize();
                body.angularVelocity = state.state_.angularVel.DeQuantize();
            }

            targetPos = Vector3.zero;
            targetRot = Quaternion.identity;
            targetVel = Vector3.zero;
            SyncTick = 0;
        }
    }
}
