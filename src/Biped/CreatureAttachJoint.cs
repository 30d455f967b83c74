/*
 * Runs a breakable joint between attach materials. On the authority side, each tick adds stress
 * while creature limbs grip the out- and in-direction materials, and it widens the
 * ConfigurableJoint's limits as the stress grows. When the stress reaches 1 it pushes the
 * materials apart and sets breakTag. Every side watches breakTag in Tick and calls OnBreak once on
 * each false-to-true change, which frees the joint and plays the event, sound and vibration.
 * AttachJointState sends the break flag, the accumulation as a percentage, the puller IDs and the
 * first out material to other sides through CaptureState and ApplyState. Connect restores the
 * joint motions that Init recorded.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Biped
{
    #region [状态]
    [Status(StatusType.AttachJoint)]
    public class AttachJointState : PoolState<AttachJointState>, INetState
    {
        // 是否断开
        public bool breakTag;
        
        // 断开时决定性角色的生物ID
        public int breakCreatureID;
        
        // 累积值
        public int accumulationValue;

        // 断开时决定性角色的生物ID2
        public int breakCreatureID2;

        // 外方向贴附材质的实体ID
        public int outMatID;

        // 累积标记
        public int accumulationTag;

        #region INetState Implementation

        /// <summary>
        /// The write order here must match the read order in Decode, one field at a time: a bool
        /// and then five ints.
        /// </summary>
        public override void Encode(WriteStream stream)
        {
            stream.WriteBool(breakTag);
            stream.WriteInt(breakCreatureID);
            stream.WriteInt(accumulationValue);
            stream.WriteInt(breakCreatureID2);
            stream.WriteInt(outMatID);
            stream.WriteInt(accumulationTag);
        }

        /// <summary>
        /// If Decode is reordered without changing Encode, later fields read the wrong values.
        /// </summary>
        public override void Decode(ReadStream stream)
        {
            stream.ReadBool(ref breakTag);
            stream.ReadInt(ref breakCreatureID);
            stream.ReadInt(ref accumulationValue);
            stream.ReadInt(ref breakCreatureID2);
            stream.ReadInt(ref outMatID);
            stream.ReadInt(ref accumulationTag);
        }

        public INetState DumpCreate(SnapShot dumpedTo)
        {
            AttachJointState res = dumpedTo.AllocStatus(StatusType.AttachJoint) as AttachJointState;

            res.breakTag         = breakTag;
            res.breakCreatureID  = breakCreatureID;
            res.accumulationValue = accumulationValue;
            res.breakCreatureID2 = breakCreatureID2;
            res.outMatID         = outMatID;
            res.accumulationTag  = accumulationTag;

            return res;
        }

        /// <summary>
        /// Each int becomes a difference from the baseline ba. For example, accumulationValue 75
        /// against a baseline of 40 gives 35. breakTag is copied whole because a bool has no
        /// difference.
        /// </summary>
        public override AttachJointState Delta(AttachJointState ba, SnapShot deltaTo)
        {
            AttachJointState res = deltaTo.AllocStatus(StatusType.AttachJoint) as AttachJointState;

            res.breakTag          = this.breakTag;
            res.breakCreatureID   = this.breakCreatureID   - ba.breakCreatureID;
            res.accumulationValue = this.accumulationValue - ba.accumulationValue;
            res.breakCreatureID2  = this.breakCreatureID2  - ba.breakCreatureID2;
            res.outMatID          = this.outMatID          - ba.outMatID;
            res.accumulationTag   = this.accumulationTag   - ba.accumulationTag;

            return res;
        }

        public override bool Equal(AttachJointState other)
        {
            return this.breakTag         == other.breakTag &&
                   this.breakCreatureID  == other.breakCreatureID &&
                   this.accumulationValue == other.accumulationValue &&
                   this.breakCreatureID2 == other.breakCreatureID2 &&
                   this.outMatID         == other.outMatID &&
                   this.accumulationTag  == other.accumulationTag;
        }

        /// <summary>
        /// This undoes Delta: baseline plus difference, so 40 + 35 gives back 75. breakTag is taken
        /// straight from the delta.
        /// </summary>
        public override AttachJointState ReDelta(AttachJointState delta, SnapShot resultDelta)
        {
            AttachJointState res = resultDelta.AllocStatus(StatusType.AttachJoint) as AttachJointState;

            res.breakTag          = delta.breakTag;
            res.breakCreatureID   = this.breakCreatureID   + delta.breakCreatureID;
            res.accumulationValue = this.accumulationValue + delta.accumulationValue;
            res.breakCreatureID2  = this.breakCreatureID2  + delta.breakCreatureID2;
            res.outMatID          = this.outMatID          + delta.outMatID;
            res.accumulationTag   = this.accumulationTag   + delta.accumulationTag;

            return res;
        }

        public override void Assign(AttachJointState recvTap)
        {
            this.breakTag          = recvTap.breakTag;
            this.breakCreatureID   = recvTap.breakCreatureID;
            this.accumulationValue = recvTap.accumulationValue;
            this.breakCreatureID2  = recvTap.breakCreatureID2;
            this.outMatID          = recvTap.outMatID;
            this.accumulationTag   = recvTap.accumulationTag;
        }

        #endregion
    }
    #endregion

    /// <summary>
    /// 角色合体关节
    /// </summary>
    [SwitchSynchronizeClass]
    [StatusComponent(EntityComponentType.ECT_CreatureAttachJoint, StatusType.AttachJoint)]
    public class CreatureAttachJoint : EntityLogicComponent, IProgress, INetComponent
    {
        #region [字段]
        /// <summary>
        /// Init reads this joint's motions without a null check, so it must be assigned before Init
        /// runs. Other methods skip their work when it is missing.
        /// </summary>
        [Header("Basic")]
        public ConfigurableJoint detachJoint;
        public Vector3 detachDirection = Vector3.up;

        /// <summary>
        /// Limbs that grip these materials add stress. An empty list counts as pulling on its side.
        /// On non-authority sides, ApplyState replaces the out list with at most one material.
        /// </summary>
        public List<CreatureAttachMaterial> outDirectionMatList = new List<CreatureAttachMaterial>();
        public List<CreatureAttachMaterial> inDirectionMatList = new List<CreatureAttachMaterial>();
        
        /// <summary>
        /// Every listed limb must have stateInactiveFrames[0] of at least this value before any
        /// stress counts. A single limb below it blocks accumulation on both sides.
        /// </summary>
        [System.NonSerialized]
        [Header("Accumulation")]
        public float accumulationStartFrame = 24f;
        /// <summary>
        /// Stress added for each gripping limb per tick. For example, 3 gripping limbs add 0.045.
        /// </summary>
        [System.NonSerialized]
        public float accumulationStressIncrement = 0.015f;
        /// <summary>
        /// Subtracted each tick in which the two sides are not both pulling. Going from 1 down to 0
        /// takes 9 ticks (1 / 0.12 ≈ 8.3).
        /// </summary>
        [System.NonSerialized]
        public float accumulationDecrement = 0.12f;
        /// <summary>
        /// The current limits are interpolated from min to max by accumulationValue in
        /// LimitFixedUpdate.
        /// </summary>
        [Header("Linear Limit")]
        public float linearLimitMin = 0f;
        public float linearLimitMax = 0.04f;
        public float angularLimitMin = 0f;
        public float angularLimitMax = 60f;
        
        /// <summary>
        /// Size of the impulse applied at each listed limb's attach point when the accumulation
        /// reaches 1.
        /// </summary>
        [Header("Break")]
        public float breakImpulse = 8f;
        /// <summary>
        /// Invoked from OnBreak on every side that sees breakTag change to true.
        /// </summary>
        public UnityEvent breakEvent = new UnityEvent();
        public string breakSound = "";
        /// <summary>
        /// Vibration intensities are interpolated from min to max by accumulationValue while both
        /// sides pull.
        /// </summary>
        [System.NonSerialized]
        [Header("Vibration/Config")]
        public float accumulationVibrationLeftMotorIntensityMin = 0.0f;
        [System.NonSerialized]
        public float accumulationVibrationLeftMotorIntensityMax = 0.1f;
        [System.NonSerialized]
        public float accumulationVibrationRightMotorIntensityMin = 0.1f;
        [System.NonSerialized]
        public float accumulationVibrationRightMotorIntensityMax = 0.4f;
        [System.NonSerialized]
        public float breakVibrationLeftMotorIntensity = 1f;
        [System.NonSerialized]
        public float breakVibrationRightMotorIntensity = 1f;
        /// <summary>
        /// Duration value passed to both motors of Vibrate when the joint breaks.
        /// </summary>
        [System.NonSerialized]
        public int breakVibrationFrame = 18;

        /// <summary>
        /// Init records the joint's configuration here, and Connect puts it back after OnBreak has
        /// freed every motion.
        /// </summary>
        [System.NonSerialized]
        public ConfigurableJointMotion originXMotion      = ConfigurableJointMotion.Free;
        [System.NonSerialized]
        public ConfigurableJointMotion originYMotion      = ConfigurableJointMotion.Free;
        [System.NonSerialized]
        public ConfigurableJointMotion originZMotion      = ConfigurableJointMotion.Free;
        [System.NonSerialized]
        public ConfigurableJointMotion originAngularXMotion = ConfigurableJointMotion.Free;
        [System.NonSerialized]
        public ConfigurableJointMotion originAngularYMotion = ConfigurableJointMotion.Free;
        [System.NonSerialized]
        public ConfigurableJointMotion originAngularZMotion = ConfigurableJointMotion.Free;
        [System.NonSerialized]
        public JointDrive originSlerpDrive;
        
        /// <summary>
        /// Kept between 0 and 1 on the authority side. It is sent as an int percentage, so remote
        /// sides see steps of 0.01.
        /// </summary>
        [System.NonSerialized]
        public float accumulationValue = 0f;
        [System.NonSerialized]
        public bool  breakTag = false;
        /// <summary>
        /// On the authority side, this holds the creatureIdx of the first player in
        /// pullCreatureList. It keeps its last value when no player pulls.
        /// </summary>
        [System.NonSerialized]
        public int   breakCreatureID = 0;
        
        /// <summary>
        /// On the authority side, this list is rebuilt every tick. It holds each gripping creature
        /// once, in the order found, with out materials first. On other sides ApplyState fills it.
        /// </summary>
        private List<Creature> pullCreatureList = new List<Creature>();

        /// <summary>
        /// True when both sides pulled in the last accumulation step. It gates the pulling
        /// vibration and is synced as 0 or 1.
        /// </summary>
        private bool accumulationTag = false;

        private int breakFrame = 0;

        private bool outDirectionPullTag = false;
        private bool inDirectionPullTag  = false;

        /// <summary>
        /// The breakTag value from the last Tick, so OnBreak runs only on a false-to-true change
        /// and not on every tick while broken.
        /// </summary>
        private bool prevBreak = false;

        /// <summary>
        /// The last applied network values, compared against incoming state so that entity lookups
        /// are redone only when an ID changes.
        /// </summary>
        private int breakCreatureID2 = 0;

        private int outMatID = 0;
        #endregion
        
        override public EntityComponentType ComponentType
        {
            get
            {
                return EntityComponentType.ECT_CreatureAttachJoint;
            }
        }

        #region [函数/IProgress]
        /// <summary>
        /// Returns -1 once broken, which is distinct from any in-progress value between 0 and 1.
        /// </summary>
        public float GetProgress()
        {
            if (this.breakTag)
                return -1f;

            return Mathf.Clamp01(accumulationValue);
        }

        public uint GetCreatureID()
        {
            // Reports the first puller's creatureIdx, or 0 when no creature is pulling.
            if (this.pullCreatureList.Count > 0)
            {
                return this.pullCreatureList[0].creatureIdx;
            }
            
            return 0u;
        }

        public bool IsFinished()
        {
            return this.breakTag;
        }
        #endregion

        #region [Functions/EntityLogicComponent]
        /// <summary>
        /// Records the joint's original motions and slerp drive for Connect.
        /// </summary>
        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            
            originXMotion = detachJoint.xMotion;
            originYMotion = detachJoint.yMotion;
            originZMotion = detachJoint.zMotion;
            originAngularXMotion = detachJoint.angularXMotion;
            originAngularYMotion = detachJoint.angularYMotion;
            originAngularZMotion = detachJoint.angularZMotion;
            originSlerpDrive = detachJoint.slerpDrive;

            // Sets the starting value so that a joint already broken at Init does not fire OnBreak
            // on its first tick.
            prevBreak = breakTag;
        }

        /// <summary>
        /// Authority sides run accumulation first and then the limits, so the limits use this
        /// tick's value. The break check runs on every side, so a breakTag set by accumulation, by
        /// Break or by ApplyState triggers OnBreak during this Tick.
        /// </summary>
        public override void Tick(int tickID)
        {
            if (gameAuthority)
            {
                AccumulationFixedUpdate();
                LimitFixedUpdate();
            }

            if (breakTag != prevBreak)
            {
                prevBreak = breakTag;
                
                if (breakTag)
                {
                    OnBreak();
                }
            }
            
            VibrationFixedUpdate();
        }
        #endregion

        #region [吸附累积]
        private void AccumulationFixedUpdate()
        {
            // The list is cleared before any early return, so it only ever holds the creatures
            // found in the current tick.
            pullCreatureList.Clear();

            // While broken, the pulling state and the accumulation are reset. After a Connect, the
            // next step starts again from 0.
            if (breakTag)
            {
                outDirectionPullTag = false;
                inDirectionPullTag = false;
                accumulationTag = false;
                accumulationValue = 0f;
                return;
            }

            // Without a joint or a connected body, the step stops here. The list stays empty and
            // accumulationValue neither grows nor decays.
            if (!detachJoint)
                return;
            
            if (!detachJoint.connectedBody)
                return;
            
            bool startAccumulation = true;
            
            if (startAccumulation)
            {
                foreach (var outMat in outDirectionMatList)
                {
                    foreach (var limb in outMat.limbList)
                    {
                        if (limb.attach.stateInactiveFrames[0] < this.accumulationStartFrame)
                        {
                            startAccumulation = false;
                            break;
                        }
                    }
                }

                foreach (var inMat in inDirectionMatList)
                {
                    foreach (var limb in inMat.limbList)
                    {
                        if (limb.attach.stateInactiveFrames[0] < this.accumulationStartFrame)
                        {
                            startAccumulation = false;
                            break;
                        }
                    }
                }
            }
            
            // The stress for a side is the increment times the number of limbs whose motion state
            // is not INVALID. Limbs add stress only if the start gate above is open.
            float outStress = 0f;

            foreach (var outMat in outDirectionMatList)
            {
                foreach (var limb in outMat.limbList)
                {
                    // 接触中
                    if (limb.motion.state != CreatureLimbGoodMotionState.INVALID)
                    {
                        if (startAccumulation)
                        {
                            float inputStress = this.accumulationStressIncrement;

                            outStress += inputStress;

                            if (!pullCreatureList.Contains(limb.creature))
                            {
                                pullCreatureList.Add(limb.creature);
                            }
                        }
                    }
                }
            }

            float inStress = 0f;
            
            foreach (var inMat in inDirectionMatList)
            {
                foreach (var limb in inMat.limbList)
                {
                    // 接触中
                    if (limb.motion.state != CreatureLimbGoodMotionState.INVALID)
                    {
                        if (startAccumulation)
                        {
                            float inputStress = this.accumulationStressIncrement;

                            inStress += inputStress;

                            if (!pullCreatureList.Contains(limb.creature))
                            {
                                pullCreatureList.Add(limb.creature);
                            }
                        }
                    }
                }
            }
            
            // Only players can become breakCreatureID, and the first player found wins.
            for (int i = 0; i < pullCreatureList.Count; ++i)
            {
                if (pullCreatureList[i].IsPlayer)
                {
                    this.breakCreatureID = (int)pullCreatureList[i].creatureIdx;
                    break;
                }
            }

            // A side counts as pulling if it has no materials or if its stress is above 1e-3. With
            // both lists empty, accumulationTag is true but the added amount is max(0, 0), so
            // nothing grows.
            outDirectionPullTag = outDirectionMatList.Count == 0 || outStress > 1e-3f;
            inDirectionPullTag = inDirectionMatList.Count == 0 || inStress > 1e-3f;

            accumulationTag = outDirectionPullTag && inDirectionPullTag;

            if (accumulationTag)
            {
                // Only the larger side's stress is added, not the sum. For example, out 0.03 and
                // in 0.015 add 0.03, so a value of 0.98 reaches 1 and breaks.
                accumulationValue = Mathf.Clamp01(accumulationValue + Mathf.Max(outStress, inStress));
                
                if (accumulationValue >= 1f)
                {
                    // 应用断开力量
                    foreach (var outMat in outDirectionMatList)
                    {
                        // 接触中
                        foreach (var limb in outMat.limbList)
                        {
                            // Every limb listed on the material gets an impulse, whatever its
                            // motion state. Each impulse pushes the material's Rigidbody along
                            // that limb's attach normal at its attach point.
                            var attachPos = outMat.transform.TransformPoint(limb.attach.attachLocalPosition);
                            var attachDir = outMat.transform.TransformDirection(limb.attach.attachLocalNormal);

                            outMat.GetComponent<Rigidbody>().AddForceAtPosition(attachDir * breakImpulse, attachPos, ForceMode.Impulse);
                        }
                    }

                    foreach (var inMat in inDirectionMatList)
                    {
                        // 接触中
                        foreach (var limb in inMat.limbList)
                        {
                            var attachPos = inMat.transform.TransformPoint(limb.attach.attachLocalPosition);
                            var attachDir = inMat.transform.TransformDirection(limb.attach.attachLocalNormal);

                            inMat.GetComponent<Rigidbody>().AddForceAtPosition(attachDir * breakImpulse, attachPos, ForceMode.Impulse);
                        }
                    }

                    // Only the flag is set here. Tick notices the change later in the same call
                    // and runs OnBreak.
                    breakTag = true;
                }
            }
            else
            {
                accumulationValue = Mathf.Clamp01(accumulationValue - this.accumulationDecrement);
            }
        }

        /// <summary>
        /// A broken joint is skipped because OnBreak has already freed all its motions, so limits
        /// no longer apply.
        /// </summary>
        private void LimitFixedUpdate()
        {
            if (!detachJoint)
                return;

            if (breakTag)
                return;

            // For example, at accumulationValue 0.5 with the defaults, the linear limit is 0.02
            // and the angular limit is 30.
            float currLinearLimit = Mathf.Lerp(linearLimitMin, linearLimitMax, accumulationValue);
            float currAngularLimit = Mathf.Lerp(angularLimitMin, angularLimitMax, accumulationValue);

            SoftJointLimit linearLimit = detachJoint.linearLimit;
            linearLimit.limit = currLinearLimit;
            SoftJointLimit lowAngularXLimit = detachJoint.lowAngularXLimit;
            // Angular X gets a symmetric range, from -limit to +limit.
            lowAngularXLimit.limit = -currAngularLimit;
            SoftJointLimit highAngularXLimit = detachJoint.highAngularXLimit;
            highAngularXLimit.limit = currAngularLimit;
            detachJoint.linearLimit = linearLimit;
            detachJoint.lowAngularXLimit = lowAngularXLimit;
            detachJoint.highAngularXLimit = highAngularXLimit;
            // The Y and Z limits reuse the high X limit struct, so all three angular axes share
            // the same value.
            detachJoint.angularYLimit = highAngularXLimit;
            detachJoint.angularZLimit = highAngularXLimit;
        }
        #endregion

        #region [吸附震动]
        /// <summary>
        /// Runs on every side, and on non-authority sides it uses the list and flag from
        /// ApplyState. Each player puller gets a short vibration each tick. For example, at 0.5 the
        /// left motor gets 0.05 and the right motor gets 0.25.
        /// </summary>
        private void VibrationFixedUpdate()
        {
            if (!breakTag)
            {
                if (accumulationTag)
                {
                    foreach (var player in pullCreatureList)
                    {
                        if (player.IsPlayer)
                        {
                            float accumulationVibrationLeftMotorIntensity = Mathf.Lerp(accumulationVibrationLeftMotorIntensityMin, accumulationVibrationLeftMotorIntensityMax, accumulationValue);
                            float accumulationVibrationRightMotorIntensity = Mathf.Lerp(accumulationVibrationRightMotorIntensityMin, accumulationVibrationRightMotorIntensityMax, accumulationValue);
                            player.vibration.Vibrate(2, accumulationVibrationLeftMotorIntensity, 2, accumulationVibrationRightMotorIntensity, VibrationPriority.MEDIUM);
                        }
                    }
                }
            }
        }
        #endregion

        #region [断开]
        /// <summary>
        /// Frees all six motions and sets a slerp drive with zero spring and damper, so the joint
        /// no longer holds the bodies together. Then it fires the event, the sound and the
        /// vibration.
        /// </summary>
        public void OnBreak()
        {
            if (detachJoint)
            {
                detachJoint.xMotion      = ConfigurableJointMotion.Free;
                detachJoint.yMotion      = ConfigurableJointMotion.Free;
                detachJoint.zMotion      = ConfigurableJointMotion.Free;
                detachJoint.angularXMotion = ConfigurableJointMotion.Free;
                detachJoint.angularYMotion = ConfigurableJointMotion.Free;
                detachJoint.angularZMotion = ConfigurableJointMotion.Free;
              
                JointDrive jd = new JointDrive();
                jd.positionDamper = 0f;
                jd.positionSpring = 0f;
                detachJoint.slerpDrive = jd;
            }

            breakEvent.Invoke();

            // The sound plays on the first out material's object, and only when that entry exists
            // and is not null.
            if (outDirectionMatList.Count > 0 && outDirectionMatList[0])
            {
                SoundManager.Instance.PlaySoundEffect(breakSound, outDirectionMatList[0].gameObject);
            }
            
            // 震动
            foreach (var player in pullCreatureList)
            {
                if (player.IsPlayer)
                {
                    player.vibration.Vibrate(breakVibrationFrame, breakVibrationLeftMotorIntensity, breakVibrationFrame, breakVibrationRightMotorIntensity, VibrationPriority.MEDIUM);
                }
            }
        }
        #endregion

        #region [方法/同步]
        [SwitchSynchronizeMethod]
        public void SetConnectedBody(Rigidbody targetConnectedBody)
        {
            // Only the authority side changes the body. Accumulation needs a connected body before
            // it does anything.
            if (gameAuthority && detachJoint)
            {
                detachJoint.connectedBody = targetConnectedBody;
            }
        }

        [SwitchSynchronizeMethod]
        public void Break()
        {
            // Calling this when already broken changes nothing. The joint is freed by OnBreak in
            // the next Tick, not here.
            if (gameAuthority)
            {
                if (breakTag == false)
                    breakTag = true;
            }
        }

        [SwitchSynchronizeMethod]
        public void Connect()
        {
            if (gameAuthority)
            {
                // Only a broken joint is reconnected, because the saved motions would otherwise
                // overwrite the live configuration.
                if (breakTag == false)
                    return;
                
                // 设置joint
                if (detachJoint)
                {
                    detachJoint.xMotion      = this.originXMotion;
                    detachJoint.yMotion      = this.originYMotion;
                    detachJoint.zMotion      = this.originZMotion;
                    detachJoint.angularXMotion = this.originAngularXMotion;
                    detachJoint.angularYMotion = this.originAngularYMotion;
                    detachJoint.angularZMotion = this.originAngularZMotion;
                    detachJoint.slerpDrive = this.originSlerpDrive;
                }
                
                // Clearing breakTag makes the next Tick update prevBreak without calling OnBreak.
                // accumulationValue was already set to 0 while broken, so the limits restart at
                // their minimums.
                breakTag       = false;
                breakFrame = 0;
            }
        }

        [SwitchSynchronizeMethod]
        public void SetAccumulationStressIncrement(float targetAccumulationStressIncrement)
        {
            if (gameAuthority)
            {
                // Negative inputs are clamped to 0. With an increment of 0, a side with materials
                // never counts as pulling, so the accumulation only decays.
                this.accumulationStressIncrement = Mathf.Max(0f, targetAccumulationStressIncrement);
            }
        }
        #endregion

        #region [IStatus同步]
        public override void RecvState(INetState state, int remoteTickID)
        {
            ApplyState(state, remoteTickID);
        }

        public void ApplyState(INetState state, int tickID)
        {
            AttachJointState ops = state as AttachJointState;

            this.breakTag          = ops.breakTag;
            // The value arrives as a percentage, so 37 becomes 0.37.
            this.accumulationValue = ops.accumulationValue / 100f;

            this.accumulationTag   = ops.accumulationTag > 0;

            // The puller list is rebuilt only when either id changes; the second creature is appended
            // afterwards, so order is first puller then second.
            bool pullersChanged = this.breakCreatureID != ops.breakCreatureID || this.breakCreatureID2 != ops.breakCreatureID2;
            if (pullersChanged)
            {
                this.breakCreatureID = ops.breakCreatureID;
                this.pullCreatureList.Clear();

                Creature cre = ECS.Current.GetEntityComponent(new EntityID((uint)this.breakCreatureID),
                    EntityComponentType.ECT_Creature) as Creature;
                if (cre)
                {
                    this.pullCreatureList.Add(cre);
                }
            }

            if (pullersChanged)
            {
                this.breakCreatureID2 = ops.breakCreatureID2;

                // The second puller is looked up by the incoming ID and added after the first, so
                // it keeps index 1 as CaptureState expects.
                Creature cre = ECS.Current.GetEntityComponent(new EntityID((uint)ops.breakCreatureID2),
                    EntityComponentType.ECT_Creature) as Creature;
                if (cre)
                {
                    this.pullCreatureList.Add(cre);
                }
            }

            // The out list is replaced by the single material with that entity ID, or left empty
            // when the ID matches no component. This list is also where OnBreak takes its sound
            // source.
            if (this.outMatID != ops.outMatID)
            {
                this.outMatID = ops.outMatID;
                this.outDirectionMatList.Clear();

                CreatureAttachMaterial attachMat = ECS.Current.GetEntityComponent(new EntityID((uint)ops.outMatID),
                    EntityComponentType.ECT_CreatureAttachMaterial) as CreatureAttachMaterial;
                if (attachMat)
                {
                    this.outDirectionMatList.Add(attachMat);
                }
            }
        }

        public INetState CaptureState(SnapShot shot)
        {
            AttachJointState ops = shot.AllocStatus(StatusType.AttachJoint) as AttachJointState;

            ops.breakCreatureID  = this.breakCreatureID;
            ops.breakTag         = this.breakTag;
            // Cast truncates toward zero, so 0.379 is sent as 37.
            ops.accumulationValue = (int)(accumulationValue * 100);

            ops.breakCreatureID2 = 0;
            // Only the second puller's entity ID is sent. It is 0 when fewer than two creatures
            // are pulling.
            if (this.pullCreatureList.Count >= 2)
            {
                ops.breakCreatureID2 = (int)this.pullCreatureList[1].entityID.id;
            }

            // Only the first out material is sent, as its entity ID, or 0 when the list is empty.
            ops.outMatID = this.outDirectionMatList.Count > 0 ? (int)this.outDirectionMatList[0].entityID.id : 0;
            ops.accumulationTag = this.accumulationTag ? 1 : 0;

            return ops;
        }
        #endregion
    }
}
