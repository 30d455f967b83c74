/*
 * Ties the two player creatures together with a leash. Each Tick it finds both players and orders
 * them so that A is the higher one. It then works out a leash point, the path length through that
 * point, and each core's direction and along-leash speed. The leash point is the midpoint of the
 * two cores; when geometry blocks the straight line, it is a bend point found by stepping line
 * casts. When oldLeashFlag is set, one of several location-specific routines rewrites every
 * ragdoll part's velocity from those shared fields, and speeds are then capped. AssginCreature
 * must succeed, and LeashRuntimeUpdate must run, before anything reads dirA, isALeave or
 * runtimeDistacne.
 */
#define UNITY_ENGINE
using System;
using UnityEngine;
using Biped;

public class LeashController : EntityLogicComponent, ILeash
{
	/// <summary>
	/// Stretched each tick by UpdateColider along the straight line between the cores, not through
	/// LeashPoint. Its game object also emits the buzz sound.
	/// </summary>
	public BoxCollider leashColider_;
	/// <summary>
	/// Stretched in the same way as leashColider_.
	/// </summary>
	public BoxCollider itemColider_;
	/// <summary>
	/// Each tick its relative creature is forced to alternate between the two players, and it is
	/// told not to change that itself.
	/// </summary>
	public ItemCollector itemCollector;
	public Color targetColor;
	/// <summary>
	/// First material of this object's MeshRenderer, taken in Awake, so a MeshRenderer must be on
	/// the same object.
	/// </summary>
	private Material mat;

	[NonSerialized]
	public static LeashController Instance;
	public BezierManager bezierManager;
	public ParticleSystem deactiveVFX;
	public ParticleSystemRenderer vfxLightningA;
	public ParticleSystemRenderer vfxLightningB;
	public Transform vfx_A;
	public Transform vfx_B;

	/// <summary>
	/// One array is reused by every call, so a caller that keeps the result sees it overwritten on
	/// the next call. The same holds for physicsPos and forcedir.
	/// </summary>
	private Vector3[] avatarPos = new Vector3[2];
	public Vector3[] GetAvatarPos()
	{
		avatarPos[0] = avatarA.position;
		avatarPos[1] = avatarB.position;
		return avatarPos;
	}
	private Vector3[] physicsPos = new Vector3[2];
	/// <summary>
	/// Index 0 is A's core part position and index 1 is B's. Both need AssginCreature to have found
	/// the parts.
	/// </summary>
	public Vector3[] GetPhysicsPos()
	{
		physicsPos[0] = corePartA.position;
		physicsPos[1] = corePartB.position;
		return physicsPos;
	}
	private Vector3[] forcedir = new Vector3[2];
	/// <summary>
	/// Returns dirA and dirB as written by the last LeashRuntimeUpdate; both stay zero until the
	/// first one runs.
	/// </summary>
	public Vector3[] GetForceDir()
	{
		forcedir[0] = dirA;
		forcedir[1] = dirB;
		return forcedir;
	}
	public Vector3 GetLeashPoint()
	{
		return LeashPoint;
	}
	/// <summary>
	/// Part 0 of each creature's CreatureAvatar, refreshed on every successful AssginCreature.
	/// </summary>
	public Transform avatarA;
	public Transform avatarB;
	private LeashReactor lastReactor;
	private TriggerCollector collector;
	/// <summary>
	/// Length of the path from A's core to LeashPoint and on to B's core. With an unblocked line
	/// LeashPoint is the midpoint, so this equals the straight distance.
	/// </summary>
	[ReadOnly]public float runtimeDistacne;
	/// <summary>
	/// The last five lengths, newest at index 0. LeashRuntimeUpdate shifts the others up one slot
	/// and drops the oldest.
	/// </summary>
	[ReadOnly]public float[] runtimeDistanceHistory = new float[5];

	[ReadOnly]public Vector3 LeashPoint = Vector3.zero;
	/// <summary>
	/// True when a line cast between the two cores hits a non-trigger collider on the Default or
	/// StaticScene layer.
	/// </summary>
	[ReadOnly]public bool IsLeashCure = false;
	/// <summary>
	/// Unit vectors from each core toward LeashPoint; the velocity routines add their pulls along
	/// these.
	/// </summary>
	[ReadOnly]public Vector3 dirA = Vector3.zero;
	[ReadOnly]public Vector3 dirB = Vector3.zero;
	/// <summary>
	/// True when that core's velocity points more than 90 degrees away from its direction to
	/// LeashPoint, so the core is moving away from the leash point.
	/// </summary>
	[ReadOnly]public bool isALeave = false;
	[ReadOnly]public bool isBLeave = false;
	/// <summary>
	/// Each core's velocity projected onto its dir. ALineSpeed and BLineSpeed are the magnitudes of
	/// these projections, so they do not tell toward from away.
	/// </summary>
	[ReadOnly]public Vector3 aLineVelocity = Vector3.zero;
	[ReadOnly]public Vector3 bLineVelocity = Vector3.zero;
	[ReadOnly]public float ALineSpeed = 0;
	[ReadOnly]public float BLineSpeed = 0;
	[ReadOnly]public float aSpeed = 0;
	[ReadOnly]public float bSpeed = 0;
	/// <summary>
	/// Speed added along dirA or dirB by each pull step. Some routines add it two or three times in
	/// one tick.
	/// </summary>
	public float revertSpeed = 0.5f;
	public float leaveNeedSpeed = 0.05f;
	public float leaveSpeedLimit = 3.0f;

	public float leashBrakeFactor = 0.98f;
	/// <summary>
	/// Limit passed to RevertSpeed. It is also the cap in aCanRevert and bCanRevert when the
	/// location is none of AIR, LAND or WALL.
	/// </summary>
	public float leashMaxSpeedLimit = 4.0f;
	/// <summary>
	/// Per-tick multiplier on B's part velocities while B has been idle for more than
	/// swing_idle_frame input frames and is swinging. At 0.995 it halves the speed in about 138
	/// ticks.
	/// </summary>
	public float swing_idle_factor = 0.995f;
	public float swing_idle_frame = 100;
	/// <summary>
	/// LeashUpdate rewrites velocities only while runtimeDistacne exceeds this; below it, only the
	/// speed cap applies.
	/// </summary>
	public float addDistance = 3.0f;
	/// <summary>
	/// Normalises the buzz RTPC and is the threshold for the extra pulls. willLeashMore treats
	/// anything past maxDistance + 0.3 as overstretched, which is 3.8 with the default.
	/// </summary>
	public float maxDistance = 3.5f;
	/// <summary>
	/// Tick resets both creatures' horizontal air acceleration to defaultAcc. LeashUpdate raises
	/// B's to AirAcc for that tick only, while B is airborne and the path is past addDistance.
	/// </summary>
	public float AirAcc = 4.0f;
	public float defaultAcc = 2.0f;

