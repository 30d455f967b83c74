/*
 * Chooses and drives a creature's sound events each tick: death and spin voices, per-foot
 * touchdown sounds, and a looping slide sound. Most checks fire on transitions, comparing the
 * creature's current status with the copies RecordFixedUpdate saved on the previous tick. That is
 * why Tick runs the record step last. Continuous values such as spin speed, landing speed and
 * slide speed become 0..1 ratios and are sent as RTPCs. The ground material is turned into a
 * switch value through GetMaterialGroundEv. NPCs get no death, spin or manual sounds, but landing
 * and sliding still run for them.
 */
using System;
using UnityEngine;

namespace Biped;

public class CreatureLandSoundEffect : CreatureComponent
{
	public override CreatureComponentType ComponentType => CreatureComponentType.CCT_LandSoundEffect;

	/// <summary>
	/// Switch group name; GetMaterialGroundEv picks one of the string fields below as its value.
	/// </summary>
	[Header("Ground Material")]
	public string materialSwitchName = "FS_textures";

	public string materialSwitch_default = "rock";

	public string materialSwitch_stone = "rock";

	public string materialSwitch_steel = "rock";

	public string materialSwitch_grass = "rock";

	public string materialSwitch_woods = "rock";

	public string materialSwitch_snow = "rock";

	public string materialSwitch_mud = "rock";

	public string materialSwitch_sand = "rock";

	public string materialSwitch_boat = "boat";

	public string materialSwitch_glass = "glass";

	[Header("Challenge")]
	public string materialSwitch_challenge = "rock";

	[Header("Pull")]
	public string materialSwitch_pull = "rock";

	public string materialSwitch_pull_stop = "rock";

	[Header("Cliffy")]
	public string materialSwitch_cliffy = "rock";

	public string materialSwitch_cliffy_stop = "rock";

	public string materialSwitch_seesaw = "rock";

	public string materialSwitch_seesaw_stop = "rock";

	[Header("Skate")]
	public string skateSoundStartName = "Play_FS_Y_slide";

	public string skateSoundStopName = "Stop_FS_Y_slide";

	public string skateSoundVelocityRTPCName = "slide_velocity_axi_Y";

	public float skateSpeedMin = 0.2f;

	public float skateSpeedMax = 4f;

	[Header("Land")]
	public string landSoundEventName = "Play_FS_Y_touchdown";

	public string landSoundVelocityRTPCName = "Foot_touchdown_velocity";

	/// <summary>
	/// Not serialized, so the value set in code is always the one used, whatever a scene or prefab
	/// holds.
	/// </summary>
	[NonSerialized]
	public string landSoundFootFrequencyRTPCName = "Footstep_Frequency";

	public float landSpeedMin;

	public float landSpeedMax = 4f;

	/// <summary>
	/// Ticks since each limb's last touchdown sound. They grow every tick and reset to 0 when a
	/// sound plays, which gives a minimum gap of 5 ticks.
	/// </summary>
	private int[] landFrameRuntimes = new int[2];

	/// <summary>
	/// Each limb's contact type on the previous tick, written by RecordFixedUpdate. Starting at
	/// NONE lets the first LAND contact count as a fresh touchdown.
	/// </summary>
	private GroundCheckerContactType[] contactTypeRecords = new GroundCheckerContactType[2]
	{
		GroundCheckerContactType.NONE,
		GroundCheckerContactType.NONE
	};

	/// <summary>
	/// Slide state of the previous tick; start and stop events are sent only when it differs from
	/// the new state.
	/// </summary>
	private bool lastInSlidingState;

	[Header("Single Spin")]
	public string spinSingleSoundBoyStartName = "Play_Ono_Aku_Swirl";

	public string spinSingleSoundBoyStopName = "Stop_Ono_Aku_Swirl";

	public string spinSingleSoundGirlStartName = "Play_Ono_Sila_Swirl";

	public string spinSingleSoundGirlStopName = "Stop_Ono_Sila_Swirl";

	public string spinSingleSoundAngularSpeedRTPCName = "Foot_spin_speed";

	public float spinSingleCoreAngularSpeedMin = 300f;

	public float spinSingleCoreAngularSpeedMax = 800f;

