/*
 * Ropes a creature's limb to a nearby grab point and drives the resulting swing, advanced once per
 * simulation tick. Each Tick runs fixed steps: bind the creature once, refresh land and motion
 * flags, gather candidate points, switch between CONNECT, DISCONNECTING and DISCONNECT, toggle
 * rope colliders on state entry, apply swing forces, apply a fading detach boost, and finally
 * advance the per-state frame counters. Steps share the info object, so order matters: later steps
 * read what earlier ones wrote this tick, while counters read before TimeFixedUpdate still hold
 * last tick's values.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

namespace Biped
{
	public class SimpleSingleLeash : EntityLogicComponent
	{
		[Header("Basic")]
		public int anchorLimbIndex;

		public Creature anchorCreature;

		[NonSerialized]
		[Header("Basic")]
		public Vector3 connectCoreRigOffset = new Vector3(0f, 0f, 0f);

		[NonSerialized]
		[Header("Mass Scale")]
		public float massScaleMax = 1f;

		[NonSerialized]
		public float massScaleMin = 0.1f;

		[NonSerialized]
		public float massScaleStep = 1f;

		[Header("Swing")]
		public float swingHorizontalForce = 4f;

		public float swingTangentString = 2f;

		public float swingTangentSpeedDamper = 2f;

		[NonSerialized]
		public float swingExtendExtra = 0.05f;

		[NonSerialized]
		public float swingHeightExtra = -0.25f;

		[NonSerialized]
		public float swingStringLengthExtra = 0.5f;

		[NonSerialized]
		public float swingStringInwardExtra = 0.1f;

		[NonSerialized]
		public float swingInputRatioIncrementStep = 0.2f;

		[NonSerialized]
		public float swingInputRatioDecrementStep = 0.02f;

		[NonSerialized]
		public float swingInputRatioCut = 0.02f;

		[NonSerialized]
		public float swingInputRatioCutFrame = 8f;

		[NonSerialized]
		public float swingInputRatioCutHeightRatioThreshold = 0.2f;

		[NonSerialized]
		public float swingCrossProductWeight = 0.5f;

		[NonSerialized]
		public float swingInputVectorDotAppend = 0.75f;

		[NonSerialized]
		public float swingInputVectorDotMultiplier = 4f;

		[NonSerialized]
		public float swingTangentSpeed = 12f;

		[NonSerialized]
		public float swingTangentStringForceMin = 12f;

		[NonSerialized]
		public float swingTangentStringForceMax = 24f;

		[NonSerialized]
		public float swingTangentDampForceMax = 18f;

		[NonSerialized]
		[Header("Detach")]
		public int detachDisconnectingFrame = 3;

		[NonSerialized]
		public int detachDisconnectFrame = 2;

		[NonSerialized]
		public float detachBoostSpeedMin = 0.8f;

		[NonSerialized]
		public float detachBoostSpeedMax = 3.6f;

		[NonSerialized]
		public float detachBoostHorizontalShiftWeight = 0.8f;

		[NonSerialized]
		public float detachBoostForceMin;

		[NonSerialized]
		public int detachBoostFrame = 16;

		[NonSerialized]
		public float detachBoostForceMax = 16f;

		[NonSerialized]
		[Header("Info")]
		public int landFrame = 8;

		[NonSerialized]
		public int motionFrame = 8;

		public HistoryProperty<SimpleSingleLeashState> stateHistoryProperty = new HistoryProperty<SimpleSingleLeashState>(3, SimpleSingleLeashState.DISCONNECT);

		/// <summary>
		/// Indexed by the state cast to int. The current state's entry grows by 1 per tick, and
		/// every other entry is 0.
		/// </summary>
		[NonSerialized]
		public int[] stateActiveFrames = new int[3];

		/// <summary>
		/// The opposite of stateActiveFrames: the current state's entry is 0, and the others count
		/// ticks since that state was last held.
		/// </summary>
		[NonSerialized]
		public int[] stateInactiveFrames = new int[3];

		[NonSerialized]
		public SimpleRope rope;

		[NonSerialized]
		public TriggerCollector triggerCollector;

		[NonSerialized]
		public bool initializeTag;

		[NonSerialized]
		public SimpleSingleLeashInfo info;

		public override EntityComponentType ComponentType => EntityComponentType.ECT_SimpleSingleLeash;

		public SimpleSingleLeashState state
		{
			get
			{
				return stateHistoryProperty.Value;
			}
			set
			{
				stateHistoryProperty.Value = value;
			}
		}

		public override void Init(EntityID id, int tickID)
		{
			base.Init(id, tickID);
			rope = GetComponentInChildren<SimpleRope>();
			triggerCollector = GetComponentInChildren<TriggerCollector>();
		}

		public override void Tick(int tickID)
		{
			InitializeFixedUpdate();
			InfoFixedUpdate();
			SensePointFixedUpdate();
			ConnectPointFixedUpdate();
			ColliderFixedUpdate();
			SwingFixedUpdate();
			BoostFixedUpdate();
			TimeFixedUpdate();
		}

		private void InitializeFixedUpdate()
		{
			if (initializeTag)
			{
				return;
			}
			Creature creature = null;
			// An explicit anchorCreature wins. Otherwise the first creature reporting IsPlayer is
			// used.
			if (anchorCreature)
			{
				creature = anchorCreature;
			}
			else
			{
				ECS.EntityComponentIterator componentIterator = ECS.Current.GetComponentIterator(EntityComponentType.ECT_Creature);
				while (componentIterator.MoveNext())
				{
					Creature candidate = componentIterator.Current as Creature;
					if (candidate.IsPlayer)
					{
						creature = candidate;
						break;
					}
				}
			}
			// Without a creature, initializeTag stays false and the whole search repeats next
			// tick.
			if (creature)
			{
				info = new SimpleSingleLeashInfo();
				info.creature = creature;
				info.status = creature.creatureStatus;
				info.motion = creature.motion;
				info.end = rope.ends[0];
				// Registers this leash on the anchoring limb. From here on, anchorLimbIndex must
				// be a valid index into creature.limbs.
				creature.limbs[anchorLimbIndex].singleLeash = this;
				Collider[] componentsInChildren = creature.GetComponentsInChildren<Collider>();
				// Stops every collider under the creature from colliding with every rope segment,
				// so the rope never pushes against its own wearer.
				foreach (Collider ignoreCollider in componentsInChildren)
				{
					foreach (SimpleRopeSegment segment in rope.segmentList)
					{
						Physics.IgnoreCollision(ignoreCollider, segment.col);
					}
				}
				initializeTag = true;
			}
		}

		private void InfoFixedUpdate()
		{
			if (!initializeTag)
			{
				return;
			}
			_ = Physics.gravity.normalized;
			// The loop body runs exactly once.
			for (int i = 0; i < 1; i++)
			{
				// True when either foot had ground contact within the last landFrame (8) ticks.
				info.landTag = Mathf.Min(info.creature.leftLimb.groundChecker.contactTypeInactiveFrames[0], info.creature.rightLimb.groundChecker.contactTypeInactiveFrames[0]) <= landFrame;
				info.motionTag = Mathf.Min(info.motion.body.stateInactivateFrames[anchorLimbIndex], info.motion.body.stateInactivateFrames[2]) <= motionFrame;
				// Mathf.Max over the array gives the largest accumulated stick shift of the
				// anchoring limb.
				info.stickShiftAccumulationRatio = Mathf.Max(info.motion.limbs[anchorLimbIndex].inputStickShiftAccumulation);
			}
		}

		private void SensePointFixedUpdate()
		{
			if (!initializeTag)
			{
				return;
			}
			info.sensePointList.Clear();
			info.senseAngleList.Clear();
			// Candidates are gathered only while disconnected and while the anchoring limb's
			// motion state is ACTIVE. In every other case the lists stay empty.
			if (state == SimpleSingleLeashState.DISCONNECT && info.motion.limbs[anchorLimbIndex].state == CreatureLimbGoodMotionState.ACTIVE)
			{
				Camera thisCamera = (ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_CameraConfig) as CameraConfig).cameras[0].thisCamera;
				Vector2 footScreenPoint = thisCamera.WorldToScreenPoint(info.creature.limbs[anchorLimbIndex].footRig.position);
				Vector2 inputDirection = info.motion.limbs[anchorLimbIndex].inputStick.normalized;
				_ = info.creature.limbs[anchorLimbIndex].footRig.position;
				_ = info.creature.limbs[anchorLimbIndex].footRig.velocity;
				foreach (TriggerCollector.TriggerColliderData currentTriggerInfo in triggerCollector.currentTriggerInfoList)
				{
					if (!currentTriggerInfo.triggerCol)
					{
						continue;
					}
					SimpleSingleLeashPoint point = currentTriggerInfo.triggerCol.GetComponentInParent<SimpleSingleLeashPoint>();
					// Skips points already held by a leash and points released fewer than
					// detachDisconnectFrame (2) ticks ago, so a just-released point isn't grabbed
					// again at once.
					if (point && !point.connectLeash && TimeCounter.TickID - point.disconnectTick >= detachDisconnectFrame)
					{
						Vector2 pointDirection = ((Vector2)thisCamera.WorldToScreenPoint(point.transform.position) - footScreenPoint).normalized;
						bool otherLimbGrounded = info.creature.limbs[1 - anchorLimbIndex].groundChecker.contactTypeInactiveFrames[0] < 2;
						bool anchorLimbGrounded = info.creature.limbs[anchorLimbIndex].groundChecker.contactTypeInactiveFrames[0] < 2;
						bool anchorLimbMotionLong = info.creature.limbs[anchorLimbIndex].motion.stateActivateFrames[1] > 48;
						bool otherLimbAttached = info.creature.limbs[1 - anchorLimbIndex].attach.stateActiveFrames[2] > 8;
						bool otherLimbAirborne = info.creature.limbs[1 - anchorLimbIndex].groundChecker.contactTypeInactiveFrames[0] > 24;
						bool anchorLimbAirborne = info.creature.limbs[anchorLimbIndex].groundChecker.contactTypeInactiveFrames[0] > 24;
						// Aiming mode: the other limb is grounded and attached for over 8 ticks,
						// the anchoring limb is off the ground and has been in motion for over 48
						// ticks, and the screen direction from foot to point lies within about
						// 25.8° of the stick (dot > 0.9). The alternative is that both limbs have
						// been airborne for over 24 ticks.
						bool aimTag = otherLimbGrounded && otherLimbAttached && !anchorLimbGrounded && anchorLimbMotionLong && Vector2.Dot(pointDirection, inputDirection) > 0.9f;
						if (aimTag || (otherLimbAirborne && anchorLimbAirborne))
						{
							// Screen-space angle in degrees. ConnectPointFixedUpdate picks the
							// smallest one.
							float angle = Vector2.Angle(pointDirection, inputDirection);
							info.sensePointList.Add(point);
							info.senseAngleList.Add(angle);
						}
					}
				}
			}
			// Moves the trigger volume to the foot at the end of the step, so the next tick's
			// trigger list is gathered around where the foot is now.
			triggerCollector.transform.position = info.creature.limbs[anchorLimbIndex].footRig.position;
		}

		private void ConnectPointFixedUpdate()
		{
			if (!initializeTag)
			{
				return;
			}
			switch (state)
			{
			case SimpleSingleLeashState.CONNECT:
				// Releases once the anchoring limb's state 0 has been active for more than
				// detachDisconnectingFrame (3) ticks.
				if (info.motion.limbs[anchorLimbIndex].stateActivateFrames[0] > detachDisconnectingFrame)
				{
					_ = Physics.gravity.normalized;
					float sideSign = Mathf.Sign(Vector3.Dot(info.swingGap, -info.connectPoint.rig.transform.right));
					Vector3 footVelocity = Vector3.ProjectOnPlane(info.creature.limbs[anchorLimbIndex].footRig.velocity, info.connectPoint.transform.forward);
					// Detach force from foot speed in the swing plane and swing height. Example:
					// speed 2.2 gives (2.2 − 0.8) / 2.8 = 0.5, and height 0.5 gives 1 − 0.5² =
					// 0.75. The smaller value, 0.5, gives Lerp(0, 16, 0.5) = 8, so a slow or high
					// foot gets a stronger boost.
					float speedRatio = Mathf.Clamp01((footVelocity.magnitude - detachBoostSpeedMin) / (detachBoostSpeedMax - detachBoostSpeedMin));
					float heightRatio = 1f - (1f - info.swingHeightRatio) * (1f - info.swingHeightRatio);
					// Bends the boost 80% of the way from the foot's travel direction toward the
					// side of the point the foot is on.
					Vector3 boostDirection = Vector3.Slerp(footVelocity, sideSign * -info.connectPoint.rig.transform.right, detachBoostHorizontalShiftWeight).normalized;
					RagdollPart[] allParts = info.creature.localRagdoll.GetAllParts();
					foreach (RagdollPart ragdollPart in allParts)
					{
						// Removes each ragdoll part's velocity along the point's forward axis,
						// keeping the body moving in the swing plane at release.
						ragdollPart.rigidbody.velocity = Vector3.ProjectOnPlane(ragdollPart.rigidbody.velocity, info.connectPoint.rig.transform.forward);
					}
					info.detachTick = TimeCounter.TickID;
					info.detachBoostVector = boostDirection;
					info.detachBoostForce = Mathf.Lerp(detachBoostForceMin, detachBoostForceMax, 1f - Mathf.Min(speedRatio, heightRatio));
					info.connectPoint.connectLeash = null;
					// Records disconnectTick, which SensePointFixedUpdate uses to skip this point
					// briefly. Only the tail is released here; the head follows in the
					// DISCONNECTING branch.
					info.connectPoint.disconnectTick = TimeCounter.TickID;
					info.connectPoint = null;
					rope.DisconnectTail();
					state = SimpleSingleLeashState.DISCONNECTING;
				}
				break;
			case SimpleSingleLeashState.DISCONNECT:
				if (info.sensePointList.Count > 0 && info.motion.limbs[anchorLimbIndex].state == CreatureLimbGoodMotionState.ACTIVE)
				{
					int index = 0;
					float minAngle = info.senseAngleList[0];
					// Picks the candidate with the smallest angle. On ties the earliest candidate
					// is kept.
					for (int j = 0; j < info.sensePointList.Count; j++)
					{
						float angle = info.senseAngleList[j];
						if (!(angle >= minAngle))
						{
							index = j;
							minAngle = angle;
						}
					}
					info.connectPoint = info.sensePointList[index];
					info.connectPoint.connectLeash = this;
					info.connectPoint.connectTick = TimeCounter.TickID;
					// Places the rope between foot and point before attaching both ends.
					rope.ResetTransform(info.creature.limbs[anchorLimbIndex].footRig.position, info.connectPoint.rig.position);
					rope.ConnectHead(info.creature.limbs[anchorLimbIndex].footRig);
					rope.ConnectTail(info.connectPoint.rig);
					state = SimpleSingleLeashState.CONNECT;
				}
				break;
			default:
				// DISCONNECTING lasts until its counter exceeds detachDisconnectFrame (2).
				// Counting the tick of entry as 1, the head is released three ticks later.
				if (stateActiveFrames[(int)SimpleSingleLeashState.DISCONNECTING] > detachDisconnectFrame)
				{
					rope.DisconnectHead();
					state = SimpleSingleLeashState.DISCONNECT;
				}
				break;
			}
		}

		private void ColliderFixedUpdate()
		{
			if (!initializeTag)
			{
				return;
			}
			switch (state)
			{
			case SimpleSingleLeashState.CONNECT:
				// Acts only when Prev differs from CONNECT, so colliders are switched once on
				// entry rather than every tick. DISCONNECTING leaves them as they are.
				if (stateHistoryProperty.Prev != SimpleSingleLeashState.CONNECT)
				{
					foreach (SimpleRopeSegment segment in rope.segmentList)
					{
						segment.col.enabled = true;
					}
				}
				break;
			case SimpleSingleLeashState.DISCONNECT:
				if (stateHistoryProperty.Prev != SimpleSingleLeashState.DISCONNECT)
				{
					foreach (SimpleRopeSegment segment in rope.segmentList)
					{
						segment.col.enabled = false;
					}
				}
				break;
			}
		}

		private void SwingFixedUpdate()
		{
			if (!initializeTag)
			{
				return;
			}
			if (state != SimpleSingleLeashState.CONNECT)
			{
				// The CONNECT inactive counter was 0 at the end of the previous tick only if the
				// state was CONNECT then, so this reset runs once, on the first tick after leaving
				// it.
				if (stateInactiveFrames[(int)SimpleSingleLeashState.CONNECT] == 0)
				{
					info.swingTag = false;
					info.swingHorizontalSign = 0f;
					info.swingInputRatioTarget = 1f;
					info.swingInputRatio = 1f;
					rope.SetDragVelocity(Vector3.zero);
				}
				return;
			}
			Vector3 gravityDirection = Physics.gravity.normalized;
			// Swing forces apply only while airborne and in recent motion. Otherwise the swing is
			// reset in the else branch.
			if (!info.landTag && info.motionTag)
			{
				info.swingTag = true;
				info.swingGap = Vector3.ProjectOnPlane(info.creature.limbs[anchorLimbIndex].footRig.position - info.connectPoint.rig.position, info.connectPoint.rig.transform.forward);
				info.swingActorGravityRatio = Mathf.Clamp01(Vector3.Dot(info.motion.gravityForceController.forceDirection, gravityDirection));
				info.swingSupporterGravityRatio = 0f;
				// The ratio is 0 until the foot is within 0.05 of full rope length and 1 at full
				// length or beyond. Example: with length 2 and gap 1.975, (1.975 − 2 + 0.05) /
				// 0.05 = 0.5.
				info.swingExtendRatio = Mathf.Clamp01((info.swingGap.magnitude - rope.defaultLength + swingExtendExtra) / swingExtendExtra);
				// How far below the point the foot hangs, minus 0.25, relative to rope length.
				// Example: a foot hanging 2 straight down on a 2 rope gives (2 − 0.25) / 2 =
				// 0.875. A foot level with or above the point gives 0.
				info.swingHeightRatio = Mathf.Clamp01(Vector3.Dot((info.swingGap + gravityDirection * swingHeightExtra) / rope.defaultLength, gravityDirection));
				float sideSign = Mathf.Sign(Vector3.Dot(info.swingGap, -info.connectPoint.rig.transform.right));
				Vector3 forward = info.connectPoint.rig.transform.forward;
				Vector3 tangent = Vector3.Cross(info.swingGap.normalized, forward).normalized;
				Vector3 right = -info.connectPoint.rig.transform.right;
				Vector3 footVelocity = Vector3.ProjectOnPlane(info.creature.limbs[anchorLimbIndex].footRig.velocity, forward);
				Vector3 pointVelocity = Vector3.ProjectOnPlane(info.connectPoint.rig.velocity, forward);
				info.swingVelocity = footVelocity;
				info.swingContactVelocity = pointVelocity;
				int bodyState = (int)info.motion.body.state;
				// Body state 0 or 1 uses that limb's stick vector, any higher state uses the
				// body's acceleration vector, and a negative state gives no input.
				Vector3 inputVector = ((bodyState >= 0) ? ((bodyState < 2) ? info.motion.limbs[bodyState].inputStickCamVector : info.motion.body.accHVector) : Vector3.zero);
				// Re-expresses the camera-relative input in a frame facing along the point's
				// forward axis, with up opposite gravity.
				Vector3 localInput = Quaternion.LookRotation(info.connectPoint.rig.transform.forward, -gravityDirection) * Quaternion.Inverse(info.motion.body.inputStickCamRotation) * inputVector;
				Vector3 horizontalDirection = Vector3.ProjectOnPlane(inputVector, forward).normalized;
				float horizontalSign = Mathf.Sign(Mathf.Max(Vector3.Dot(localInput, right * sideSign), Vector3.Dot(localInput, tangent * sideSign)) * sideSign);
				// For swingInputRatioCutFrame (8) ticks after the input side flips, the input
				// ratio target goes back to full.
				if (TimeCounter.TickID - info.swingHorizontalSignChangeTick < swingInputRatioCutFrame)
				{
					info.swingInputRatioTarget = 1f;
				}
				else if (horizontalSign * sideSign > 0f && info.swingHeightRatio < swingInputRatioCutHeightRatioThreshold)
				{
					info.swingInputRatioTarget = Mathf.Min(info.swingInputRatioTarget, swingInputRatioCut);
				}
				// Falls by 0.02 per tick and rises by 0.2 per tick. Going from 1 to 0.02 takes 49
				// ticks, and recovering takes 5.
				info.swingInputRatio = Mathf.MoveTowards(info.swingInputRatio, info.swingInputRatioTarget, (info.swingInputRatioTarget > info.swingInputRatio) ? swingInputRatioIncrementStep : swingInputRatioDecrementStep);
				info.swingHorizontalSignChangeTick = ((info.swingHorizontalSign * horizontalSign > 0f) ? info.swingHorizontalSignChangeTick : TimeCounter.TickID);
				info.swingHorizontalSign = horizontalSign;
				info.swingHorizontalDirection = horizontalDirection;
				info.swingHorizontalForce = swingHorizontalForce * info.swingHorizontalDirection * (1f - info.swingHeightRatio) * info.swingInputRatio * info.swingActorGravityRatio;
				info.swingTangentPositionTarget = info.connectPoint.rig.position + info.swingGap.normalized * (rope.defaultLength + swingStringLengthExtra) + forward * swingStringInwardExtra;
				info.swingTangentPositionGap = Vector3.ProjectOnPlane(info.creature.limbs[anchorLimbIndex].footRig.position - info.swingTangentPositionTarget, forward);
				// The pull toward a point 0.5 beyond rope length grows with the squared distance.
				// It is then clamped to 12..24, and a zero gap normalizes to zero force.
				Vector3 stringForce = -info.swingTangentPositionGap.sqrMagnitude * info.swingTangentPositionGap.normalized * info.swingActorGravityRatio * (1f - info.swingSupporterGravityRatio) * swingTangentString;
				info.swingTangentStringForce = stringForce.normalized * Mathf.Clamp(stringForce.magnitude, swingTangentStringForceMin, swingTangentStringForceMax);
				info.swingTangentDirection = ((localInput != Vector3.zero) ? (tangent * Mathf.Sign(Mathf.Max(Vector3.Dot(localInput, right * sideSign), Vector3.Dot(localInput, tangent * sideSign)) * sideSign)) : Vector3.zero);
				// Full tangential target speed when heading with gravity (downward). Heading
				// upward, it is scaled by the height ratio, so the foot climbs slower the nearer
				// it is to the top.
				info.swingTangentVelocityTarget = pointVelocity + swingTangentSpeed * info.swingTangentDirection * info.swingActorGravityRatio * (1f - info.swingSupporterGravityRatio) * ((Vector3.Dot(info.swingTangentDirection, gravityDirection) > 0f) ? 1f : info.swingHeightRatio);
				info.swingTangentVelocityGap = footVelocity - info.swingTangentVelocityTarget;
				// Damps the difference from the target velocity, again quadratic in the gap. It is
				// weighted by extension and input ratio and capped at magnitude 18.
				info.swingTangentDampForce = Vector3.ClampMagnitude(-info.swingTangentVelocityGap.sqrMagnitude * info.swingTangentVelocityGap.normalized * info.swingExtendRatio * info.swingInputRatio * swingTangentSpeedDamper, swingTangentDampForceMax);
				// All three forces go to ragdoll group 0 together, once per tick.
				info.creature.localRagdoll.AddGroupForce(0, info.swingHorizontalForce + info.swingTangentStringForce + info.swingTangentDampForce, ForceMode.Force);
				rope.SetDragVelocity(pointVelocity);
			}
			else
			{
				info.swingTag = false;
				info.swingHorizontalSign = 0f;
				info.swingInputRatioTarget = 1f;
				info.swingInputRatio = 1f;
				rope.SetDragVelocity(Vector3.zero);
			}
		}

		private void BoostFixedUpdate()
		{
			if (initializeTag && (state == SimpleSingleLeashState.DISCONNECTING || state == SimpleSingleLeashState.DISCONNECT) && stateActiveFrames[(int)SimpleSingleLeashState.DISCONNECT] < detachBoostFrame)
			{
				// The boost fades linearly over detachBoostFrame (16) ticks of DISCONNECT. At 8
				// ticks it is at (16 − 8) / 16 = 0.5, and during DISCONNECTING that counter is 0,
				// so the boost is at full strength.
				Vector3 force = info.detachBoostVector * info.detachBoostForce * Mathf.Clamp01((float)(detachBoostFrame - stateActiveFrames[(int)SimpleSingleLeashState.DISCONNECT]) / (float)detachBoostFrame);
				info.creature.localRagdoll.AddGroupForce(0, force, ForceMode.Force);
			}
		}

		private void TimeFixedUpdate()
		{
			// Runs last in Tick, so counters include any state change made this tick. A state
			// entered this tick shows 1 active frame.
			for (int i = 0; i < stateInactiveFrames.Length; i++)
			{
				stateInactiveFrames[i] = ((state == (SimpleSingleLeashState)i) ? 0 : (stateInactiveFrames[i] + 1));
			}
			for (int j = 0; j < stateActiveFrames.Length; j++)
			{
				stateActiveFrames[j] = ((state == (SimpleSingleLeashState)j) ? (stateActiveFrames[j] + 1) : 0);
			}
		}
	}
}