	[ReadOnly]public CreatureStatus creatureStatusA;
	[ReadOnly]public CreatureStatus creatureStatusB;

	//land-air-c
	public float landair_c_pullLandSpeed = 0.02f;
	/// <summary>
	/// Tuning for the upward lift in LeashCure_Update_LandAIR. The offset is the most that B may
	/// sit below LeashPoint, and pullLandSpeed is the least along-leash speed A needs. No lift is
	/// added once the part's vertical speed reaches pullSpeedLimit. The lift is ALineSpeed times
	/// the factor, but at least pullSpeedMin.
	/// </summary>
	public float landair_c_pullSpeedLimit = 0.8f;
	public float landair_c_pullOffset = 1.0f;
	public float landair_c_pullSpeedMin = 0.2f;
	public float landair_c_pullSpeedFactor = 2.0f;

	/// <summary>
	/// Per-location speed caps, with the factor LeashLineSpeedLimit multiplies by when a part
	/// exceeds its cap. The limits are also the thresholds in aCanRevert and bCanRevert.
	/// </summary>
	public float leashLandSpeedLimit = 4.0f;
	public float leashLandSpeedFactor = 0.9f;
	public float leashAirSpeedLimit = 9.5f;
	public float leashAirSpeedFactor = 0.98f;
	public float leashWallSpeedLimit = 3.0f;
	public float leashWallSpeedFactor = 0.9f;
	/// <summary>
	/// True once both creature fields hold live objects, using Unity's object truth test.
	/// </summary>
	public bool IsActivated()
	{
		return creatureA && creatureB;
	}
	void Awake()
	{
		mat = GetComponent<MeshRenderer>().materials[0];
	}
	/// <summary>
	/// Tick dereferences collector every tick, so a TriggerCollector must exist on this object or
	/// one of its children.
	/// </summary>
	public override void Init(EntityID id, int tickID)
	{
		base.Init(id, tickID);
		collector = GetComponentInChildren<TriggerCollector>();
	}
	public override EntityComponentType ComponentType => EntityComponentType.ECT_LeashController;

	/// <summary>
	/// Recomputes all the shared leash state from the core rigidbodies. Tick calls it after
	/// AssginCreature and before LeashUpdate, UpdateColider and the reactor pass.
	/// </summary>
	public void LeashRuntimeUpdate()
	{
		int layerMask = (1 << LayerMask.NameToLayer("Default")) | (1 << LayerMask.NameToLayer("StaticScene"));
		IsLeashCure = Physics.Linecast(corePartA.rigidbody.position, corePartB.rigidbody.position, layerMask, QueryTriggerInteraction.Ignore);

		Debug.DrawLine(corePartA.rigidbody.position, corePartB.rigidbody.position, Color.red);


		// This midpoint is the leash point whenever nothing blocks the line.
		LeashPoint = (corePartA.rigidbody.position + corePartB.rigidbody.position) / 2;
		if (IsLeashCure)
		{
			// The bend search starts at A's core. AssginCreature keeps A's core the higher one, so
			// stepping down by disHeight later lands at B's height.
			Vector3 leashPos = corePartA.rigidbody.position;
			float disanceXZ = Vector3.Distance(corePartA.rigidbody.position, corePartB.rigidbody.position);
			// dirXZ is normalised before y is zeroed, so its length is only the horizontal share
			// of the A-to-B direction. Each step therefore covers less than disanceXZ/50 when
			// heights differ: distance 5 with height 3 and horizontal 4 gives steps of 0.1 × 0.8 =
			// 0.08.
			Vector3 dirXZ = (corePartB.rigidbody.position - corePartA.rigidbody.position).normalized;
			dirXZ.y = 0;
			float disHeight = Mathf.Abs(corePartA.rigidbody.position.y - corePartB.rigidbody.position.y);
			for (int i = 0; i < 50; i++)
			{
				// While a downward cast 1.2 × disHeight long still hits, the point moves on one
				// step. At the first clear cast it moves a further double step and stops. After 50
				// blocked steps it has crossed the whole horizontal span.
				if (Physics.Linecast(leashPos, leashPos + disHeight * Vector3.down * 1.2f, layerMask, QueryTriggerInteraction.Ignore))
					Debug.DrawLine(leashPos, leashPos + disHeight * Vector3.down * 1.2f, Color.yellow);
				else
				{
					leashPos += dirXZ * (disanceXZ / 25);
					Debug.DrawLine(leashPos, leashPos + disHeight * Vector3.down * 1.2f, Color.blue);
					break;
				}
				leashPos += dirXZ * (disanceXZ / 50);
			}

			// Drops the point to B's height, then climbs it until a cast to A's core is clear,
			// plus one extra double step. For example, disHeight 2 climbs in 0.04 steps and adds
			// 0.08 at the end; after 50 blocked steps the point is back at A's height.
			leashPos.y -= disHeight;
			for (int i = 0; i < 50; i++)
			{
				if (Physics.Linecast(leashPos, corePartA.rigidbody.position, layerMask, QueryTriggerInteraction.Ignore))
					Debug.DrawLine(leashPos, corePartA.rigidbody.position, Color.blue);
				else
				{
					Debug.DrawLine(leashPos, corePartA.rigidbody.position, Color.yellow);
					leashPos.y += (disHeight / 25);
					break;
				}
				leashPos.y += (disHeight / 50);
			}
			LeashPoint = leashPos;
		}

		// Example: unblocked cores at (0,0,0) and (4,0,0) give the midpoint (2,0,0) and a length
		// of 2 + 2 = 4.
		runtimeDistacne = Vector3.Distance(corePartA.rigidbody.position, LeashPoint) + Vector3.Distance(corePartB.rigidbody.position, LeashPoint);
		for (int i = runtimeDistanceHistory.Length - 1; i > 0; i--)
		{
			runtimeDistanceHistory[i] = runtimeDistanceHistory[i - 1];
		}
		runtimeDistanceHistory[0] = runtimeDistacne;

		// If a core sits exactly on LeashPoint, the normalised vector is zero and the projections
		// below vanish.
		dirA = (LeashPoint - corePartA.rigidbody.position).normalized;
		dirB = (LeashPoint - corePartB.rigidbody.position).normalized;
		aLineVelocity = Vector3.Project(corePartA.rigidbody.velocity, dirA);
		bLineVelocity = Vector3.Project(corePartB.rigidbody.velocity, dirB);

		ALineSpeed = aLineVelocity.magnitude;
		BLineSpeed = bLineVelocity.magnitude;

		aSpeed = corePartA.rigidbody.velocity.magnitude;
		bSpeed = corePartB.rigidbody.velocity.magnitude;
		isALeave = Vector3.Angle(corePartA.rigidbody.velocity, dirA) > 90;
		isBLeave = Vector3.Angle(corePartB.rigidbody.velocity, dirB) > 90;
		Debug.DrawRay(corePartA.rigidbody.position, dirA, Color.red);
		Debug.DrawRay(corePartB.rigidbody.position, dirB, Color.blue);
	}
	/// <summary>
	/// Set once the buzz event has started; Update sends the RTPC only after that.
	/// </summary>
	bool soundPlayTag = false;
	public string leashBuzzEv;
	public string buzzRtpc;
	public bool oldLeashFlag;
	/// <summary>
	/// Sends runtimeDistacne / maxDistance, capped at 1, on each Update. For example, 1.75 of 3.5
	/// sends 0.5, and anything from 3.5 up sends 1.
	/// </summary>
	public void Update()
	{
		if (soundPlayTag)
		{
			float rtpcTemp = Mathf.Min(runtimeDistacne / maxDistance, 1);

			MonoSingleton<SoundManager>.Instance.SetSoundRTPC(buzzRtpc, rtpcTemp);
		}
	}
	/// <summary>
	/// Returns the index of the creature whose core is nearer to pos, and 0 until both players
	/// are assigned.
	/// </summary>
	public int GetNearyByCreatureIdx(Vector3 pos)
	{
		if (creatureA && creatureB)
		{
			float disA = Vector3.Distance(corePartA.rigidbody.position, pos);
			float disB = Vector3.Distance(corePartB.rigidbody.position, pos);
			// Equal distances return creatureB's index.
			if (disA < disB)
				return (int)creatureA.creatureIdx;
			else
				return (int)creatureB.creatureIdx;
		}
		return 0;
	}
	/// <summary>
	/// Does nothing until both players are found. It then resets air acceleration and refreshes the
	/// leash state. The velocity routines run only if oldLeashFlag is set. Finally it moves the
	/// colliders and item collector, fires reactors, and starts the sound once.
	/// </summary>
	public override void Tick(int tickID)
	{
		if (!AssginCreature())
			return;
		// Both results are dereferenced, so each player creature needs a CCT_GoodMotion component.
		CreatureGoodMotion goodMotionA = creatureA.GetCreatureComponent(CreatureComponentType.CCT_GoodMotion) as CreatureGoodMotion;
		CreatureGoodMotion goodMotionB = creatureB.GetCreatureComponent(CreatureComponentType.CCT_GoodMotion) as CreatureGoodMotion;

		goodMotionA.body.accHAir = defaultAcc;
		goodMotionB.body.accHAir = defaultAcc;

		LeashRuntimeUpdate();
		if (oldLeashFlag)
			LeashUpdate();
		UpdateColider(leashColider_);
		UpdateColider(itemColider_);
		UpdateItemCollector(itemCollector);
		// OnAct is called on every collected trigger whose object carries a LeashReactor. A
		// reactor that overlaps for many ticks is acted on in each of those ticks.
		if (collector.CollectCount > 0)
		{
			foreach (var item in collector.currentTriggerInfoList)
			{
				var reactor = item.triggerCol.gameObject.GetComponent<LeashReactor>();
				if (reactor)
					reactor.OnAct();
			}
		}
		// The sound starts once, with the RTPC first set to 0, and only when both the event and
		// RTPC names are set. soundPlayTag is not cleared anywhere in this class.
		if (!soundPlayTag)
		{
			if (!string.IsNullOrEmpty(buzzRtpc) && !string.IsNullOrEmpty(leashBuzzEv))
			{
				MonoSingleton<SoundManager>.Instance.SetSoundRTPC(buzzRtpc, 0f);
				MonoSingleton<SoundManager>.Instance.PlaySoundEffect(leashBuzzEv, leashColider_.gameObject);
				soundPlayTag = true;
			}
		}

	}
	/// <summary>
	/// Even tick IDs give the collector A's entity ID and odd ones give B's, so the two players
	/// alternate every tick.
	/// </summary>
	private void UpdateItemCollector(ItemCollector collector)
	{
		collector.canChangeRelativeCreature = false;
		collector.relativeCreatureIdx = (int)(TimeCounter.TickID % 2 == 0 ? creatureA.entityID.id : creatureB.entityID.id);
	}