	/// <summary>
	/// Hysteresis: a spin starts above the activate threshold but stops only below the lower
	/// deactivate threshold, so values between 0.2 and 0.8 keep the current state.
	/// </summary>
	public float spinShiftAccumulationActivateThreshold = 0.8f;

	public float spinShiftAccumulationDeactivateThreshold = 0.2f;

	/// <summary>
	/// Minimum number of ticks after a spin stop before a new spin sound may start.
	/// </summary>
	public int spinSingleSoundPlayInterval = 48;

	private bool spinSingleSoundPlayTag;

	private int spinSingleSoundPlayTick;

	private int spinSingleSoundStopTick;

	/// <summary>
	/// Live type and play status of the previous tick, used to detect the tick on which DEAD or
	/// STUNNED is first entered.
	/// </summary>
	private EntityLiveType liveTypeRecord;

	private CreaturePlayStatus playStatusRecord;

	/// <summary>
	/// Order matters: every update before RecordFixedUpdate compares against last tick's records,
	/// so moving the record step earlier would suppress every transition sound.
	/// </summary>
	public override void Tick(int tickID)
	{
		DeathSoundFixedUpdate();
		SpinSingleSoundFixedUpdate();
		LandSoundFixedUpdate();
		SlideLandSoundFixedUpdate();
		RecordFixedUpdate();
	}

	/// <summary>
	/// Plays the hit voice once, on the tick play status becomes STUNNED.
	/// </summary>
	private void BumpSoundFixedUpdate()
	{
		if (creature.playerType == PlayerType.PT_NPC)
		{
			return;
		}
		if (creature.creatureStatus.playStatus == CreaturePlayStatus.STUNNED && playStatusRecord != CreaturePlayStatus.STUNNED)
		{
			MonoSingleton<SoundManager>.Instance.PlaySoundEffect((creature.playerGender == PlayerGender.PG_Boy) ? "Play_Ono_Aku_Hit" : "Play_Ono_Sila_Hit", creature.core.coreRig.gameObject);
		}
	}

	/// <summary>
	/// Plays the gender-specific death voice once, on the tick liveType first becomes DEAD.
	/// </summary>
	private void DeathSoundFixedUpdate()
	{
		if (creature.playerType == PlayerType.PT_NPC)
		{
			return;
		}
		if (creature.creatureStatus.liveType == EntityLiveType.DEAD && liveTypeRecord != EntityLiveType.DEAD)
		{
			MonoSingleton<SoundManager>.Instance.PlaySoundEffect((creature.playerGender == PlayerGender.PG_Boy) ? "Play_Ono_Aku_Death" : "Play_Ono_Sila_Death", creature.core.coreRig.gameObject);
		}
	}

