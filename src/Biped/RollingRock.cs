/*
 * Drives a physics rock on the authoritative peer. Each tick it mirrors the entity's live status
 * into an ALIVE or DEAD state, switches the collider when that state changes, adds extra gravity,
 * records the latest hard impact tick and counts frames per state. Tick runs these steps in a
 * fixed order and ends by copying state, angular speed and bump tick into the sync fields that
 * CaptureState reads. RecvState and ApplyState fill the same sync fields on receiving peers.
 */
using System;
using UnityEngine;

namespace Biped
{
    [StatusComponent(EntityComponentType.ECT_RollingRock, StatusType.RollingRock)]
    public class RollingRock : EntityLogicComponent, INetComponent
    {
        [Header("Respawn")]
        [NonSerialized] public float gravityExtend = 7.2f;
        [Header("Bump")]
        [NonSerialized] public float bumpVelocityMaxThreshold = 4f;
        [NonSerialized] public Rigidbody rig;
        [NonSerialized] public Collider col;
        [NonSerialized] public CollisionCollector collisionCollector;
        [NonSerialized] public EntityStatus status;
        [NonSerialized] public EntityRespawn respawn;
        [NonSerialized] public int bumpTick;

        // for status
        public HistoryProperty<RollingRockState> stateHistoryProperty = new HistoryProperty<RollingRockState>(3, RollingRockState.ALIVE);
        /// <summary>
        /// Per-state frame counters indexed by the state's integer value, sized for the two states
        /// handled here.
        /// </summary>
        [NonSerialized] public int[] stateActiveFrames = new int[2];
        [NonSerialized] public int[] stateInactiveFrames = new int[2];
        /// <summary>
        /// Copied from live values at the end of each server tick, or written by RecvState and
        /// ApplyState. CaptureState serializes these, not the live fields.
        /// </summary>
        [NonSerialized] public RollingRockState syncState;
        [NonSerialized] public int syncBumpTick;
        [NonSerialized] public float syncRigAngularSpeed;

        public override EntityComponentType ComponentType
        {
            get { return EntityComponentType.ECT_RollingRock; }
        }
        public RollingRockState state
        {
            get { return this.stateHistoryProperty.Value; }
            set { this.stateHistoryProperty.Value = value; }
        }

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);

            this.rig = GetComponentInChildren<Rigidbody>();
            this.col = GetComponentInChildren<Collider>();
            this.collisionCollector = GetComponentInChildren<CollisionCollector>();
            this.status = GetComponent<EntityStatus>();
            this.respawn = GetComponent<EntityRespawn>();
        }

        public override void Tick(int tickID)
        {
            // Only the authority simulates; other peers do no per-tick work here.
            if (this.gameAuthority) { ServerTick(); }
        }

        void ServerTick()
        {
            // State runs first so the collider, gravity and counters all see this tick's state.
            // SyncFixedUpdate runs last so the captured values reflect everything done this tick.
            StateFixedUpdate();
            ColliderFixedUpdate();
            GravityFixedUpdate();
            BumpFixedUpdate();

            TimeFixedUpdate();
            SyncFixedUpdate();
        }

        void StateFixedUpdate()
        {
            switch (state)
            {
                case RollingRockState.ALIVE:
                    // Live types other than DEAD and NORMAL leave the state as it is.
                    if (this.status.liveType == EntityLiveType.DEAD) { state = RollingRockState.DEAD; }
                    break;
                case RollingRockState.DEAD:
                    if (this.status.liveType == EntityLiveType.NORMAL) { state = RollingRockState.ALIVE; }
                    break;
            }
        }

        void ColliderFixedUpdate()
        {
            switch (this.state)
            {
                case RollingRockState.ALIVE:
                    // The collider is written only when the state differs from Prev, so it is not
                    // reset on every tick while the state holds.
                    if (this.stateHistoryProperty.Prev != RollingRockState.ALIVE)
                    {
                        this.col.enabled = true;
                    }
                    break;
                case RollingRockState.DEAD:
                    if (this.stateHistoryProperty.Prev != RollingRockState.DEAD)
                    {
                        this.col.enabled = false;
                    }
                    break;
            }
        }

        void GravityFixedUpdate()
        {
            this.rig.AddForce(Physics.gravity.normalized * this.gravityExtend, ForceMode.Acceleration);
        }

        void BumpFixedUpdate()
        {
            // bumpTick only moves forward. Example: with bumpTick 40 and contacts entered at ticks
            // 38 and 45 at speed 5, bumpTick becomes 45. A contact at tick 45 with speed 3 would
            // be skipped.
            foreach (var pair in this.collisionCollector.collisionInfoDict)
            {
                var infoList = pair.Value;

                foreach (var info in infoList)
                {
                    if (info.relativeVelocity.magnitude < this.bumpVelocityMaxThreshold) { continue; }
                    if (this.bumpTick >= info.enterTick) { continue; }

                    this.bumpTick = info.enterTick;
                }
            }
        }

        void TimeFixedUpdate()
        {
            // Example: after three ticks in the state at index 1, active is {0,3} and inactive is
            // {3,0}. A switch zeroes the new state's inactive count and the old state's active
            // count.
            for (int i = 0; i < this.stateInactiveFrames.Length; i++)
                this.stateInactiveFrames[i] = i == (int)state ? 0 : this.stateInactiveFrames[i] + 1;
            for (int i = 0; i < this.stateActiveFrames.Length; i++)
                this.stateActiveFrames[i] = i == (int)state ? this.stateActiveFrames[i] + 1 : 0;
        }

        void SyncFixedUpdate()
        {
            this.syncState = this.state;
            this.syncRigAngularSpeed = this.rig.angularVelocity.magnitude;
            this.syncBumpTick = this.bumpTick;
        }

        public INetState CaptureState(SnapShot frameSnap)
        {
            // The local named state shadows the state property; its fields come from the sync
            // copies.
            var state = frameSnap.AllocStatus(StatusType.RollingRock) as RollingRockNetState;
            state.state = this.syncState;
            state.bumpTick = this.syncBumpTick;
            state.rigAngularSpeed = this.syncRigAngularSpeed;
            return state;
        }
        
        public override void RecvState(INetState targetNetState, int targetRemoteTick)
        {
            // Only the sync fields change here; the live state and bumpTick are untouched.
            var state = targetNetState as RollingRockNetState;
            this.syncState = state.state;
            this.syncBumpTick = state.bumpTick;
            this.syncRigAngularSpeed = state.rigAngularSpeed;
        }

        public void ApplyState(INetState targetNetState, int targetRemoteTick)
        {
            var state = targetNetState as RollingRockNetState;
            this.syncState = state.state;
            this.syncBumpTick = state.bumpTick;
            this.syncRigAngularSpeed = state.rigAngularSpeed;
        }
    }
}
