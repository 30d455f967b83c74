/*
 * Drives sound for a BrokenRoller from the values it exposes, every rendered frame once the roller
 * is initialised. A spin loop starts when the angular speed rises above a sleep threshold, its
 * speed parameter follows the speed, and a stop event posts when the speed falls back. Per-player
 * cliff parameters and start/stop events are posted on each creature from the roller's replicated
 * tags. Post flags keep each start or stop event to one per transition.
 */
using System;
using UnityEngine;

namespace Biped
{
	public class BrokenRollerEffect : AOIBehaviour
	{
		[Header("Spin")]
		public GameObject spinSampleObj;

		public float spinAngularSpeedMaxThreshold = 1f;

		public float spinAngularSpeedSleepThreshold = 0.01f;

		[NonSerialized]
		public string spinStartSampleName = "Play_obj_roller_broken_cycle_lp";

		[NonSerialized]
		public string spinStopSampleName = "Stop_obj_roller_broken_cycle_lp";

		[NonSerialized]
		public string spinAngularSpeedRTPCName = "Roller_Broken_angle_speed";

		[NonSerialized]
		public bool spinSampleEventPostTag;

		[NonSerialized]
		public BrokenRoller brokenRoller;

		[Header("Cliff")]
		public string creatureCliffyRTPCName = "Seesaw_Angle";

		[NonSerialized]
		public bool[] creatureCliffTriggerEventPostTags = new bool[2];

		public bool debugTag;

		private void Awake()
		{
			// Expects the BrokenRoller on the same GameObject.
			brokenRoller = GetComponent<BrokenRoller>();
		}

		private void Update()
		{
			if (brokenRoller.IsInit())
			{
				RotateSoundUpdate();
				CreatureSoundUpdate();
			}
		}

		private void CreatureSoundUpdate()
		{
			if (!brokenRoller)
			{
				return;
			}
			// creatureList stays null until the roller's first tick, so nothing plays before then.
			if (brokenRoller.creatureList == null)
			{
				return;
			}
			for (int i = 0; i < 2; i++)
			{
				if (!(brokenRoller.creatureList[i] == null) && !string.IsNullOrEmpty(creatureCliffyRTPCName))
				{
					MonoSingleton<SoundManager>.GetInstance().SetSoundRTPC(creatureCliffyRTPCName, brokenRoller.creatureCliffRatios[i], brokenRoller.creatureList[i].core.coreRig.gameObject);
					CreatureLandSoundEffect landSoundEffect = brokenRoller.creatureList[i].GetCreatureComponent(CreatureComponentType.CCT_LandSoundEffect) as CreatureLandSoundEffect;
					if ((bool)landSoundEffect)
					{
						// The replicated start tag is a level, not an edge;
						// creatureCliffTriggerEventPostTags turns it into one start on the rising
						// frame and one stop on the falling frame.
						if (brokenRoller.creatureCliffTriggerStartTags[i])
						{
							if (!creatureCliffTriggerEventPostTags[i])
							{
								creatureCliffTriggerEventPostTags[i] = true;
								landSoundEffect.PlaySoundEffectManual(landSoundEffect.materialSwitch_cliffy);
							}
						}
						else if (creatureCliffTriggerEventPostTags[i])
						{
							creatureCliffTriggerEventPostTags[i] = false;
							landSoundEffect.PlaySoundEffectManual(landSoundEffect.materialSwitch_cliffy_stop);
						}
					}
				}
			}
		}

		private void RotateSoundUpdate()
		{
			if (!brokenRoller || !spinSampleObj)
			{
				return;
			}
			if (brokenRoller.rigAngularVelocityMag > spinAngularSpeedSleepThreshold)
			{
				// Speed divided by spinAngularSpeedMaxThreshold and clamped: with a threshold of
				// 1, a speed of 0.5 sends 0.5 and anything above 1 sends 1. Speeds at or below the
				// sleep threshold stop the loop.
				float speedRatio = Mathf.Clamp01(brokenRoller.rigAngularVelocityMag / spinAngularSpeedMaxThreshold);
				MonoSingleton<SoundManager>.GetInstance().SetSoundRTPC(spinAngularSpeedRTPCName, speedRatio, spinSampleObj);
				if (!spinSampleEventPostTag)
				{
					MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(spinStartSampleName, spinSampleObj);
					spinSampleEventPostTag = true;
				}
			}
			else if (spinSampleEventPostTag)
			{
				MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(spinStopSampleName, spinSampleObj);
				spinSampleEventPostTag = false;
			}
		}
	}
}