	/// <summary>
	/// Two-state machine. While idle, it keeps the speed RTPC at 0 and starts the spin sound when
	/// all start conditions hold. While playing, it updates the RTPC and sends the stop event once
	/// any condition fails.
	/// </summary>
	private void SpinSingleSoundFixedUpdate()
	{
		if (creature.playerType == PlayerType.PT_NPC)
		{
			return;
		}
		// Core angular speed around world up in degrees per second, in either direction, mapped to
		// 0..1. For example, 550 deg/s gives (550-300)/(800-300) = 0.5.
		float angularSpeedRatio = Mathf.Clamp01((Mathf.Abs(Vector3.Dot(creature.ragdoll.corePart.AvgAngVelocity, Vector3.up) * Mathf.Rad2Deg) - spinSingleCoreAngularSpeedMin) / (spinSingleCoreAngularSpeedMax - spinSingleCoreAngularSpeedMin));
		// Read as the index of the limb doing the spin; only 0 or 1 count, so the other limb is 1
		// - spinLimbIndex.
		int spinLimbIndex = creature.motion.body.syncStateInt;
		GameObject coreObject = creature.core.corePart.rigidbody.gameObject;
		if (!spinSingleSoundPlayTag)
		{
			MonoSingleton<SoundManager>.Instance.SetSoundRTPC(spinSingleSoundAngularSpeedRTPCName, 0f, coreObject);
			// Start needs a valid limb index, the other limb's contactTypeInactiveFrames[0] below
			// 4, stick shift accumulation above 0.8, and the replay interval passed. With a stop
			// at tick 1000 and an interval of 48, tick 1049 is the earliest restart.
			if (spinLimbIndex >= 0 && spinLimbIndex < CreatureGoodMotion.LIMB_NUM && creature.limbs[1 - spinLimbIndex].groundChecker.contactTypeInactiveFrames[0] < 4 && creature.motion.limbs[spinLimbIndex].inputStickShiftAccumulation > spinShiftAccumulationActivateThreshold && TimeCounter.TickID - spinSingleSoundStopTick > spinSingleSoundPlayInterval)
			{
				spinSingleSoundPlayTag = true;
				spinSingleSoundPlayTick = TimeCounter.TickID;
				MonoSingleton<SoundManager>.Instance.PlaySoundEffect((creature.playerGender == PlayerGender.PG_Boy) ? spinSingleSoundBoyStartName : spinSingleSoundGirlStartName, coreObject);
			}
			return;
		}
		MonoSingleton<SoundManager>.Instance.SetSoundRTPC(spinSingleSoundAngularSpeedRTPCName, angularSpeedRatio, coreObject);
		// Any one failed condition stops the sound and stamps the stop tick that the replay
		// interval is measured from.
		if (spinLimbIndex < 0 || spinLimbIndex >= CreatureGoodMotion.LIMB_NUM || creature.limbs[1 - spinLimbIndex].groundChecker.contactTypeInactiveFrames[0] >= 4 || creature.motion.limbs[spinLimbIndex].inputStickShiftAccumulation < spinShiftAccumulationDeactivateThreshold)
		{
			spinSingleSoundPlayTag = false;
			spinSingleSoundStopTick = TimeCounter.TickID;
			MonoSingleton<SoundManager>.Instance.PlaySoundEffect((creature.playerGender == PlayerGender.PG_Boy) ? spinSingleSoundBoyStopName : spinSingleSoundGirlStopName, coreObject);
		}
	}

	private void LandSoundFixedUpdate()
	{
		for (int i = 0; i < 2; i++)
		{
			// Counted before the LAND check, so time spent in the air also adds to the gap.
			landFrameRuntimes[i]++;
			// Only LAND contact is treated as ground contact here.
			if (creature.limbs[i].groundChecker.contactType != GroundCheckerContactType.LAND)
			{
				continue;
			}
			// A sound needs more than 4 ticks since the last one, a NORMAL, un-stunned creature,
			// and either a fresh contact (NONE on the previous tick) or the sync state having just
			// moved off this limb's index.
			if (landFrameRuntimes[i] > 4 && creature.creatureStatus.liveType == EntityLiveType.NORMAL && creature.creatureStatus.playStatus == CreaturePlayStatus.NONE && (contactTypeRecords[i] == GroundCheckerContactType.NONE || (creature.motion.body.syncStateInt != i && creature.motion.body.syncStateIntHistoryProperty.Prev == i)))
			{
				landFrameRuntimes[i] = 0;
				Vector3 constDir = Vector3.up;
				Vector3 avgVelocity = creature.limbs[i].ragdoll.footPart.AvgVelocity;
				// Downward foot speed mapped to 0..1. With landSpeedMin 0 and landSpeedMax 4, a
				// foot falling at 2 gives 0.5; an upward-moving foot clamps to 0.
				float landSpeedRatio = Mathf.Clamp01((Vector3.Dot(-constDir, avgVelocity) - landSpeedMin) / (landSpeedMax - landSpeedMin));
				// Stays empty when the foot has no contact collider.
				string materialSwitch = "";
				if (creature.limbs[i].groundChecker.contactCollider)
				{
					PhysicMaterial contactSharedPhysicalMaterial = creature.limbs[i].groundChecker.contactSharedPhysicalMaterial;
					BipedMaterialState contactBipedMaterialState = creature.limbs[i].groundChecker.contactBipedMaterialState;
					// Materials configured with a voice also get the challenge event, with the
					// footstep-frequency RTPC set to 1 minus the body's align lerp.
					if (PhyMatConfig.Instance.ContainVoice(contactSharedPhysicalMaterial))
					{
						float alignStringVerticalPredictTimeLerp = creature.motion.body.alignStringVerticalPredictTimeLerp;
						MonoSingleton<SoundManager>.Instance.SetSoundRTPC(landSoundFootFrequencyRTPCName, 1f - alignStringVerticalPredictTimeLerp, creature.ragdoll.limbs[i].legPart.rigidbody.gameObject);
						MonoSingleton<SoundManager>.Instance.PlaySoundEffect(materialSwitch_challenge, creature.ragdoll.limbs[i].legPart.rigidbody.gameObject);
					}
					materialSwitch = GetMaterialGroundEv(contactBipedMaterialState);
				}
				// The velocity RTPC and material switch are set on the same foot object before the
				// touchdown event is posted on it.
				GameObject footObject = creature.limbs[i].groundChecker.gameObject;
				MonoSingleton<SoundManager>.Instance.SetSoundRTPC(landSoundVelocityRTPCName, landSpeedRatio, footObject);
				MonoSingleton<SoundManager>.Instance.PlaySwitch(materialSwitchName, materialSwitch, footObject);
				MonoSingleton<SoundManager>.Instance.PlaySoundEffect(landSoundEventName, footObject);
			}
		}
	}

