/*
 * Runs a networked lever that two leashed players push together. On the game authority, each tick
 * first finds the leash and the two player creatures. Then, only while AOISystem reports the lever
 * nearby, it advances state, samples the handle joint's push force, turns that force into an
 * anchor speed and distance, moves the anchor rigidbody, updates per-state frame counters and
 * copies the results into sync fields. Other instances only do the lookup and receive the sync
 * fields through RecvState or ApplyState; CaptureState packs those same fields into a snapshot.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    [SwitchSynchronizeClass]
    [StatusComponent(EntityComponentType.ECT_DoubleLeashLever, StatusType.DoubleLeashLever)]
    public class DoubleLeashLever : EntityLogicComponent, INetComponent
    {
        public override EntityComponentType ComponentType { get { return EntityComponentType.ECT_DoubleLeashLever; } }
        /// <summary>
        /// Reads and writes the current entry of stateHistoryProperty, whose Prev value
        /// BodyFixedUpdate uses to detect the tick after PUSH ends.
        /// </summary>
        public DoubleLeashLeverState state { get { return stateHistoryProperty.Value; } set { stateHistoryProperty.Value = value; } }

        // Lever
        [Header("Lever")]
        public List<DoubleLeashLever> linkedLeverList = new List<DoubleLeashLever>();

        // Wall
        [Header("Wall")]
        public bool wallTag = false;

        // Drop
        [Header("Drop")]
        [System.NonSerialized]
        public int dropWaitFrame = 24;
        /// <summary>
        /// Drop tuning: once the active counter at index 1 passes dropWaitFrame ticks, the anchor
        /// sinks along its down axis at dropSpeed until it reaches dropDistanceMax.
        /// </summary>
        [System.NonSerialized]
        public float dropDistanceMax = 2f;
        [System.NonSerialized]
        public float dropSpeed = 2f;

        // Push
        [Header("Push")]
        [System.NonSerialized]
        public float pushForwardSpeedMax = 0.8f;
        /// <summary>
        /// Forward speed is scaled from 1 at zero distance down to this factor at pushDistanceMax,
        /// so the lever slows as it nears full travel.
        /// </summary>
        [System.NonSerialized]
        public float pushForwardSpeedDistanceMul = 0.1f;
        [System.NonSerialized]
        public float pushBackSpeed = -1.2f;
        [System.NonSerialized]
        public float pushSpeedStep = 0.1f;
        /// <summary>
        /// Force band: a peak above pushForceThreshold moves the lever forward, reaching full speed
        /// at pushForceMax; a peak at or below it moves the lever back, scaled by where it lies
        /// between pushForceMin and the threshold.
        /// </summary>
        [System.NonSerialized]
        public float pushForceMax = 64f;
        [System.NonSerialized]
        public float pushForceThreshold = 16f;
        [System.NonSerialized]
        public float pushForceMin = -64f;
        /// <summary>
        /// Number of recent force samples whose maximum becomes pushForceClimax; it matches the
        /// history capacity of 8.
        /// </summary>
        [System.NonSerialized]
        public float pushForceSampleFrame = 8f;
        /// <summary>
        /// Rope segments lying further than this behind the anchor, along its forward axis in the
        /// horizontal plane, are ignored by the left/right test.
        /// </summary>
        [System.NonSerialized]
        public float pushOffsetF = -0.1f;
        [System.NonSerialized]
        public float pushDistanceMax = 0.7f;
        /// <summary>
        /// The lever counts as snap-ready once it is within this distance of pushDistanceMax, which
        /// with the defaults means pushDistance above 0.636.
        /// </summary>
        [System.NonSerialized]
        public float pushSnapRange = 0.064f;

        // AOI
        [Header("AOI")]
        [System.NonSerialized]
        public float aoiTickDistance = 15f;

        // Temporary
        [System.NonSerialized]
        public Rigidbody anchorRig;
        [System.NonSerialized]
        public Rigidbody handleRig;
        [System.NonSerialized]
        public ConfigurableJoint handleJoint;
        [System.NonSerialized]
        public Collider handleCollider;
        [System.NonSerialized]
        public CollisionCollector handleCollisionCollector;
        /// <summary>
        /// Anchor position captured in Init; every later anchor move is an offset from this point.
        /// </summary>
        [System.NonSerialized]
        public Vector3 anchorOrigin = Vector3.zero;
        [System.NonSerialized]
        public SimpleDoubleLeash leash;
        /// <summary>
        /// Holds the first two player creatures found. It stays null until both exist, and each
        /// simulation step returns early while it is null.
        /// </summary>
        [System.NonSerialized]
        public Creature[] creatures;
        [System.NonSerialized]
        public float pushSpeed;
        [System.NonSerialized]
        public float pushDistance;
        /// <summary>
        /// Linked levers read this flag in their own StateFixedUpdate, so they see whatever value
        /// this lever held when they ticked.
        /// </summary>
        [System.NonSerialized]
        public bool pushSnapReadyTag = false;
        [System.NonSerialized]
        public float pushForceClimax = 0f;
        [System.NonSerialized]
        public float dropDistance = 0f;
        /// <summary>
        /// Rolling push-force history: in PUSH it receives each tick's sample, and in other states
        /// it receives 0.
        /// </summary>
        [System.NonSerialized]
        public HistoryProperty<float> pushForceHistoryProperty = new HistoryProperty<float>(8, 0f);
        public HistoryProperty<DoubleLeashLeverState> stateHistoryProperty = new HistoryProperty<DoubleLeashLeverState>(16, DoubleLeashLeverState.PUSH);
        /// <summary>
        /// Both arrays are indexed by the state's integer value. The active counter counts
        /// consecutive ticks in that state; the inactive counter counts ticks since the state was
        /// last held.
        /// </summary>
        [System.NonSerialized]
        public int[] stateActiveFrames = new int[2];
        [System.NonSerialized]
        public int[] stateInactiveFrames = new int[2];

        // Sync
        [System.NonSerialized]
        public DoubleLeashLeverState syncState;
        /// <summary>
        /// The sync fields are what CaptureState sends and what DoubleLeashLeverEffect reads. On
        /// the authority they mirror the simulation each tick; elsewhere they come from received
        /// net state.
        /// </summary>
        [System.NonSerialized]
        public float syncPushDistance;
        [System.NonSerialized]
        public float syncPushSpeed;

        /// <summary>
        /// Expects child transforms named Anchor and Handle. The handle needs a Rigidbody, a
        /// ConfigurableJoint and a CollisionCollector, plus a Collider on itself or below it.
        /// </summary>
        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);

            // Anchor
            Transform anchorTrans = transform.Find("Anchor");
            anchorRig = anchorTrans.GetComponent<Rigidbody>();
            // The origin is taken here, before any push has moved the anchor.
            anchorOrigin = anchorRig.position;

            // Handle
            Transform handleTrans = transform.Find("Handle");
            handleRig = handleTrans.GetComponent<Rigidbody>();
            handleJoint = handleTrans.GetComponent<ConfigurableJoint>();
            handleCollisionCollector = handleTrans.GetComponent<CollisionCollector>();
            handleCollider = handleTrans.GetComponentInChildren<Collider>();
        }

        public override void Tick(int tickID)
        {
            // Only the authority simulates; other instances just resolve references and rely on
            // received state.
            if (gameAuthority)
            {
                ServerTick(tickID);
            }
            else
            {
                ClientTick(tickID);
            }
        }

        /// <summary>
        /// Steps run in a fixed order: the force peak must be sampled before the distance step
        /// reads it, and the body step places the anchor using this tick's pushDistance. When the
        /// lever is farther than aoiTickDistance, everything after the lookup is skipped, including
        /// the sync copy.
        /// </summary>
        private void ServerTick(int tickID)
        {
            // Initialize
            InitializeFixedUpdate();

            // AOI
            if (AOISystem.IsNearBy(gameObject.transform.position, aoiTickDistance))
            {
                // State
                StateFixedUpdate();

                // Force
                ForceFixedUpdate();

                // Distance
                DistanceFixedUpdate();

                // Body
                BodyFixedUpdate();

                // Time
                TimeFixedUpdate();

                // Sync
                SyncFixedUpdate();
            }
        }

        /// <summary>
        /// Clients still need creatures, because DoubleLeashLeverEffect returns early while
        /// lever.creatures is null.
        /// </summary>
        private void ClientTick(int tickID)
        {
            // Initialize
            InitializeFixedUpdate();
        }

        /// <summary>
        /// Keeps the first SimpleDoubleLeash the iterator yields and the first two player creatures
        /// in iterator order. If only one player is found, that result is discarded and the search
        /// repeats next tick.
        /// </summary>
        private void InitializeFixedUpdate()
        {
            // Lookup repeats every tick until both are set. creatures is set only once both
            // players have been found.
            if (creatures != null && leash != null)
            {
                return;
            }

            // Leash
            ECS.EntityComponentIterator leashIterator = ECS.Current.GetComponentIterator(EntityComponentType.ECT_SimpleDoubleLeash);
            while (leashIterator.MoveNext())
            {
                leash = leashIterator.Current as SimpleDoubleLeash;
                break;
            }

            // Player
            Creature[] foundCreatures = new Creature[2];
            ECS.EntityComponentIterator iterator = ECS.Current.GetComponentIterator(EntityComponentType.ECT_Creature);
            int creatureIndex = 0;
            while (iterator.MoveNext())
            {
                Creature creature = iterator.Current as Creature;
                if (creature.IsPlayer)
                {
                    foundCreatures[creatureIndex] = creature;
                    creatureIndex += 1;

                    if (creatureIndex == 2)
                    {
                        creatures = foundCreatures;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// This step can only move PUSH to SNAP; nothing here leaves SNAP. The result starts from
        /// this lever's own snap flag and is cleared by any checked linked lever that is not ready.
        /// Meeting a linked lever already in SNAP stops the scan, so levers listed after it are not
        /// checked.
        /// </summary>
        private void StateFixedUpdate()
        {
            if (creatures == null)
            {
                return;
            }

            if (leash == null)
            {
                return;
            }

            if (state == DoubleLeashLeverState.PUSH)
            {
                bool allSnapReady = pushSnapReadyTag;
                foreach (DoubleLeashLever lever in linkedLeverList)
                {
                    if (lever.state == DoubleLeashLeverState.SNAP)
                    {
                        break;
                    }
                    else if (!lever.pushSnapReadyTag)
                    {
                        allSnapReady = false;
                    }
                }

                if (allSnapReady)
                {
                    state = DoubleLeashLeverState.SNAP;
                }
            }
        }

        private void ForceFixedUpdate()
        {
            if (creatures == null)
            {
                return;
            }

            if (leash == null)
            {
                return;
            }

            if (state == DoubleLeashLeverState.PUSH)
            {
                // Takes the joint force along the handle's backward axis and clamps pulls to 0;
                // for example, a force of 30 pointing fully along -forward yields 30.
                float pushForce = Mathf.Max(Vector3.Dot(handleJoint.currentForce, -handleRig.transform.forward), 0f);
                pushForceHistoryProperty.Value = pushForce;

                // The peak over the last pushForceSampleFrame samples keeps a brief push acting
                // for several ticks.
                pushForceClimax = 0f;
                for (int i = 0; i < pushForceSampleFrame; i += 1)
                {
                    pushForceClimax = Mathf.Max(pushForceHistoryProperty.PrevValue(i), pushForceClimax);
                }
            }
            else
            {
                // Outside PUSH, the history receives zeros and the peak is reset.
                pushForceHistoryProperty.Value = 0f;
                pushForceClimax = 0f;
            }
        }

        /// <summary>
        /// Decides whether both players are engaged, then eases pushSpeed toward a target speed and
        /// integrates pushDistance, clamped to the range 0 to pushDistanceMax.
        /// </summary>
        private void DistanceFixedUpdate()
        {
            if (creatures == null)
            {
                return;
            }

            if (leash == null)
            {
                return;
            }

            if (state == DoubleLeashLeverState.PUSH)
            {
                bool checkFather = true;
                if (checkFather)
                {
                    bool checkLeft = false;
                    bool checkRight = false;

                    // Engagement requires at least one counted rope segment on each side of the
                    // anchor's right axis.
                    foreach (SimpleRopeSegment segment in leash.rope.segmentList)
                    {
                        Vector3 direction = Vector3.ProjectOnPlane(segment.rig.position - anchorRig.position, anchorRig.transform.up);
                        if (Vector3.Dot(direction, anchorRig.transform.forward) < pushOffsetF)
                        {
                            continue;
                        }

                        float dot = Vector3.Dot(direction, anchorRig.transform.right);
                        if (!checkLeft)
                        {
                            checkLeft = dot < 0f;
                        }
                        if (!checkRight)
                        {
                            checkRight = dot > 0f;
                        }
                    }

                    checkFather = checkLeft && checkRight;
                }

                // Any IDLE player disengages the lever, unless wallTag is set.
                if (checkFather && !wallTag)
                {
                    foreach (Creature creature in creatures)
                    {
                        if (creature.motion.body.state == CreatureGoodMotionState.IDLE)
                        {
                            checkFather = false;
                            break;
                        }
                    }
                }

                if (checkFather)
                {
                    // Spring
                    float movementSpeed = 0f;
                    float distanceRatio = Mathf.Clamp01(pushDistance / pushDistanceMax);
                    if (pushForceClimax > pushForceThreshold)
                    {
                        // Example: a peak of 40 at distance 0.35 gives 0.8 × (24 / 48) × Lerp(1,
                        // 0.1, 0.5) = 0.8 × 0.5 × 0.55 = 0.22.
                        movementSpeed = pushForwardSpeedMax *
                            Mathf.Clamp01((pushForceClimax - pushForceThreshold) / (pushForceMax - pushForceThreshold)) *
                            Mathf.Lerp(1f, pushForwardSpeedDistanceMul, distanceRatio);
                    }
                    else if (pushForceClimax > 0f)
                    {
                        // A weak peak slides the lever back more slowly: a peak of 8 gives -1.2 ×
                        // (72 / 80) = -1.08, while a peak of 0 uses the full back speed.
                        movementSpeed = pushBackSpeed *
                            Mathf.Clamp01((pushForceClimax - pushForceMin) / (pushForceThreshold - pushForceMin));
                    }
                    else
                    {
                        movementSpeed = pushBackSpeed;
                    }

                    // The target becomes 0 rather than pushing past either end, and speed changes
                    // by at most pushSpeedStep per tick, so reaching 0.8 from rest takes 8 ticks.
                    pushSpeed = Mathf.MoveTowards(pushSpeed,
                        movementSpeed < 0f ?
                            (pushDistance <= 0f ? 0f : movementSpeed) :
                            (pushDistance >= pushDistanceMax ? 0f : movementSpeed),
                        pushSpeedStep);
                }
                else
                {
                    // When disengaged, the lever slides back at pushBackSpeed until it reaches 0.
                    pushSpeed = Mathf.MoveTowards(pushSpeed, pushDistance <= 0f ? 0f : pushBackSpeed, pushSpeedStep);
                }

                // Distance
                pushDistance = Mathf.Clamp(pushDistance + pushSpeed * Time.fixedDeltaTime, 0f, pushDistanceMax);
                // The update uses Time.fixedDeltaTime, so the speeds are in units per second.
                pushSnapReadyTag = (pushDistanceMax - pushDistance) < pushSnapRange;
            }
            else
            {
                pushSpeed = 0f;
                // Outside PUSH, the distance is held at full travel, and BodyFixedUpdate keeps the
                // anchor there.
                pushDistance = pushDistanceMax;
            }
        }

        private void BodyFixedUpdate()
        {
            if (creatures == null)
            {
                return;
            }

            if (leash == null)
            {
                return;
            }

            if (state == DoubleLeashLeverState.PUSH)
            {
                anchorRig.MovePosition(anchorOrigin + anchorRig.transform.forward * pushDistance);
            }
            else if (stateHistoryProperty.Prev == DoubleLeashLeverState.PUSH)
            {
                // On the first tick after PUSH, z motion on the handle joint is locked before the
                // anchor is placed one last time at full travel.
                handleJoint.zMotion = ConfigurableJointMotion.Locked;
                anchorRig.MovePosition(anchorOrigin + anchorRig.transform.forward * pushDistance);
            }
            else
            {
                // After the counter at index 1 exceeds dropWaitFrame, the anchor is lowered each
                // tick; once dropDistance reaches dropDistanceMax, the anchor is no longer moved.
                if (stateActiveFrames[1] > dropWaitFrame &&
                    dropDistance < dropDistanceMax)
                {
                    dropDistance = Mathf.Clamp(dropDistance + dropSpeed * 0.01666667f, 0f, dropDistanceMax);
                    anchorRig.MovePosition(anchorOrigin + anchorRig.transform.forward * pushDistance - anchorRig.transform.up * dropDistance);
                }
            }
        }

        /// <summary>
        /// Example: after three ticks in the state with value 1, stateActiveFrames is {0, 3},
        /// stateInactiveFrames[1] is 0, and stateInactiveFrames[0] keeps growing.
        /// </summary>
        private void TimeFixedUpdate()
        {
            if (creatures == null)
            {
                return;
            }

            if (leash == null)
            {
                return;
            }

            for (int i = 0; i < stateInactiveFrames.Length; i += 1)
            {
                stateInactiveFrames[i] = ((int)state == i) ? 0 : (stateInactiveFrames[i] + 1);
            }

            for (int i = 0; i < stateActiveFrames.Length; i += 1)
            {
                stateActiveFrames[i] = ((int)state == i) ? (stateActiveFrames[i] + 1) : 0;
            }
        }

        /// <summary>
        /// Copying into the sync fields lets the authority's own effect read the same fields that
        /// remote instances receive.
        /// </summary>
        private void SyncFixedUpdate()
        {
            if (syncState != state)
            {
                syncState = state;
            }
            syncPushDistance = pushDistance;
            syncPushSpeed = pushSpeed;
        }

        /// <summary>
        /// Allocates a DoubleLeashLeverNetState from the snapshot and fills it from the sync fields
        /// rather than the live simulation fields.
        /// </summary>
        public INetState CaptureState(SnapShot frameSnap)
        {
            DoubleLeashLeverNetState state = frameSnap.AllocStatus(StatusType.DoubleLeashLever) as DoubleLeashLeverNetState;
            state.state = syncState;
            state.pushDistance = syncPushDistance;
            state.pushSpeed = syncPushSpeed;
            return state;
        }

        /// <summary>
        /// Only the sync fields change here; state, pushDistance and the anchor position are left
        /// as they are.
        /// </summary>
        public override void RecvState(INetState targetNetState, int targetRemoteTick)
        {
            DoubleLeashLeverNetState state = targetNetState as DoubleLeashLeverNetState;
            if (state.state != syncState)
            {
                syncState = state.state;
            }
            syncPushDistance = state.pushDistance;
            syncPushSpeed = state.pushSpeed;
        }

        public void ApplyState(INetState targetNetState, int targetRemoteTick)
        {
            DoubleLeashLeverNetState state = targetNetState as DoubleLeashLeverNetState;
            if (state.state != syncState)
            {
                syncState = state.state;
            }
            syncPushDistance = state.pushDistance;
            syncPushSpeed = state.pushSpeed;
        }
    }
}
