/*
 * Attach state machine for one limb of a creature. A foot that touches a CreatureAttachable while
 * the stick pushes into the contact sticks to it through a ConfigurableJoint. It lets go when the
 * stick is released, when attachTag is cleared, or when the creature dies. OnFixedUpdate runs at
 * most one transition before it updates the per-state frame counters, so a transition reads last
 * tick's counts. Sticking adds the limb to the target's limbList and letting go removes it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    /// <summary>
    /// 角色四肢默认持拿组件
    /// </summary>
    public class CreatureLimbDefaultAttach
    {
        public CreatureDefaultAttach attach;
        /// <summary>
        /// Stays -1 until the constructor sets 0 for the left limb or 1 for the right.
        /// </summary>
        public int limbIndex = -1;
        public CreatureLimbInput input;
        public CreatureLimbRagdoll ragdoll;
        public CreatureAttachable legAttachable;
        public CreatureAttachable footAttachable;
        public CollisionCollector footCollisionCollector;
        /// <summary>
        /// 持拿状态标记
        /// </summary>
        public CreatureLimbAttachState attachState
        {
            get
            {
                return attachStateHistoryProperty.Value;
            }
            set
            {
                attachStateHistoryProperty.Value = value;
            }
        }
        /// <summary>
        /// 关节可做功标记
        /// </summary>
        public bool attachTag = true;
        /// <summary>
        /// 持拿状态历史
        /// </summary>
        public HistoryProperty<CreatureLimbAttachState> attachStateHistoryProperty = new HistoryProperty<CreatureLimbAttachState>(3, CreatureLimbAttachState.NONE);
        /// <summary>
        /// 持拿对象
        /// </summary>
        public CreatureAttachable attachAttachable;
        /// <summary>
        /// 持拿锚点
        /// </summary>
        public ConfigurableJoint attachJoint;
        /// <summary>
        /// 持拿时长
        /// </summary>
        public int[] attachActiveFrames = new int[3];
        /// <summary>
        /// 未持拿时长
        /// </summary>
        public int[] attachInactiveFrames = new int[3];
        /// <summary>
        /// 持拿法线，稳定更新
        /// </summary>
        public Vector3 attachWorldNormal = Vector3.up;
        /// <summary>
        /// 持拿法线，随着持拿锚点稳定更新
        /// </summary>
        public Vector3 attachLocalNormal = Vector3.up;

        /// <summary>
        /// Requires the owner's input and ragdoll to be set; the leg and foot attachables are
        /// looked up on the GameObjects of the ragdoll's leg and foot rigidbodies.
        /// </summary>
        public CreatureLimbDefaultAttach(CreatureDefaultAttach cA, int cLI)
        {
            this.limbIndex = cLI;
            this.attach = cA;
            this.input = cA.input.limbs[cLI];
            this.ragdoll = cA.ragdoll.limbs[cLI];
            this.footCollisionCollector = cA.ragdoll.limbs[cLI].footPart.transform.GetComponent<CollisionCollector>();
            this.legAttachable = ragdoll.legPart.rigidbody.GetComponent<CreatureAttachable>();
            this.footAttachable = ragdoll.footPart.rigidbody.GetComponent<CreatureAttachable>();
        }

        public void OnFixedUpdate()
        {
            // TimeFixedUpdate runs after the transition and sees the new state, so a limb that
            // just stuck already has one tick counted in REACH.
            TypeFixedUpdate();
            TimeFixedUpdate();
            PullFixedUpdate();
            AttachableFixedUpdate();
        }

        /// <summary>
        /// At most one transition per tick. In NONE, NoneToStick is tried and NoneToNone closes the
        /// branch; in REACH, StickToNone is tried and otherwise StickToStick refreshes the normal.
        /// Other states pass through unchanged.
        /// </summary>
        private void TypeFixedUpdate()
        {
            bool changedTag = false;
            if (attachState == CreatureLimbAttachState.NONE)
            {
                if (!changedTag)
                {
                    changedTag = NoneToStick();
                }
                if (!changedTag)
                {
                    changedTag = NoneToNone();
                }
            }
            else if (attachState == CreatureLimbAttachState.REACH)
            {
                if (!changedTag)
                {
                    changedTag = StickToNone();
                }
                if (!changedTag)
                {
                    changedTag = StickToStick();
                }
            }
        }

        /// <summary>
        /// Index i is paired with the state whose underlying value is i. attachActiveFrames[i] is
        /// reset to 0 while in state i and counts the ticks spent outside it;
        /// attachInactiveFrames[i] counts consecutive ticks in state i and resets on leaving.
        /// Example: three ticks in NONE give attachInactiveFrames[NONE] = 3 and
        /// attachActiveFrames[NONE] = 0.
        /// </summary>
        private void TimeFixedUpdate()
        {
            for (int i = 0; i < attachActiveFrames.Length; i++)
            {
                attachActiveFrames[i] = attachState == (CreatureLimbAttachState)i ? 0 : attachActiveFrames[i] + 1;
            }
            for (int i = 0; i < attachInactiveFrames.Length; i++)
            {
                attachInactiveFrames[i] = attachState == (CreatureLimbAttachState)i ? attachInactiveFrames[i] + 1 : 0;
            }
        }

        private void PullFixedUpdate()
        {
            if (attachState == CreatureLimbAttachState.REACH)
            {
                var camRot = Quaternion.LookRotation(attach.input.cameraForward, Vector3.up);
                var stickDir = camRot * new Vector3(input.info.stickDir.x, 0, input.info.stickDir.y);
            }
        }

        private void AttachableFixedUpdate()
        {
        }

        private void AttachFixedUpdate()
        {
            if (attachState != CreatureLimbAttachState.NONE)
            {
                return;
            }
            CollisionInfo attachCollisionInfo = null;
            CreatureAttachable attachTarget = null;
            foreach (var pair in footCollisionCollector.collisionInfoDict)
            {
                foreach (CollisionInfo collisionInfo in pair.Value)
                {
                    if (collisionInfo.collider == null)
                    {
                        continue;
                    }
                    if (collisionInfo.collider.attachedRigidbody == null)
                    {
                        continue;
                    }
                    CreatureAttachable creatureAttachable = collisionInfo.collider.attachedRigidbody.GetComponent<CreatureAttachable>();
                    if (creatureAttachable == null)
                    {
                        continue;
                    }
                    attachCollisionInfo = collisionInfo;
                    attachTarget = creatureAttachable;
                    break;
                }
                if (attachCollisionInfo != null && attachTarget != null)
                {
                    break;
                }
            }
        }

        private bool NoneToStick()
        {
            CollisionInfo attachCollisionInfo = null;
            CreatureAttachable attachTarget = null;
            // Takes the first contact, in the collector's enumeration order, whose collider has a
            // rigidbody that carries a CreatureAttachable; the check after the inner loop ends the
            // outer search once one is found.
            foreach (var pair in footCollisionCollector.collisionInfoDict)
            {
                foreach (CollisionInfo collisionInfo in pair.Value)
                {
                    if (collisionInfo.collider == null)
                    {
                        continue;
                    }
                    if (collisionInfo.collider.attachedRigidbody == null)
                    {
                        continue;
                    }
                    CreatureAttachable creatureAttachable = collisionInfo.collider.attachedRigidbody.GetComponent<CreatureAttachable>();
                    if (creatureAttachable == null)
                    {
                        continue;
                    }
                    attachCollisionInfo = collisionInfo;
                    attachTarget = creatureAttachable;
                    break;
                }
                if (attachCollisionInfo != null && attachTarget != null)
                {
                    break;
                }
            }
            // Flattened camera forward. A camera that looks straight up or down projects to zero,
            // so identity is used instead of LookRotation.
            Vector3 cameraForwardH = Vector3.ProjectOnPlane(attach.input.cameraForward, Vector3.up).normalized;
            Quaternion camRot = cameraForwardH != Vector3.zero ? Quaternion.LookRotation(cameraForwardH, Vector3.up) : Quaternion.identity;
            // Maps stick x to camera right and stick y to the flattened camera forward.
            Vector3 stickDir = camRot * new Vector3(input.info.stick.x, 0, input.info.stick.y);
            // Every condition must hold: free play status, attachTag set, and stick active. The
            // limb needs at least one counted tick in NONE, so it cannot stick on its first update
            // while the counters are zero. The target must be stickable, not this creature's own
            // part, not holding this creature, and not held by the other limb when alignPassiveTag
            // is set. Nothing may hold this foot, and the stick must push against the normal:
            // normal (0,0,-1) with stick (0,0,1) gives -1 and passes.
            bool stickTag = attach.creature.creatureStatus.playStatus == CreaturePlayStatus.NONE
            && this.attachTag
            && input.info.StickIsActive
            && attachState == CreatureLimbAttachState.NONE
            && this.attachInactiveFrames[(int)CreatureLimbAttachState.NONE] > 0
            && attachCollisionInfo != null
            && attachTarget != null
            && attachTarget.stickTag
            && !attach.IsSelfAttach(attachTarget)
            && !attach.IsMutualAttach(attachTarget)
            && !attach.IsMultiAttach(attachTarget)
            && footAttachable.limbList.Count == 0
            && Vector3.Dot(stickDir, attachCollisionInfo.normal) < 0;
            if (!stickTag)
            {
                return false;
            }
            //粘住动作
            Rigidbody otherRigidbody = attachCollisionInfo.collider.attachedRigidbody;
            // The joint is added to the target's GameObject and connected to the foot, so the
            // target owns it; the anchor is the contact point in the target's local space.
            ConfigurableJoint attachJoint = otherRigidbody.gameObject.AddComponent<ConfigurableJoint>();
            attachJoint.connectedBody = ragdoll.footPart.rigidbody;
            attachJoint.anchor = otherRigidbody.transform.worldToLocalMatrix.MultiplyPoint(attachCollisionInfo.point);
            // Position is locked on all three axes and rotation is free on all three, so the foot
            // pivots around the contact point.
            attachJoint.xMotion = ConfigurableJointMotion.Locked;
            attachJoint.yMotion = ConfigurableJointMotion.Locked;
            attachJoint.zMotion = ConfigurableJointMotion.Locked;
            attachJoint.angularXMotion = ConfigurableJointMotion.Free;
            attachJoint.angularYMotion = ConfigurableJointMotion.Free;
            attachJoint.angularZMotion = ConfigurableJointMotion.Free;
            SoftJointLimit lowAngularXLimit = new SoftJointLimit();
            lowAngularXLimit.limit = -177f;
            SoftJointLimit highAngularXLimit = new SoftJointLimit();
            highAngularXLimit.limit = +177f;
            attachJoint.lowAngularXLimit = lowAngularXLimit;
            attachJoint.highAngularXLimit = highAngularXLimit;
            attachJoint.angularYLimit = highAngularXLimit;
            attachJoint.angularZLimit = highAngularXLimit;
            // With projection, the physics engine moves the bodies back together once their
            // separation exceeds 0.1; enableCollision false stops the target and the foot from
            // colliding with each other.
            attachJoint.projectionMode = JointProjectionMode.PositionAndRotation;
            attachJoint.projectionDistance = 0.1f;
            attachJoint.enableCollision = false;
            attachState = CreatureLimbAttachState.REACH;
            attachAttachable = attachTarget;
            this.attachJoint = attachJoint;
            this.attachWorldNormal = attachCollisionInfo.normal;
            // Stored in the target's local space so that StickToStick can rotate it back into
            // world space as the target turns.
            this.attachLocalNormal = otherRigidbody.transform.worldToLocalMatrix.MultiplyVector(attachCollisionInfo.normal);
            // Makes the hold visible through the target's limbList, which the
            // footAttachable.limbList check above reads when the target is a foot.
            attachTarget.limbList.Add(this);
            return true;
        }

        /// <summary>
        /// Leaves NONE unchanged; returning true only ends the NONE branch.
        /// </summary>
        private bool NoneToNone()
        {
            return true;
        }

        private bool StickToNone()
        {
            // Death releases unconditionally. Otherwise the limb must have spent at least one
            // counted tick in REACH and then lose attachTag or stick input.
            bool tag = attach.creature.creatureStatus.liveType == EntityLiveType.DEAD
            || (attachState == CreatureLimbAttachState.REACH
            && attachInactiveFrames[(int)CreatureLimbAttachState.REACH] > 0
            && (!attachTag || !input.info.StickIsActive));
            if (!tag)
            {
                return false;
            }
            //解除动作
            ConfigurableJoint destoryJoint = attachJoint;
            CreatureAttachable oldAttachable = attachAttachable;
            // The joint sits on the held body, so this is that body's horizontal velocity.
            Vector3 limbAttachedRelativeFootVelocityH = Vector3.ProjectOnPlane(destoryJoint.GetComponent<Rigidbody>().velocity, Vector3.up);
            // Normalises the speed between throwJointSpeedMin and throwJointSpeedMax and clamps it
            // to 0..1. With the defaults 4 and 48, a speed of 26 gives (26 - 4) / 44 = 0.5, and
            // velV = 7.2 × 0.5 = 3.6.
            float multiFactor = Mathf.Clamp01((limbAttachedRelativeFootVelocityH.magnitude - attach.throwJointSpeedMin) / (attach.throwJointSpeedMax - attach.throwJointSpeedMin));
            float velV = attach.throwVelV * multiFactor;
            attachState = CreatureLimbAttachState.NONE;
            attachAttachable = null;
            attachJoint = null;
            attachWorldNormal = Vector3.up;
            attachLocalNormal = Vector3.up;
            // Object.Destroy takes effect at the end of the current frame, not immediately.
            UnityEngine.Object.Destroy(destoryJoint);
            oldAttachable.limbList.Remove(this);
            return true;
        }

        /// <summary>
        /// Runs every tick while held: it converts the stored local normal to world space through
        /// the held body's current transform, so attachWorldNormal turns with that body.
        /// </summary>
        private bool StickToStick()
        {
            this.attachWorldNormal = this.attachJoint.GetComponent<Rigidbody>().transform.localToWorldMatrix.MultiplyVector(this.attachLocalNormal);
            return true;
        }
    }
}
