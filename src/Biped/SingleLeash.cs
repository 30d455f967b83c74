/*
 * Implements a leash anchored at headPointTran that hooks one foot of a creature and pulls it back
 * toward the anchor. While free, Tick runs AttachCheckUpdate once the cooldown since the last
 * release has passed. That check queues a LeashEvent with SingleLeashMgr, which later calls
 * TryAttach. While attached, Tick measures head speed, pulls the ragdoll, stretches the colliders
 * between anchor and foot, lets LeashReactors inside the trigger act, and releases when the held
 * foot's stick input drops. Update drives the buzz sound from the stretch distance, and attach and
 * release raise OnAttachCB and OnDeattachCB.
 */
using UnityEngine;

namespace Biped
{
	public class SingleLeash : EntityComponent, ILeash
	{
		public bool isAttached
		{
			get
			{
				return this.attachCreature != null;
			}
		}

		/// <summary>
		/// An airborne creature latches after fewer frames of one-footed stance: by default more
		/// than 5 in the air versus more than 60 on land.
		/// </summary>
		public int GetAttachFrame(Creature cr)
		{
			if (cr.creatureStatus.location == LocationStatus.AIR)
			{
				return this.airAttachFrame;
			}
			return this.landAttachFrame;
		}

		public void Awake()
		{
			this.collector = base.gameObject.GetComponentInChildren<TriggerCollector>();
			// nextID starts at 1 and is pre-incremented, so the first leash to wake gets 2.
			this.uniqueID = ++SingleLeash.nextID;
		}

		public override EntityComponentType ComponentType
		{
			get
			{
				return EntityComponentType.ECT_SingleLeash;
			}
		}

		public void Update()
		{
			if (this.runtimeDis > this.addDistance)
			{
				// The buzz event starts once per stretch. soundPlayTag stays true until the
				// distance falls back to addDistance or less.
				if (!this.soundPlayTag && !string.IsNullOrEmpty(this.buzzRtpc) && !string.IsNullOrEmpty(this.leashBuzzEv))
				{
					MonoSingleton<SoundManager>.Instance.SetSoundRTPC(this.buzzRtpc, 0f);
					MonoSingleton<SoundManager>.Instance.PlaySoundEffect(this.leashBuzzEv, this.leashColider_.gameObject);
					this.soundPlayTag = true;
				}
				// The value is the stretch ratio capped at 1. With maxDistance 3, a distance of
				// 2.4 gives 0.8, and anything beyond 3 gives 1.
				float value = Mathf.Min(this.runtimeDis / this.maxDistance, 1f);
				MonoSingleton<SoundManager>.Instance.SetSoundRTPC(this.buzzRtpc, value);
				return;
			}
			this.soundPlayTag = false;
		}

		public override void Tick(int tickID)
		{
			if (this.attachCreature != null)
			{
				this.AttachUpdate();
				this.UpdateItemCollector(this.itemCollector);
				this.UpdateColider(this.leashColider_);
				this.UpdateColider(this.itemColider_);
				// Each collider currently inside the child TriggerCollector has its LeashReactor
				// act once per tick while the leash is attached.
				foreach (TriggerCollector.TriggerColliderData triggerColliderData in this.collector.currentTriggerInfoList)
				{
					LeashReactor reactor = triggerColliderData.triggerCol.gameObject.GetComponent<LeashReactor>();
					if (reactor)
					{
						reactor.OnAct();
					}
				}
				return;
			}
			// This is the reattach cooldown. With attachCDframe 60 and a release at tick 1000,
			// checks resume from tick 1061. The same rule skips the first 60 ticks after load,
			// since deattachFrame starts at 0.
			if (this.deattachFrame + this.attachCDframe < TimeCounter.LastTick)
			{
				this.AttachCheckUpdate();
			}
		}

		private void UpdateItemCollector(ItemCollector collector)
		{
			if (collector && this.attachCreature)
			{
				collector.canChangeRelativeCreature = false;
				collector.relativeCreatureIdx = (int)this.attachCreature.entityID.id;
			}
		}

