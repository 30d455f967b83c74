/*
 * Drives a tethered balloon entity as a state machine that the authoritative side advances each
 * tick and other peers only mirror. On the authority, Tick runs a fixed pipeline: death checks,
 * then state transitions, then steps that react to a state edge (state against
 * stateHistoryProperty.Prev) by swapping joint springs, toggling colliders and changing attach
 * materials, then frame counters, then a copy into syncState. Only syncState crosses the network,
 * through CaptureState and ApplyState/RecvState, so clients rebuild the shrinking top collider
 * scale themselves from it. Init must run before Tick because it caches every child part the
 * pipeline reads.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Biped
{
    [SwitchSynchronizeClass]
    [StatusComponent(EntityComponentType.ECT_Balloon, StatusType.Balloon)]
    public class Balloon : EntityLogicComponent, INetComponent
    {
        [Header("Force")] [System.NonSerialized] public float upForce;
        [System.NonSerialized] public float disturbForce = 0.05f;
        [System.NonSerialized] public float disturbForceHeight = 1.5f;
        /// <summary>
        /// With a pad assigned, the balloon starts DEACTIVATE and waits for a limb on the pad;
        /// without one it starts INFLATE and skips every pad-driven transition, force and material
        /// rule.
        /// </summary>
        [Header("Pad")] public SupportPad supportPad;
        /// <summary>
        /// Top collider scale targets: 0.32 while DEACTIVATE and 1 otherwise, approached by 0.02
        /// per tick, so a full shrink from 1 to 0.32 takes 34 ticks.
        /// </summary>
        [Header("Collider")] [System.NonSerialized] public float normalTopColliderScale = 1f;
        [System.NonSerialized] public float deflateTopColliderScale = 0.32f;
        [System.NonSerialized] public float topColliderScaleStep = 0.02f;
        /// <summary>
        /// Spring values for the top joint's drives: the Normal values apply outside DEACTIVATE and
        /// the much softer Deflate values inside it, while damper and maximum force are shared by
        /// both.
        /// </summary>
        [Header("Drive")] [System.NonSerialized] public float positionDriveNormalSpring = 400;
        [System.NonSerialized] public float positionDriveDeflateSpring = 8;
        [System.NonSerialized] public float positionDriveDamper = 20;
        [System.NonSerialized] public float positionDriveMaximumForce = 800;
        [System.NonSerialized] public float rotationDriveNormalSpring = 800;
        [System.NonSerialized] public float rotationDriveDeflateSpring = 8;
        [System.NonSerialized] public float rotationDriveDamper = 4;
        [System.NonSerialized] public float rotationDriveMaximumForce = 3200;
        /// <summary>
        /// The edge-driven steps compare Value with Prev so they act once per transition instead of
        /// every tick.
        /// </summary>
        public HistoryProperty<BalloonState> stateHistoryProperty = new HistoryProperty<BalloonState>(count: 3, defaultValue: BalloonState.DEAD);
        [System.NonSerialized] public EntityStatus status;
        [System.NonSerialized] public EntityRespawn respawn;
        [System.NonSerialized] public SplineMoveObject splineMove;
        [System.NonSerialized] public SimpleRope rope;
        [System.NonSerialized] public CreatureAttachJoint attachJoint;
        [System.NonSerialized] public List<CreatureAttachMaterial> attachMatList;
        [System.NonSerialized] public Rigidbody topRig;
        [System.NonSerialized] public ConfigurableJoint topJoint;
        [System.NonSerialized] public BoxCollider topCollider;
        [System.NonSerialized] public Rigidbody bottomRig;
        [System.NonSerialized] public ConfigurableJoint bottomJoint;
        [System.NonSerialized] public BoxCollider bottomCollider;
        [System.NonSerialized] public List<Collider> colliderList;
        public bool useFixedUpdate = false;
        /// <summary>
        /// Per-state frame counters indexed by (int)state; a state whose value is 4 or more is
        /// counted in neither array.
        /// </summary>
        [System.NonSerialized] public int[] stateActiveFrames = new int[4];
        [System.NonSerialized] public int[] stateInactiveFrames = new int[4];
        [System.NonSerialized] public float topColliderScale = 1;
        /// <summary>
        /// Copied from topColliderScale on the authority and recomputed by
        /// ClientColliderFixedUpdate elsewhere, because the net state carries no scale.
        /// </summary>
        [System.NonSerialized] public float syncTopColliderScale = 1;
        /// <summary>
        /// Number of ticks a balloon may stay in LEAK, set by Leak and compared with
        /// stateActiveFrames in StatusFixedUpdate.
        /// </summary>
        [System.NonSerialized] public int leakFrameCountdown;

        public override EntityComponentType ComponentType => EntityComponentType.ECT_Balloon;

        public BalloonState state
        {
            get { return stateHistoryProperty.Value; }
            set { stateHistoryProperty.Value = value; }
        }
        /// <summary>
        /// The only balloon value written into BalloonNetState; the authority sets it at the end of
        /// each tick and receivers set it from the network.
        /// </summary>
        [System.NonSerialized] public BalloonState syncState;

        override public void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);

            status = GetComponent<EntityStatus>();
            respawn = GetComponent<EntityRespawn>();
            splineMove = GetComponentInChildren<SplineMoveObject>();
            rope = GetComponentInChildren<SimpleRope>();
            // Rescales the top anchor's upward force by 60 × fixedDeltaTime; with a 0.02 s step
            // the y force is multiplied by 1.2, so 10 becomes 12.
            if (useFixedUpdate)
            {
                var force = transform.Find("TopAnchor").GetComponent<ConstantForce>();
                var newforce = force.force;
                newforce.y *= 60 * Time.fixedDeltaTime;
                force.force = newforce;
            }

            // Top and Bottom children, each with a Collider child, must exist, since every lookup
            // result is dereferenced without a null check.
            var top = transform.Find("Top");
            topRig = top.GetComponent<Rigidbody>();
            topJoint = top.GetComponent<ConfigurableJoint>();
            topCollider = top.Find("Collider").GetComponent<BoxCollider>();

            var bottom = transform.Find("Bottom");
            bottomRig = bottom.GetComponent<Rigidbody>();
            bottomJoint = bottom.GetComponent<ConfigurableJoint>();
            bottomCollider = bottom.Find("Collider").GetComponent<BoxCollider>();

            colliderList = new List<Collider>();
            var colliders = GetComponentsInChildren<Collider>();
            // Trigger colliders are left out so that death and revival only switch the solid
            // colliders and never the triggers.
            foreach (var collider in colliders)
            {
                if (collider.isTrigger)
                    continue;
                colliderList.Add(collider);
            }

            attachJoint = GetComponentInChildren<CreatureAttachJoint>();
            attachJoint.detachJoint = bottomJoint;
            attachMatList = new List<CreatureAttachMaterial>(GetComponentsInChildren<CreatureAttachMaterial>());
            // Every attach material starts NORMAL; MaterialFixedUpdate raises them to BASE only
            // when an anchored balloon inflates.
            foreach (var mat in attachMatList)
            {
                mat.type = CreatureAttachMaterialType.NORMAL;
            }

            // State and its synced copy start from the same value so no state change is published
            // before the first tick.
            state = supportPad ? BalloonState.DEACTIVATE : BalloonState.INFLATE;
            syncState = supportPad ? BalloonState.DEACTIVATE : BalloonState.INFLATE;
        }

        public override void Tick(int tickID)
        {
            // Only the game authority simulates; other peers run just the collider scale animation
            // from the received syncState.
            if (gameAuthority)
            {
                ServerTick(tickID);
                return;
            }
            ClientTick(tickID);
        }

        private void ServerTick(int tickID)
        {
            // Order matters: the state is settled before the joint, collider and material steps
            // read its edge, the counters advance after that, and SyncFixedUpdate runs last so the
            // published state is the tick's final one.
            StatusFixedUpdate();
            StateFixedUpdate();
            JointFixedUpdate();
            ColliderFixedUpdate();
            ForceFixedUpdate();
            MoveFixedUpdate();
            MaterialFixedUpdate();
            TimeFixedUpdate();
            SyncFixedUpdate();
        }

        private void ClientTick(int tickID)
        {
            ClientColliderFixedUpdate();
        }

        private void StatusFixedUpdate()
        {
            if (state == BalloonState.INFLATE)
            {
                // An anchored balloon whose rope has broken dies as soon as no attach material
                // holds a limb; an empty material list counts as nothing held.
                if (supportPad && attachJoint.breakTag)
                {
                    var allNoneLimbCount = true;
                    for (int i = 0; i < attachMatList.Count; i++)
                    {
                        if (attachMatList[i].limbCount > 0)
                        {
                            allNoneLimbCount = false;
                            break;
                        }
                    }
                    if (allNoneLimbCount)
                    {
                        status.Die();
                        return;
                    }
                }
            }
            else if (state == BalloonState.LEAK)
            {
                // Dies once the LEAK counter exceeds the countdown: with a countdown of 30 the
                // check first passes on a tick where the counter reads 31.
                if (stateActiveFrames[(int)BalloonState.LEAK] > leakFrameCountdown)
                {
                    status.Die();
                }
            }
        }

        private void StateFixedUpdate()
        {
            // DEACTIVATE goes to DEAD when the entity is dead, and inflates when a limb is on the
            // pad and the rope is intact.
            if (state == BalloonState.DEACTIVATE)
            {
                if (status.liveType == EntityLiveType.DEAD)
                {
                    state = BalloonState.DEAD;
                    return;
                }

                if (supportPad && supportPad.attachMat.limbCount > 0 && !attachJoint.breakTag)
                {
                    state = BalloonState.INFLATE;
                    return;
                }
            }
            else if (state == BalloonState.INFLATE)
            {
                if (status.liveType == EntityLiveType.DEAD)
                {
                    state = BalloonState.DEAD;
                    return;
                }

                // Taking every limb off the pad while the rope is intact moves an inflated balloon
                // to DEFLATE.
                if (supportPad && supportPad.attachMat.limbCount == 0 && !attachJoint.breakTag)
                {
                    state = BalloonState.DEFLATE;
                    return;
                }
            }
            else if (state == BalloonState.LEAK)
            {
                if (status.liveType == EntityLiveType.DEAD)
                {
                    state = BalloonState.DEAD;
                    return;
                }
            }
            else if (status.liveType == EntityLiveType.NORMAL)
            {
                // Any state not matched above, including DEAD and DEFLATE, returns to the starting
                // state as soon as the entity lives normally, so DEFLATE is left on the next such
                // tick.
                state = supportPad ? BalloonState.DEACTIVATE : BalloonState.INFLATE;
            }
        }

        private void JointFixedUpdate()
        {
            // Reconnects the rope attachment on the tick the balloon leaves DEAD.
            if ((state != BalloonState.DEAD) && (stateHistoryProperty.Prev == BalloonState.DEAD))
            {
                attachJoint.Connect();
            }

            if (state != BalloonState.DEACTIVATE)
            {
                // Leaving DEACTIVATE restores the stiff springs, 400 for position and 800 for
                // rotation, so the top holds its pose again.
                if (stateHistoryProperty.Prev == BalloonState.DEACTIVATE)
                {
                    var positionDrive = new JointDrive
                    {
                        positionSpring = positionDriveNormalSpring,
                        positionDamper = positionDriveDamper,
                        maximumForce = positionDriveMaximumForce
                    };
                    var rotationDrive = new JointDrive
                    {
                        positionSpring = rotationDriveNormalSpring,
                        positionDamper = rotationDriveDamper,
                        maximumForce = rotationDriveMaximumForce
                    };
                    topJoint.xDrive = positionDrive;
                    topJoint.yDrive = positionDrive;
                    topJoint.zDrive = positionDrive;
                    topJoint.slerpDrive = rotationDrive;
                }
            }
            else
            {
                // Entering DEACTIVATE drops both springs to 8 and lets the top sag; the drives are
                // written only on these two edges and keep their values between them.
                if (stateHistoryProperty.Prev != BalloonState.DEACTIVATE)
                {
                    var positionDrive = new JointDrive
                    {
                        positionSpring = positionDriveDeflateSpring,
                        positionDamper = positionDriveDamper,
                        maximumForce = positionDriveMaximumForce
                    };
                    var rotationDrive = new JointDrive
                    {
                        positionSpring = rotationDriveDeflateSpring,
                        positionDamper = rotationDriveDamper,
                        maximumForce = rotationDriveMaximumForce
                    };
                    topJoint.xDrive = positionDrive;
                    topJoint.yDrive = positionDrive;
                    topJoint.zDrive = positionDrive;
                    topJoint.slerpDrive = rotationDrive;
                }
            }
        }
        
        private void ColliderFixedUpdate()
        {
            // Scaling the collider's transform uniformly makes the top collider shrink or grow
            // over several ticks instead of snapping.
            topColliderScale = Mathf.MoveTowards(topColliderScale, state == BalloonState.DEACTIVATE ? deflateTopColliderScale : normalTopColliderScale, topColliderScaleStep);
            topCollider.transform.localScale = Vector3.one * topColliderScale;

            if (state == BalloonState.DEAD)
            {
                // Colliders are switched only on the DEAD edges, so a dead balloon has no solid
                // collision until it leaves DEAD.
                if (stateHistoryProperty.Prev != BalloonState.DEAD)
                {
                    foreach (var collider in colliderList)
                    {
                        collider.enabled = false;
                    }
                }
            }
            else
            {
                if (stateHistoryProperty.Prev == BalloonState.DEAD)
                {
                    foreach (var collider in colliderList)
                    {
                        collider.enabled = true;
                    }
                }
            }
        }

        private void ForceFixedUpdate()
        {
            if (!supportPad)
            {
                return;
            }
            if (state == BalloonState.DEACTIVATE)
            {
                // A deactivated anchored balloon that has risen above 1.5 in local height gets a
                // push of 0.05 along its forward axis on every tick it stays there.
                if (topRig.transform.localPosition.y > disturbForceHeight)
                {
                    topRig.AddForce(topRig.transform.forward * disturbForce, ForceMode.Force);
                }
            }
        }

        private void MoveFixedUpdate()
        {
            // Resets the spline movement on the tick the entity revives, judged by the live-type
            // history rather than by the balloon state.
            if ((status.liveType != EntityLiveType.DEAD) && (status.liveTypeHistoryProperty.Prev == EntityLiveType.DEAD))
            {
                splineMove.ResetMove();
            }
        }

        /// <summary>
        /// Only syncState is taken from the network; the authoritative state and its history are
        /// not touched on receivers.
        /// </summary>
        override public void RecvState(INetState targetNetState, int targetRemoteTick)
        {
            BalloonNetState stateRemote = targetNetState as BalloonNetState;
            if (stateRemote.state != syncState)
            {
                syncState = stateRemote.state;
            }
        }

        private void MaterialFixedUpdate()
        {
            // Each branch rewrites the material types once, on entering DEAD, DEACTIVATE or
            // INFLATE; LEAK and any other state keep the types last set.
            if (state == BalloonState.DEAD)
            {
                if (stateHistoryProperty.Prev != BalloonState.DEAD)
                {
                    foreach (var mat in attachMatList)
                    {
                        mat.type = CreatureAttachMaterialType.NORMAL;
                    }
                }
            }
            else if (state == BalloonState.DEACTIVATE)
            {
                if (stateHistoryProperty.Prev != BalloonState.DEACTIVATE)
                {
                    foreach (var mat in attachMatList)
                    {
                        mat.type = CreatureAttachMaterialType.NORMAL;
                    }
                }
            }
            else if (state == BalloonState.INFLATE)
            {
                if (stateHistoryProperty.Prev != BalloonState.INFLATE)
                {
                    foreach (var mat in attachMatList)
                    {
                        // Only an anchored balloon turns its materials into BASE when it inflates.
                        mat.type = supportPad ? CreatureAttachMaterialType.BASE : CreatureAttachMaterialType.NORMAL;
                    }
                }
            }

            // Runs on every tick for anchored balloons: a broken rope resets the pad material to
            // NORMAL and makes the balloon's materials non-detachable, while an intact rope
            // promotes a NORMAL pad material to SUPPORT and makes them detachable; other pad
            // material types are left alone.
            if (supportPad)
            {
                if (attachJoint.breakTag)
                {
                    if (supportPad.attachMat.type != CreatureAttachMaterialType.NORMAL)
                    {
                        supportPad.attachMat.type = CreatureAttachMaterialType.NORMAL;
                    }
                    foreach (var mat in attachMatList)
                    {
                        if (mat.detachableTag)
                        {
                            mat.detachableTag = false;
                        }
                    }
                }
                else
                {
                    if (supportPad.attachMat.type == CreatureAttachMaterialType.NORMAL)
                    {
                        supportPad.attachMat.type = CreatureAttachMaterialType.SUPPORT;
                    }
                    foreach (var mat in attachMatList)
                    {
                        if (!mat.detachableTag)
                        {
                            mat.detachableTag = true;
                        }
                    }
                }
            }
        }

        private void TimeFixedUpdate()
        {
            // stateActiveFrames counts consecutive ticks spent in a state and is 0 otherwise,
            // while stateInactiveFrames counts ticks away from it and is 0 while in it; after
            // three ticks in LEAK that followed INFLATE, LEAK's active count and INFLATE's
            // inactive count are both 3.
            for (int i = 0; i < stateInactiveFrames.Length; i++)
            {
                stateInactiveFrames[i] = ((int)state == i) ? 0 : stateInactiveFrames[i] + 1;
            }
            for (int i = 0; i < stateActiveFrames.Length; i++)
            {
                stateActiveFrames[i] = ((int)state == i) ? stateActiveFrames[i] + 1 : 0;
            }
        }

        private void SyncFixedUpdate()
        {
            if (syncState != state)
            {
                syncState = state;
            }
            // Copied on every tick so effects on the authority read the exact simulated scale.
            syncTopColliderScale = topColliderScale;
        }

        private void ClientColliderFixedUpdate()
        {
            // Repeats the authority's MoveTowards rule with syncState in place of state, so
            // clients reach the same 0.32 or 1 target at the same 0.02 per tick.
            syncTopColliderScale = Mathf.MoveTowards(syncTopColliderScale, syncState == BalloonState.DEACTIVATE ? deflateTopColliderScale : normalTopColliderScale, topColliderScaleStep);
        }

        /// <summary>
        /// Starts a timed leak only from INFLATE and ignores calls in every other state, so a leak
        /// cannot restart or revive a balloon; the countdown is measured in ticks counted by
        /// TimeFixedUpdate.
        /// </summary>
        [SwitchSynchronizeMethod]
        public void Leak(int targetLeakFrameCountdown)
        {
            if (state == BalloonState.INFLATE)
            {
                leakFrameCountdown = targetLeakFrameCountdown;
                state = BalloonState.LEAK;
            }
        }

        public INetState CaptureState(SnapShot frameSnap)
        {
            // Publishes syncState, not state, into a BalloonNetState allocated from the snapshot.
            BalloonNetState _state = frameSnap.AllocStatus(StatusType.Balloon) as BalloonNetState;
            _state.state = syncState;
            return _state;
        }

        public void ApplyState(INetState targetNetState, int targetRemoteTick)
        {
            // Does the same as RecvState: only syncState changes.
            BalloonNetState stateRemote = targetNetState as BalloonNetState;
            if (stateRemote.state != syncState)
            {
                syncState = stateRemote.state;
            }
        }
    }
}
