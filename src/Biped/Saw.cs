/*
 * Runs the physics and state logic of a saw whose handle creatures grab, using an anchor rigidbody
 * and a handle rigidbody. Only the authority simulates it. Each tick runs, in order: the pad
 * attach update, the FREE/GRAB/RECOVER transitions with drop accumulation, anchor placement, the
 * handle spring drive, the record of handle position and push direction, the per-state frame
 * counters, and the holder lookup. Sideways handle travel while grabbed adds to
 * dropAccumulationDistance, which lowers the anchor; reaching dropAccumulationDistanceMax switches
 * to RECOVER until the distance drains to zero and Free is called. State, holder id, direction and
 * distance are packed into two ints that ApplyState unpacks on other peers.
 */
using System;
using UnityEngine;

namespace Biped {
    [StatusComponent(EntityComponentType.ECT_Saw, StatusType.SimpleInt2)]
    public class Saw : EntityLogicComponent, IProgress, INetComponent {
        [Header("Pad")]
        public CreatureAttachMaterial supportPadAttachMat;

        [NonSerialized]
        public Rigidbody anchorRig;

        [NonSerialized]
        public Rigidbody handleRig;

        [NonSerialized]
        public BoxCollider handleCollider;

        [NonSerialized]
        public BoxCollider metalCollider;

        [NonSerialized]
        public ConfigurableJoint handleJoint;

        [NonSerialized]
        public CreatureAttachMaterial attachMat;

        [NonSerialized]
        public int sawDirectionRecord;

        [Header("Drop")]
        public float dropAccumulationDistanceMax = 6;

        public float dropDistance = 0.475f;

        [NonSerialized]
        public float dropAngle = 5f;

        [NonSerialized]
        public float dropAccumulationDistanceDelta;

        [NonSerialized]
        public float dropAccumulationDistance;

        [NonSerialized]
        public float dropAccumulationDistanceTreshold = 0.01f;

        /// <summary>
        /// Backs the state property and starts at FREE.
        /// </summary>
        public HistoryProperty<SawState> stateHistoryProperty = new HistoryProperty<SawState>(3, SawState.FREE);

        /// <summary>
        /// These counters are indexed by the SawState value cast to int over 0..2. Each counts the
        /// consecutive ticks spent in that state and is reset to 0 when the saw leaves it.
        /// </summary>
        [NonSerialized]
        public int[] stateActiveFrames = new int[3];

        /// <summary>
        /// Counts the ticks since the saw was last in that state, staying 0 while it is in it.
        /// </summary>
        [NonSerialized]
        public int[] stateInactiveFrames = new int[3];

        [Header("Saw")]
        [NonSerialized]
        public float sawShiftImpulse = 8f;

        [NonSerialized]
        public Vector3 sawPosition = Vector3.zero;

        [NonSerialized]
        public Vector3 sawPositionRecord = Vector3.zero;

        [Header("Free")]
        [NonSerialized]
        public Vector3 freeOffset = new Vector3(0.5f, 0f, 0f);

        [NonSerialized]
        public float freeString = 200f;

        [NonSerialized]
        public float freeStringStep = 2f;

        [NonSerialized]
        public float freeDamper = 20f;

        [Header("Recover")]
        [NonSerialized]
        public float recoverStep = 0.04f;

        [NonSerialized]
        public bool recoverCompleteTag;

        [NonSerialized]
        public Vector3 recoverPos = Vector3.zero;

        [Header("Collider")]
        [NonSerialized]
        public float colliderIgnoreRadius = 4f;

        /// <summary>
        /// Receives each grabbed tick's sideways handle travel, written after the recovery check.
        /// </summary>
        [NonSerialized]
        public HistoryProperty<float> dropAccumulationHistory = new HistoryProperty<float>(20, 0f);

        /// <summary>
        /// Caches the last holder id, so sawCreature is looked up again only when the id changes.
        /// Receivers get only the low 16 bits of the id through the packed state.
        /// </summary>
        private uint creatureID_;

        public Creature sawCreature;

