/*
 * Simulates a roller that tilts and rolls under the creatures touching it, and publishes its spin
 * speed and per-player cliff data for sound. On the authoritative side each tick runs in a fixed
 * order. Contacts are refreshed from the collision collector, each with a signed angle. The state
 * then switches between RESET and TILT from the newest contact tick. A spring torque pulls the
 * roller's up axis back to its starting direction, a roll torque follows the summed contact
 * angles, and the cliff arrays are filled for the two player slots. Other peers only build the
 * player list and take the spin speed and cliff arrays from the net-state methods.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
	[SelectionBase]
	[SwitchSynchronizeClass]
	[StatusComponent(EntityComponentType.ECT_BrokenRoller, StatusType.BrokenRoller)]
	public class BrokenRoller : EntityLogicComponent, INetComponent
	{
		[System.NonSerialized]
		public float torqueTiltSpring;

		[System.NonSerialized]
		public Rigidbody rig;

		[System.NonSerialized]
		public CollisionCollector collisionCollector;

		[System.NonSerialized]
		public List<Creature> creatureList;

		[System.NonSerialized]
		public bool initializeTag;

		[Header("Basic")]
		public float maxAngularVelocity = 7.2f;

		[Header("Contact")]
		[System.NonSerialized]
		public int contactFrame = 4;

		[Header("Spring Torque")]
		public float torqueResetSpring = 160f;

		[System.NonSerialized]
		public float torqueSpringStep = 2f;

		[Header("Roll Torque")]
		public float rollTorqueAccMax = 4.8f;

		[System.NonSerialized]
		public float rollTorqueAccStep = 0.5f;

		[System.NonSerialized]
		public float rollAngleMin = 0.4f;

		[System.NonSerialized]
		public float rollAngleMax = 18f;

		[System.NonSerialized]
		public float[] rollAngleMultipliers = new float[2] { 1f, 2f };

		[Header("Balance")]
		[System.NonSerialized]
		public int resetFrame = 32;

		[Header("Cliff")]
		[System.NonSerialized]
		public float creatureCliffThreshold = 0.2f;

		public override EntityComponentType ComponentType => EntityComponentType.ECT_BrokenRoller;

		public BrokenRollerState state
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

		/// <summary>
		/// Holds the TILT/RESET state with a history of depth 3, starting in RESET;
		/// SpringFixedUpdate reads its Prev value alongside the current one.
		/// </summary>
		public HistoryProperty<BrokenRollerState> stateHistoryProperty = new HistoryProperty<BrokenRollerState>(3, BrokenRollerState.RESET);

		/// <summary>
		/// Caches the rigidbody and collector found among the children. The up axis at this moment
		/// becomes torqueAlignDir, so the pose at Init is the rest pose the spring restores. Centre
		/// of mass is moved to the body's origin.
		/// </summary>
		public override void Init(EntityID id, int tickID)
		{
			base.Init(id, tickID);
			rig = GetComponentInChildren<Rigidbody>();
			rig.centerOfMass = Vector3.zero;
			rig.maxAngularVelocity = maxAngularVelocity;
			collisionCollector = GetComponentInChildren<CollisionCollector>();
			torqueAlignDir = rig.transform.up;
			torqueSpringTarget = torqueResetSpring;
		}

		/// <summary>
		/// Only the authoritative side simulates state and torques; the other side just prepares
		/// the creature list that BrokenRollerEffect reads.
		/// </summary>
		public override void Tick(int tickID)
		{
			if (gameAuthority)
			{
				ServerTick();
			}
			else
			{
				ClientTick();
			}
		}

		/// <summary>
		/// Per-state tick counters indexed by the state's integer value, updated in
		/// TimeFixedUpdate.
		/// </summary>
		[System.NonSerialized]
		public int[] stateActiveFrames = new int[2];

		[System.NonSerialized]
		public int[] stateInactiveFrames = new int[2];

		/// <summary>
		/// Order matters: contacts must be refreshed before StateFixedUpdate compares contactTick
		/// with the current tick, and the state must be settled before the spring and roll torques
		/// read it.
		/// </summary>
		private void ServerTick()
		{
			InitializedFixedUpdate();
			ContactFixedUpdate();
			StateFixedUpdate();
			SpringFixedUpdate();
			RollFixedUpdate();
			TimeFixedUpdate();
			AngularVelocityFixedUpdate();
			CreatureCliffSoundFixedUpdate();
		}

		private void ClientTick()
		{
			InitializedFixedUpdate();
		}

		private void InitializedFixedUpdate()
		{
			if (!initializeTag)
			{
				initializeTag = true;
				// Two null slots, one per player. A player goes to slot creatureIdx % 2, so
				// creatureIdx 3 lands in slot 1, and a later player of the same parity overwrites
				// an earlier one. Runs once, guarded by initializeTag.
				creatureList = new List<Creature>(new Creature[2]);
				ECS.EntityComponentIterator componentIterator = ECS.Current.GetComponentIterator(EntityComponentType.ECT_Creature);
				while (componentIterator.MoveNext())
				{
					Creature creature = componentIterator.Current as Creature;
					if (creature.IsPlayer)
					{
						int index = (int)creature.creatureIdx % 2;
						creatureList[index] = creature;
					}
				}
			}
		}

		/// <summary>
		/// Up axis captured at Init; the spring's rest direction and the zero reference for contact
		/// angles.
		/// </summary>
		[System.NonSerialized]
		public Vector3 torqueAlignDir = Vector3.up;

		private void ContactFixedUpdate()
		{
			// The three contact lists are parallel, so index i names the same creature in each.
			// Walking backward keeps RemoveAt from shifting unvisited entries. An entry last hit
			// at tick 100 with contactFrame 4 survives through tick 104 and is removed at 105.
			for (int index = contactTickList.Count - 1; index >= 0; index--)
			{
				if (TimeCounter.TickID - contactTickList[index] > contactFrame)
				{
					contactTickList.RemoveAt(index);
					contactCreatureList.RemoveAt(index);
					contactAngleList.RemoveAt(index);
				}
			}
			foreach (KeyValuePair<Collider, List<CollisionInfo>> entry in collisionCollector.collisionInfoDict)
			{
				foreach (CollisionInfo info in entry.Value)
				{
					// Only colliders on the Creature layer that belong to a Creature count; a
					// creature touching with several colliders is stored once and only has its
					// tick refreshed.
					if ((bool)info.collider && info.collider.gameObject.layer == LayerMask.NameToLayer("Creature") && (bool)info.collider.GetComponentInParent<Creature>())
					{
						Creature creature = info.collider.GetComponentInParent<Creature>();
						int contactIndex = -1;
						if (!contactCreatureList.Contains(creature))
						{
							contactIndex = contactTickList.Count;
							contactTickList.Add(TimeCounter.TickID);
							contactCreatureList.Add(creature);
							contactAngleList.Add(0f);
						}
						else
						{
							contactIndex = contactCreatureList.IndexOf(creature);
							contactTickList[contactIndex] = TimeCounter.TickID;
						}
					}
				}
			}
			for (int i = 0; i < contactCreatureList.Count; i++)
			{
				// Projects the offset from roller to creature core onto the plane perpendicular to
				// the roller's forward axis and measures it against torqueAlignDir. The sign is
				// positive when cross(offset, align) points along forward and negative otherwise,
				// including exactly zero; a creature straight along torqueAlignDir gives 0.
				Vector3 offset = Vector3.ProjectOnPlane(contactCreatureList[i].core.coreRig.position - rig.position, rig.transform.forward);
				float signedAngle = Vector3.Angle(offset, torqueAlignDir) * ((!(Vector3.Dot(Vector3.Cross(offset, torqueAlignDir), rig.transform.forward) > 0f)) ? (-1) : 1);
				contactAngleList[i] = signedAngle;
			}
			// contactTick only grows: it keeps the newest tick any creature touched and stays set
			// after the lists empty, which lets the RESET countdown run.
			for (int j = 0; j < contactTickList.Count; j++)
			{
				contactTick = Mathf.Max(contactTick, contactTickList[j]);
			}
		}

		private void StateFixedUpdate()
		{
			// Leaving TILT needs more than resetFrame ticks without contact: with resetFrame 32
			// and the last contact at tick 200, the roller resets at tick 233. Entering TILT needs
			// a contact recorded on this very tick.
			if (state == BrokenRollerState.TILT)
			{
				if (TimeCounter.TickID - contactTick > resetFrame)
				{
					state = BrokenRollerState.RESET;
					torqueSpringTarget = torqueResetSpring;
				}
				else
				{
					torqueSpringTarget = torqueTiltSpring;
				}
			}
			else if (TimeCounter.TickID == contactTick)
			{
				state = BrokenRollerState.TILT;
			}
		}

		[System.NonSerialized]
		public float torqueSpringTarget;

		[System.NonSerialized]
		public float torqueSpringRuntime;

		private void SpringFixedUpdate()
		{
			if (state == BrokenRollerState.TILT)
			{
				if (stateHistoryProperty.Prev == BrokenRollerState.RESET)
				{
					torqueSpringTarget = torqueTiltSpring;
				}
			}
			else if (stateHistoryProperty.Prev == BrokenRollerState.TILT)
			{
				torqueSpringTarget = torqueResetSpring;
			}
			// Stiffness eases toward its target by torqueSpringStep per tick instead of jumping;
			// from 0 to the reset value 160 at step 2 takes 80 ticks.
			torqueSpringRuntime = Mathf.MoveTowards(torqueSpringRuntime, torqueSpringTarget, torqueSpringStep);
			// Feeds the current up axis, the rest direction, the angular velocity, the current
			// stiffness and 0.05 to PhysicsUtility to get the restoring torque.
			Vector3 torque = PhysicsUtility.CalculateAlignmentDirection(rig.transform.up, torqueAlignDir, rig.angularVelocity, torqueSpringRuntime, 0.05f);
			rig.AddTorque(torque, ForceMode.Force);
		}

		[System.NonSerialized]
		public int contactTick;

		[System.NonSerialized]
		public float rollAngleRatio;

		[System.NonSerialized]
		public float rollTorqueAccTarget;

		[System.NonSerialized]
		public float rollTorqueAccRuntime;

		private void RollFixedUpdate()
		{
			// The summed contact angles are scaled by rollAngleMultipliers[count − 1], clamped:
			// one creature gives ×1, two or more give ×2. The magnitude above rollAngleMin maps
			// linearly to 0..1 at rollAngleMax and keeps its sign. One creature at 9.2 degrees
			// gives (9.2 − 0.4) / 17.6 = 0.5 and a target of 2.4, which the runtime reaches in 5
			// steps of 0.5.
			if (state == BrokenRollerState.TILT)
			{
				float angleSum = 0f;
				for (int i = 0; i < contactAngleList.Count; i++)
				{
					angleSum += contactAngleList[i];
				}
				angleSum *= rollAngleMultipliers[Mathf.Clamp(contactAngleList.Count - 1, 0, rollAngleMultipliers.Length - 1)];
				rollAngleRatio = Mathf.Clamp01((Mathf.Abs(angleSum) - rollAngleMin) / (rollAngleMax - rollAngleMin)) * ((!(angleSum > 0f)) ? (-1f) : 1f);
				rollTorqueAccTarget = rollAngleRatio * rollTorqueAccMax;
				rollTorqueAccRuntime = Mathf.MoveTowards(rollTorqueAccRuntime, rollTorqueAccTarget, rollTorqueAccStep);
				// Torque acts about the negative forward axis and grows with the body's mass.
				Vector3 torque = -rig.transform.forward * rollTorqueAccRuntime * rig.mass;
				rig.AddTorque(torque, ForceMode.Force);
			}
		}

		[System.NonSerialized]
		public float rigAngularVelocityMag;

		private void TimeFixedUpdate()
		{
			// Each slot counts consecutive ticks the state has been, or has not been, equal to the
			// slot's index; a switch resets the matching counter to 0.
			for (int i = 0; i < stateInactiveFrames.Length; i++)
			{
				stateInactiveFrames[i] = ((state != (BrokenRollerState)i) ? (stateInactiveFrames[i] + 1) : 0);
			}
			for (int j = 0; j < stateActiveFrames.Length; j++)
			{
				stateActiveFrames[j] = ((state == (BrokenRollerState)j) ? (stateActiveFrames[j] + 1) : 0);
			}
		}

		[System.NonSerialized]
		public List<int> contactTickList = new List<int>();

		[System.NonSerialized]
		public List<float> contactAngleList = new List<float>();

		[System.NonSerialized]
		public List<Creature> contactCreatureList = new List<Creature>();

		[System.NonSerialized]
		public List<Creature> cliffCreatureList = new List<Creature>();

		[System.NonSerialized]
		public bool[] creatureCliffTag = new bool[2];

		private void AngularVelocityFixedUpdate()
		{
			// Cached each tick for CaptureState to send; clients only receive it.
			if ((bool)rig)
			{
				rigAngularVelocityMag = rig.angularVelocity.magnitude;
			}
		}

		[System.NonSerialized]
		public float[] creatureCliffRatios = new float[2];

		[System.NonSerialized]
		public bool[] creatureCliffTriggerStartTags = new bool[2];

		[System.NonSerialized]
		public bool[] creatureCliffTriggerEndTags = new bool[2];

		private void CreatureCliffSoundFixedUpdate()
		{
			// A player slot counts only if its creature is in the contact list and its cliff ratio
			// exceeds creatureCliffThreshold. Start and end tags are set as opposites. The ratio
			// range threshold..1 maps to 0..100, so 0.6 gives (0.4 / 0.8) × 100 = 50.
			cliffCreatureList.Clear();
			cliffCreatureList.AddRange(contactCreatureList);
			for (int i = 0; i < creatureList.Count; i++)
			{
				Creature creature = null;
				for (int j = 0; j < cliffCreatureList.Count; j++)
				{
					if (!(creatureList[i] != cliffCreatureList[j]))
					{
						creature = cliffCreatureList[j];
						break;
					}
				}
				if (creature != null && GetCliffyRatio(creature) > creatureCliffThreshold)
				{
					creatureCliffTag[i] = true;
					creatureCliffTriggerStartTags[i] = true;
					creatureCliffTriggerEndTags[i] = false;
					creatureCliffRatios[i] = Mathf.Clamp01((GetCliffyRatio(creature) - creatureCliffThreshold) / (1f - creatureCliffThreshold)) * 100f;
				}
				else
				{
					creatureCliffTag[i] = false;
					creatureCliffTriggerStartTags[i] = false;
					creatureCliffTriggerEndTags[i] = true;
					creatureCliffRatios[i] = 0f;
				}
			}
		}

		/// <summary>
		/// Returns the angle in degrees between world up and the creature's offset in the roll
		/// plane, divided by 75. Straight above gives 0, 45 degrees gives 0.6 and level with the
		/// axle gives 1.2. Creatures not in contact give 0.
		/// </summary>
		public float GetCliffyRatio(Creature targetCreature)
		{
			if (contactCreatureList.Contains(targetCreature))
			{
				Vector3 offset = Vector3.ProjectOnPlane(targetCreature.core.coreRig.position - rig.position, rig.transform.forward);
				return Mathf.Acos(Vector3.Dot(Vector3.up, offset.normalized)) * Mathf.Rad2Deg / 75f;
			}
			return 0f;
		}

		/// <summary>
		/// Sends only the spin speed and the cliff arrays; the TILT/RESET state and torques are not
		/// sent, so peers reproduce sound only. The loop count of 2 matches the fixed array length.
		/// </summary>
		public INetState CaptureState(SnapShot frameSnap)
		{
			BrokenRollerNetState brokenRollerNetState = frameSnap.AllocStatus(StatusType.BrokenRoller) as BrokenRollerNetState;
			brokenRollerNetState.rigAngularVelocityMag = rigAngularVelocityMag;
			for (int i = 0; i < 2; i++)
			{
				brokenRollerNetState.creatureCliffRatios[i] = creatureCliffRatios[i];
				brokenRollerNetState.creatureCliffTriggerStartTags[i] = creatureCliffTriggerStartTags[i];
				brokenRollerNetState.creatureCliffTriggerEndTags[i] = creatureCliffTriggerEndTags[i];
			}
			return brokenRollerNetState;
		}

		/// <summary>
		/// The received values overwrite whatever local ticks left in these fields; ApplyState
		/// below does the same.
		/// </summary>
		public override void RecvState(INetState state, int remoteTickID)
		{
			BrokenRollerNetState brokenRollerNetState = state as BrokenRollerNetState;
			rigAngularVelocityMag = brokenRollerNetState.rigAngularVelocityMag;
			for (int i = 0; i < 2; i++)
			{
				creatureCliffRatios[i] = brokenRollerNetState.creatureCliffRatios[i];
				creatureCliffTriggerStartTags[i] = brokenRollerNetState.creatureCliffTriggerStartTags[i];
				creatureCliffTriggerEndTags[i] = brokenRollerNetState.creatureCliffTriggerEndTags[i];
			}
		}

		public void ApplyState(INetState targetNetState, int targetRemoteTick)
		{
			BrokenRollerNetState brokenRollerNetState = targetNetState as BrokenRollerNetState;
			rigAngularVelocityMag = brokenRollerNetState.rigAngularVelocityMag;
			for (int i = 0; i < 2; i++)
			{
				creatureCliffRatios[i] = brokenRollerNetState.creatureCliffRatios[i];
				creatureCliffTriggerStartTags[i] = brokenRollerNetState.creatureCliffTriggerStartTags[i];
				creatureCliffTriggerEndTags[i] = brokenRollerNetState.creatureCliffTriggerEndTags[i];
			}
		}
	}
}