		private void UpdateColider(Collider collider)
		{
			// The attachCreature check matters because AttachUpdate may already have released the
			// creature this tick and cleared part.
			if (collider && this.attachCreature)
			{
				Vector3 footToHead = this.headPointTran.position - this.part.rigidbody.position;
				// Centres the collider between anchor and foot and turns its x axis along the
				// leash. Its x scale becomes the current length, and each axis is divided by this
				// object's own scale.
				collider.gameObject.transform.position = (this.headPointTran.position + this.part.rigidbody.position) * 0.5f;
				collider.gameObject.transform.rotation = Quaternion.FromToRotation(Vector3.right, footToHead);
				collider.gameObject.transform.localScale = new Vector3(this.runtimeDis / base.gameObject.transform.localScale.x, 1f / base.gameObject.transform.localScale.y, 1f / base.gameObject.transform.localScale.z);
			}
		}

		public void TryAttach(LeashEvent ev)
		{
			Creature creature = ECS.Current.GetEntityComponent(ev.creature, EntityComponentType.ECT_Creature) as Creature;
			// The request is rejected if the creature component is missing, the foot already has a
			// leash, or this leash already holds a creature. Together with SingleLeashMgr's
			// ordering, this settles which leash wins a contested foot.
			if (creature && !ev.part.leashAttached && this.attachCreature == null)
			{
				this.avatarPart = ev.avatar;
				this.part = ev.part;
				this.attachCreature = creature;
				this.footIndex = ev.footIdx;
				this.part.leashAttached = true;
				this.OnAttach();
			}
		}

		public void OnAttach()
		{
			base.GetComponent<MeshRenderer>().enabled = true;
			// This is cached so AttachUpdate can tell whether the creature is in the air.
			this.attachStatus = this.attachCreature.GetComponent<CreatureStatus>();
			SwitchEvent onAttachCB = this.OnAttachCB;
			if (onAttachCB != null)
			{
				onAttachCB.Invoke(1);
			}
		}

		public void OnDeattach()
		{
			base.GetComponent<MeshRenderer>().enabled = false;
			this.attachStatus = null;
			// Restores the air acceleration that AttachUpdate may have raised to airACC. This
			// needs attachCreature still set, which is why AttachUpdate calls this method before
			// clearing it.
			this.attachCreature.GetComponent<CreatureGoodMotion>().body.accHAir = this.defaultACC;
			this.runtimeDis = 0f;
			// Starts the cooldown that Tick checks, and is copied into future LeashEvents for
			// ordering.
			this.deattachFrame = TimeCounter.LastTick;
			this.LastSpeedFrame = 0;
			// Zeroing lastHeadPoint makes CalcHeadSpeed only record a fresh sample after the next
			// attach, instead of measuring speed from a stale position.
			this.lastHeadPoint = Vector3.zero;
			this.lastSpeed = Vector3.zero;
			SwitchEvent onDeattachCB = this.OnDeattachCB;
			if (onDeattachCB != null)
			{
				onDeattachCB.Invoke(1);
			}
		}