        public override EntityComponentType ComponentType {
            get {
                return EntityComponentType.ECT_Saw;
            }
        }

        public SawState state {
            get {
                return stateHistoryProperty.Value;
            }
            set {
                stateHistoryProperty.Value = value;
            }
        }

        public override void Init(EntityID id, int tickID) {
            base.Init(id, tickID);
            // This relies on child rigidbody order: the first is the anchor and the second is the
            // handle. The handle needs children named Handle Collider and Metal Collider, plus a
            // ConfigurableJoint and a CreatureAttachMaterial.
            Rigidbody[] rigs = this.GetComponentsInChildren<Rigidbody>();
            this.anchorRig = rigs[0];
            this.handleRig = rigs[1];
            this.handleCollider = rigs[1].transform.Find("Handle Collider").GetComponent<BoxCollider>();
            this.metalCollider = rigs[1].transform.Find("Metal Collider").GetComponent<BoxCollider>();
            this.handleJoint = rigs[1].GetComponent<ConfigurableJoint>();
            this.handleJoint.targetPosition = freeOffset;
            this.attachMat = rigs[1].GetComponent<CreatureAttachMaterial>();
            this.sawPosition = this.handleRig.position;
            this.sawPositionRecord = this.handleRig.position;
            this.sawDirectionRecord = 0;
            this.recoverPos = this.anchorRig.position;
            // Starting as recovered makes GetProgress return a fill fraction rather than -1.
            this.recoverCompleteTag = true;
            LayerMask mask = LayerMask.GetMask("StaticScene", "Default");
            // StaticScene and Default colliders within colliderIgnoreRadius of the handle at this
            // moment stop colliding with both handle colliders. Colliders that enter the radius
            // later are not affected.
            Collider[] colliders = Physics.OverlapSphere(this.handleRig.position, colliderIgnoreRadius, mask, QueryTriggerInteraction.Ignore);
            for(int i = 0; i < colliders.Length; i++) {
                Physics.IgnoreCollision(handleCollider, colliders[i]);
                Physics.IgnoreCollision(metalCollider, colliders[i]);
            }
            Physics.IgnoreCollision(handleCollider, metalCollider);
        }

        public override void Tick(int tickID) {
            if(gameAuthority) {
                AttachMaterialFixedUpdate();
                AccumulationFixedUpdate();
                AnchorFixedUpdate();
                StringFixedUpdate();
                RecordFixedUpdate();
                TimeFixedUpdate();
                SyncFixedUpdate();
            }
        }

        public override void RecvState(INetState state, int remoteTickID) {
            ApplyState(state, remoteTickID);
        }

        public void ApplyState(INetState nstate, int tickID) {
            SimpleIntState2 sawState = nstate as SimpleIntState2;
            // The upper 16 bits of simpleValue1 hold the state and the lower 16 the holder id.
            this.state = (SawState)(sawState.simpleValue1 >> 16);
            uint creatureID = (uint)(sawState.simpleValue1 & 0xffff);
            if(creatureID != creatureID_) {
                creatureID_ = creatureID;
                sawCreature = ECS.Current.GetEntityComponent(new EntityID(creatureID_), EntityComponentType.ECT_Creature) as Creature;
            }
            // The arithmetic shift keeps the sign, so a direction of -1 packed as -1 << 16 decodes
            // back to -1. The low half is the distance in hundredths, so 237 becomes 2.37.
            this.sawDirectionRecord = sawState.simpleValue2 >> 16;
            this.dropAccumulationDistance = (sawState.simpleValue2 & 0xffff) / 100.0f;
        }

        public INetState CaptureState(SnapShot frameSnap) {
            SimpleIntState2 state = frameSnap.AllocStatus(StatusType.SimpleInt2) as SimpleIntState2;
            state.simpleValue1 = ((int)this.state << 16) | (int)this.GetCreatureID();
            // The distance is truncated to hundredths, so 1.239 is sent as 123 and arrives as
            // 1.23. The maximum of 6 becomes 600, which fits in the low 16 bits.
            state.simpleValue2 = (this.sawDirectionRecord << 16) | (int)(this.dropAccumulationDistance * 100.0f);
            return state;
        }