	/// <summary>
	/// Puts the collider at the cores' midpoint and turns its local x axis toward A's core. Its x
	/// scale is the core distance divided by this object's x scale, and y and z are the inverse of
	/// this object's scale, which undoes that scale. For example, distance 4 with x scale 2 gives
	/// 2.
	/// </summary>
	private void UpdateColider(Collider collider)
	{
		Vector3 dir = corePartA.rigidbody.position - corePartB.rigidbody.position;
		collider.gameObject.transform.position = (corePartA.rigidbody.position + corePartB.rigidbody.position) * 0.5f;
		collider.gameObject.transform.rotation = Quaternion.FromToRotation(Vector3.right, dir);
		float length = Vector3.Distance(corePartA.rigidbody.position, corePartB.rigidbody.position);
		collider.gameObject.transform.localScale = new Vector3(length / gameObject.transform.localScale.x, 1 / gameObject.transform.localScale.y, 1 / gameObject.transform.localScale.z);
	}

	/// <summary>
	/// Filled by AssginCreature; after each successful call, A is the player whose core is higher.
	/// </summary>
	[ReadOnly]public Creature creatureA;
	[ReadOnly]public Creature creatureB;
	[ReadOnly]public Transform creatureCoreA;
	[ReadOnly]public Transform creatureCoreB;
	[ReadOnly]public RagdollPart corePartA;
	[ReadOnly]public RagdollPart corePartB;

