/*
 * Simulates a lever with discrete gears that a creature shifts by holding the input stick sideways
 * while its limb is on the handle. Only the authority simulates, and only while AOISystem reports
 * the lever nearby. Each tick it updates the handle activation counter, the attach material, the
 * collider, pull accumulation and gear changes, and the joint angle, then copies the results into
 * the sync fields. CaptureState reads only the sync fields, and RecvState and ApplyState write
 * only them, which is how GoodLeverEffect sees lever state on every peer. BreakHandle frees the
 * joint and freezes the gear logic permanently.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

namespace Biped
{
    [StatusComponent(EntityComponentType.ECT_Lever, StatusType.GoodLever)]
    public class GoodLever : EntityLogicComponent, INetComponent
    {
        [Header("Basic")]
        public int startGearIndex;
        /// <summary>
        /// Gears run from 0 to gearCount - 1; PullFixedUpdate only starts accumulating in a
        /// direction that has room to move.
        /// </summary>
        public int gearCount = 2;
        /// <summary>
        /// Example with 16: the first held tick sets the direction and resets the count to 0, and
        /// each later tick adds 1, so the gear shifts on the 17th consecutive tick.
        /// </summary>
        public int accumulationFrame = 16;
        
        /// <summary>
        /// The total sweep in degrees, split evenly between the gears by AngleFixedUpdate.
        /// </summary>
        [NonSerialized, Header("Pull")] public float pullFullAngle = 75f;
        /// <summary>
        /// The most pullAngle may change per tick, in degrees.
        /// </summary>
        [NonSerialized] public float pullAngleStep = 8f;
        [NonSerialized] public int pullCooldownFrame = 24;
        
        /// <summary>
        /// Stick magnitude must exceed this before a push counts.
        /// </summary>
        [NonSerialized, Header("Accumulation")] public float accumulationMagnitudeThreshold = 0.9f;
        /// <summary>
        /// A push counts only within this many degrees of the base's right or left axis; 64 + 64
        /// &lt; 180, so the two cones never overlap.
        /// </summary>
        [NonSerialized] public float accumulationAngleThreshold = 64f;
        
        /// <summary>
        /// The handle activation counter must reach this value before the handle material switches
        /// to REACH.
        /// </summary>
        [NonSerialized, Header("Handle")] public int handleActivateFrame = 8;
        
        /// <summary>
        /// Radius around the base used in Init to find scene colliders whose collisions with the
        /// lever are ignored.
        /// </summary>
        [NonSerialized, Header("Collider")] public float colliderIgnoreRadius = 4f;
        /// <summary>
        /// The handle collider center is interpolated between these two points according to the
        /// activation counter.
        /// </summary>
        [NonSerialized] public Vector3 colliderActivateCenter = new Vector3(0f, -0.25f, 0f);
        [NonSerialized] public Vector3 colliderDeactivateCenter = new Vector3(0f, -1.25f, 0f);
        
        [Header("Pad")]
        public SupportPad supportPad;
        [NonSerialized] public Rigidbody handleRig;
        [NonSerialized] public ConfigurableJoint handleJoint;
        [NonSerialized] public CreatureAttachMaterial handleAttachMat;
        [NonSerialized] public BoxCollider handleCollider;
        [NonSerialized] public Rigidbody baseRig;
        [NonSerialized] public BoxCollider baseCollider;
        [NonSerialized] public Collider[] ignoreColliders;
        [NonSerialized] public int gearIndex;
        [NonSerialized] public CreatureLimb pullCreatureLimb;
        [NonSerialized] public float pullAngle;
        /// <summary>
        /// Holds the TickID of the last gear shift; GoodLeverEffect watches for it to increase.
        /// </summary>
        [NonSerialized] public int pullCooldownTick;
        
        [NonSerialized] public int handleActivateFrameRuntime;
        [NonSerialized] public int accumulationFrameRuntime;
        [NonSerialized] public int pullCooldownFrameRuntime = 1;
        /// <summary>
        /// -1 for a push toward a lower gear, 1 for a higher gear, and 0 when not accumulating.
        /// </summary>
        [NonSerialized] public int accumulationDirection;
        [NonSerialized] public bool breakHandleTag;
        
        [NonSerialized, Header("Optimization")] public float aoiTickDistance = 15f;
        
        /// <summary>
        /// Copies of the simulation values, written at the end of each server tick or from received
        /// state, and read by CaptureState and GoodLeverEffect.
        /// </summary>
        [NonSerialized] public int syncAccumulationDirection;
        [NonSerialized] public int syncPullCooldownTick;
        [NonSerialized] public int syncGearIndex;
        [NonSerialized] public bool syncBreakHandleTag;

        [NonSerialized] public float breakHandleImpulse = 48f;

        public override EntityComponentType ComponentType => EntityComponentType.ECT_Lever;

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            
            // The handle and base are found as children named "Handle" and "Base", which must
            // exist.
            gearIndex = startGearIndex;
            
            accumulationDirection = 0;
            pullCooldownFrameRuntime = 0;
            accumulationFrameRuntime = 0;

            var handleTrans = transform.Find("Handle");
            handleRig = handleTrans.GetComponent<Rigidbody>();
            handleJoint = handleTrans.GetComponent<ConfigurableJoint>();
            handleAttachMat = handleTrans.GetComponent<CreatureAttachMaterial>();
            handleCollider = handleTrans.GetComponentInChildren<BoxCollider>();

            var baseTrans = transform.Find("Base");
            baseRig = baseTrans.GetComponent<Rigidbody>();
            baseCollider = baseTrans.GetComponentInChildren<BoxCollider>();

            var layerMask = LayerMask.GetMask("StaticScene", "Default");
            // Collisions are disabled between the handle and base and every StaticScene or Default
            // collider within colliderIgnoreRadius, and between the handle and base themselves.
            ignoreColliders = Physics.OverlapSphere(baseRig.position, colliderIgnoreRadius, layerMask, QueryTriggerInteraction.Ignore);
            for (var i = 0; i < ignoreColliders.Length; i++)
            {
                Physics.IgnoreCollision(handleCollider, ignoreColliders[i]);
                Physics.IgnoreCollision(baseCollider, ignoreColliders[i]);
            }
            Physics.IgnoreCollision(handleCollider, baseCollider);
        }

        public override void Tick(int tickID)
        {
            // Peers without authority run no simulation; their sync fields change only through
            // RecvState and ApplyState.
            if (gameAuthority)
            {
                ServerTick();
            }
        }

        private void ServerTick()
        {
            // With nobody nearby, the whole tick is skipped and every counter and the angle stay
            // frozen.
            if (!AOISystem.IsNearBy(gameObject.transform.position, aoiTickDistance))
            {
                return;
            }
            
            // The order matters. The activation counter is updated before the material and
            // collider read it. The gear changes before AngleFixedUpdate aims at it. Sync runs
            // last, so it copies this tick's results.
            HandleFixedUpdate();
            MaterialFixedUpdate();
            ColliderFixedUpdate();
            PullFixedUpdate();
            AngleFixedUpdate();
            SyncFixedUpdate();
        }

        private void HandleFixedUpdate()
        {
            if (supportPad == null)
            {
                return;
            }
            
            if (breakHandleTag)
            {
                // A broken handle keeps the counter at its maximum.
                handleActivateFrameRuntime = handleActivateFrame;
            }
            else
            {
                // The counter rises by one per tick while any limb is on the pad and falls
                // otherwise, clamped to the range 0 to handleActivateFrame; with 8, a limb must
                // stay 8 ticks before the handle activates.
                if (supportPad.attachMat.limbCount > 0)
                {
                    handleActivateFrameRuntime = Mathf.Min(handleActivateFrameRuntime + 1, handleActivateFrame);
                }
                else
                {
                    handleActivateFrameRuntime = Mathf.Max(handleActivateFrameRuntime- 1, 0);
                }
            }
        }

        private void MaterialFixedUpdate()
        {
            if (supportPad == null)
            {
                return;
            }
            
            if (breakHandleTag)
            {
                handleAttachMat.type = CreatureAttachMaterialType.REACH;
                return;
            }
            
            // The handle material is REACH only once the counter is full, and NONE otherwise.
            if (handleActivateFrameRuntime >= handleActivateFrame)
            {
                handleAttachMat.type = CreatureAttachMaterialType.REACH;
            }
            else
            {
                handleAttachMat.type = CreatureAttachMaterialType.NONE;
            }
        }

        private void ColliderFixedUpdate()
        {
            if (supportPad == null)
            {
                return;
            }
            
            if (breakHandleTag)
            {
                handleCollider.center = colliderActivateCenter;
            }
            else
            {
                // Example: a counter of 4 out of 8 gives a ratio of 0.5 and a center of (0, -0.75,
                // 0), halfway between the deactivated and activated centers.
                var frameRatio = Mathf.Clamp01(1.0f * handleActivateFrameRuntime / handleActivateFrame);
                handleCollider.center = Vector3.Lerp(colliderDeactivateCenter, colliderActivateCenter, frameRatio);
            }
        }
        
        private void PullFixedUpdate()
        {
            if (breakHandleTag)
            {
                // After a break, the cooldown is cleared and no gear change is processed again.
                pullCooldownFrameRuntime = 0;
                return;
            }
            
            // During cooldown the input is ignored and the accumulation direction is kept, so
            // holding on continues from a count of 0. Example with the defaults: one shift, 24
            // cooldown ticks, then 16 more ticks, so a continuous hold shifts every 40 ticks.
            if (pullCooldownFrameRuntime > 0)
            {
                pullCooldownFrameRuntime--;
                return;
            }
            
            if (handleAttachMat.limbList.Count > 0)
            {
                // Only the first limb attached to the handle drives the lever.
                var limb = handleAttachMat.limbList[0];
                var limbGoodMotion = limb.creature.motion.limbs[limb.limbIndex];
                var pushDir = limbGoodMotion.inputStickCamDirection;

                if (limbGoodMotion.inputStickCamMagnitude > accumulationMagnitudeThreshold)
                {
                    // A push toward the base's left lowers the gear and a push toward its right
                    // raises it. At the end gear, pushing further resets accumulation instead.
                    if (Vector3.Angle(pushDir, -baseRig.transform.right) < accumulationAngleThreshold)
                    {
                        if (gearIndex > 0)
                        {
                            if (accumulationDirection == -1)
                            {
                                accumulationFrameRuntime++;
                            }
                            else
                            {
                                accumulationFrameRuntime = 0;
                                accumulationDirection = -1;
                            }
                        }
                        else
                        {
                            accumulationFrameRuntime = 0;
                            accumulationDirection = 0;
                        }
                    }
                    else if (Vector3.Angle(pushDir, baseRig.transform.right) < accumulationAngleThreshold)
                    {
                        if (gearIndex < gearCount - 1)
                        {
                            if (accumulationDirection == 1)
                            {
                                accumulationFrameRuntime++;
                            }
                            else
                            {
                                accumulationFrameRuntime = 0;
                                accumulationDirection = 1;
                            }
                        }
                        else
                        {
                            accumulationFrameRuntime = 0;
                            accumulationDirection = 0;
                        }
                    }
                    else
                    {
                        accumulationFrameRuntime = 0;
                        accumulationDirection = 0;
                    }
                }
                else
                {
                    accumulationFrameRuntime = 0;
                    accumulationDirection = 0;
                }
                
                pullCreatureLimb = limb;

                // Accumulation only runs in a direction with room, so adding the direction keeps
                // gearIndex within 0 to gearCount - 1.
                if (accumulationDirection != 0)
                {
                    if (accumulationFrameRuntime >= accumulationFrame)
                    {
                        gearIndex += accumulationDirection;
                        accumulationFrameRuntime = 0;
                        
                        pullCooldownFrameRuntime = pullCooldownFrame;
                        // Stamping the tick lets GoodLeverEffect detect the shift through
                        // syncPullCooldownTick.
                        pullCooldownTick = TimeCounter.TickID;
                    }
                }
            }
            else
            {
                // With no limb on the handle, any partial accumulation is lost.
                accumulationFrameRuntime = 0;
                accumulationDirection = 0;
            }
        }

        private void AngleFixedUpdate()
        {
            if (breakHandleTag)
            {
                return;
            }
            
            // Example: 75 degrees with 2 gears gives 75 per gear and targets of -37.5 and 37.5;
            // with 3 gears the targets are -37.5, 0 and 37.5. Max(…, 1) keeps a single gear from
            // dividing by zero.
            var degPerGear = pullFullAngle / Mathf.Max(gearCount - 1, 1);
            var targetPullAngle = -0.5f * pullFullAngle + degPerGear * gearIndex;
            
            // At 8 degrees per tick, a swing from -37.5 to 37.5 takes 10 ticks.
            pullAngle = Mathf.MoveTowards(pullAngle, targetPullAngle, pullAngleStep);
            
            {
                // Joint limits 1 degree either side of pullAngle hold the handle at the current
                // angle.
                SoftJointLimit lowLimit = new SoftJointLimit();
                lowLimit.limit = pullAngle - 1f;
                SoftJointLimit highLimit = new SoftJointLimit();
                highLimit.limit = pullAngle + 1f;
                handleJoint.lowAngularXLimit = lowLimit;
                handleJoint.highAngularXLimit = highLimit;
            }
            
            // AddForce also wakes a sleeping Rigidbody, so the new joint limits take effect; the
            // force itself is negligible.
            handleRig.AddForce(handleRig.transform.forward * 1e-3f);
        }
        
        private void SyncFixedUpdate()
        {
            syncAccumulationDirection = accumulationDirection;
            syncPullCooldownTick = pullCooldownTick;
            syncGearIndex = gearIndex;
            syncBreakHandleTag = breakHandleTag;
        }

        /// <summary>
        /// Sets the gear directly, starts the cooldown and stamps the tick, so GoodLeverEffect
        /// treats it like a pull. The index is not range-checked.
        /// </summary>
        public void SetLeverIndex(int targetGearIndex)
        {
            gearIndex = targetGearIndex;
            pullCooldownFrameRuntime = pullCooldownFrame;
            pullCooldownTick = TimeCounter.TickID;
            accumulationFrameRuntime = 0;
        }
        
        /// <summary>
        /// Sets the gear without stamping pullCooldownTick, so GoodLeverEffect plays no pull
        /// vibration; the gear-change sound still plays once syncGearIndex changes.
        /// </summary>
        public void SetLeverIndexWithoutInvoking(int targetLeverIndex)
        {
            gearIndex = targetLeverIndex;
            pullCooldownFrame = 24;
            accumulationFrameRuntime = 0;
        }

        /// <summary>
        /// Runs only once. It restores collisions between the handle and the nearby scene colliders
        /// (the base and handle still ignore each other), frees every joint axis, and flings the
        /// handle along the first attached limb's stick direction.
        /// </summary>
        public void BreakHandle()
        {
            if (!breakHandleTag)
            {
                for (var i = 0; i < ignoreColliders.Length; i++)
                {
                    Physics.IgnoreCollision(handleCollider, ignoreColliders[i], false);
                }

                handleJoint.xMotion = ConfigurableJointMotion.Free;
                handleJoint.yMotion = ConfigurableJointMotion.Free;
                handleJoint.zMotion = ConfigurableJointMotion.Free;
                handleJoint.angularXMotion = ConfigurableJointMotion.Free;
                handleJoint.angularYMotion = ConfigurableJointMotion.Free;
                handleJoint.angularZMotion = ConfigurableJointMotion.Free;
                
                if (handleAttachMat.limbList.Count > 0)
                {
                    var limb = handleAttachMat.limbList[0];
                    var inputStickCamDir = limb.creature.motion.limbs[limb.limbIndex].inputStickCamDirection;
                    handleRig.AddForceAtPosition(inputStickCamDir * breakHandleImpulse, handleRig.position, ForceMode.Impulse);
                }
                
                breakHandleTag = true;
            }
        }
        
        /// <summary>
        /// Reads the values SyncFixedUpdate copied on the last server tick, not the live simulation
        /// fields.
        /// </summary>
        public INetState CaptureState(SnapShot frameSnap)
        {
            var targetNetState = frameSnap.AllocStatus(StatusType.GoodLever) as GoodLeverNetState;
            targetNetState.gearIndex = syncGearIndex;
            targetNetState.pullCooldownTick = syncPullCooldownTick;
            targetNetState.accumulationDirection = syncAccumulationDirection;
            targetNetState.breakHandleTag = syncBreakHandleTag;
            return targetNetState;
        }
        
        /// <summary>
        /// Only the sync fields are written; gearIndex and the other simulation fields are left
        /// unchanged.
        /// </summary>
        public override void RecvState(INetState targetNetState, int targetRemoteTick)
        {
            var state = targetNetState as GoodLeverNetState;
            syncGearIndex = state.gearIndex;
            syncPullCooldownTick = state.pullCooldownTick;
            syncAccumulationDirection = state.accumulationDirection;
            syncBreakHandleTag = state.breakHandleTag;
        }

        public void ApplyState(INetState targetNetState, int targetRemoteTick)
        {
            var state = targetNetState as GoodLeverNetState;
            syncGearIndex = state.gearIndex;
            syncPullCooldownTick = state.pullCooldownTick;
            syncAccumulationDirection = state.accumulationDirection;
            syncBreakHandleTag = state.breakHandleTag;
        }
    }
}