        public uint GetCreatureID() {
            // On authority, the id comes from the first limb attached to the handle, or 0 when
            // nothing holds it. Other peers return the last received id.
            if(gameAuthority) {
                if(this.attachMat.limbList.Count > 0) {
                    return this.attachMat.limbList[0].ragdoll.ragdoll.entityID.id;
                }
                return 0;
            }
            return creatureID_;
        }

        public float GetProgress() {
            // Returns -1 while draining. Otherwise, for example, 3 of a maximum of 6 gives 0.5.
            if(!recoverCompleteTag) {
                return -1.0f;
            }
            return Mathf.Clamp01(this.dropAccumulationDistance / this.dropAccumulationDistanceMax);
        }

        public bool IsFinished() {
            return false;
        }

        private void AttachMaterialFixedUpdate() {
            if(!(bool)supportPadAttachMat) {
                return;
            }
            // Mirrors pad occupancy onto the handle's attach type: NONE changes to REACH once any
            // limb is on the pad, and back to NONE when the pad is empty.
            if(this.attachMat.type == CreatureAttachMaterialType.NONE) {
                if(this.supportPadAttachMat.limbCount > 0) {
                    this.attachMat.type = CreatureAttachMaterialType.REACH;
                }
            }
            else {
                if(this.supportPadAttachMat.limbCount == 0) {
                    this.attachMat.type = CreatureAttachMaterialType.NONE;
                }
            }
        }

        private void AccumulationFixedUpdate() {
            if(this.state == SawState.FREE) {
                if(this.attachMat.limbList.Count > 0) {
                    this.state = SawState.GRAB;
                }
            }
            else if(this.state == SawState.GRAB) {
                if(this.attachMat.limbList.Count == 0) {
                    // Letting go clears only the per-tick delta and keeps the accumulated
                    // distance, so progress resumes at the next grab.
                    this.dropAccumulationDistanceDelta = 0f;
                    this.state = SawState.FREE;
                    return;
                }
                // Measures travel since the last tick along the handle's right axis, against the
                // sawPositionRecord set by the previous RecordFixedUpdate. Abs makes push and pull
                // both count. For example, 0.03 in a tick adds 0.03, but 0.005 is under the 0.01
                // threshold and adds nothing.
                float dropDirectionLength = Mathf.Abs(Vector3.Dot(this.handleRig.position - this.sawPositionRecord, this.handleRig.transform.right));
                if(dropDirectionLength > this.dropAccumulationDistanceTreshold) {
                    this.dropAccumulationDistance += dropDirectionLength;
                    this.dropAccumulationDistanceDelta = dropDirectionLength;
                }
                else {
                    this.dropAccumulationDistanceDelta = 0f;
                }
                // Takes the sign of the holding limb's stick input along the handle axis. When it
                // is opposite to last tick's recorded direction, the handle gets a unit impulse
                // toward the new side. A recorded direction of 0, as on the first grabbed tick,
                // gives a product of 0 and no impulse.
                int forceDirection = Vector3.Dot(attachMat.limbList[0].creature.motion.limbs[attachMat.limbList[0].limbIndex].inputStickCamVector, handleRig.transform.right) > 0 ? 1 : -1;
                if(sawDirectionRecord * forceDirection == -1) {
                    this.handleRig.AddForce(this.handleRig.transform.right * forceDirection, ForceMode.Impulse);
                }
                // For example, 0.03 per tick reaches the maximum of 6 after 200 ticks and starts
                // recovery.
                if(this.dropAccumulationDistance >= this.dropAccumulationDistanceMax) {
                    this.recoverCompleteTag = false;
                    this.dropAccumulationDistanceDelta = 0;
                    this.state = SawState.RECOVER;
                }
                this.dropAccumulationHistory.Value = dropDirectionLength;
            }
            else {
                // Outside GRAB, an unfinished recovery drains recoverStep times the maximum per
                // tick, which is 0.04 × 6 = 0.24. A full 6 therefore reaches 0 in about 25 ticks,
                // and the tag is set once less than one step remains.
                if(!this.recoverCompleteTag) {
                    this.dropAccumulationDistance = Mathf.MoveTowards(this.dropAccumulationDistance, 0f, this.recoverStep * this.dropAccumulationDistanceMax);
                    this.recoverCompleteTag = Mathf.Abs(this.dropAccumulationDistance - 0f) < this.recoverStep * dropAccumulationDistanceMax;
                }
            }
        }