		public void AttachCheckUpdate()
		{
			// Each call queues at most one request, for the first matching creature. When
			// LeftSingleStandFrame exceeds the attach frame, the right foot is requested (footIdx
			// 1, avatar part 4). RightSingleStandFrame requests the left foot (footIdx 0, avatar
			// part 2). If the chosen foot is already leashed, the scan moves on to the next
			// creature.
			foreach (Creature creature in this.checker.creatureList)
			{
				CreatureInput creatureInput = ECS.Current.GetEntityComponent(creature.entityID, EntityComponentType.ECT_CreatureInput) as CreatureInput;
				if (creatureInput && creatureInput.LeftSingleStandFrame > this.GetAttachFrame(creature))
				{
					RagdollPart rightFoot = creature.localRagdoll.GetPart("RightFoot");
					if (rightFoot.leashAttached)
					{
						continue;
					}
					LeashEvent leashEvent = default(LeashEvent);
					leashEvent.leash = this;
					leashEvent.DeatchFrame = this.deattachFrame;
					leashEvent.footIdx = 1;
					leashEvent.creature = creature.entityID;
					leashEvent.part = rightFoot;
					leashEvent.avatar = creature.GetComponent<CreatureAvatar>().GetPart(4);
					// Attaching is deferred so that SingleLeashMgr can resolve every leash's
					// request for the frame together.
					MonoSingleton<SingleLeashMgr>.Instance.LeashPreAttach(leashEvent);
					return;
				}
				else if (creatureInput && creatureInput.RightSingleStandFrame > this.GetAttachFrame(creature))
				{
					RagdollPart leftFoot = creature.localRagdoll.GetPart("LeftFoot");
					if (leftFoot.leashAttached)
					{
						continue;
					}
					LeashEvent leashEvent = default(LeashEvent);
					leashEvent.leash = this;
					leashEvent.DeatchFrame = this.deattachFrame;
					leashEvent.footIdx = 0;
					leashEvent.creature = creature.entityID;
					leashEvent.part = leftFoot;
					leashEvent.avatar = creature.GetComponent<CreatureAvatar>().GetPart(2);
					MonoSingleton<SingleLeashMgr>.Instance.LeashPreAttach(leashEvent);
					return;
				}
				else if (creature.localRagdoll.GetPart("LeftFoot").leashAttached && creatureInput && creatureInput.StickActivatedFrame[1] > this.GetAttachFrame(creature))
				{
					RagdollPart rightFoot = creature.localRagdoll.GetPart("RightFoot");
					if (rightFoot.leashAttached)
					{
						continue;
					}
					LeashEvent leashEvent = default(LeashEvent);
					leashEvent.leash = this;
					leashEvent.DeatchFrame = this.deattachFrame;
					leashEvent.footIdx = 1;
					leashEvent.creature = creature.entityID;
					leashEvent.part = rightFoot;
					leashEvent.avatar = creature.GetComponent<CreatureAvatar>().GetPart(4);
					MonoSingleton<SingleLeashMgr>.Instance.LeashPreAttach(leashEvent);
					return;
				}
				else if (creature.localRagdoll.GetPart("RightFoot").leashAttached && creatureInput && creatureInput.StickActivatedFrame[0] > this.GetAttachFrame(creature))
				{
					RagdollPart leftFoot = creature.localRagdoll.GetPart("LeftFoot");
					if (!leftFoot.leashAttached)
					{
						LeashEvent leashEvent = default(LeashEvent);
						leashEvent.leash = this;
						leashEvent.DeatchFrame = this.deattachFrame;
						leashEvent.footIdx = 0;
						leashEvent.creature = creature.entityID;
						leashEvent.part = leftFoot;
						leashEvent.avatar = creature.GetComponent<CreatureAvatar>().GetPart(2);
						MonoSingleton<SingleLeashMgr>.Instance.LeashPreAttach(leashEvent);
						return;
					}
				}
			}
		}

		public void CalcHeadSpeed()
		{
			// Samples the head at most once every 6 ticks, since LastSpeedFrame + 5 < LastTick.
			// The direction times the magnitude is just the displacement, so a 0.1 move gives a
			// lastSpeed of 1.2.
			if (this.LastSpeedFrame + 5 < TimeCounter.LastTick)
			{
				this.LastSpeedFrame = TimeCounter.LastTick;
				if (this.lastHeadPoint != Vector3.zero)
				{
					this.lastSpeedDir = (this.headPointTran.position - this.lastHeadPoint).normalized;
					this.lastSpeed = this.lastSpeedDir * (this.headPointTran.position - this.lastHeadPoint).magnitude;
					this.lastSpeed *= 12f;
					this.lastHeadPoint = this.headPointTran.position;
					return;
				}
				this.lastHeadPoint = this.headPointTran.position;
			}
		}

		private void LeashSpeedModeUpdate()
		{
			float pullSpeed = 0.5f;
			// runtimeDis also feeds the buzz sound in Update and the collider length in
			// UpdateColider.
			this.runtimeDis = Vector3.Distance(this.headPointTran.position, this.part.rigidbody.position);
			if (this.runtimeDis > this.addDistance)
			{
				Vector3 leashDir = (this.headPointTran.position - this.part.rigidbody.position).normalized;
				RagdollPart[] allParts = this.attachCreature.localRagdoll.GetAllParts();
				// leashDir points from foot to head, so an angle above 90° means the head is
				// moving away from the foot. In that case each part's velocity along the leash
				// becomes the head's speed along the leash plus pullSpeed. Otherwise it becomes
				// just pullSpeed. Sideways motion is kept. Beyond maxDistance, pullSpeed is added
				// a second time, so at a distance of 3.5 the extra pull is 1.0.
				if (this.lastSpeed != Vector3.zero && Vector3.Angle(this.lastSpeed, -leashDir) > 90f)
				{
					Vector3 headSpeedAlongLeash = Vector3.Project(this.lastSpeed, leashDir);
					for (int i = 0; i < allParts.Length; i++)
					{
						Vector3 partVelocityAlongLeash = Vector3.Project(allParts[i].rigidbody.velocity, leashDir);
						allParts[i].rigidbody.velocity = allParts[i].rigidbody.velocity - partVelocityAlongLeash + headSpeedAlongLeash + leashDir * pullSpeed;
						if (this.runtimeDis > this.maxDistance)
						{
							allParts[i].rigidbody.velocity += leashDir * pullSpeed;
						}
					}
					return;
				}
				for (int j = 0; j < allParts.Length; j++)
				{
					Vector3 partVelocityAlongLeash = Vector3.Project(allParts[j].rigidbody.velocity, leashDir);
					allParts[j].rigidbody.velocity = allParts[j].rigidbody.velocity - partVelocityAlongLeash + leashDir * pullSpeed;
					if (this.runtimeDis > this.maxDistance)
					{
						allParts[j].rigidbody.velocity += leashDir * pullSpeed;
					}
				}
			}
		}