	/// <summary>
	/// Scans Creature components for players only while a core transform is missing. The first
	/// player becomes A, the next different one becomes B, and the scan stops once both cores are
	/// found. It then swaps the pairs so that A is higher, refreshes the avatars and Instance, and
	/// reports whether both cores exist.
	/// </summary>
	private bool AssginCreature()
	{
		if (creatureCoreA == null || creatureCoreB == null)
		{
			ECS.EntityComponentIterator cit = ECS.Current.GetComponentIterator(EntityComponentType.ECT_Creature);
			while (cit.MoveNext())
			{
				Creature c = cit.Current as Creature;
				if (c.IsPlayer)
				{
					if (!creatureA)
					{
						creatureA = c;
						// A player without a "CoreBody" part leaves its core transform null, so
						// the scan runs again on the next tick.
						corePartA = c.localRagdoll.GetPart("CoreBody");
						if (corePartA != null)
							creatureCoreA = corePartA.transform;
						creatureStatusA = c.GetComponent<CreatureStatus>();
					}
					else if (!creatureB && c != creatureA)
					{
						creatureB = c;
						corePartB = c.localRagdoll.GetPart("CoreBody");
						if (corePartB != null)
							creatureCoreB = corePartB.transform;
						creatureStatusB = c.GetComponent<CreatureStatus>();
					}
				}

				if (creatureCoreA && creatureCoreB)
					break;
			}
		}
		if (creatureCoreA && creatureCoreB)
		{
			// Runs every tick, so A and B trade roles whenever their heights cross. For example, A
			// at y 1 and B at y 3 are swapped, while equal heights keep the order. All paired
			// fields are swapped together so that each still refers to the same creature.
			if (corePartA.rigidbody.position.y < corePartB.rigidbody.position.y)
			{
				Creature t = creatureA;
				creatureA = creatureB;
				creatureB = t;

				RagdollPart t1 = corePartA;
				corePartA = corePartB;
				corePartB = t1;

				creatureCoreA = corePartA.transform;
				creatureCoreB = corePartB.transform;

				creatureStatusA = creatureA.GetComponent<CreatureStatus>();
				creatureStatusB = creatureB.GetComponent<CreatureStatus>();
			}

			avatarA = creatureA.GetComponent<CreatureAvatar>().GetPart(0);
			avatarB = creatureB.GetComponent<CreatureAvatar>().GetPart(0);

			//这有点黑科技，但是我实在想不出有什么更好的替代方案了
			LeashController.Instance = this;
		}

		return creatureCoreA && creatureCoreB;
	}

	/// <summary>
	/// B may be pulled toward the leash point when its core speed is under the cap for its
	/// location, or when it is already moving away. On land at speed 5 with cap 4, moving toward
	/// the point, it may not. aCanRevert below makes the same check for A.
	/// </summary>
	private bool bCanRevert
	{
		get
		{
			switch (creatureStatusB.location)
			{
				case LocationStatus.AIR:
					return corePartB.rigidbody.velocity.magnitude < leashAirSpeedLimit || isBLeave;
				case LocationStatus.LAND:
					return corePartB.rigidbody.velocity.magnitude < leashLandSpeedLimit || isBLeave;
				case LocationStatus.WALL:
					return corePartB.rigidbody.velocity.magnitude < leashWallSpeedLimit || isBLeave;
				default:
					return corePartB.rigidbody.velocity.magnitude < leashMaxSpeedLimit || isBLeave;
			}
		}
	}
	private bool aCanRevert
	{
		get
		{
			switch (creatureStatusA.location)
			{
				case LocationStatus.AIR:
					return corePartA.rigidbody.velocity.magnitude < leashAirSpeedLimit || isALeave;
				case LocationStatus.LAND:
					return corePartA.rigidbody.velocity.magnitude < leashLandSpeedLimit || isALeave;
				case LocationStatus.WALL:
					return corePartA.rigidbody.velocity.magnitude < leashWallSpeedLimit || isALeave;
				default:
					return corePartA.rigidbody.velocity.magnitude < leashMaxSpeedLimit || isALeave;
			}
		}
	}
	/// <summary>
	/// Returns true when the path is past maxDistance + 0.3 or when both cores are moving away.
	/// With exactly one moving away, both branches compare A's along-leash speed with B's. With
	/// neither moving away and no overstretch, it returns false.
	/// </summary>
	private bool willLeashMore
	{
		get
		{
			if (runtimeDistacne > maxDistance + 0.3f)
				return true;
			if (isALeave && isBLeave)
				return true;
			if (isALeave && !isBLeave)
				return ALineSpeed > BLineSpeed;
			if (!isALeave && isBLeave)
				return ALineSpeed > BLineSpeed;
			return false;
		}
	}

