/*
 * Simulates a sticky tape that creatures attach their limbs to and can tear free by pushing their
 * sticks away from it; this class handles no network state. Each authoritative Tick runs six steps
 * in a fixed order: limbs, push counter, zone priorities, joint anchors, pull and break. All six
 * keep running after the tape has broken. The counter fills while every material is occupied and
 * every limb pushes away. When it is full, the tape throws the feet off, makes its materials
 * detachable REPEL and hides after breakFrame ticks. Init must run first to collect the materials.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
	[SelectionBase]
	public class NiceTape : EntityLogicComponent
	{
		/// <summary>
		/// True when every attach material holds exactly one limb, including the case where there
		/// are no materials.
		/// </summary>
		[NonSerialized] public bool attachLimbCompleteTag;
		
		[NonSerialized] public bool stickAccumulationTag;
		[NonSerialized] public bool stickAccumulationBreakTag;
		[NonSerialized] public int stickAccumulationFrameRuntime;
		
		/// <summary>
		/// Zero while the tape is whole. On breaking it holds the first attached limb's ragdoll
		/// entity id.
		/// </summary>
		[NonSerialized] public uint breakTriggerIdx;
		[NonSerialized] public int breakFrameRuntime;

		/// <summary>
		/// Reports the ECT_GoodTape component type.
		/// </summary>
		public override EntityComponentType ComponentType => EntityComponentType.ECT_GoodTape;
		
		public override void Init(EntityID id, int tickID)
		{
			base.Init(id, tickID);
			
			attachMatList.AddRange(GetComponentsInChildren<CreatureAttachMaterial>());
			foreach (var attachMat in attachMatList)
			{
				attachMat.detachableTag = false;
			}

			// extendDir is the mean of the materials' up axes, or points against gravity when
			// there are no materials.
			extendDir = Vector3.zero;
			if (attachMatList.Count > 0)
			{
				foreach (var attachMat in attachMatList)
				{
					rigList.Add(attachMat.GetComponent<Rigidbody>());
					extendDir += attachMat.transform.up;
				}
				extendDir /= rigList.Count;
			}
			else
			{
				extendDir = -Physics.gravity.normalized;
			}
		}
		
		public override void Tick(int tickID)
		{
			if (!gameAuthority) return;

			// The order matters because each step reads fields the previous step wrote.
			LimbFixedUpdate();
			StickFixedUpdate();
			MaterialFixedUpdate();
			JointFixedUpdate();
			PullFixedUpdate();
			BreakFixedUpdate();
		}

		/// <summary>
		/// Rebuilds attachLimbList every tick. A material with zero or several limbs clears
		/// attachLimbCompleteTag instead of adding a limb.
		/// </summary>
		private void LimbFixedUpdate()
		{
			attachLimbList.Clear();
			attachLimbCompleteTag = true;

			foreach (var attachMat in attachMatList)
			{
				if (attachMat.limbList.Count != 1)
				{
					attachLimbCompleteTag = false;
				}
				else
				{
					CreatureLimb limb = attachMat.limbList[0];
					CreatureLimbGoodAttach attach = limb.creature.attach.limbs[limb.limbIndex];
					attachLimbList.Add(attach);
				}
			}
		}
		
		private void StickFixedUpdate()
		{
			bool stickAccumulationTagCache = false;
			bool stickAccumulationBreakTagCache = attachLimbCompleteTag;
			foreach (var attach in attachLimbList)
			{
				// A limb counts as pushing when it is attached, has a force zone and an active
				// stick, and its stick direction lies within 150° of the negated zone force
				// direction at the foot.
				bool stickAccumulationTagPiece = 
					attach.state != CreatureLimbAttachState.None &&
					attach.attachForceController.zone &&
					attach.input.info.StickIsActive &&
					Vector3.Angle(
						-attach.attachForceController.zone.CalculateForceDirection(attach.ragdoll.footPart.rigidbody.position),
						attach.goodMotion.inputStickCamDirection) < stickAccumulationAngle;
				
				if (stickAccumulationTagPiece) stickAccumulationTagCache = true;
				else stickAccumulationBreakTagCache = false;
			}

			// If every limb pushes, the counter can reach the break frame (80). If only some push,
			// it is capped at 36, and if none push it resets. For example, at 50 with partial
			// pushing, the counter drops to 36.
			if (stickAccumulationBreakTagCache)
			{
				stickAccumulationFrameRuntime = Mathf.Min(stickAccumulationFrameRuntime + 1, stickAccumulationBreakFrame);
			}
			else if (stickAccumulationTagCache)
			{
				stickAccumulationFrameRuntime = Mathf.Min(stickAccumulationFrameRuntime + 1, stickAccumulationGlueFrame);
			}
			else
			{
				stickAccumulationFrameRuntime = 0;
			}

			stickAccumulationTag = stickAccumulationTagCache;
			stickAccumulationBreakTag = stickAccumulationBreakTagCache;
		}

		private void MaterialFixedUpdate()
		{
			// Acts only after breaking, and on every tick from then on. Materials holding exactly
			// one limb get zone priority 0; all others get 1.
			if (breakTriggerIdx > 0)
			{
				foreach (var attachMat in attachMatList)
				{
					if (attachMat.limbList.Count != 1)
					{
						attachMat.zoneList[0].priority = 1;
					}
					else
					{
						attachMat.zoneList[0].priority = 0;
					}
				}
			}
		}
		
		private void JointFixedUpdate()
		{
			float factor = Mathf.Clamp01((float)stickAccumulationFrameRuntime / stickAccumulationBreakFrame);

			Vector3 horizontalShiftTarget = Vector3.zero;
			if (stickAccumulationTag)
			{
				foreach (var attach in attachLimbList)
				{
					horizontalShiftTarget += Vector3.ProjectOnPlane(attach.goodMotion.inputStickCamDirection, extendDir);
				}
				horizontalShiftTarget = horizontalShiftTarget.normalized;
			}
			Vector3 verticalShiftTarget = extendDir;
			// The stretch target is the sideways stick direction times 0.1 plus extendDir times
			// 0.15, scaled by extendLengthCurve at the counter's fill ratio.
			stickAccumulationJointShiftTarget = (horizontalShiftTarget * extendHorizontalLength + verticalShiftTarget * extendVerticalLength) * extendLengthCurve.Evaluate(factor);

			// While pushing, the offset moves at most 0.005 sideways and 0.025 along extendDir per
			// tick. Otherwise it returns at up to 0.05 per tick on each part.
			if (stickAccumulationTag)
			{
				stickAccumulationJointShiftRuntime +=
					Vector3.ClampMagnitude(Vector3.ProjectOnPlane(
						stickAccumulationJointShiftTarget - stickAccumulationJointShiftRuntime, extendDir),
						stickAccumulationJointShiftHorizontalStep) +
					Vector3.ClampMagnitude(Vector3.Project(
						stickAccumulationJointShiftTarget - stickAccumulationJointShiftRuntime, extendDir),
						stickAccumulationJointShiftVerticalStep);
			}
			else
			{
				stickAccumulationJointShiftRuntime +=
					Vector3.ClampMagnitude(Vector3.ProjectOnPlane(
						stickAccumulationJointShiftTarget - stickAccumulationJointShiftRuntime, extendDir),
						stickAccumulationJointShiftReturnStep) +
					Vector3.ClampMagnitude(Vector3.Project(
						stickAccumulationJointShiftTarget - stickAccumulationJointShiftRuntime, extendDir),
						stickAccumulationJointShiftReturnStep);
			}

			foreach (var attach in attachLimbList)
			{
				if (attach.attachJoint == null || attach.attachMaterial == null)
					continue;
				var joint = attach.attachJoint;
				var rigPos = attach.ragdoll.footPart.position;
				var pos = attach.attachMaterial.transform.position + extendDir * (snapHeight + 0.075f) + stickAccumulationJointShiftRuntime - rigPos;
				var sideOffset = Vector3.ProjectOnPlane(pos, extendDir);
				var axialOffset = Vector3.Project(pos, extendDir);
				// Sideways motion beyond snapRadius is limited to snapStep per tick. For example,
				// 0.1 sideways becomes 0.015, and 0.03 becomes 0.
				var gap = rigPos + axialOffset + sideOffset.normalized * Mathf.Min(Mathf.Max(sideOffset.magnitude - snapRadius, 0), snapStep);
				// The anchor is stored in the attach material's local space.
				joint.anchor = attach.attachMaterial.transform.worldToLocalMatrix.MultiplyPoint(gap);
			}
		}

		private void PullFixedUpdate()
		{
			foreach (var attach in attachLimbList)
			{
				if (attach.attachJoint == null || attach.attachMaterial == null)
					continue;
				// Pushes each creature's core along its stick's camera vector with pullForce (36),
				// applied as a continuous force.
				attach.attach.creature.core.corePart.AddForce(
					pullForce * attach.goodMotion.inputStickCamVector,
					ForceMode.Force);
			}
		}

		private void BreakFixedUpdate()
		{
			if (breakTriggerIdx > 0)
			{
				breakFrameRuntime++;

				if (breakFrameRuntime >= breakFrame)
				{
					gameObject.SetActive(false);
				}
			}
			else if (stickAccumulationBreakTag && stickAccumulationFrameRuntime >= stickAccumulationBreakFrame && attachLimbList.Count > 0)
			{
				foreach (var attach in attachLimbList)
				{
					if (attach.attachForceController.zone)
					{
						var repelDir = -attach.attachForceController.zone.CalculateForceDirection(attach.ragdoll.footPart.transform.position);
						attach.ragdoll.footPart.AddForce(repelDir * breakImpulse, ForceMode.Impulse);
					}
				}
				
				foreach (var attachMat in attachMatList)
				{
					attachMat.detachableTag = true;
					attachMat.type = CreatureAttachMaterialType.REPEL;
				}

				breakTriggerIdx = attachLimbList[0].ragdoll.ragdoll.entityID.id;
			}
		}

		/// <summary>
		/// One Rigidbody per attach material, in material order.
		/// </summary>
		[NonSerialized] public List<Rigidbody> rigList = new List<Rigidbody>();
		[NonSerialized] public List<CreatureAttachMaterial> attachMatList = new List<CreatureAttachMaterial>();
		[NonSerialized] public Vector3 extendDir = Vector3.up;
		[NonSerialized] public List<CreatureLimbGoodAttach> attachLimbList = new List<CreatureLimbGoodAttach>();
		
		[Header("Snap")]
		public float snapRadius = 0.05f;
		public float snapStep = 0.015f;
		[NonSerialized] public float snapHeight = 0.06f;

		[Header("Extend")]
		public float extendVerticalLength = 0.15f;
		public float extendHorizontalLength = 0.1f;
		public AnimationCurve extendLengthCurve = new AnimationCurve();
		
		[Header("Stick")]
		public int stickAccumulationBreakFrame = 80;
		public int stickAccumulationGlueFrame = 36;
		public float stickAccumulationJointShiftHorizontalStep = 0.005f;
		public float stickAccumulationJointShiftVerticalStep = 0.025f;
		public float stickAccumulationJointShiftReturnStep = 0.05f;
		[NonSerialized] public float stickAccumulationAngle = 150.0f;
		[NonSerialized] public Vector3 stickAccumulationJointShiftTarget = Vector3.zero;
		[NonSerialized] public Vector3 stickAccumulationJointShiftRuntime = Vector3.zero;
		
		[Header("Impulse")]
		public float repelImpulse = 4f;
		public float breakImpulse = 8f;
		[Header("Break")]
		public int breakFrame = 60;
		[Header("Pull")]
		[NonSerialized] public float pullForce = 36.0f;
		public bool loadSave = true;
	}
}