		private void LeashForceModeUpdate()
		{
			this.runtimeDis = Vector3.Distance(this.headPointTran.position, this.part.rigidbody.position);
			if (this.runtimeDis > this.addDistance)
			{
				Vector3 leashDir = (this.headPointTran.position - this.part.rigidbody.position).normalized;
				Debug.DrawRay(this.part.rigidbody.position, leashDir, Color.red);
				// Applies a spring-like force to the leashed foot only, growing with the
				// overstretch. With the defaults, a distance of 2.5 gives (2.5 - 2) × 60 × 1 = 30.
				this.part.rigidbody.AddForce(leashDir * (this.runtimeDis - this.addDistance) * this.AddForce * this.disFactor, ForceMode.Force);
			}
		}

		public void AttachUpdate()
		{
			// With oldLeashFlag off, this acceleration change and the pull below are skipped, and
			// the leash only tracks and releases.
			if (this.oldLeashFlag)
			{
				CreatureGoodMotion goodMotion = this.attachCreature.GetComponent<CreatureGoodMotion>();
				if (this.attachStatus.location == LocationStatus.AIR)
				{
					goodMotion.body.accHAir = this.airACC;
				}
				else
				{
					goodMotion.body.accHAir = this.defaultACC;
				}
			}
			this.CalcHeadSpeed();
			RagdollPart leftFoot = this.attachCreature.localRagdoll.GetPart("LeftFoot");
			RagdollPart rightFoot = this.attachCreature.localRagdoll.GetPart("RightFoot");
			if (this.oldLeashFlag)
			{
				// When both feet are leashed, possibly by two different leashes, force mode is
				// used. A single leashed foot uses the velocity mode, which moves every ragdoll
				// part.
				if (leftFoot.leashAttached && rightFoot.leashAttached)
				{
					this.LeashForceModeUpdate();
				}
				else
				{
					this.LeashSpeedModeUpdate();
				}
			}
			CreatureInput creatureInput = ECS.Current.GetEntityComponent(this.attachCreature.entityID, EntityComponentType.ECT_CreatureInput) as CreatureInput;
			// The leash releases once the stick matching the held foot (0 for left, 1 for right)
			// reports fewer than releaseFrame active frames.
			if (creatureInput.StickActivatedFrame[0] < this.releaseFrame && this.footIndex == 0 || creatureInput.StickActivatedFrame[1] < this.releaseFrame && this.footIndex == 1)
			{
				this.OnDeattach();
				Vector3 leashDir = (this.headPointTran.position - this.part.rigidbody.position).normalized;
				float leashAngle = Vector3.Angle(leashDir, Vector3.up);
				Logger.LogInfo("leash deattach angle ----" + leashAngle.ToString(), null);
				// A release boost applies only when the leash sits between speedAddAngleMin and
				// speedAddAngleMax from vertical (25° to 90° by default) and oldLeashFlag is on.
				// The foot's velocity along and across the leash is scaled by the two factors, so
				// with both at 1.2 the whole velocity grows by 20%. The loop breaks after one pass
				// and changes only the leashed foot.
				if (leashAngle > this.speedAddAngleMin && this.speedAddAngleMax > leashAngle && this.oldLeashFlag)
				{
					RagdollPart[] allParts = this.attachCreature.localRagdoll.GetAllParts();
					for (int i = 0; i < allParts.Length; i++)
					{
						Vector3 velocityAlongLeash = Vector3.Project(this.part.rigidbody.velocity, leashDir);
						Vector3 velocityAcrossLeash = this.part.rigidbody.velocity - velocityAlongLeash;
						this.part.rigidbody.velocity = velocityAlongLeash * this.deattachLineSpeedFactor + velocityAcrossLeash * this.deattachTangentSpeedFactor;
						break;
					}
				}
				// Clearing attachCreature sends Tick back to attach checks, and freeing the foot
				// flag lets another leash take this foot.
				this.attachCreature = null;
				this.part.leashAttached = false;
				this.part = null;
				this.avatarPart = null;
			}
		}