	/// <summary>
	/// t1 + (v3 - t1) equals v3, so the result is v3 plus revertSpeed along dir. If that exceeds
	/// limit it is scaled by 0.98 once, not clamped. For example, (4,0,0) along (1,0,0) with 0.5
	/// gives 4.5, so 4.41 is returned.
	/// </summary>
	private Vector3 RevertSpeed(Vector3 v3, Vector3 dir, float limit)
	{
		var t1 = (Vector3.Project(v3, dir));
		var sp = t1 + (v3 - t1) + dir * revertSpeed;
		if (sp.magnitude > limit)
			return sp * 0.98f;
		return sp;
	}
	/// <summary>
	/// Used when both creatures share a location, so branching on A's location also covers B's.
	/// Parts are paired by index, so B's ragdoll must have at least as many parts as A's; this
	/// holds for every per-part routine below.
	/// </summary>
	private void LeashLineUpdate_LandLand_AirAir()
	{
		RagdollPart[] partsA = creatureA.localRagdoll.GetAllParts();
		RagdollPart[] partsB = creatureB.localRagdoll.GetAllParts();

		if (creatureStatusA.location == LocationStatus.AIR)
		{
			// In the air, both along-leash components are replaced by their average and a pull is
			// added. A second pull follows when the path is past maxDistance.
			for (int i = 0; i < partsA.Length; i++)
			{
				Vector3 speedALine = Vector3.Project(partsA[i].rigidbody.velocity, dirA);
				Vector3 speedBLine = Vector3.Project(partsB[i].rigidbody.velocity, dirB);
				Vector3 speedLeash = (speedALine + speedBLine) / 2;
				partsA[i].rigidbody.velocity = partsA[i].rigidbody.velocity - speedALine + speedLeash;
				partsB[i].rigidbody.velocity = partsB[i].rigidbody.velocity - speedBLine + speedLeash;

				partsA[i].rigidbody.velocity += dirA * revertSpeed;
				partsB[i].rigidbody.velocity += dirB * revertSpeed;
				if (runtimeDistacne > maxDistance)
				{
					partsA[i].rigidbody.velocity += dirA * revertSpeed;
					partsB[i].rigidbody.velocity += dirB * revertSpeed;
				}
			}
		}
		else if (creatureStatusA.location == LocationStatus.LAND)
		{
			// On land, when only one creature moves away, the other copies its along-leash
			// component; when both do, they share the average. Pulls apply only past maxDistance
			// with willLeashMore. They go to the creature moving away when only one is, otherwise
			// to each creature that can revert.
			for (int i = 0; i < partsA.Length; i++)
			{
				Vector3 speedALine = Vector3.Project(partsA[i].rigidbody.velocity, dirA);
				Vector3 speedBLine = Vector3.Project(partsB[i].rigidbody.velocity, dirB);

				Vector3 speedLeash = (speedALine + speedBLine) / 2;

				if (isALeave && !isBLeave)
				{
					partsB[i].rigidbody.velocity = partsB[i].rigidbody.velocity - speedBLine + speedALine;
				}
				else if (isBLeave && !isALeave)
				{
					partsA[i].rigidbody.velocity = partsA[i].rigidbody.velocity - speedALine + speedBLine;
				}
				else if (isALeave && isBLeave)
				{
					partsA[i].rigidbody.velocity = partsA[i].rigidbody.velocity - speedALine + speedLeash;
					partsB[i].rigidbody.velocity = partsB[i].rigidbody.velocity - speedBLine + speedLeash;
				}
				if (runtimeDistacne > maxDistance && willLeashMore)
				{
					if (!isBLeave && isALeave && aCanRevert)
					{
						partsA[i].rigidbody.velocity = RevertSpeed(partsA[i].rigidbody.velocity, dirA, leashMaxSpeedLimit);
					}
					else if (!isALeave && isBLeave && bCanRevert)
					{
						partsB[i].rigidbody.velocity = RevertSpeed(partsB[i].rigidbody.velocity, dirB, leashMaxSpeedLimit);
					}
					else
					{
						if (aCanRevert)
						{
							partsA[i].rigidbody.velocity = RevertSpeed(partsA[i].rigidbody.velocity, dirA, leashMaxSpeedLimit);
						}
						if (bCanRevert)
						{
							partsB[i].rigidbody.velocity = RevertSpeed(partsB[i].rigidbody.velocity, dirB, leashMaxSpeedLimit);
						}
					}
				}
			}
		}
		else
		{
			// Any other shared location swaps the two along-leash components and pulls each
			// creature that can revert. It pulls again past maxDistance.
			for (int i = 0; i < partsA.Length; i++)
			{
				Vector3 speedALine = Vector3.Project(partsA[i].rigidbody.velocity, dirA);
				Vector3 speedBLine = Vector3.Project(partsB[i].rigidbody.velocity, dirB);

				Vector3 speedLeash = (speedALine + speedBLine) / 2;
				partsA[i].rigidbody.velocity = partsA[i].rigidbody.velocity - speedALine + speedBLine;
				partsB[i].rigidbody.velocity = partsB[i].rigidbody.velocity - speedBLine + speedALine;

				if (aCanRevert)
				{
					partsA[i].rigidbody.velocity = RevertSpeed(partsA[i].rigidbody.velocity, dirA, leashMaxSpeedLimit);
				}
				if (bCanRevert)
				{
					partsB[i].rigidbody.velocity = RevertSpeed(partsB[i].rigidbody.velocity, dirB, leashMaxSpeedLimit);
				}
				if (runtimeDistacne > maxDistance && willLeashMore)
				{
					if (aCanRevert)
					{
						partsA[i].rigidbody.velocity = RevertSpeed(partsA[i].rigidbody.velocity, dirA, leashMaxSpeedLimit);
					}
					if (bCanRevert)
					{
						partsB[i].rigidbody.velocity = RevertSpeed(partsB[i].rigidbody.velocity, dirB, leashMaxSpeedLimit);
					}
				}
			}
		}
	}
	/// <summary>
	/// Reached when A is airborne and B is not; only A's parts change. If B moves away, A gains B's
	/// along-leash vector and a pull. If A moves away, A's along-leash component is replaced by a
	/// plain pull. Both can apply in one tick.
	/// </summary>
	private void LeashLineUpdate_AirLand_AirWall()
	{
		RagdollPart[] partsA = creatureA.localRagdoll.GetAllParts();
		RagdollPart[] partsB = creatureB.localRagdoll.GetAllParts();
		for (int i = 0; i < partsA.Length; i++)
		{
			Vector3 speedALine = Vector3.Project(partsA[i].rigidbody.velocity, dirA);
			Vector3 speedBLine = Vector3.Project(partsB[i].rigidbody.velocity, dirB);
			if (isBLeave)
			{
				partsA[i].rigidbody.velocity = partsA[i].rigidbody.velocity + speedBLine+ dirA * revertSpeed;
			}
			if (isALeave)
			{
				partsA[i].rigidbody.velocity = partsA[i].rigidbody.velocity - speedALine + dirA * revertSpeed;
			}
			if (runtimeDistacne >= maxDistance && aCanRevert && willLeashMore)
			{
				partsA[i].rigidbody.velocity = RevertSpeed(partsA[i].rigidbody.velocity, dirA, leashMaxSpeedLimit);
			}
		}
	}

