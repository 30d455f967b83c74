/*
 * Runs a rideable boat's per-tick logic on the authoritative side as a state machine over
 * DEACTIVATE, ACTIVATE, PORTED and DEAD. The state follows the entity's live status, the rider
 * found by the limb checker, and how close the boat is to a registered dock. Each server tick runs
 * a fixed chain of steps. Several steps compare state with stateHistoryProperty.Prev so their
 * one-off setup (joint locking, collision ignoring, docking) runs when a state is entered. Physics
 * work covers a balance torque on the plate, rider-driven acceleration on water, pulling the
 * rider's ragdoll toward the plate centre, and wall or dock push forces. The last step copies the
 * tick's results into sync fields, which CaptureState writes to a snapshot and RecvState and
 * ApplyState fill from one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    /// <summary>
    /// Boat logic component registered for the ECT_NiceBoat component type and the NiceBoat status
    /// type, so it takes part in snapshot capture and replay through INetComponent.
    /// </summary>
    [StatusComponent(EntityComponentType.ECT_NiceBoat, StatusType.NiceBoat)]
    public class NiceBoat : EntityLogicComponent, INetComponent
    {
        // 逻辑组件
        [System.NonSerialized][Header("Basic")] 
        public float massCenterOffsetY = -0.5f;
        /// <summary>
        /// The spring gain that BalanceFixedUpdate passes to the alignment helper; the resulting
        /// torque is clamped to balanceTorqueMax before it is applied.
        /// </summary>
        [Header("Balance")]
        [System.NonSerialized]
        public float balanceTorqueSpring = 1600.0f;
        [System.NonSerialized]
        public float balanceTorqueMax = 3200.0f;
        /// <summary>
        /// Tilt limit in degrees between the plate's up axis and world up. Above it the balance
        /// gravity zone is switched off and DriveFixedUpdate applies no drive.
        /// </summary>
        [System.NonSerialized]
        public float balanceGravityAngle = 120.0f;
        /// <summary>
        /// Tilt in degrees above which a tick counts as overturned rather than safe.
        /// </summary>
        [System.NonSerialized]
        public float balanceOverturnAngle = 150.0f;
        /// <summary>
        /// In ACTIVATE the boat dies once the current tick is more than this many ticks past the
        /// last safe tick. With 32, a last safe tick of 100 kills the boat at tick 133.
        /// </summary>
        [System.NonSerialized]
        public int balanceOverturnFrame = 32;
        [Header("Sense")]
        public bool sensePlayerTag;
        public bool senseNPCTag;
        /// <summary>
        /// When set, only this NPC can be sensed as rider. It is also killed at intervals while the
        /// boat waits in DEACTIVATE.
        /// </summary>
        public Creature senseNPCCreature;
        /// <summary>
        /// Kill interval for senseNPCCreature. The test is on the DEACTIVATE active-frame count, so
        /// with 180 it fires when the count reads 179, 359, and so on.
        /// </summary>
        [System.NonSerialized]
        public int senseNPCResetFrame = 180;
        /// <summary>
        /// A rider is accepted only after limbs have been present for more than this many ticks
        /// since the last tick without limbs. With 1, at least two ticks must pass.
        /// </summary>
        [System.NonSerialized]
        public int senseActivateFrame = 1;
        /// <summary>
        /// In ACTIVATE the boat dies if no limb has touched it for more than this many ticks.
        /// </summary>
        [System.NonSerialized]
        public int senseDeactivateFrame = 180;
        [System.NonSerialized]
        public float senseCollisionAngleThreshold = 100.0f;
        /// <summary>
        /// Foot joint force above which a foot's overload counter in senseResetFrameCounts rises;
        /// at or below it the counter falls.
        /// </summary>
        [System.NonSerialized]
        public float senseResetFootForce = 800.0f;
        /// <summary>
        /// Cap for each foot's overload counter. When either counter reaches this value in
        /// ACTIVATE, the boat dies.
        /// </summary>
        [System.NonSerialized]
        public int senseResetFrame = 180;
        /// <summary>
        /// Peak drive acceleration, reached at low horizontal speed. It fades to zero between the
        /// attack and sustain speeds below.
        /// </summary>
        [Header("Drive")]
        public float driveAcc = 16.0f;
        /// <summary>
        /// The boat must be submerged by more than this fraction before drive force is applied.
        /// </summary>
        [System.NonSerialized]
        public float driveSubmergeRatioThreshold = 0.02f;
        /// <summary>
        /// Speed along the drive direction up to which full driveAcc applies. See the moveRatio
        /// example in DriveFixedUpdate.
        /// </summary>
        [System.NonSerialized]
        public float driveAccHorizontalSpeedAttack = 3.2f;
        [System.NonSerialized]
        public float driveAccHorizontalSpeedSustain = 12.8f;
        /// <summary>
        /// Number of ticks over which a stomp's contribution decays linearly from 1 to 0.
        /// </summary>
        [System.NonSerialized]
        public int driveStompFrame = 24;
        /// <summary>
        /// Weights that mix the stomp and alternating-stick ratios into driveRatio, which is
        /// clamped to 1.
        /// </summary>
        [System.NonSerialized]
        public float driveStompRatioWeight = 0.96f;
        [System.NonSerialized]
        public float driveAlternateRatioWeight = 0.48f;
        /// <summary>
        /// Stick pull accumulation at which the alternating ratio saturates at 1.
        /// </summary>
        [System.NonSerialized]
        public float driveStickAlternateAccumulationMax = 0.5f;
        /// <summary>
        /// Largest distance the rider's ragdoll is moved toward the plate centre per tick within
        /// the soft range.
        /// </summary>
        [Header("Attract")]
        public float attractStep = 0.2f;
        /// <summary>
        /// Cap on the rider's speed across the plate plane, relative to the plate.
        /// </summary>
        [System.NonSerialized]
        public float attractSpeedMax = 2.4f;
        /// <summary>
        /// Offset band inside which the pull ramps from 0 (at the minimum) to a full attractStep
        /// (at the maximum). Any offset beyond the maximum is removed at once.
        /// </summary>
        [System.NonSerialized]
        public float attractRangeMin = 0.1f;
        [System.NonSerialized]
        public float attractRangeMax = 0.4f;
        [Header("Bump")]
        public bool bumpForceTag = true;
        [System.NonSerialized]
        public float bumpVelocityCutRatio;
        /// <summary>
        /// Hit speed band mapped linearly to bumpRatio 0..1. With the minimum left at 0, a hit at
        /// 3.2 gives a ratio of 0.5.
        /// </summary>
        [System.NonSerialized]
        public float bumpHitSpeedMax = 6.4f;
        [System.NonSerialized]
        public float bumpHitSpeedMin;
        [System.NonSerialized]
        public float bumpVelocityMin = 2.4f;
        [System.NonSerialized]
        public float bumpVelocityMax = 3.6f;
        /// <summary>
        /// Cooldown in ticks between two recorded bumps.
        /// </summary>
        [System.NonSerialized]
        public int bumpFrame = 16;
        /// <summary>
        /// Force magnitude handed to the force controller in a wall zone. pushDockForce is used in
        /// other zones when a dock is in range.
        /// </summary>
        [Header("Push")]
        public float pushWallForce = 12.0f;
        [System.NonSerialized]
        public float pushDockForce = 12.0f;
        [Header("Port")]
        public List<NiceBoatDock> portDockList = new List<NiceBoatDock>();
        /// <summary>
        /// Dock distance below which ACTIVATE switches to PORTED.
        /// </summary>
        [System.NonSerialized]
        public float portSnapDistance = 0.3f;

        // 自身组件
        [System.NonSerialized]
        public EntityStatus status;
        [System.NonSerialized]
        public EntityRespawn respawn;
        [System.NonSerialized]
        public BouyancyBody bouyancyBody;
        [System.NonSerialized]
        public CollisionCollector collisionCollector;
        [System.NonSerialized]
        public CreatureLimbChecker limbChecker;
        [System.NonSerialized]
        public ForceController forceController;
        /// <summary>
        /// Zone toggled by tilt in BalanceFixedUpdate. Every use checks it for null first.
        /// </summary>
        [System.NonSerialized]
        public ForcePlaneZone balanceGravityZone;
        /// <summary>
        /// Main body of the boat; it receives the balance torque and the drive force.
        /// </summary>
        [System.NonSerialized]
        public Rigidbody plateRig;
        /// <summary>
        /// Joint on the plate. On entering DEACTIVATE it pins the plate in world space at the
        /// respawn position; it is freed in other states unless lockTag asks for a lock.
        /// </summary>
        [System.NonSerialized]
        public ConfigurableJoint plateJoint;
        [System.NonSerialized]
        public Rigidbody baseRig;

        // 加锁状态
        [System.NonSerialized]
        public bool lockTag;
        /// <summary>
        /// One entry per portDockList slot: the joint returned by that dock's Register call, or
        /// null for an empty slot. Docks with a null joint are never chosen.
        /// </summary>
        [System.NonSerialized]
        public List<ConfigurableJoint> portJointList;
        /// <summary>
        /// Nearest eligible dock found in ACTIVATE, or null. StateFixedUpdate reads it to decide on
        /// PORTED, and PushFixedUpdate uses it to choose the dock push force.
        /// </summary>
        [System.NonSerialized]
        public NiceBoatDock portDockRuntime;
        /// <summary>
        /// 800 is the "no dock" distance. It is never below portSnapDistance, so it cannot trigger
        /// docking.
        /// </summary>
        [System.NonSerialized]
        public float portDistanceRuntime = 800.0f;

        // 历史缓存
        public HistoryProperty<NiceBoatState> stateHistoryProperty = new HistoryProperty<NiceBoatState>(3, NiceBoatState.DEACTIVATE);
        /// <summary>
        /// Per-state run lengths, indexed by (int)state: active counts consecutive ticks in the
        /// current state, and inactive counts ticks since each other state. They are sized for
        /// state values 0 to 4.
        /// </summary>
        [System.NonSerialized]
        public int[] stateActiveFrames = new int[5];
        [System.NonSerialized]
        public int[] stateInactiveFrames = new int[5];

        // 间歇状态
        [System.NonSerialized]
        public float balanceAngle;
        [System.NonSerialized]
        public Vector3 balanceTorque = Vector3.zero;
        /// <summary>
        /// Last tick whose tilt was within balanceOverturnAngle. StatusFixedUpdate measures
        /// overturn time from it.
        /// </summary>
        [System.NonSerialized]
        public int balanceSafeTick;
        [System.NonSerialized]
        public int balanceOverturnTick;
        /// <summary>
        /// Tick of the last recorded bump. It starts the bump cooldown and is replicated.
        /// </summary>
        [System.NonSerialized]
        public int bumpTick;
        [System.NonSerialized]
        public float bumpRatio;
        [System.NonSerialized]
        public Rigidbody bumpRig;
        /// <summary>
        /// Starts far in the past, so a boat never counts as recently touched before its first
        /// sensing.
        /// </summary>
        [System.NonSerialized]
        public int senseActiveTick = -800;
        [System.NonSerialized]
        public int senseInactiveTick;
        /// <summary>
        /// Current rider. It is set in DEACTIVATE, cleared when DEACTIVATE is entered, and kept
        /// unchanged through ACTIVATE and PORTED.
        /// </summary>
        [System.NonSerialized]
        public Creature senseCreature;
        /// <summary>
        /// Overload counters for the rider's two feet (limbs 0 and 1), each kept within
        /// 0..senseResetFrame.
        /// </summary>
        [System.NonSerialized]
        public int[] senseResetFrameCounts = new int[2];
        /// <summary>
        /// Drive outputs. They are reset at the start of every DriveFixedUpdate, so they read zero
        /// in any tick without drive.
        /// </summary>
        [System.NonSerialized]
        public float driveAlternateRatio;
        [System.NonSerialized]
        public float driveStompRatio;
        [System.NonSerialized]
        public int driveStompTick;
        [System.NonSerialized]
        public float driveRatio;
        [System.NonSerialized]
        public Vector3 driveVector = Vector3.zero;
        [System.NonSerialized]
        public Vector3 driveDirection = Vector3.zero;

        // 常量计算
        [NonSerialized]
        public Vector3 gravityDir = Physics.gravity.normalized;

        // 状态同步
        [System.NonSerialized]
        public NiceBoatState syncState;
        /// <summary>
        /// Values captured at the end of each server tick, or received from the network; they feed
        /// CaptureState.
        /// </summary>
        [System.NonSerialized]
        public int syncDriveStompTick;
        [System.NonSerialized]
        public int syncBumpTick;
        [System.NonSerialized]
        public float syncBumpRatio;

        // 不同步，由于状态同步间接同步
        [System.NonSerialized]
        public Vector3 syncSubmergeDirection = Vector3.zero;
        /// <summary>
        /// Derived values copied for replication alongside the state.
        /// </summary>
        [System.NonSerialized]
        public Vector3 syncPlateRigVelocity = Vector3.zero;
        [System.NonSerialized]
        public int syncSenseCreatureEntityID = -1;
        [System.NonSerialized]
        public Vector3 syncDriveDirection = Vector3.zero;

        /// <summary>
        /// Identifies this component as the NiceBoat entity component.
        /// </summary>
        public override EntityComponentType ComponentType => EntityComponentType.ECT_NiceBoat;
        /// <summary>
        /// Reads and writes the current value of stateHistoryProperty. Steps compare it with the
        /// property's Prev value to detect that a state was just entered.
        /// </summary>
        public NiceBoatState state
        {
            get => stateHistoryProperty.Value;
            set => stateHistoryProperty.Value = value;
        }

        // 基本常量
        public const int COUNT_CHECKER = 1;
        /// <summary>
        /// Tags compared against the plate, contact colliders and the current force zone.
        /// </summary>
        public const string TAG_BOAT_INFLATED = "Boat/Inflated";
        public const string TAG_BOAT_DEFLATED = "Boat/Deflated";
        public const string TAG_BOAT_ROPE = "Boat/Rope";
        public const string TAG_BOATZONE_WALL = "ForceZone/Boat/Wall";
        public const string TAG_BOATZONE_DEFLATEDDOCK = "ForceZone/Boat/DeflatedDock";
        public const string TAG_BOATZONE_INFLATEDDOCK = "ForceZone/Boat/InflatedDock";

        /// <summary>
        /// Resolves sibling and child components and the Plate and Base rigidbodies, then registers
        /// with each dock. It must run before Tick, because every step uses these references.
        /// </summary>
        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);

            // 自身组件
            status = GetComponent<EntityStatus>();
            respawn = GetComponent<EntityRespawn>();
            bouyancyBody = GetComponentInChildren<BouyancyBody>();
            collisionCollector = GetComponentInChildren<CollisionCollector>();
            limbChecker = GetComponentInChildren<CreatureLimbChecker>();
            // Passes the collision angle threshold used to decide which limb contacts count.
            limbChecker.SetCollisionAngleThreshold(senseCollisionAngleThreshold);
            forceController = GetComponentInChildren<ForceController>();
            ////// 刚体组件
            plateRig = transform.Find("Plate").GetComponent<Rigidbody>();
            // With gravity pointing straight down, this sets the centre of mass to (0, -0.5, 0),
            // half a unit below the plate origin, which lowers the plate's centre of gravity.
            plateRig.centerOfMass = -Physics.gravity.normalized * massCenterOffsetY;
            // Raises the plate's spin limit so the balance torque can turn it quickly without
            // being capped.
            plateRig.maxAngularVelocity = 800.0f;
            plateJoint = plateRig.GetComponent<ConfigurableJoint>();
            baseRig = transform.Find("Base").GetComponent<Rigidbody>();
            ////// 符石接口
            portJointList = new List<ConfigurableJoint>();
            // Registers with every dock present and stores the returned joint. A null placeholder
            // keeps indices in step with portDockList.
            for (int i = 0; i < portDockList.Count; i++)
            {
                if (portDockList[i])
                    portJointList.Add(portDockList[i].Register(this));
                else
                    portJointList.Add(null);
            }

            // On a client, the first child of the base is hidden.
            if (Game.isClient)
            {
                baseRig.transform.GetChild(0).gameObject.SetActive(false);
            }
        }

        // 管理流程
        public override void Tick(int tickID)
        {
            // Only the authority simulates; other peers only receive sync values through RecvState
            // and ApplyState.
            if (gameAuthority) ServerTick(tickID);
        }
        /// <summary>
        /// The order matters. Status changes (death, respawn) come first, so StateFixedUpdate maps
        /// them to a state in the same tick. Sensing, joint, port and force steps then react to
        /// that state. TimeFixedUpdate updates the frame counters after everything else, and
        /// SyncFixedUpdate snapshots the tick's final values.
        /// </summary>
        void ServerTick(int tickID)
        {
            StatusFixedUpdate();
            StateFixedUpdate();
            SenseFixedUpdate();
            ColliderFixedUpdate();
            JointFixedUpdate();
            PortFixedUpdate();
            BalanceFixedUpdate();
            DriveFixedUpdate();
            AttractFixedUpdate();
            BumpFixedUpdate();
            PushFixedUpdate();
            TimeFixedUpdate();
            SyncFixedUpdate();
        }
        /// <summary>
        /// While the entity is outside the area of interest, both rigidbodies become kinematic,
        /// which stops their physics simulation; they resume when the flag returns.
        /// </summary>
        public override void UpdateAOIFlag(bool flag)
        {
            if (gameAuthority)
            {
                base.UpdateAOIFlag(flag);

                plateRig.isKinematic = !flag;
                baseRig.isKinematic = !flag;
            }
        }

        // 状态流程
        void StatusFixedUpdate()
        {
            // In DEACTIVATE, a fixed NPC rider is killed once per senseNPCResetFrame ticks of
            // waiting.
            if (this.state == NiceBoatState.DEACTIVATE)
            { 
                if (senseNPCTag && senseNPCCreature != null && stateActiveFrames[(int)NiceBoatState.DEACTIVATE] % senseNPCResetFrame == senseNPCResetFrame - 1)
                {
                    senseNPCCreature.creatureStatus.Die();
                }
            }
            else if (this.state == NiceBoatState.ACTIVATE)
            {
                // 存活代理
                if (status.liveType != EntityLiveType.DEAD)
                {
                    // The boat dies if any of these holds: the rider is dead, the boat has stayed
                    // overturned past balanceOverturnFrame, no limb has touched it for more than
                    // senseDeactivateFrame ticks, or either foot has been overloaded long enough.
                    if (senseCreature.creatureStatus.liveType == EntityLiveType.DEAD
                        || TimeCounter.TickID - balanceSafeTick > balanceOverturnFrame
                        || TimeCounter.TickID - senseActiveTick > senseDeactivateFrame
                        || Mathf.Max(senseResetFrameCounts[0], senseResetFrameCounts[1]) >= senseResetFrame)
                    {
                        status.Die();
                    }
                }
                // Once the boat is dead, a living rider sharing the boat's respawn area is killed
                // too. This ties the rider's death to the boat's, and the boat respawns on the
                // rider's respawn in the DEAD branch.
                if (status.liveType == EntityLiveType.DEAD)
                {
                    if (senseCreature.creatureStatus.liveType != EntityLiveType.DEAD && respawn.respawnArea == senseCreature.respawn.respawnArea)
                    {
                        senseCreature.creatureStatus.Die();
                        return;
                    }
                }
            }
            else if (this.state == NiceBoatState.DEAD)
            {
                // The boat respawns only on the tick the rider goes from DEAD to NORMAL. This ties
                // the boat's respawn to the rider's.
                if (senseCreature.creatureStatus.liveType == EntityLiveType.NORMAL && senseCreature.creatureStatus.liveTypeHistoryProperty.Prev == EntityLiveType.DEAD)
                {
                    status.Respawn();
                    return;
                }
            }
        }
        /// <summary>
        /// Moves the state at most one step per tick, since every transition returns at once. The
        /// rider and dock values it reads were set by SenseFixedUpdate and PortFixedUpdate on the
        /// previous tick, because those steps run after this one.
        /// </summary>
        void StateFixedUpdate()
        {
            if (this.state == NiceBoatState.DEACTIVATE)
            {
                if (status.liveType == EntityLiveType.DEAD)
                {
                    state = NiceBoatState.DEAD;
                    return;
                }
                // Activation needs a sensed rider and more than senseActivateFrame ticks since the
                // last tick with no limb contact.
                if (TimeCounter.TickID - senseInactiveTick > senseActivateFrame && senseCreature != null)
                {
                    state = NiceBoatState.ACTIVATE;
                    return;
                }
            }
            else if (this.state == NiceBoatState.ACTIVATE)
            {
                if (status.liveType == EntityLiveType.DEAD)
                {
                    state = NiceBoatState.DEAD;
                    return;
                }
                // A dock must have been chosen and be closer than portSnapDistance. With the 0.3
                // default, a distance of 0.2 ports the boat.
                if (portDockRuntime && portDistanceRuntime < portSnapDistance)
                {
                    state = NiceBoatState.PORTED;
                    return;
                }
            }
            else if (this.state == NiceBoatState.PORTED)
            {
                if (status.liveType == EntityLiveType.DEAD)
                {
                    state = NiceBoatState.DEAD;
                    return;
                }
            }
            else
            {
                // This branch covers DEAD. The boat returns to DEACTIVATE once the status reports
                // NORMAL again, for example after status.Respawn.
                if (status.liveType == EntityLiveType.NORMAL)
                {
                    state = NiceBoatState.DEACTIVATE;
                    return;
                }
            }
        }
        void SenseFixedUpdate()
        {
            if (state == NiceBoatState.DEACTIVATE)
            {
                // On entering DEACTIVATE, the previous rider and both foot counters are cleared,
                // so a new rider starts fresh.
                if (stateHistoryProperty.Prev != NiceBoatState.DEACTIVATE)
                {
                    senseCreature = null;
                    for (int i = 0; i < senseResetFrameCounts.Length; i++)
                        senseResetFrameCounts[i] = 0;
                }

                // Scans every touching limb, and the last match wins. Players qualify when
                // sensePlayerTag is set; NPCs qualify when senseNPCTag is set and they are the
                // configured NPC (or none is configured).
                if (limbChecker.limbList.Count > 0)
                {
                    int index = -1;
                    for (int i = 0; i < limbChecker.limbList.Count; i++)
                    {
                        if (sensePlayerTag && limbChecker.limbList[i].creature.IsPlayer)
                        {
                            index = i;
                        }
                        else if (senseNPCTag && limbChecker.limbList[i].creature.IsNPC)
                        {
                            if (senseNPCCreature == null || senseNPCCreature == limbChecker.limbList[i].creature)
                            {
                                index = i;
                            }
                        }
                    }
                    // When limbs touch but none qualifies, neither tick is updated and
                    // senseCreature keeps its value.
                    if (index >= 0)
                    {
                        senseActiveTick = TimeCounter.TickID;
                        senseCreature = limbChecker.limbList[index].creature;
                    }
                }
                else
                {
                    // Any tick without limbs restarts the activation wait and drops the rider.
                    senseInactiveTick = TimeCounter.TickID;
                    senseCreature = null;
                }
            }
            else if (state == NiceBoatState.ACTIVATE)
            {
                // In ACTIVATE, this keeps the contact and no-contact ticks current for the
                // deactivation timeout in StatusFixedUpdate.
                if (limbChecker.limbCount > 0)
                {
                    senseActiveTick = TimeCounter.TickID;
                }
                else
                {
                    senseInactiveTick = TimeCounter.TickID;
                }
                // Each foot's counter goes up by 1 while its joint force exceeds
                // senseResetFootForce and down by 1 otherwise. Short spikes therefore cancel out,
                // and only sustained load reaches senseResetFrame.
                for (int i = 0; i < senseResetFrameCounts.Length; i++)
                {
                    if (senseCreature.limbs[i].ragdoll.footPart.joint.currentForce.magnitude > senseResetFootForce)
                    {
                        senseResetFrameCounts[i] = Mathf.Min(senseResetFrameCounts[i] + 1, senseResetFrame);
                    }
                    else
                    {
                        senseResetFrameCounts[i] = Mathf.Max(senseResetFrameCounts[i] - 1, 0);
                    }
                }
            }
        }
        void ColliderFixedUpdate()
        {
            // On entering ACTIVATE, collisions are turned off between every dock's port colliders
            // and the first collider of each part of the rider's ragdoll.
            if (state == NiceBoatState.ACTIVATE && stateHistoryProperty.Prev != NiceBoatState.ACTIVATE)
            {
                foreach (var dock in portDockList)
                {
                    if (!dock) continue;
                    foreach (var collider in dock.portColliderList)
                    {
                        foreach (var senseRagdollPart in senseCreature.localRagdoll.GetAllParts())
                        {
                            Physics.IgnoreCollision(collider, senseRagdollPart.colliderList[0], true);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Applies joint settings once on entering each state, never every tick.
        /// </summary>
        void JointFixedUpdate()
        {
            if (state == NiceBoatState.DEACTIVATE)
            {
                if (stateHistoryProperty.Prev != NiceBoatState.DEACTIVATE)
                {
                    // With no connected body, connectedAnchor is a world-space point, so all six
                    // locked axes hold the plate at the respawn position.
                    plateJoint.autoConfigureConnectedAnchor = false;
                    plateJoint.connectedBody = null;
                    plateJoint.connectedAnchor = respawn.respawnPos;
                    plateJoint.xMotion = ConfigurableJointMotion.Locked;
                    plateJoint.yMotion = ConfigurableJointMotion.Locked;
                    plateJoint.zMotion = ConfigurableJointMotion.Locked;
                    plateJoint.angularXMotion = ConfigurableJointMotion.Locked;
                    plateJoint.angularYMotion = ConfigurableJointMotion.Locked;
                    plateJoint.angularZMotion = ConfigurableJointMotion.Locked;
                }
            }
            else if (state == NiceBoatState.ACTIVATE)
            {
                if (stateHistoryProperty.Prev != NiceBoatState.ACTIVATE)
                {
                    // When lockTag is set, a free joint is locked again; otherwise a locked joint
                    // is freed. Each case acts only if the joint is in the opposite mode.
                    if (lockTag)
                    {
                        if (plateJoint.xMotion == ConfigurableJointMotion.Free)
                        {
                            plateJoint.connectedAnchor = Vector3.zero;
                            plateJoint.xMotion = ConfigurableJointMotion.Locked;
                            plateJoint.yMotion = ConfigurableJointMotion.Locked;
                            plateJoint.zMotion = ConfigurableJointMotion.Locked;
                            plateJoint.angularXMotion = ConfigurableJointMotion.Locked;
                            plateJoint.angularYMotion = ConfigurableJointMotion.Locked;
                            plateJoint.angularZMotion = ConfigurableJointMotion.Locked;
                        }
                    }
                    else
                    {
                        if (plateJoint.xMotion == ConfigurableJointMotion.Locked)
                        {
                            plateJoint.xMotion = ConfigurableJointMotion.Free;
                            plateJoint.yMotion = ConfigurableJointMotion.Free;
                            plateJoint.zMotion = ConfigurableJointMotion.Free;
                            plateJoint.angularXMotion = ConfigurableJointMotion.Free;
                            plateJoint.angularYMotion = ConfigurableJointMotion.Free;
                            plateJoint.angularZMotion = ConfigurableJointMotion.Free;
                        }
                    }
                }
            }
            else if (state == NiceBoatState.PORTED)
            {
                if (stateHistoryProperty.Prev != NiceBoatState.PORTED)
                {
                    plateJoint.xMotion = ConfigurableJointMotion.Free;
                    plateJoint.yMotion = ConfigurableJointMotion.Free;
                    plateJoint.zMotion = ConfigurableJointMotion.Free;
                    plateJoint.angularXMotion = ConfigurableJointMotion.Free;
                    plateJoint.angularYMotion = ConfigurableJointMotion.Free;
                    plateJoint.angularZMotion = ConfigurableJointMotion.Free;
                }
            }
            else
            {
                if (stateHistoryProperty.Prev != NiceBoatState.DEAD)
                {
                    plateJoint.xMotion = ConfigurableJointMotion.Free;
                    plateJoint.yMotion = ConfigurableJointMotion.Free;
                    plateJoint.zMotion = ConfigurableJointMotion.Free;
                    plateJoint.angularXMotion = ConfigurableJointMotion.Free;
                    plateJoint.angularYMotion = ConfigurableJointMotion.Free;
                    plateJoint.angularZMotion = ConfigurableJointMotion.Free;
                }
            }
        }
        /// <summary>
        /// In ACTIVATE, picks the closest eligible dock each tick. On entering PORTED, it hands the
        /// boat to that dock.
        /// </summary>
        void PortFixedUpdate()
        {
            Vector3 gravityDir = Physics.gravity.normalized;
            if (state == NiceBoatState.ACTIVATE)
            {
                int index = -1;
                float distance = 800.0f;
                for (int i = 0; i < portDockList.Count; i++)
                {
                    // Eligible docks have a registered joint and free capacity, and their port
                    // zone is the force zone the boat is currently in.
                    if (portDockList[i] && portJointList[i] && portDockList[i].portedCount < portDockList[i].portCapacity && forceController.zone == portDockList[i].portZone)
                    {
                        float newDis = 800.0f;
                        if (plateRig.CompareTag(TAG_BOAT_INFLATED))
                        {
                            // Distance is the plate's offset from the dock measured along the
                            // dock's backward axis and clamped at 0, so a boat already past the
                            // dock plane reads 0. Inflated boats use transform positions, deflated
                            // boats use rigidbody positions.
                            newDis = Mathf.Max(Vector3.Dot(plateRig.transform.position - portDockList[i].portRig.transform.position, -portDockList[i].portRig.transform.forward), 0);
                        }
                        else if (plateRig.CompareTag(TAG_BOAT_DEFLATED))
                        {
                            newDis = Mathf.Max(Vector3.Dot(plateRig.position - portDockList[i].portRig.position, -portDockList[i].portRig.transform.forward), 0);
                        }

                        // The first eligible dock is always taken, and later ones only if strictly
                        // closer. With distances 0.5 then 0.2, the second dock wins.
                        if (index == -1 || newDis < distance)
                        {
                            index = i;
                            distance = newDis;
                        }
                    }
                }
                if (index >= 0)
                {
                    portDockRuntime = portDockList[index];
                    portDistanceRuntime = distance;
                }
                else
                {
                    portDockRuntime = null;
                    portDistanceRuntime = 800.0f;
                }
            }
            else if (state == NiceBoatState.PORTED)
            {
                if (stateHistoryProperty.Prev != NiceBoatState.PORTED)
                {
                    // Docking uses the dock selected while in ACTIVATE, which StateFixedUpdate
                    // required to be non-null.
                    portDockRuntime.Port(this);
                }
            }
        }
        void BalanceFixedUpdate()
        {
            Vector3 gravityDir = Physics.gravity.normalized;

            if (state != NiceBoatState.DEAD)
            {
                // Tilt in degrees: 0 when upright, 180 when upside down. The gravity zone is on
                // only while the tilt is at or below balanceGravityAngle.
                balanceAngle = Vector3.Angle(plateRig.transform.up, -gravityDir);
                if (balanceGravityZone)
                {
                    if (balanceAngle > balanceGravityAngle)
                    {
                        if (balanceGravityZone.gameObject.activeSelf)
                        {
                            this.balanceGravityZone.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        if (!balanceGravityZone.gameObject.activeSelf)
                        {
                            this.balanceGravityZone.gameObject.SetActive(true);
                        }
                    }
                }
            }
            else
            {
                balanceAngle = 0.0f;
                if (balanceGravityZone && balanceGravityZone.gameObject.activeSelf)
                {
                    this.balanceGravityZone.gameObject.SetActive(false);
                }
            }

            if (state != NiceBoatState.DEAD)
            {
                // The torque turns the plate's up axis toward the buoyancy submerge direction,
                // with the plate's angular velocity passed in, and is clamped to balanceTorqueMax.
                // It applies in every state except DEAD.
                balanceTorque = PhysicsUtility.CalculateAlignmentDirection(plateRig.transform.up, bouyancyBody.submergeDirection, plateRig.angularVelocity, balanceTorqueSpring, 0.05f);
                balanceTorque = Vector3.ClampMagnitude(balanceTorque, balanceTorqueMax);
                plateRig.AddTorque(balanceTorque);
            }

            // In DEAD the angle is forced to 0, so the safe tick keeps advancing and no overturn
            // time builds up before the next activation.
            if (balanceAngle > balanceOverturnAngle)
                balanceOverturnTick = TimeCounter.TickID;
            else
                balanceSafeTick = TimeCounter.TickID;
        }
        void DriveFixedUpdate()
        {
            driveVector = Vector3.zero;
            driveDirection = Vector3.zero;
            driveAlternateRatio = 0.0f;
            driveStompRatio = 0.0f;
            driveRatio = 0.0f;
            // Drive applies only to an inflated boat in ACTIVATE that is not tilted past
            // balanceGravityAngle.
            if (state == NiceBoatState.ACTIVATE && plateRig.CompareTag(TAG_BOAT_INFLATED) && balanceAngle < balanceGravityAngle)
            {
                var motion = senseCreature.motion;

                // A new limb contact while the rider is not squatting counts as a stomp and
                // restarts the stomp decay.
                if (limbChecker.limbEnterList.Count > 0 && motion.body.state != CreatureGoodMotionState.SQUAT)
                {
                    driveStompTick = TimeCounter.TickID;
                }

                // 驱动方向=感知水平单位方向
                driveVector = Vector3.ProjectOnPlane(senseCreature.core.coreRig.transform.position - plateRig.transform.position, bouyancyBody.submergeDirection);
                driveDirection = driveVector.normalized;

                // The smaller of the two stick accumulations sets this ratio, so both sticks must
                // be worked. Accumulations of 0.3 and 0.6 give 0.3 / 0.5 = 0.6.
                driveAlternateRatio = Mathf.Clamp01(Mathf.Min(motion.limbs[0].inputStickPullAccumulation, motion.limbs[1].inputStickPullAccumulation) / driveStickAlternateAccumulationMax);
                // Equals 1 on the stomp tick and reaches 0 after driveStompFrame ticks; 12 ticks
                // after a stomp with the default 24 it is 0.5.
                driveStompRatio = Mathf.Clamp01(1.0f - (TimeCounter.TickID - driveStompTick) / (float)driveStompFrame);
                // With the ratios above: 0.6 × 0.48 + 0.5 × 0.96 = 0.768.
                driveRatio = Mathf.Clamp01(driveAlternateRatio * driveAlternateRatioWeight + driveStompRatio * driveStompRatioWeight);

                // 接触水面时施加驱动力
                if (bouyancyBody.submergeRatio > driveSubmergeRatioThreshold)
                {
                    // Water-relative speed along the drive direction, mapped so attack speed gives
                    // 0 and sustain speed gives 1. At 8.0: (8.0 − 3.2) / 9.6 = 0.5, so Lerp yields
                    // half of driveAcc. Lerp clamps, so full force applies below 3.2 and none
                    // above 12.8.
                    float moveRatio = (Vector3.Project(Vector3.ProjectOnPlane(plateRig.velocity - bouyancyBody.submergeSpeed, bouyancyBody.submergeDirection), driveDirection).magnitude - driveAccHorizontalSpeedAttack) / (driveAccHorizontalSpeedSustain - driveAccHorizontalSpeedAttack);
                    Vector3 driveForce = Mathf.Lerp(driveAcc, 0.0f, moveRatio) * driveRatio * driveDirection;
                    plateRig.AddForce(driveForce, ForceMode.Acceleration);
                }
            }
        }
        void AttractFixedUpdate()
        {
            // 枚举状态
            bool attractMask = false;
            if (state == NiceBoatState.ACTIVATE)
            {
                attractMask = true;
            }
            else if (state == NiceBoatState.PORTED)
            {
                // While ported, the rider is still pulled in only on a deflated boat or when the
                // rider is an NPC.
                if (plateRig.CompareTag(TAG_BOAT_DEFLATED) || senseCreature.playerType == PlayerType.PT_NPC)
                {
                    attractMask = true;
                }
            }

            if (attractMask)
            {
                // 离斜牵引
                Vector3 tell = -Vector3.ProjectOnPlane(senseCreature.core.coreRig.transform.position - plateRig.transform.position, plateRig.transform.up);
                Vector3 tellDir = tell.normalized;
                float tellMag = tell.magnitude;
                // An offset of 0.25 gives a ratio of 0.5 and a step of 0.1. An offset of 0.6 gives
                // a full 0.2 step plus the 0.2 beyond the range, so it moves 0.4.
                float pullRatio = Mathf.Clamp01((tellMag - attractRangeMin) / (attractRangeMax - attractRangeMin));
                Vector3 attractLocal = tellDir * attractStep * pullRatio;
                Vector3 attractAbs = tellDir * Mathf.Max(tellMag - attractRangeMax, 0);
                foreach (var v in senseCreature.localRagdoll.GetAllParts())
                {
                    // Every ragdoll part moves by the same amount, which keeps the rider's pose
                    // while relocating it.
                    v.rigidbody.position += attractLocal + attractAbs;
                }

                // 速度限制
                Vector3 surfaceSpeed = Vector3.ProjectOnPlane(senseCreature.core.coreRig.velocity - plateRig.velocity, plateRig.transform.up);
                float surfaceSpeedMag = surfaceSpeed.magnitude;
                Vector3 surfaceSpeedDir = surfaceSpeed.normalized;
                if (surfaceSpeedMag > attractSpeedMax)
                {
                    Vector3 addSpeed = -surfaceSpeedDir * (surfaceSpeedMag - attractSpeedMax);
                    foreach (var v in senseCreature.localRagdoll.GetAllParts())
                    {
                        v.rigidbody.velocity += addSpeed;
                    }
                }
            }
        }
        /// <summary>
        /// Records at most one bump per tick, and none within bumpFrame ticks of the previous one.
        /// Only an inflated, living boat with a player rider can bump.
        /// </summary>
        void BumpFixedUpdate()
        {
            // 功能开关
            if (!plateRig.CompareTag(TAG_BOAT_INFLATED))
                return;
            // 唯一对象
            if (!senseCreature)
                return;
            // 玩家对象
            if (senseCreature.playerType != PlayerType.PT_Player)
                return;
            // 活体状态
            if (state == NiceBoatState.DEAD)
                return;

            // 碰撞流程
            if (TimeCounter.TickID - bumpTick > bumpFrame)
            {
                foreach (var colliderContacts in collisionCollector.collisionInfoDict)
                {
                    foreach (var contact in colliderContacts.Value)
                    {
                        // Only contacts that began this tick count; rope colliders and
                        // creature-layer colliders are skipped.
                        if (contact.collider == null) continue;
                        if (contact.enterTick != TimeCounter.TickID) continue;
                        if (contact.collider.CompareTag(TAG_BOAT_ROPE)) continue;
                        if (contact.collider.gameObject.layer == LayerMask.NameToLayer("Creature")) continue;
                        if (TimeCounter.TickID - bumpTick >= bumpFrame)
                        {
                            Vector3 speed = Vector3.ProjectOnPlane(contact.relativeVelocity, bouyancyBody.submergeDirection);
                            float speedClamp = speed.magnitude;
                            Vector3 bumpDirection = Vector3.ProjectOnPlane(contact.point - plateRig.transform.position, bouyancyBody.submergeDirection);
                            // Uses the contact's relative speed flattened onto the water plane.
                            float bumpRatio = Mathf.Clamp01((speedClamp - bumpHitSpeedMin) / (bumpHitSpeedMax - bumpHitSpeedMin));
                            float bumpVelocity = Mathf.Lerp(bumpVelocityMin, bumpVelocityMax, bumpRatio);
                            this.bumpTick = TimeCounter.TickID;
                            this.bumpRatio = bumpRatio;
                            this.bumpRig = contact.collider.attachedRigidbody;
                            // Break leaves only the inner loop. Later contacts fail the cooldown
                            // check above, because bumpTick now equals the current tick.
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Push force is non-zero only in ACTIVATE: the wall force inside a wall zone, the dock
        /// force in another zone while a dock is in range, and zero otherwise.
        /// </summary>
        void PushFixedUpdate()
        {
            if (state == NiceBoatState.ACTIVATE)
            {
                if (forceController.zone)
                {
                    if (forceController.zone.CompareTag(TAG_BOATZONE_WALL))
                    {
                        forceController.SetForceMagnitude(pushWallForce);
                    }
                    else
                    {
                        if (portDockRuntime)
                            forceController.SetForceMagnitude(pushDockForce);
                        else
                            forceController.SetForceMagnitude(0.0f);
                    }
                }
                else
                {
                    forceController.SetForceMagnitude(0.0f);
                }
            }
            else
            {
                forceController.SetForceMagnitude(0.0f);
            }
        }
        /// <summary>
        /// Runs after all other steps, so the counters read early in the next tick cover up to this
        /// tick. After three ticks in ACTIVATE, stateActiveFrames[ACTIVATE] is 3 and every other
        /// active entry is 0.
        /// </summary>
        void TimeFixedUpdate()
        {
            for (int i = 0; i < stateInactiveFrames.Length; i++)
            {
                if ((int)state == i)
                    stateInactiveFrames[i] = 0;
                else
                    stateInactiveFrames[i] = stateInactiveFrames[i] + 1;
            }
            for (int i = 0; i < stateActiveFrames.Length; i++)
            {
                if ((int)state == i)
                    stateActiveFrames[i] = stateActiveFrames[i] + 1;
                else
                    stateActiveFrames[i] = 0;
            }
        }
        /// <summary>
        /// Copies this tick's final values for replication. A missing rider is sent as entity ID
        /// −1.
        /// </summary>
        void SyncFixedUpdate()
        {
            syncState = state;
            syncSubmergeDirection = bouyancyBody.submergeDirection;
            syncPlateRigVelocity = plateRig.velocity;
            syncSenseCreatureEntityID = senseCreature ? (int)senseCreature.entityID.id : -1;
            syncDriveDirection = driveDirection;
            syncDriveStompTick = driveStompTick;
            syncBumpTick = bumpTick;
            syncBumpRatio = bumpRatio;
        }

        // 外部调用
        public void SetLockTag(bool targetLockTag) => this.lockTag = targetLockTag;

        // 状态同步
        // - 状态捕获
        public INetState CaptureState(SnapShot frameSnap)
        {
            // Allocates this boat's status record in the frame snapshot and fills it from the sync
            // fields.
            var boatState = frameSnap.AllocStatus(StatusType.NiceBoat) as NiceBoatNetState;
            boatState.state = syncState;
            boatState.plateRigVelocity = syncPlateRigVelocity;
            boatState.submergeDirection = syncSubmergeDirection;
            boatState.senseCreatureEntityID = syncSenseCreatureEntityID;
            boatState.driveDirection = syncDriveDirection;
            boatState.driveStompTick = syncDriveStompTick;
            boatState.bumpTick = syncBumpTick;
            boatState.bumpRatio = syncBumpRatio;
            return boatState;
        }
        /// <summary>
        /// Overwrites the sync fields with the received values.
        /// </summary>
        public override void RecvState(INetState targetNetState, int targetRemoteTick)
        {
            var boatState = (targetNetState as NiceBoatNetState);
            syncState = boatState.state;
            syncPlateRigVelocity = boatState.plateRigVelocity;
            syncSubmergeDirection = boatState.submergeDirection;
            syncSenseCreatureEntityID = boatState.senseCreatureEntityID;
            syncDriveDirection = boatState.driveDirection;
            syncDriveStompTick = boatState.driveStompTick;
            syncBumpTick = boatState.bumpTick;
            syncBumpRatio = boatState.bumpRatio;
        }
        // - 状态插值
        public void ApplyState(INetState targetNetState, int targetRemoteTick)
        {
            // Copies the received values straight into the sync fields, with no blending between
            // snapshots.
            var boatState = (targetNetState as NiceBoatNetState);
            syncState = boatState.state;
            syncPlateRigVelocity = boatState.plateRigVelocity;
            syncSubmergeDirection = boatState.submergeDirection;
            syncSenseCreatureEntityID = boatState.senseCreatureEntityID;
            syncDriveDirection = boatState.driveDirection;
            syncDriveStompTick = boatState.driveStompTick;
            syncBumpTick = boatState.bumpTick;
            syncBumpRatio = boatState.bumpRatio;
        }
    }
}