		public Vector3[] GetAvatarPos()
		{
			// Reuses the same two-element array on every call: anchor first, then avatar foot.
			// When nothing is attached, the array keeps the last positions written.
			if (this.avatarPart && this.headPointTran)
			{
				this.avatarPos[0] = this.headPointTran.position;
				this.avatarPos[1] = this.avatarPart.position;
			}
			return this.avatarPos;
		}

		public Vector3[] GetPhysicsPos()
		{
			if (this.part != null && this.headPointTran)
			{
				this.physicsPos[0] = this.headPointTran.position;
				this.physicsPos[1] = this.part.rigidbody.position;
			}
			return this.physicsPos;
		}

		public Vector3[] GetForceDir()
		{
			// The guard tests avatarPart but reads part; the two are set and cleared together in
			// TryAttach and AttachUpdate. The entries are unnormalized foot-minus-anchor and
			// anchor-minus-foot vectors.
			if (this.avatarPart && this.headPointTran)
			{
				this.forcedir[0] = this.part.rigidbody.position - this.headPointTran.position;
				this.forcedir[1] = this.headPointTran.position - this.part.rigidbody.position;
			}
			return this.forcedir;
		}

		public Vector3 GetLeashPoint()
		{
			// This requires an attached part, since part is null after a release.
			return (this.headPointTran.position + this.part.rigidbody.position) / 2f;
		}

		public bool IsActivated()
		{
			return this.attachCreature != null;
		}

		public BoxCollider leashColider_;

		public BoxCollider itemColider_;

		public ItemCollector itemCollector;

		[ReadOnly]
		public int uniqueID;

		public string leashBuzzEv;

		public string buzzRtpc;

		[ReadOnly]
		public int deattachFrame;

		private bool soundPlayTag;

		public SwitchEvent OnAttachCB;

		public SwitchEvent OnDeattachCB;

		[ReadOnly]
		public float runtimeDis;

		private Vector3 lastHeadPoint = Vector3.zero;

		private Vector3 lastSpeed = Vector3.zero;

		private Vector3 lastSpeedDir = Vector3.zero;

		private int LastSpeedFrame;

		public bool oldLeashFlag = true;

		private Vector3[] avatarPos = new Vector3[2];

		private Vector3[] physicsPos = new Vector3[2];

		private Vector3[] forcedir = new Vector3[2];

		private TriggerCollector collector;

		public Transform headPointTran;

		/// <summary>
		/// This is non-null exactly while attached; isAttached and IsActivated both test it.
		/// </summary>
		private Creature attachCreature;

		private CreatureStatus attachStatus;

		[ReadOnly]
		public RagdollPart part;

		[ReadOnly]
		public Transform avatarPart;

		/// <summary>
		/// 0 for the left foot and 1 for the right, copied from LeashEvent.footIdx.
		/// </summary>
		[ReadOnly]
		public int footIndex;

		public int airAttachFrame = 5;

		public int landAttachFrame = 60;

		public int releaseFrame = 5;

		public float addDistance = 2f;

		public float maxDistance = 3f;

		public float AddForce = 60f;

		public float disFactor = 1f;

		public float airACC = 4f;

		public float defaultACC = 2f;

		public int attachCDframe = 60;

		public float speedAddAngleMin = 25f;

		public float speedAddAngleMax = 90f;

		public float deattachLineSpeedFactor = 1.2f;

		public float deattachTangentSpeedFactor = 1.2f;

		public CreatureCountChecker checker;

		/// <summary>
		/// Static, so it is shared by every leash and hands out increasing IDs in Awake order.
		/// </summary>
		public static int nextID = 1;
	}
}