	/// <summary>
	/// A on a wall and B airborne; only B changes. B's along-leash component is replaced by a pull,
	/// and A's along-leash vector is added when A moves away. An idle swing is damped by
	/// swing_idle_factor.
	/// </summary>
	private void LeashLineUpdate_WallAir()
	{
		RagdollPart[] partsA = creatureA.localRagdoll.GetAllParts();
		RagdollPart[] partsB = creatureB.localRagdoll.GetAllParts();

		for (int i = 0; i < partsA.Length; i++)
		{
			Vector3 speedALine = Vector3.Project(partsA[i].rigidbody.velocity, dirA);
			Vector3 speedBLine = Vector3.Project(partsB[i].rigidbody.velocity, dirB);

			partsB[i].rigidbody.velocity -= speedBLine;
			partsB[i].rigidbody.velocity += dirB * revertSpeed;

			if (isALeave)
			{
				partsB[i].rigidbody.velocity += speedALine;
			}
			if (creatureB.input.IdleFrame > swing_idle_frame && creatureStatusB.isSwing)
			{
				partsB[i].rigidbody.velocity *= swing_idle_factor;
			}
		}
	}
	/// <summary>
	/// A on a wall and B on land. If both move away, they share their average along-leash component
	/// plus a pull. If only one moves away, the other takes its component plus a pull. Past
	/// maxDistance, each creature that can revert gets another pull.
	/// </summary>
	private void LeashLineUpdate_WallLand()
	{
		RagdollPart[] partsA = creatureA.localRagdoll.GetAllParts();
		RagdollPart[] partsB = creatureB.localRagdoll.GetAllParts();
		for (int i = 0; i < partsA.Length; i++)
		{
			Vector3 speedALine = Vector3.Project(partsA[i].rigidbody.velocity, dirA);
			Vector3 speedBLine = Vector3.Project(partsB[i].rigidbody.velocity, dirB);

			if (isALeave && isBLeave)
			{
				Vector3 speedLeash = (speedALine + speedBLine) * 0.5f;
				partsA[i].rigidbody.velocity = partsA[i].rigidbody.velocity - speedALine + speedLeash + dirA * revertSpeed;
				partsB[i].rigidbody.velocity = partsB[i].rigidbody.velocity - speedBLine + speedLeash + dirB * revertSpeed;
			}
			else if (isALeave)
			{
				partsB[i].rigidbody.velocity = partsB[i].rigidbody.velocity - speedBLine + speedALine + dirB * revertSpeed;
			}
			else if (isBLeave)
			{
				partsA[i].rigidbody.velocity = partsA[i].rigidbody.velocity - speedALine + speedBLine + dirA * revertSpeed;
			}
			if (runtimeDistacne >= maxDistance && willLeashMore)
			{
				if (aCanRevert)
				{
					partsA[i].rigidbody.velocity += dirA * revertSpeed;
				}
				if (bCanRevert)
				{
					partsB[i].rigidbody.velocity += dirB * revertSpeed;
				}
			}
		}
	}
	/// <summary>
	/// Same steps as LeashLineUpdate_WallLand, for A on land and B on a wall.
	/// </summary>
	private void LeashLineUpdate_LandWall()
	{
		RagdollPart[] partsA = creatureA.localRagdoll.GetAllParts();
		RagdollPart[] partsB = creatureB.localRagdoll.GetAllParts();
		for (int i = 0; i < partsA.Length; i++)
		{
			Vector3 speedALine = Vector3.Project(partsA[i].rigidbody.velocity, dirA);
			Vector3 speedBLine = Vector3.Project(partsB[i].rigidbody.velocity, dirB);

			if (isALeave && isBLeave)
			{
				Vector3 speedLeash = (speedALine + speedBLine) * 0.5f;
				partsA[i].rigidbody.velocity = partsA[i].rigidbody.velocity - speedALine + speedLeash + dirA * revertSpeed;
				partsB[i].rigidbody.velocity = partsB[i].rigidbody.velocity - speedBLine + speedLeash + dirB * revertSpeed;
			}
			else if (isALeave)
			{
				partsB[i].rigidbody.velocity = partsB[i].rigidbody.velocity - speedBLine + speedALine + dirB * revertSpeed;
			}
			else if (isBLeave)
			{
				partsA[i].rigidbody.velocity = partsA[i].rigidbody.velocity - speedALine + speedBLine + dirA * revertSpeed;
			}
			if (runtimeDistacne >= maxDistance && willLeashMore)
			{
				if (aCanRevert)
				{
					partsA[i].rigidbody.velocity += dirA * revertSpeed;
				}
				if (bCanRevert)
				{
					partsB[i].rigidbody.velocity += dirB * revertSpeed;
				}
			}
		}
	}
	/// <summary>
	/// A on land and B airborne; only B changes. If A moves away, B gains A's along-leash vector.
	/// Otherwise B's along-leash component is removed and, if B can revert, replaced by a pull. A
	/// further pull past maxDistance and idle-swing damping follow.
	/// </summary>
	private void LeashLineUpdate_LandAir()
	{
		RagdollPart[] partsA = creatureA.localRagdoll.GetAllParts();
		RagdollPart[] partsB = creatureB.localRagdoll.GetAllParts();
		for (int i = 0; i < partsA.Length; i++)
		{
			Vector3 speedALine = Vector3.Project(partsA[i].rigidbody.velocity, dirA);
			Vector3 speedBLine = Vector3.Project(partsB[i].rigidbody.velocity, dirB);
			if (isALeave)
			{
				partsB[i].rigidbody.velocity += speedALine;
			}
			else
			{
				partsB[i].rigidbody.velocity -= speedBLine;
				if (bCanRevert)
				{
					partsB[i].rigidbody.velocity += revertSpeed * dirB;
				}
			}
			if (runtimeDistacne > maxDistance && willLeashMore && bCanRevert)
			{
				partsB[i].rigidbody.velocity += revertSpeed * dirB;
			}
			if (creatureB.input.IdleFrame > swing_idle_frame && creatureStatusB.isSwing)
			{
				partsB[i].rigidbody.velocity *= swing_idle_factor;
			}
		}
	}
	/// <summary>
	/// Picks the straight-line routine from the location pair; a pair matched by none of the
	/// branches leaves velocities unchanged.
	/// </summary>
	private void LineLeashUpdate()
	{
		RagdollPart[] partsA = creatureA.localRagdoll.GetAllParts();
		RagdollPart[] partsB = creatureB.localRagdoll.GetAllParts();

		if (creatureStatusA.location == creatureStatusB.location)
		{
			LeashLineUpdate_LandLand_AirAir();
		}
		else if (creatureStatusA.location == LocationStatus.AIR)
		{
			LeashLineUpdate_AirLand_AirWall();
		}
		else if (creatureStatusA.location == LocationStatus.WALL && creatureStatusB.location == LocationStatus.AIR)
		{
			LeashLineUpdate_WallAir();
		}
		else if (creatureStatusA.location == LocationStatus.WALL && creatureStatusB.location == LocationStatus.LAND)
		{
			LeashLineUpdate_WallLand();
		}
		else if (creatureStatusA.location == LocationStatus.LAND && creatureStatusB.location == LocationStatus.WALL)
		{
			LeashLineUpdate_LandWall();
		}
		else if (creatureStatusA.location == LocationStatus.LAND && creatureStatusB.location == LocationStatus.AIR)
		{
			LeashLineUpdate_LandAir();
		}
	}

