/*
 * Drives a grab in which creature limbs hold this object's attach materials, and ends it with an
 * impulse. Each fixed tick it rebuilds the list of holding limbs, counts how long every holder has
 * held its stick near the reversed zone force direction, moves each holder's joint anchor and
 * checks for the break. Tick's order matters: the limb step fills attachLimbList, which the stick,
 * joint and break steps read. The stick step sets stickAccumulationTag and
 * stickAccumulationFrameRuntime, which the joint and break steps use in the same tick. Once
 * breakTag is set, the material step stops running and BreakRuntimeUpdate runs every tick instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class GoodGrab : EntityLogicComponent
    {
        #region 组件类型
        public override EntityComponentType ComponentType { get { return EntityComponentType.ECT_GoodGrab; } }
        #endregion

        #region 黏附参数
        //贴附参数
        [Header("Snap")]
        public float snapRadius = 0.05f;
        /// <summary>
        /// JointFixedUpdate takes each holder's horizontal offset from the foot, subtracts
        /// snapRadius, floors the result at zero and caps it at snapStep.
        /// </summary>
        public float snapStep = 0.015f;

        //伸缩参数
        [Header("Extend")]
        public float extendVerticalLength = 0.15f;
        public float extendHorizontalLength = 0.1f;
        /// <summary>
        /// Sampled at stickAccumulationFrameRuntime / stickAccumulationFrame, clamped to 0..1, so
        /// 30 of 60 frames samples time 0.5; the sampled value scales the whole shift target.
        /// </summary>
        public AnimationCurve extendLengthCurve = new AnimationCurve();

        //粘附参数
        [Header("Stick")]
        public int stickAccumulationFrame = 60;
        /// <summary>
        /// Per-tick caps on how far the runtime joint shift moves. The horizontal and vertical
        /// steps apply while sticking; otherwise the return step applies to both parts.
        /// </summary>
        public float stickAccumulationJointShiftHorizontalStep = 0.005f;
        public float stickAccumulationJointShiftVerticalStep = 0.025f;
        public float stickAccumulationJointShiftReturnStep = 0.05f;
        /// <summary>
        /// Not serialized, so it stays at 120 degrees unless code changes it.
        /// </summary>
        [NonSerialized]
        public float stickAccumulationAngle = 120.0f;

        //破坏参数
        [Header("Break")]
        public float breakImpulse = 8f;
        public int breakFrame = 60;
        #endregion

        #region 内部变量
        [NonSerialized]
        public List<Rigidbody> rigList;

        //操控材料
        [NonSerialized]
        public List<CreatureAttachMaterial> attachMatList = new List<CreatureAttachMaterial>();
        [NonSerialized]
        public List<CreatureLimbGoodAttach> attachLimbList = new List<CreatureLimbGoodAttach>();

        [NonSerialized]
        public bool stickAccumulationTag;
        [NonSerialized]
        public int stickAccumulationFrameRuntime;

        //延长偏移
        [NonSerialized]
        public Vector3 stickAccumulationJointShiftTarget = Vector3.zero;
        [NonSerialized]
        public Vector3 stickAccumulationJointShiftRuntime = Vector3.zero;

        /// <summary>
        /// Within this class breakTag is only ever set, never cleared; breakFrameRuntime reaches 1
        /// on the tick after the break impulse.
        /// </summary>
        [NonSerialized]
        public bool breakTag;
        [NonSerialized]
        public int breakFrameRuntime;
        #endregion

        #region 初始化
        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            rigList = new List<Rigidbody>(GetComponentsInChildren<Rigidbody>());
            attachMatList.AddRange(GetComponentsInChildren<CreatureAttachMaterial>());
        }
        #endregion

        #region 固定刷新
        public override void Tick(int tickID)
        {
            LimbFixedUpdate();
            StickFixedUpdate();
            MaterialFixedUpdate();
            JointFixedUpdate();
            BreakFixedUpdate();
        }

        /// <summary>
        /// Keeps only materials held by exactly one limb and maps each to that creature's attach
        /// limb by limbIndex. A material with no holder or with several holders contributes
        /// nothing.
        /// </summary>
        private void LimbFixedUpdate()
        {
            this.attachLimbList.Clear();

            foreach (var attachMat in this.attachMatList)
            {
                if (attachMat.limbList.Count == 1)
                {
                    var limb = attachMat.limbList[0];
                    var attachLimb = limb.creature.attach.limbs[limb.limbIndex];
                    this.attachLimbList.Add(attachLimb);
                }
            }
        }

        /// <summary>
        /// The tag stays true only if every material has exactly one holder and every holder passes
        /// four checks. The holder must not be in state None, must have a zone and an active stick,
        /// and its stick direction must lie within stickAccumulationAngle of the reversed zone
        /// force at its foot. With the default cap, 60 consecutive passing ticks fill the counter,
        /// and any failing tick resets it to 0.
        /// </summary>
        private void StickFixedUpdate()
        {
            var tag = true;
            if (tag)
            {
                foreach(var attachmat in this.attachMatList)
                {
                    if (attachmat.limbList.Count == 1)
                    { }
                    else
                    {
                        tag = false;
                        break;
                    }
                }
            }

            if (tag)
            {
                foreach (var attachLimb in this.attachLimbList)
                {
                    var isCompleteTag = ((attachLimb.state != CreatureLimbAttachState.None) && attachLimb.attachForceController.zone && (attachLimb.input.info.StickIsActive)) ?
                            Vector3.Angle(-attachLimb.attachForceController.zone.CalculateForceDirection(attachLimb.ragdoll.footPart.rigidbody.position), attachLimb.goodMotion.inputStickCamDirection) < stickAccumulationAngle
                            : false;
                    if (!isCompleteTag)
                    {
                        tag = false;
                        break;
                    }
                }
            }


            if (tag)
            {
                stickAccumulationFrameRuntime = Mathf.Min(stickAccumulationFrameRuntime + 1, stickAccumulationFrame);
            }
            else
            {
                stickAccumulationFrameRuntime = 0;
            }

            stickAccumulationTag = tag;
        }

        /// <summary>
        /// If any material has zero or several holders, that material's first zone gets priority 1
        /// and every material becomes detachable. Only when each material has exactly one holder do
        /// all of them get priority 0 and stay non-detachable. Each zoneList needs at least one
        /// entry.
        /// </summary>
        private void MaterialFixedUpdate()
        {
            if (!breakTag)
            {
                var tag = true;

                foreach (var attachMat in this.attachMatList)
                {
                    if (attachMat.limbList.Count == 1)
                    {
                        attachMat.zoneList[0].priority = 0;
                    }
                    else
                    {
                        attachMat.zoneList[0].priority = 1;
                        tag = false;
                    }
                }

                if (tag)
                {
                    foreach (var attachMat in this.attachMatList)
                    {
                        attachMat.detachableTag = false;
                    }
                }
                else
                {
                    foreach (var attachMat in this.attachMatList)
                    {
                        attachMat.detachableTag = true;
                    }
                }
            }
        }

        private void JointFixedUpdate()
        {

            Vector3 verticalDir = Vector3.zero;

            // verticalDir is the sum of the rigidbodies' up vectors and is not normalized, so two
            // aligned bodies give a length of 2. With no rigidbodies it falls back to world up.
            if (this.rigList.Count > 0)
            {
                foreach (var rig in this.rigList)
                {
                    if (rig != null)
                    {
                        verticalDir += rig.transform.up;
                    }
                }
            }
            else
            {
                verticalDir = Vector3.up;
            }

            var curveTime = Mathf.Clamp01((float)stickAccumulationFrameRuntime / (float)stickAccumulationFrame);
            var horizontalDir = Vector3.zero;
            // The horizontal direction is the mean of each holder's stick direction projected onto
            // the plane normal to verticalDir. When not sticking it stays zero, so the target has
            // no horizontal part.
            if (this.stickAccumulationTag)
            {
                foreach (var item in this.attachLimbList)
                {
                    horizontalDir += Vector3.ProjectOnPlane(item.goodMotion.inputStickCamDirection, verticalDir);
                }
                horizontalDir /= (float)this.attachLimbList.Count;

            }

            stickAccumulationJointShiftTarget = (horizontalDir * extendHorizontalLength + verticalDir * extendVerticalLength) * extendLengthCurve.Evaluate(curveTime);
            // The horizontal and vertical parts of the remaining gap are clamped separately. For
            // example, a gap of 0.15 purely along a unit verticalDir closes in six ticks at 0.025
            // each. After sticking stops, both parts move back at up to 0.05 per tick.
            if (stickAccumulationTag)
            {
                stickAccumulationJointShiftRuntime += Vector3.ClampMagnitude(Vector3.ProjectOnPlane(stickAccumulationJointShiftTarget - stickAccumulationJointShiftRuntime, verticalDir), stickAccumulationJointShiftHorizontalStep)
                    + Vector3.ClampMagnitude(Vector3.Project(stickAccumulationJointShiftTarget - stickAccumulationJointShiftRuntime, verticalDir), stickAccumulationJointShiftVerticalStep);
            }
            else
            {
                stickAccumulationJointShiftRuntime += Vector3.ClampMagnitude(Vector3.ProjectOnPlane(stickAccumulationJointShiftTarget - stickAccumulationJointShiftRuntime, verticalDir), stickAccumulationJointShiftReturnStep)
    + Vector3.ClampMagnitude(Vector3.Project(stickAccumulationJointShiftTarget - stickAccumulationJointShiftRuntime, verticalDir), stickAccumulationJointShiftReturnStep);
            }




            foreach (var attachLimb in this.attachLimbList)
            {
                if ((attachLimb.attachJoint == null) || (attachLimb.attachMaterial == null))
                {
                    continue;
                }

                var attachJoint = attachLimb.attachJoint;

                var center = attachLimb.ragdoll.footPart.position;

                var orgAttachPos = attachLimb.attachMaterial.transform.position + verticalDir * 0.15f * 0.5f + stickAccumulationJointShiftRuntime;

                var rOrgAttachPos = orgAttachPos - center;

                var horizontalDeltaPos = Vector3.ProjectOnPlane(rOrgAttachPos, verticalDir);
                var verticalDeltaPos = Vector3.Project(rOrgAttachPos, verticalDir);

                // Only the horizontal offset from the foot is limited; the vertical offset is kept
                // in full. With snapRadius 0.05 and snapStep 0.015, an offset of 0.1 becomes 0.015
                // and one of 0.06 becomes 0.01. Any offset within 0.05 puts the anchor directly
                // along verticalDir from the foot.
                var attachPos = center + verticalDeltaPos + horizontalDeltaPos.normalized * Mathf.Min(Mathf.Max(horizontalDeltaPos.magnitude - snapRadius, 0f), snapStep);

                var anchor = attachLimb.attachMaterial.transform.worldToLocalMatrix.MultiplyPoint(attachPos);

                attachJoint.anchor = anchor;
            }
        }

        protected virtual void BreakRuntimeUpdate()
        {
            foreach (var attachmat in attachMatList)
            {
                attachmat.detachableTag = true;
                attachmat.type = CreatureAttachMaterialType.Stay;
            }
        }

        /// <summary>
        /// Has effect only while breakFrameRuntime is exactly 1, from the first counted break tick
        /// until the next tick increments it. At any other time the call does nothing.
        /// </summary>
        public void UnGrab()
        {
            if (breakFrameRuntime == 1)
            {
                foreach (var attachmat in attachMatList)
                {
                    attachmat.detachableTag = true;
                    attachmat.type = CreatureAttachMaterialType.Stay;
                }
            }
        }

        /// <summary>
        /// Before the break, this fires in a sticking tick once the counter has reached
        /// stickAccumulationFrame. Each holder with a zone gets an impulse along the reversed zone
        /// force direction at its foot, scaled by breakImpulse. breakTag is then set, so later
        /// ticks only count up and run BreakRuntimeUpdate.
        /// </summary>
        private void BreakFixedUpdate()
        {
            //破坏状态判定
            if (this.breakTag)
            {
                breakFrameRuntime += 1;
                BreakRuntimeUpdate();
            }
            else
            {
                if (this.stickAccumulationTag && (stickAccumulationFrameRuntime >= stickAccumulationFrame))
                {
                    foreach (var attachLimb in this.attachLimbList)
                    {
                        if (attachLimb.attachForceController.zone)
                        {
                            var force = -attachLimb.attachForceController.zone.CalculateForceDirection(attachLimb.ragdoll.footPart.transform.position);
                            attachLimb.ragdoll.footPart.AddForce(force * breakImpulse, ForceMode.Impulse);
                        }
                    }
                    this.breakTag = true;
                }
            }
        }
        #endregion
    }
}
