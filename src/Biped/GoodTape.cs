/*
 * Simulates a sticky tape that creatures attach their limbs to and can tear free by pushing their
 * sticks away from it. On each authoritative Tick, the tape rebuilds its list of attached limbs,
 * advances a push counter, moves the attach joints' anchors along a growing stretch offset and
 * pulls the creatures with their stick input. When the counter fills, the tape breaks: it stores a
 * breaking entity id and hides itself after a delay. The stretch and break fields are public for
 * readers such as GoodTapeEffect and are synced as a GoodTapeState through CaptureState,
 * ApplyState and RecvState. Init must run before Tick so the material and rigidbody lists exist.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
	/// <summary>
	/// The StatusType here matches the one CaptureState allocates, which ties this component to
	/// GoodTapeState snapshots.
	/// </summary>
	[SelectionBase][StatusComponent(EntityComponentType.ECT_GoodTape, StatusType.GoodTape)]
	public class GoodTape : EntityLogicComponent, INetComponent, IProgress
	{
		/// <summary>
		/// True when every attach material holds exactly one limb. LimbFixedUpdate sets it, and
		/// StickFixedUpdate uses it as the starting value of the break test. It also stays true
		/// when there are no materials, since nothing clears it then.
		/// </summary>
		[NonSerialized] public bool attachLimbCompleteTag;
		
		/// <summary>
		/// Set when at least one attached limb pushes away. The break tag below is set only when
		/// every limb pushes and every material is occupied.
		/// </summary>
		[NonSerialized] public bool stickAccumulationTag;
		[NonSerialized] public bool stickAccumulationBreakTag;
		/// <summary>
		/// Push counter in ticks. StickFixedUpdate keeps it between 0 and
		/// stickAccumulationBreakFrame.
		/// </summary>
		[NonSerialized] public int stickAccumulationFrameRuntime;
		
		/// <summary>
		/// Zero while the tape is whole. On breaking it holds the entity id of the first attached
		/// limb's ragdoll, and the code tests it against 0 as the broken flag.
		/// </summary>
		[NonSerialized] public uint breakTriggerIdx;
		/// <summary>
		/// Counts ticks since breaking. The object hides once this reaches breakFrame.
		/// </summary>
		[NonSerialized] public int breakFrameRuntime;
		/// <summary>
		/// The break id seen on the previous Tick, which lets Tick detect the first broken tick.
		/// </summary>
		public uint prevBreakTriggerIdx;

		public override EntityComponentType ComponentType => EntityComponentType.ECT_GoodTape;
		
		/// <summary>
		/// Fill ratio of the push counter. For example, 40 of 80 ticks gives 0.5, and the ratio
		/// reaches 1 when the tape breaks.
		/// </summary>
		public float GetProgress()
		{
			return (float)stickAccumulationFrameRuntime / stickAccumulationBreakFrame;
		}

		/// <summary>
		/// Returns the entity id of the first attached limb's ragdoll, or 0 when no limb is
		/// attached.
		/// </summary>
		public uint GetCreatureID()
		{
			return attachLimbList.Count > 0 ? attachLimbList[0].ragdoll.ragdoll.entityID.id : 0;
		}

		public bool IsFinished()
		{
			return stickAccumulationFrameRuntime >= stickAccumulationBreakFrame;
		}
		
		/// <summary>
		/// Collects every attach material in the hierarchy and makes them non-detachable while the
		/// tape is whole.
		/// </summary>
		public override void Init(EntityID id, int tickID)
		{
			base.Init(id, tickID);
			
			attachMatList.AddRange(GetComponentsInChildren<CreatureAttachMaterial>());
			foreach (var attachMat in attachMatList)
			{
				attachMat.detachableTag = false;
			}

			// extendDir becomes the mean of the materials' up axes; for example, one material
			// facing up gives (0,1,0). With no materials it points against gravity.
			extendDir = Vector3.zero;
			if (attachMatList.Count > 0)
			{
				foreach (var attachMat in attachMatList)
				{
					rigList.Add(attachMat.GetComponent<Rigidbody>());
					extendDir += attachMat.transform.up;
				}
				// rigList gains one entry per material, so its Count equals the material count.
				extendDir /= rigList.Count;
			}
			else
			{
				extendDir = -Physics.gravity.normalized;
			}
		}
		
		public override void Tick(int tickID)
		{
			// Only the authority simulates. Other peers take their values from RecvState or
			// ApplyState.
			if (!gameAuthority) return;

			// While the tape is whole, the four steps run in this order because each reads what
			// the previous one wrote: limbs, then counter, then anchors, then pull.
			if (breakTriggerIdx == 0)
			{
				LimbFixedUpdate();
				StickFixedUpdate();
				JointFixedUpdate();
				PullFixedUpdate();
			}
			else if (prevBreakTriggerIdx == 0)
			{
				// Runs only on the first broken tick, while the previous id is still 0, so zone
				// priorities are set once.
				MaterialFixedUpdate();
			}
			
			// Runs every tick. It either advances the hide delay or checks whether the tape should
			// break now.
			BreakFixedUpdate();

			// Stored last, so the next tick sees this tick's break id as the previous one.
			prevBreakTriggerIdx = breakTriggerIdx;
		}
		
		public void ApplyState(INetState state, int tickID)
		{
			// With authority and loadSave set, a restored state also applies visibility and
			// material behaviour. A broken tape is hidden and its materials become detachable
			// REPEL; a whole tape is shown with non-detachable REACH materials.
			if (gameAuthority && loadSave)
			{
				var netState = state as GoodTapeState;
				extendDir = netState.extendDir.DeQuantize();
				stickAccumulationTag = netState.stickAccumulationTag > 0;
				stickAccumulationFrameRuntime = netState.stickAccumulationFrameRuntime;
				stickAccumulationJointShiftTarget = netState.stickAccumulationJointShiftTarget.DeQuantize();
				stickAccumulationJointShiftRuntime = netState.stickAccumulationJointShiftRuntime.DeQuantize();
				breakTriggerIdx = netState.breakId;

				if (breakTriggerIdx > 0)
				{
					gameObject.SetActive(false);
				
					if (attachMatList.Count > 0)
					{
						foreach (var attachMat in attachMatList)
						{
							attachMat.detachableTag = true;
							attachMat.type = CreatureAttachMaterialType.REPEL;
						}
					}
				}
				else
				{
					gameObject.SetActive(true);
				
					if (attachMatList.Count > 0)
					{
						foreach (var attachMat in attachMatList)
						{
							attachMat.detachableTag = false;
							attachMat.type = CreatureAttachMaterialType.REACH;
						}
					}
				}
			}
			else
			{
				// Otherwise only the simulated fields are copied, and visibility and materials are
				// left as they are.
				var netState = state as GoodTapeState;
				extendDir = netState.extendDir.DeQuantize();
				stickAccumulationTag = netState.stickAccumulationTag > 0;
				stickAccumulationFrameRuntime = netState.stickAccumulationFrameRuntime;
				stickAccumulationJointShiftTarget = netState.stickAccumulationJointShiftTarget.DeQuantize();
				stickAccumulationJointShiftRuntime = netState.stickAccumulationJointShiftRuntime.DeQuantize();
				breakTriggerIdx = netState.breakId;
			}
		}
		
		/// <summary>
		/// Writes the six synced fields into a status slot taken from the snapshot. The bool
		/// travels as a byte and vectors are quantized by NetVector3, so restored vectors can
		/// differ slightly from the live ones.
		/// </summary>
		public INetState CaptureState(SnapShot frameSnap)
		{
			var netState = frameSnap.AllocStatus(StatusType.GoodTape) as GoodTapeState;
			
			netState.extendDir = new NetVector3(extendDir);
			netState.stickAccumulationTag = stickAccumulationTag ? (byte)1 : (byte)0;
			netState.stickAccumulationFrameRuntime = stickAccumulationFrameRuntime;
			netState.stickAccumulationJointShiftTarget = new NetVector3(stickAccumulationJointShiftTarget);
			netState.stickAccumulationJointShiftRuntime = new NetVector3(stickAccumulationJointShiftRuntime);
			netState.breakId = breakTriggerIdx;
			
			return netState;
		}
		
		/// <summary>
		/// Copies the same fields that CaptureState writes, without touching visibility or
		/// materials.
		/// </summary>
		public override void RecvState(INetState state, int remoteTickID)
		{
			var goodTapeState = state as GoodTapeState;
			extendDir = goodTapeState.extendDir.DeQuantize();
			stickAccumulationTag = goodTapeState.stickAccumulationTag > 0;
			stickAccumulationFrameRuntime = goodTapeState.stickAccumulationFrameRuntime;
			stickAccumulationJointShiftTarget = goodTapeState.stickAccumulationJointShiftTarget.DeQuantize();
			stickAccumulationJointShiftRuntime = goodTapeState.stickAccumulationJointShiftRuntime.DeQuantize();
			breakTriggerIdx = goodTapeState.breakId;
		}

		/// <summary>
		/// Rebuilds attachLimbList from scratch every tick. A material with exactly one limb adds
		/// that creature's attach record for the limb; a material with zero or several limbs clears
		/// attachLimbCompleteTag instead.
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
				// stick, and its camera-space stick direction lies within stickAccumulationAngle
				// (150°) of the negated zone force direction at the foot.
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

			// If every limb pushes, the counter can run up to the break frame. If only some push,
			// it is capped at the glue frame, and if none push it resets. For example, at 50 with
			// only one limb pushing, Min(51, 36) drops it to 36.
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
		
		/// <summary>
		/// Builds a stretch target from the counter, moves the stretch offset toward it, then
		/// re-anchors each limb's joint at the stretched point.
		/// </summary>
		private void JointFixedUpdate()
		{
			float factor = Mathf.Clamp01((float)stickAccumulationFrameRuntime / stickAccumulationBreakFrame);

			Vector3 horizontalShiftTarget = Vector3.zero;
			// The sideways target is the normalized sum of stick directions flattened onto the
			// plane perpendicular to extendDir. When nobody pushes it stays zero, leaving only the
			// vertical stretch scaled by the curve.
			if (stickAccumulationTag)
			{
				foreach (var attach in attachLimbList)
				{
					horizontalShiftTarget += Vector3.ProjectOnPlane(attach.goodMotion.inputStickCamDirection, extendDir);
				}
				horizontalShiftTarget = horizontalShiftTarget.normalized;
			}
			Vector3 verticalShiftTarget = extendDir;
			stickAccumulationJointShiftTarget = (horizontalShiftTarget * extendHorizontalLength + verticalShiftTarget * extendVerticalLength) * extendLengthCurve.Evaluate(factor);

			// While pushing, the sideways part of the offset moves at most 0.005 per tick and the
			// part along extendDir at most 0.025. Otherwise both parts return at up to 0.05 per
			// tick.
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
				// The goal point lies snapHeight + 0.075 (0.135) above the material along
				// extendDir, plus the stretch offset, and is expressed relative to the foot.
				var pos = attach.attachMaterial.transform.position + extendDir * (snapHeight + 0.075f) + stickAccumulationJointShiftRuntime - rigPos;
				var sidewaysOffset = Vector3.ProjectOnPlane(pos, extendDir);
				var axialOffset = Vector3.Project(pos, extendDir);
				// The axial part is taken in full. Only the sideways distance beyond snapRadius is
				// closed, and by at most snapStep per tick: 0.1 sideways gives Min(0.1 − 0.05,
				// 0.015) = 0.015, while 0.03 sideways gives 0.
				var gap = rigPos + axialOffset + sidewaysOffset.normalized * Mathf.Min(Mathf.Max(sidewaysOffset.magnitude - snapRadius, 0), snapStep);
				// The anchor is stored in the attach material's local space.
				joint.anchor = attach.attachMaterial.transform.worldToLocalMatrix.MultiplyPoint(gap);
			}
		}

		private void PullFixedUpdate()
		{
			// On each tick, every limb with a joint and a material pushes its creature's core with
			// pullForce (36) times the stick's camera vector, applied as a continuous force.
			foreach (var attach in attachLimbList)
			{
				if (attach.attachJoint == null || attach.attachMaterial == null)
					continue;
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
			else if (stickAccumulationBreakTag && stickAccumulationFrameRuntime >= stickAccumulationBreakFrame)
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
		/// <summary>
		/// Enables the visibility and material changes in ApplyState.
		/// </summary>
		public bool loadSave = true;
	}
}