	/// <summary>
	/// Blocked-line version. If both move away, the faster creature's along-leash component becomes
	/// revertSpeed minus the speed gap, and the slower one's becomes revertSpeed plus the gap.
	/// Speeds 3 and 1 with 0.5 give A -1.5 (away from the point) and B 2.5 toward it; equal speeds
	/// change nothing. If only one moves away, the other gets revertSpeed plus that speed toward
	/// the point.
	/// </summary>
	private void LeashCureUpdate_LandLand_AirAir()
	{
		RagdollPart[] partsA = creatureA.localRagdoll.GetAllParts();
		RagdollPart[] partsB = creatureB.localRagdoll.GetAllParts();
		for (int i = 0; i < partsA.Length; i++)
		{
			Vector3 speedALine = Vector3.Project(partsA[i].rigidbody.velocity, dirA);
			Vector3 speedBLine = Vector3.Project(partsB[i].rigidbody.velocity, dirB);
			if (isALeave && isBLeave)
			{
				float speedDif = Mathf.Abs(ALineSpeed - BLineSpeed);
				if (ALineSpeed > BLineSpeed)
				{
					partsA[i].rigidbody.velocity = partsA[i].rigidbody.velocity - speedALine + dirA * (revertSpeed - speedDif);
					partsB[i].rigidbody.velocity = partsB[i].rigidbody.velocity - speedBLine + dirB * (speedDif + revertSpeed);
				}
				else if (BLineSpeed > ALineSpeed)
				{
					partsA[i].rigidbody.velocity = partsA[i].rigidbody.velocity - speedALine + dirA * (revertSpeed + speedDif);
					partsB[i].rigidbody.velocity = partsB[i].rigidbody.velocity - speedBLine + dirB * (revertSpeed - speedDif);
				}
			}
			else if (isALeave)
			{
				partsB[i].rigidbody.velocity = partsB[i].rigidbody.velocity - speedBLine + dirB * (revertSpeed + ALineSpeed);
			}
			else if (isBLeave)
			{
				partsA[i].rigidbody.velocity = partsA[i].rigidbody.velocity - speedALine + dirA * (revertSpeed + BLineSpeed);
			}
			if (runtimeDistacne >= maxDistance && willLeashMore)
			{
				if (aCanRevert)
				{
					partsA[i].rigidbody.velocity += revertSpeed * dirA;
				}
				if (bCanRevert)
				{
					partsB[i].rigidbody.velocity += revertSpeed * dirB;
				}
			}
		}
	}
	/// <summary>
	/// A airborne, B elsewhere, blocked line; only A changes. If B moves away, A gains revertSpeed
	/// plus BLineSpeed toward the point. If A moves away, its along-leash component is replaced by
	/// a pull.
	/// </summary>
	private void LeashCureUpdate_AirLand_AirWall()
	{
		RagdollPart[] partsA = creatureA.localRagdoll.GetAllParts();
		RagdollPart[] partsB = creatureB.localRagdoll.GetAllParts();

		for (int i = 0; i < partsA.Length; i++)
		{
			Vector3 speedALine = Vector3.Project(partsA[i].rigidbody.velocity, dirA);
			Vector3 speedBLine = Vector3.Project(partsB[i].rigidbody.velocity, dirB);

			if (isBLeave)
			{
				partsA[i].rigidbody.velocity = partsA[i].rigidbody.velocity + dirA * revertSpeed + dirA * BLineSpeed;
			}
			if (isALeave)
			{
				partsA[i].rigidbody.velocity = partsA[i].rigidbody.velocity - speedALine + dirA * revertSpeed;
			}
			if (runtimeDistacne >= maxDistance && willLeashMore && aCanRevert)
			{
				partsA[i].rigidbody.velocity += revertSpeed * dirA;
			}
		}
	}
	/// <summary>
	/// A on a wall, B airborne, blocked line. B's along-leash component becomes one pull, or two
	/// when A moves away; A is left untouched.
	/// </summary>
	private void LeashCureUpdate_WallAir()
	{
		RagdollPart[] partsA = creatureA.localRagdoll.GetAllParts();
		RagdollPart[] partsB = creatureB.localRagdoll.GetAllParts();
		for (int i = 0; i < partsA.Length; i++)
		{
			Vector3 speedALine = Vector3.Project(partsA[i].rigidbody.velocity, dirA);
			Vector3 speedBLine = Vector3.Project(partsB[i].rigidbody.velocity, dirB);
			partsB[i].rigidbody.velocity -= speedBLine;
			partsB[i].rigidbody.velocity += revertSpeed * dirB;

			if (isALeave)
			{
				partsB[i].rigidbody.velocity += revertSpeed * dirB;
			}

		}
	}
	/// <summary>
	/// Like the shared-location version, except when both move away and B is not faster: then only
	/// A changes, taking revertSpeed plus the gap. For example, A at 1 and B at 3 gives A 2.5
	/// toward the point and leaves B as is.
	/// </summary>
	private void LeashCureUpdate_WallLand()
	{
		RagdollPart[] partsA = creatureA.localRagdoll.GetAllParts();
		RagdollPart[] partsB = creatureB.localRagdoll.GetAllParts();
		for (int i = 0; i < partsA.Length; i++)
		{
			Vector3 speedALine = Vector3.Project(partsA[i].rigidbody.velocity, dirA);
			Vector3 speedBLine = Vector3.Project(partsB[i].rigidbody.velocity, dirB);

			if (isALeave && isBLeave)
			{
				float speedDif = Mathf.Abs(ALineSpeed - BLineSpeed);
				if (ALineSpeed > BLineSpeed)
				{
					partsA[i].rigidbody.velocity = partsA[i].rigidbody.velocity - speedALine + dirA * (revertSpeed - speedDif);
					partsB[i].rigidbody.velocity = partsB[i].rigidbody.velocity - speedBLine + dirB * (speedDif + revertSpeed);
				}
				else
				{
					partsA[i].rigidbody.velocity = partsA[i].rigidbody.velocity - speedALine + dirA * (revertSpeed + speedDif);
				}
			}
			else if (isALeave)
			{
				partsB[i].rigidbody.velocity = partsB[i].rigidbody.velocity - speedBLine + dirB * (revertSpeed + ALineSpeed);
			}
			else if (isBLeave)
			{
				partsA[i].rigidbody.velocity = partsA[i].rigidbody.velocity - speedALine + dirA * (revertSpeed + BLineSpeed);
			}
			if (runtimeDistacne >= maxDistance && willLeashMore)
			{
				if (aCanRevert)
				{
					partsA[i].rigidbody.velocity += revertSpeed * dirA;
				}
				if (bCanRevert)
				{
					partsB[i].rigidbody.velocity += revertSpeed * dirB;
				}
			}
		}
	}
	/// <summary>
	/// Same steps as LeashCureUpdate_WallLand, for A on land and B on a wall.
	/// </summary>
	private void LeashCureUpdate_LandWall()
	{
		RagdollPart[] partsA = creatureA.localRagdoll.GetAllParts();
		RagdollPart[] partsB = creatureB.localRagdoll.GetAllParts();
		for (int i = 0; i < partsA.Length; i++)
		{
			Vector3 speedALine = Vector3.Project(partsA[i].rigidbody.velocity, dirA);
			Vector3 speedBLine = Vector3.Project(partsB[i].rigidbody.velocity, dirB);

			if (isALeave && isBLeave)
			{
				float speedDif = Mathf.Abs(ALineSpeed - BLineSpeed);
				if (ALineSpeed > BLineSpeed)
				{
					partsA[i].rigidbody.velocity = partsA[i].rigidbody.velocity - speedALine + dirA * (revertSpeed - speedDif);
					partsB[i].rigidbody.velocity = partsB[i].rigidbody.velocity - speedBLine + dirB * (speedDif + revertSpeed);
				}
				else
				{
					partsA[i].rigidbody.velocity = partsA[i].rigidbody.velocity - speedALine + dirA * (revertSpeed + speedDif);
				}
			}
			else if (isALeave)
			{
				partsB[i].rigidbody.velocity = partsB[i].rigidbody.velocity - speedBLine + dirB * (revertSpeed + ALineSpeed);
			}
			else if (isBLeave)
			{
				partsA[i].rigidbody.velocity = partsA[i].rigidbody.velocity - speedALine + dirA * (revertSpeed + BLineSpeed);
			}
			if (runtimeDistacne >= maxDistance && willLeashMore)
			{
				if (aCanRevert)
				{
					partsA[i].rigidbody.velocity += revertSpeed * dirA;
				}
				if (bCanRevert)
				{
					partsB[i].rigidbody.velocity += revertSpeed * dirB;
				}
			}
		}
	}

