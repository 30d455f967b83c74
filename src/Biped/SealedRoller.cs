/*
 * Simulates a roller held by a configurable joint. The roller can be locked against spinning,
 * driven by torque, opened and closed through mesh-collider covers, and released to fall free. The
 * authority tick advances a CONNECTED, DISCONNECTING, DISCONNECTED state machine, applies forces,
 * syncs cover colliders, records the latest static-scene contact and angular speed, then advances
 * frame counters. Non-authority peers only mirror network-received state onto colliders and
 * counters. Public calls such as Disconnect, OpenCover, Accelerate and Unlock set flags, states or
 * physics values that the tick and CaptureState then read, and SealedRollerNetState carries
 * everything over the wire with encode, delta and re-delta support.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    [SelectionBase]
    [StatusComponent(EntityComponentType.ECT_SealedRoller, StatusType.SealedRoller)]
    public class SealedRoller : EntityLogicComponent, INetComponent
    {
        /// <summary>
        /// Number of frames spent in DISCONNECTING before the switch to DISCONNECTED. The counter
        /// is checked before it is advanced within a tick, so with 60 the switch happens on the
        /// 60th tick after entering.
        /// </summary>
        public int disconnectingFrame = 60;
        [Header("Basic")]
        public bool startLockTag;
        /// <summary>
        /// Extra acceleration along gravity, applied every authority tick once disconnectTag is
        /// set, which already includes the DISCONNECTING period.
        /// </summary>
        [NonSerialized] public float disconnectGravity = 24.0f;
        /// <summary>
        /// Angular drag applied on release; it has no initializer here, so it starts at 0.
        /// </summary>
        [NonSerialized] public float disconnectAngularDrag;
        /// <summary>
        /// Init appends one entry per child MeshCollider. A cover's list index is the cover index
        /// used by OpenCover, CloseCover, the net state and the effect.
        /// </summary>
        public List<SealedRollerCover> coverList = new List<SealedRollerCover>();
        [NonSerialized] public Rigidbody rig;
        [NonSerialized] public ConfigurableJoint joint;
        [NonSerialized] public CollisionCollector collisionCollector;
        // for disconnecting
        public HistoryProperty<SealedRollerState> stateHistoryProperty = new HistoryProperty<SealedRollerState>(3,SealedRollerState.CONNECTED);
        /// <summary>
        /// Per-state frame counters indexed by the state's integer value, sized for the three
        /// roller states.
        /// </summary>
        [NonSerialized] public int[] stateActiveFrames = new int[3];
        [NonSerialized] public int[] stateInactiveFrames = new int[3];
        /// <summary>
        /// Set by Disconnect. It drives both the state change and the extra gravity.
        /// </summary>
        [NonSerialized] public bool disconnectTag;
        // for accelerating
        [Header("Accelerate")]
        [NonSerialized] public float accAngularSpeed = 10.8f;
        [NonSerialized] public float accTorque = 12.0f;
        [NonSerialized] public bool accelerateTag;
        // for mass
        [Header("Mass")]
        [NonSerialized] public float defaultMass = 12.0f;
        [NonSerialized] public float defaultAngularDrag = 8.0f;
        /// <summary>
        /// Accelerate and Deccelerate swap the body's mass between this and defaultMass.
        /// </summary>
        [NonSerialized] public float accelerateMass = 24.0f;
        // for lock
        [NonSerialized] public bool lockTag;
        // for coll
        [NonSerialized] public int contactTick;
        // for effect
        [NonSerialized] public float rigAngularVelocityMag;

        public override EntityComponentType ComponentType
        {
            get { return EntityComponentType.ECT_SealedRoller; }
        }
        public SealedRollerState state
        {
            get { return this.stateHistoryProperty.Value; }
            set { this.stateHistoryProperty.Value = value; }
        }

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);

            this.rig = GetComponentInChildren<Rigidbody>();
            
            // Mass and drag are set here, replacing whatever the Rigidbody had in the scene.
            this.rig.mass = this.defaultMass;
            this.rig.angularDrag = this.defaultAngularDrag;

            // Unity clamps angular speed to maxAngularVelocity, so the high cap gives torque and
            // impacts room to spin the roller fast.
            this.rig.centerOfMass = Vector3.zero;
            this.rig.maxAngularVelocity = 800.0f;

            // The joint and collector are looked up on the Rigidbody's object, not this one. A
            // missing collector is tolerated by ContactFixedUpdate.
            this.joint = this.rig.GetComponent<ConfigurableJoint>();
            this.collisionCollector = this.rig.GetComponent<CollisionCollector>();

            foreach (var col in GetComponentsInChildren<MeshCollider>()) { this.coverList.Add(new SealedRollerCover(col)); }

            // Starts locked or free about the joint's Z axis. Unlock is the only method here that
            // frees the lock.
            this.lockTag = this.startLockTag;
            joint.angularZMotion = this.startLockTag ? ConfigurableJointMotion.Locked : ConfigurableJointMotion.Free;
        }

        public override void Tick(int tickID)
        {
            if (gameAuthority) { ServerTick(); }
            else { ClientTick(); }
        }

        private void ServerTick()
        {
            // StateFixedUpdate runs before TimeFixedUpdate, so a new state's counter reads 1 at
            // the end of its first tick.
            StateFixedUpdate();
            AccelerationFixedUpdate();
            ColliderFixedUpdate();
            ContactFixedUpdate();
            AngularVelocityFixedUpdate();

            TimeFixedUpdate();
        }

        private void ClientTick()
        {
            // Clients receive roller and cover states through RecvState or ApplyState, and only
            // mirror them onto colliders and counters.
            ColliderFixedUpdate();

            TimeFixedUpdate();
        }

        private void StateFixedUpdate()
        {
            switch (this.state)
            {
                case SealedRollerState.CONNECTED:
                    // Disconnect only sets the tag while CONNECTED.
                    if (this.disconnectTag) { this.state = SealedRollerState.DISCONNECTING; }

                    break;
                case SealedRollerState.DISCONNECTING:
                    if (this.stateActiveFrames[(int)SealedRollerState.DISCONNECTING] >= this.disconnectingFrame)
                    {
                        this.state = SealedRollerState.DISCONNECTED;

                        // On release the drag changes and the joint's X and Y linear motion is
                        // freed, letting the roller leave its anchor. Angular limits stay as they
                        // are.
                        this.rig.angularDrag = this.disconnectAngularDrag;
                        this.joint.xMotion = ConfigurableJointMotion.Free;
                        this.joint.yMotion = ConfigurableJointMotion.Free;
                    }

                    break;
            }
        }

        private void ColliderFixedUpdate()
        {
            foreach (var cover in this.coverList)
            {
                // A collider is written only when it disagrees with its cover: CLOSE enables it
                // and any other state disables it.
                if (cover.state == SealedRollerCoverState.CLOSE)
                {
                    if (!cover.col.enabled)
                    {
                        cover.col.enabled = true;
                    }
                }
                else
                {
                    if (cover.col.enabled)
                    {
                        cover.col.enabled = false;
                    }
                }
            }
        }

        private void AccelerationFixedUpdate()
        {
            // The gravity direction without its magnitude, so each added force scales only with
            // its own setting.
            Vector3 unitGravity = Physics.gravity.normalized;

            // disconnect gravity
            if (this.disconnectTag) { this.rig.AddForce(this.disconnectGravity * unitGravity, ForceMode.Acceleration); }

            // acceleration
            if (this.accelerateTag && Vector3.Dot(this.rig.angularVelocity, this.rig.transform.forward) > -this.accAngularSpeed)
            {
                // Applies torque about minus forward; Acceleration mode ignores mass. Example: a
                // spin of -5 along forward is above -10.8, so torque is added. At -11 the torque
                // stops until drag slows the roller again.
                this.rig.AddTorque(-this.rig.transform.forward * this.accTorque, ForceMode.Acceleration);
            }
        }

        private void ContactFixedUpdate()
        {
            // With no collector, contactTick never advances.
            if (!this.collisionCollector) { return; }

            foreach (var pair in this.collisionCollector.collisionInfoDict)
            {
                var infoList = pair.Value;

                foreach (var info in infoList)
                {
                    // Only static-scene contacts count. Keeping the largest enterTick means older
                    // contacts still in the dictionary change nothing.
                    if (info.collider.gameObject.layer == LayerMask.NameToLayer("StaticScene"))
                    {
                        if (this.contactTick < info.enterTick) { this.contactTick = info.enterTick; }
                    }
                }
            }
        }

        private void AngularVelocityFixedUpdate() { this.rigAngularVelocityMag = this.rig.angularVelocity.magnitude; }

        private void TimeFixedUpdate()
        {
            // Both authority and clients run these counters, so cover timing is available to the
            // effect on every peer.
            for (int i = 0; i < this.stateInactiveFrames.Length; i++)
            {
                this.stateInactiveFrames[i] = i == (int)this.state ? 0 : this.stateInactiveFrames[i] + 1;
            }
            for (int i = 0; i < this.stateActiveFrames.Length; i++)
            {
                this.stateActiveFrames[i] = i == (int)this.state ? this.stateActiveFrames[i] + 1 : 0;
            }
            foreach (var cover in this.coverList)
            {
                for (int i = 0; i < cover.stateInactiveFrames.Length; i++)
                {
                    cover.stateInactiveFrames[i] = i == (int)cover.state ? 0 : cover.stateInactiveFrames[i] + 1;
                }
                for (int i = 0; i < cover.stateActiveFrames.Length; i++)
                {
                    cover.stateActiveFrames[i] = i == (int)cover.state ? cover.stateActiveFrames[i] + 1 : 0;
                }
            }
        }

        /// <summary>
        /// Ignored once the roller has left CONNECTED.
        /// </summary>
        public void Disconnect() { if (this.state == SealedRollerState.CONNECTED) { this.disconnectTag = true; } }

        public void OpenCover(int targetCoverIndex)
        {
            // Out-of-range indices are ignored, and only the authority changes covers; clients get
            // cover states from the net state.
            if (targetCoverIndex < 0 || targetCoverIndex >= this.coverList.Count) { return; }
            if (!gameAuthority) { return; }

            this.coverList[targetCoverIndex].state = SealedRollerCoverState.OPEN;
        }

        public void CloseCover(int targetCoverIndex)
        {
            if (targetCoverIndex < 0 || targetCoverIndex >= this.coverList.Count) { return; }
            if (!gameAuthority) { return; }

            this.coverList[targetCoverIndex].state = SealedRollerCoverState.CLOSE;
        }

        /// <summary>
        /// The mass change takes effect at once. Torque follows on authority ticks for as long as
        /// the tag stays set.
        /// </summary>
        public void Accelerate()
        {
            this.accelerateTag = true;

            this.rig.mass = this.accelerateMass;
        }

        public void Deccelerate()
        {
            this.accelerateTag = false;

            this.rig.mass = this.defaultMass;
        }

        /// <summary>
        /// Frees rotation about the joint's Z axis. Later calls return early because lockTag is
        /// cleared.
        /// </summary>
        public void Unlock()
        {
            if (!this.lockTag) { return; }

            this.joint.angularZMotion = ConfigurableJointMotion.Free;

            this.lockTag = false;
        }

        public INetState CaptureState(SnapShot frameSnap)
        {
            var state = frameSnap.AllocStatus(StatusType.SealedRoller) as SealedRollerNetState;
            state.state = (int)this.state;
            // Cover states are written only when exactly two covers exist. With any other count
            // those fields are not set here.
            if (this.coverList.Count == 2)
            {
                state.cover1State = (int)this.coverList[0].state;
                state.cover2State = (int)this.coverList[1].state;
            }
            state.disconnectTag = this.disconnectTag;
            state.accelerateTag = this.accelerateTag;
            state.lockTag = this.lockTag;
            state.contactTick = this.contactTick;
            state.angularVelocityMag = this.rigAngularVelocityMag;
            return state;
        }

        public override void RecvState(INetState targetNetState, int targetRemoteTick)
        {
            var state = targetNetState as SealedRollerNetState;
            // The integers are cast back to the enums they were taken from in CaptureState.
            // ApplyState does the same work.
            this.state = (SealedRollerState)state.state;
            
            if (this.coverList.Count == 2)
            {
                this.coverList[0].state = (SealedRollerCoverState)state.cover1State;
                this.coverList[1].state = (SealedRollerCoverState)state.cover2State;
            }
            
            this.disconnectTag = state.disconnectTag;
            this.accelerateTag = state.accelerateTag;
            this.lockTag = state.lockTag;

            this.contactTick = state.contactTick;
            this.rigAngularVelocityMag = state.angularVelocityMag;
        }

        public void ApplyState(INetState targetNetState, int targetRemoteTick)
        {
            var state = targetNetState as SealedRollerNetState;
            this.state = (SealedRollerState)state.state;

            if (this.coverList.Count == 2)
            {
                this.coverList[0].state = (SealedRollerCoverState)state.cover1State;
                this.coverList[1].state = (SealedRollerCoverState)state.cover2State;
            }

            this.disconnectTag = state.disconnectTag;
            this.accelerateTag = state.accelerateTag;
            this.lockTag = state.lockTag;
            
            this.contactTick = state.contactTick;
            this.rigAngularVelocityMag = state.angularVelocityMag;
        }
    }

    /// <summary>
    /// Per-cover state and frame counters wrapped around one mesh collider. The state starts as
    /// CLOSE, and the two-slot arrays are indexed by the cover state's integer value.
    /// </summary>
    [Serializable]
    public class SealedRollerCover
    {
        public MeshCollider col;
        public HistoryProperty<SealedRollerCoverState> stateHistoryProperty = new HistoryProperty<SealedRollerCoverState>(3, SealedRollerCoverState.CLOSE);
        public int[] stateActiveFrames = new int[2];
        public int[] stateInactiveFrames = new int[2];

        public SealedRollerCoverState state
        {
            get { return this.stateHistoryProperty.Value; }
            set { this.stateHistoryProperty.Value = value; }
        }

        public SealedRollerCover(MeshCollider mC)
        {
            this.col = mC;
        }
    }

    /// <summary>
    /// Wire form of SealedRoller, with enums carried as ints.
    /// </summary>
    [Status(StatusType.SealedRoller)]
    public class SealedRollerNetState : PoolState<SealedRollerNetState>, INetState
    {
        public int state;
        public int cover1State;
        public int cover2State;
        public bool disconnectTag;
        public bool accelerateTag;
        public bool lockTag;
        public int contactTick;
        public float angularVelocityMag;
        
        /// <summary>
        /// Decode must read the fields in the same order and types that Encode writes them.
        /// </summary>
        public override void Encode(WriteStream stream)
        {
            stream.WriteInt(state);
            stream.WriteInt(cover1State);
            stream.WriteInt(cover2State);
            stream.WriteBool(disconnectTag);
            stream.WriteBool(accelerateTag);
            stream.WriteBool(lockTag);
            stream.WriteInt(contactTick);
            stream.WriteFloat(angularVelocityMag, 0);
        }

        public override void Decode(ReadStream stream)
        {
            stream.ReadInt(ref state);
            stream.ReadInt(ref cover1State);
            stream.ReadInt(ref cover2State);
            stream.ReadBool(ref disconnectTag);
            stream.ReadBool(ref accelerateTag);
            stream.ReadBool(ref lockTag);
            stream.ReadInt(ref contactTick);
            stream.ReadFloat(ref angularVelocityMag, 0);
        }
        
        /// <summary>
        /// Every field must match exactly except angular speed, where a difference under 0.001
        /// counts as equal.
        /// </summary>
        public override bool Equal(SealedRollerNetState targetNetState)
        {
            return targetNetState.state == this.state &&
                targetNetState.cover1State == this.cover1State &&
                targetNetState.cover2State == this.cover2State &&
                targetNetState.disconnectTag == this.disconnectTag &&
                targetNetState.accelerateTag == this.accelerateTag &&
                targetNetState.lockTag == this.lockTag &&
                targetNetState.contactTick == this.contactTick &&
                Mathf.Abs(targetNetState.angularVelocityMag - this.angularVelocityMag) < 0.001f;
        }

        public override void Assign(SealedRollerNetState targetNetState)
        {
            this.state = targetNetState.state;
            this.cover1State = targetNetState.cover1State;
            this.cover2State = targetNetState.cover2State;
            this.disconnectTag = targetNetState.disconnectTag;
            this.accelerateTag = targetNetState.accelerateTag;
            this.lockTag = targetNetState.lockTag;
            this.contactTick = targetNetState.contactTick;
            this.angularVelocityMag = targetNetState.angularVelocityMag;
        }

        /// <summary>
        /// Full copy allocated from the target snapshot.
        /// </summary>
        public INetState DumpCreate(SnapShot dumpTo)
        {
            var newState = dumpTo.AllocStatus(StatusType.SealedRoller) as SealedRollerNetState;
            newState.state = this.state;
            newState.cover1State = this.cover1State;
            newState.cover2State = this.cover2State;
            newState.disconnectTag = this.disconnectTag;
            newState.accelerateTag = this.accelerateTag;
            newState.lockTag = this.lockTag;
            newState.contactTick = this.contactTick;
            newState.angularVelocityMag = this.angularVelocityMag;
            return newState;
        }

        /// <summary>
        /// Returns null when this equals the base. Otherwise the ints and the float hold this minus
        /// the base, and the three flags carry this state's values unchanged. Example: contactTick
        /// 130 against a base of 100 gives 30.
        /// </summary>
        public override SealedRollerNetState Delta(SealedRollerNetState targetNetState, SnapShot deltaTo)
        {
            if (targetNetState.Equal(this)) { return null; }

            var newState = deltaTo.AllocStatus(StatusType.SealedRoller) as SealedRollerNetState;
            newState.state = this.state - targetNetState.state;
            newState.cover1State = this.cover1State - targetNetState.cover1State;
            newState.cover2State = this.cover2State - targetNetState.cover2State;
            newState.disconnectTag = this.disconnectTag;
            newState.accelerateTag = this.accelerateTag;
            newState.lockTag = this.lockTag;
            newState.contactTick = this.contactTick - targetNetState.contactTick;
            newState.angularVelocityMag = this.angularVelocityMag - targetNetState.angularVelocityMag;
            return newState;
        }

        /// <summary>
        /// Inverse of Delta, with this as the base: numbers are added back and flags are taken from
        /// the delta. Example: a base contactTick of 100 plus 30 gives 130.
        /// </summary>
        public override SealedRollerNetState ReDelta(SealedRollerNetState targetDeltaState, SnapShot reDeltaTo)
        {
            var newState = reDeltaTo.AllocStatus(StatusType.SealedRoller) as SealedRollerNetState;
            newState.state = this.state + targetDeltaState.state;
            newState.cover1State = this.cover1State + targetDeltaState.cover1State;
            newState.cover2State = this.cover2State + targetDeltaState.cover2State;
            newState.disconnectTag = targetDeltaState.disconnectTag;
            newState.accelerateTag = targetDeltaState.accelerateTag;
            newState.lockTag = targetDeltaState.lockTag;
            newState.contactTick = this.contactTick + targetDeltaState.contactTick;
            newState.angularVelocityMag = this.angularVelocityMag + targetDeltaState.angularVelocityMag;
            return newState;
        }
    }
}