	/// <summary>
	/// Sliding requires the SQUAT sync state, a LAND contact, and a horizontal speed above
	/// skateSpeedMin for both feet. A foot without LAND contact or without a collider keeps zero
	/// velocity, so with a positive skateSpeedMin both feet must be grounded on a collider.
	/// </summary>
	private void SlideLandSoundFixedUpdate()
	{
		bool sliding = true;
		// Sliding needs the SQUAT sync state.
		if (creature.motion.body.syncStateInt != (int)CreatureGoodMotionState.SQUAT)
		{
			sliding = false;
		}
		if (creature.leftLimb.groundChecker.contactType != GroundCheckerContactType.LAND && creature.rightLimb.groundChecker.contactType != GroundCheckerContactType.LAND)
		{
			sliding = false;
		}
		Vector3 leftFootVelocity = Vector3.zero;
		Vector3 rightFootVelocity = Vector3.zero;
		foreach (CreatureLimb creatureLimb in creature.limbs)
		{
			if (creatureLimb.groundChecker.contactType != GroundCheckerContactType.LAND)
			{
				continue;
			}
			Vector3 footVelocity = creatureLimb.ragdoll.footPart.velocity;
			if (creatureLimb.groundChecker.contactCollider)
			{
				// On a moving rigidbody the foot's speed is taken relative to that body's contact
				// velocity, so riding a moving platform does not count as sliding.
				if (creatureLimb.groundChecker.contactCollider.attachedRigidbody != null)
				{
					if (creatureLimb.limbIndex == 0)
					{
						leftFootVelocity = footVelocity - creatureLimb.groundChecker.contactVelocity;
					}
					else
					{
						rightFootVelocity = footVelocity - creatureLimb.groundChecker.contactVelocity;
					}
				}
				else if (creatureLimb.limbIndex == 0)
				{
					leftFootVelocity = footVelocity;
				}
				else
				{
					rightFootVelocity = footVelocity;
				}
			}
		}
		// Only horizontal speed counts; ProjectOnPlane removes the vertical part.
		if (Vector3.ProjectOnPlane(leftFootVelocity, Vector3.up).magnitude <= skateSpeedMin || Vector3.ProjectOnPlane(rightFootVelocity, Vector3.up).magnitude <= skateSpeedMin)
		{
			sliding = false;
		}
		if (!sliding)
		{
			StopSlidingSound();
		}
		else
		{
			PlaySlidingSound();
		}
		// Saved after Play/StopSlidingSound ran, so those methods still saw the previous tick's
		// state.
		lastInSlidingState = sliding;
	}

	/// <summary>
	/// Snapshots the current status and per-limb contact for the next tick's transition checks.
	/// </summary>
	private void RecordFixedUpdate()
	{
		liveTypeRecord = creature.creatureStatus.liveType;
		playStatusRecord = creature.creatureStatus.playStatus;
		for (int i = 0; i < 2; i++)
		{
			contactTypeRecords[i] = creature.limbs[i].groundChecker.contactType;
		}
	}