	/// <summary>
	/// A on land, B airborne, blocked line. RevertSpeed is applied to B once for each creature
	/// moving away, so twice when both are. Past maxDistance, each creature that can revert gets a
	/// pull.
	/// </summary>
	private void LeashCure_Update_LandAIR()
	{
		RagdollPart[] partsA = creatureA.localRagdoll.GetAllParts();
		RagdollPart[] partsB = creatureB.localRagdoll.GetAllParts();
		for (int i = 0; i < partsA.Length; i++)
		{
			if (isALeave)
			{
				partsB[i].rigidbody.velocity = RevertSpeed(partsB[i].rigidbody.velocity, dirB,leashMaxSpeedLimit);
			}
			if (isBLeave)
			{
				partsB[i].rigidbody.velocity = RevertSpeed(partsB[i].rigidbody.velocity, dirB, leashMaxSpeedLimit);
			}

			if (runtimeDistacne > maxDistance && willLeashMore)
			{
				if (aCanRevert)
				{
					partsA[i].rigidbody.velocity += revertSpeed * dirA;
				}
				if (bCanRevert)
				{
					partsB[i].rigidbody.velocity += revertSpeed * dirB;
				}
			}
			// Lifts this part of B when LeashPoint is above B's core by less than
			// landair_c_pullOffset and A moves away faster than landair_c_pullLandSpeed. The
			// part's vertical speed must also be under landair_c_pullSpeedLimit. With the defaults
			// the lift is max(ALineSpeed × 2, 0.2), so 0.05 gives 0.2 and 0.5 gives 1.0.
			if (LeashPoint.y - corePartB.rigidbody.position.y < landair_c_pullOffset && LeashPoint.y > corePartB.rigidbody.position.y && isALeave && ALineSpeed > landair_c_pullLandSpeed && partsB[i].rigidbody.velocity.y < landair_c_pullSpeedLimit)
			{
				partsB[i].rigidbody.velocity +=Vector3.up * Mathf.Max(ALineSpeed* landair_c_pullSpeedFactor, landair_c_pullSpeedMin);
			}
		}
	}
	/// <summary>
	/// Same dispatch as LineLeashUpdate, but to the blocked-line routines.
	/// </summary>
	private void CureLeashUpdate()
	{
		RagdollPart[] partsA = creatureA.localRagdoll.GetAllParts();
		RagdollPart[] partsB = creatureB.localRagdoll.GetAllParts();
		if (creatureStatusA.location == creatureStatusB.location)
		{
			LeashCureUpdate_LandLand_AirAir();
		}
		else if (creatureStatusA.location == LocationStatus.AIR)
		{
			LeashCureUpdate_AirLand_AirWall();
		}
		else if (creatureStatusA.location == LocationStatus.WALL && creatureStatusB.location == LocationStatus.AIR)
		{
			LeashCureUpdate_WallAir();
		}
		else if (creatureStatusA.location == LocationStatus.WALL && creatureStatusB.location == LocationStatus.LAND)
		{
			LeashCureUpdate_WallLand();
		}
		else if (creatureStatusA.location == LocationStatus.LAND && creatureStatusB.location == LocationStatus.WALL)
		{
			LeashCureUpdate_LandWall();
		}
		else if (creatureStatusA.location == LocationStatus.LAND && creatureStatusB.location == LocationStatus.AIR)
		{
			LeashCure_Update_LandAIR();
		}
	}
	/// <summary>
	/// Velocities are reshaped only while the path is longer than addDistance, for example over 3
	/// with the default; the speed cap runs on every call.
	/// </summary>
	private void LeashUpdate()
	{
		if (runtimeDistacne > addDistance)
		{
			if (IsLeashCure)
			{
				CureLeashUpdate();
			}
			else
			{
				LineLeashUpdate();
			}
			// Raises B's air acceleration for this tick only, since Tick resets it to defaultAcc
			// first.
			CreatureGoodMotion goodMotionB = creatureB.GetComponent<CreatureGoodMotion>();
			if (creatureStatusB.location == LocationStatus.AIR)
			{
				goodMotionB.body.accHAir = AirAcc;
			}
		}
		LeashLineSpeedLimit();
	}
	/// <summary>
	/// Not a clamp: a vector over the limit is scaled once by factor, so repeated ticks bring it
	/// down gradually. For example, 10 against 9.5 with 0.98 gives 9.8.
	/// </summary>
	private Vector3 SpeedLimit(Vector3 v3, float limit, float factor)
	{
		if (v3.magnitude > limit)
			return v3 * factor  ;
		return v3;
	}
	/// <summary>
	/// If either creature is supported, both use the air cap. Otherwise each creature's parts use
	/// the cap for its own location, and any location other than LAND or WALL uses the air cap.
	/// </summary>
	private void LeashLineSpeedLimit()
	{
		RagdollPart[] partsA = creatureA.localRagdoll.GetAllParts();
		RagdollPart[] partsB = creatureB.localRagdoll.GetAllParts();

		foreach (var i in partsA)
		{
			if (creatureStatusA.isSupport || creatureStatusB.isSupport)
			{
				i.rigidbody.velocity = SpeedLimit(i.rigidbody.velocity, leashAirSpeedLimit, leashAirSpeedFactor);
			}
			else if (creatureStatusA.location == LocationStatus.LAND)
			{
				i.rigidbody.velocity = SpeedLimit(i.rigidbody.velocity, leashLandSpeedLimit, leashLandSpeedFactor);
			}
			else if (creatureStatusA.location == LocationStatus.WALL)
			{
				i.rigidbody.velocity = SpeedLimit(i.rigidbody.velocity, leashWallSpeedLimit, leashWallSpeedFactor);
			}
			else
			{
				i.rigidbody.velocity = SpeedLimit(i.rigidbody.velocity, leashAirSpeedLimit, leashAirSpeedFactor);
			}
		}
		foreach (var i in partsB)
		{
			if (creatureStatusA.isSupport || creatureStatusB.isSupport)
			{
				i.rigidbody.velocity = SpeedLimit(i.rigidbody.velocity, leashAirSpeedLimit, leashAirSpeedFactor);
			}
			else if (creatureStatusB.location == LocationStatus.LAND)
			{
				i.rigidbody.velocity = SpeedLimit(i.rigidbody.velocity, leashLandSpeedLimit, leashLandSpeedFactor);
			}
			else if (creatureStatusB.location == LocationStatus.WALL)
			{
				i.rigidbody.velocity = SpeedLimit(i.rigidbody.velocity, leashWallSpeedLimit, leashWallSpeedFactor);
			}
			else
			{
				i.rigidbody.velocity = SpeedLimit(i.rigidbody.velocity, leashAirSpeedLimit, leashAirSpeedFactor);
			}
		}
	}
}