        private void AnchorFixedUpdate() {
            // The anchor sinks below recoverPos along the handle's up axis by dropDistance times
            // progress, so half progress lowers it 0.2375. On top of that, a tilt term of tan(5°),
            // about 0.0875, times the handle's offset along its right axis from the sawPosition
            // fixed at init raises or lowers it.
            float dropProgress = Mathf.Clamp01(this.dropAccumulationDistance / this.dropAccumulationDistanceMax);
            float dropLength = this.dropDistance * dropProgress;
            float dropStringLength = Mathf.Tan(Mathf.Deg2Rad * this.dropAngle) * Vector3.Dot(this.handleRig.position - this.sawPosition, this.handleRig.transform.right);
            Vector3 anchorPos = this.recoverPos + this.handleRig.transform.up * (-dropLength + dropStringLength);
            this.anchorRig.MovePosition(anchorPos);
        }

        private void StringFixedUpdate() {
            // While grabbed, the x drive is off. Otherwise the spring ramps by 2 per tick toward
            // 200, which takes 100 ticks from zero, with a damper of 20.
            float xPositionSpring = this.state == SawState.GRAB ? 0f : Mathf.MoveTowards(this.handleJoint.xDrive.positionSpring, this.freeString, this.freeStringStep);
            float xPositionDamper = this.state == SawState.GRAB ? 0f : this.freeDamper;
            this.handleJoint.xDrive = new JointDrive() {
                positionSpring = xPositionSpring,
                positionDamper = xPositionDamper,
                maximumForce = Mathf.Infinity
            };
        }

        private void RecordFixedUpdate() {
            // This must run after AccumulationFixedUpdate, which measures travel against the
            // previous tick's value.
            this.sawPositionRecord = this.handleRig.position;
            if(this.attachMat.limbList.Count > 0) {
                CreatureGoodMotion motion = this.attachMat.limbList[0].creature.motion;
                // The direction is 1 or -1 by the holding stick's sign along the handle axis, or 0
                // when nothing holds the handle.
                this.sawDirectionRecord = Vector3.Dot(motion.limbs[this.attachMat.limbList[0].limbIndex].inputStickCamVector, this.handleRig.transform.right) > 0 ? 1 : -1;
            }
            else {
                this.sawDirectionRecord = 0;
            }
        }

        private void TimeFixedUpdate() {
            for(int i = 0; i < stateInactiveFrames.Length; i ++) {
                // For example, staying in state 1 for 5 ticks gives active[1] = 5 and inactive[1]
                // = 0, while the other entries count inactive upward and keep active at 0.
                stateInactiveFrames[i] = this.state == (SawState)i ? 0 : stateInactiveFrames[i] + 1;
            }
            for(int i = 0; i < stateActiveFrames.Length; i ++) {
                stateActiveFrames[i] = this.state == (SawState)i ? stateActiveFrames[i] + 1 : 0;
            }
        }

        private void SyncFixedUpdate() {
            uint creatureID = GetCreatureID();
            if(creatureID != creatureID_) {
                creatureID_ = creatureID;
                sawCreature = ECS.Current.GetEntityComponent(new EntityID(creatureID_), EntityComponentType.ECT_Creature) as Creature;
            }
        }

        public void Free() {
            // Tick never leaves RECOVER on its own. This call does, but only once draining has set
            // recoverCompleteTag; otherwise it has no effect.
            if(this.state == SawState.RECOVER && this.recoverCompleteTag) {
                this.state = SawState.FREE;
            }
        }
    }
}