	/// <summary>
	/// ALL and any state not listed fall back to the default switch.
	/// </summary>
	private string GetMaterialGroundEv(BipedMaterialState pms)
	{
		switch (pms)
		{
		case BipedMaterialState.ALL:
			return materialSwitch_default;
		case BipedMaterialState.MUD:
			return materialSwitch_mud;
		case BipedMaterialState.STEEL:
			return materialSwitch_steel;
		case BipedMaterialState.SAND:
			return materialSwitch_sand;
		case BipedMaterialState.GRASS:
			return materialSwitch_grass;
		case BipedMaterialState.WOODS:
			return materialSwitch_woods;
		case BipedMaterialState.SNOW:
			return materialSwitch_snow;
		case BipedMaterialState.STONE:
			return materialSwitch_stone;
		case BipedMaterialState.GLASS:
			return materialSwitch_glass;
		case BipedMaterialState.BOAT:
			return materialSwitch_boat;
		default:
			return materialSwitch_default;
		}
	}

	/// <summary>
	/// Updates the slide RTPC and switch every sliding tick, but posts the start event only on the
	/// first one. The material comes from the last limb with a contact collider.
	/// </summary>
	private void PlaySlidingSound()
	{
		string materialSwitch = "";
		Vector3 leftFootVelocity = Vector3.zero;
		Vector3 rightFootVelocity = Vector3.zero;
		// The last limb with a collider sets the material; feet on a rigidbody use velocity relative
		// to that body, and feet on static ground use their own velocity.
		foreach (CreatureLimb creatureLimb in creature.limbs)
		{
			if (creatureLimb.groundChecker.contactCollider)
			{
				BipedMaterialState pms = PhyMatConfig.Instance.Query(creatureLimb.groundChecker.contactCollider.sharedMaterial);
				materialSwitch = GetMaterialGroundEv(pms);
				Vector3 footVelocity = creatureLimb.ragdoll.footPart.velocity;
				if (creatureLimb.groundChecker.contactCollider.attachedRigidbody != null)
				{
					if (creatureLimb.limbIndex == 0)
					{
						leftFootVelocity = footVelocity - creatureLimb.groundChecker.contactVelocity;
					}
					else
					{
						rightFootVelocity = footVelocity - creatureLimb.groundChecker.contactVelocity;
					}
				}
				else if (creatureLimb.limbIndex == 0)
				{
					leftFootVelocity = footVelocity;
				}
				else
				{
					rightFootVelocity = footVelocity;
				}
			}
		}
		// Average horizontal speed of both feet. For example, feet at 1 and 3 give 2, and
		// (2-0.2)/(4-0.2) ≈ 0.47.
		float meanSpeed = (Vector3.ProjectOnPlane(leftFootVelocity, Vector3.up).magnitude + Vector3.ProjectOnPlane(rightFootVelocity, Vector3.up).magnitude) * 0.5f;
		GameObject coreObject = creature.ragdoll.corePart.transform.gameObject;
		float speedRatio = Mathf.Clamp01((meanSpeed - skateSpeedMin) / (skateSpeedMax - skateSpeedMin));
		MonoSingleton<SoundManager>.Instance.SetSoundRTPC(skateSoundVelocityRTPCName, speedRatio, coreObject);
		MonoSingleton<SoundManager>.Instance.PlaySwitch(materialSwitchName, materialSwitch, coreObject);
		if (!lastInSlidingState)
		{
			MonoSingleton<SoundManager>.Instance.PlaySoundEffect(skateSoundStartName, coreObject);
		}
	}

	/// <summary>
	/// Sends the stop event only on the tick sliding ends; it does nothing on later non-sliding
	/// ticks.
	/// </summary>
	private void StopSlidingSound()
	{
		GameObject coreObject = creature.ragdoll.corePart.transform.gameObject;
		if (lastInSlidingState)
		{
			MonoSingleton<SoundManager>.Instance.PlaySoundEffect(skateSoundStopName, coreObject);
		}
	}

	/// <summary>
	/// Posts an arbitrary event on the core rig for non-NPC creatures.
	/// </summary>
	public void PlaySoundEffectManual(string effect)
	{
		if (creature.playerType == PlayerType.PT_NPC)
		{
			return;
		}
		MonoSingleton<SoundManager>.Instance.PlaySoundEffect(effect, creature.core.coreRig.gameObject);
	}
}
