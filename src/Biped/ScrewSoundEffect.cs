/*
 * Plays looping screw sounds that follow the sibling Screw's synced spin state, read in a fixed
 * order each frame. A new spin index while the angle is off minDegree starts the clockwise or
 * anticlockwise loop. A direction flip, the end of interaction, or 10 ticks without a spin stops
 * it. A new spin index while the angle sits at minDegree counts as blocked: it may rumble the
 * local player's grounded hands and plays the invalid sound once. After interaction ends on a
 * recovering screw, the anticlockwise loop plays until the percent reaches 0.
 */
using DG.Tweening;

namespace Biped
{
	public class ScrewSoundEffect : AOIBehaviour
	{
		private Screw spinCounterEntity;

		private int spinIndex;

		private bool inClockwise;

		private bool inScrew;

		private bool inRecover;

		public string screwSoundRTPC = "Screww_angel_speed";

		public string playScrewSoundClockwise = "Play_obj_screw_small_clockwise_lp";

		public string playScrewSoundAntiClockwise = "Play_obj_screw_small_counterclockwise_lp";

		public string stopScrewSoundClockwise = "Stop_obj_screw_small_clockwise_lp";

		public string stopScrewSoundAntiClockwise = "Stop_obj_screw_small_counterclockwise_lp";

		public string invalideScrewSound = "Play_HUD_unmoveable_gen";

		/// <summary>
		/// This is the index among consecutive blocked spin updates at which the invalid sound
		/// plays. With 2, the updates are counted 0, 1, 2, so the sound plays on the third blocked
		/// update and not again until the angle leaves minDegree.
		/// </summary>
		public int invalideSoundTriggerFrame = 2;

		public int vibrationFrame = 30;

		public float vibrationIntensity = 0.2f;

		private int invalideFrame;

		private int invalideQueueFrame;

		/// <summary>
		/// This counts consecutive interactive frames and is cleared on any frame without
		/// interaction.
		/// </summary>
		private int interactiveFrame;

		private void Start()
		{
			spinCounterEntity = GetComponent<Screw>();
			if (spinCounterEntity)
			{
				inClockwise = spinCounterEntity.IsClockwise();
			}
		}

		public void StopSound()
		{
			if (inClockwise)
			{
				MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(stopScrewSoundClockwise, base.gameObject);
			}
			else
			{
				MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(stopScrewSoundAntiClockwise, base.gameObject);
			}
		}

		private void Update()
		{
			if (!spinCounterEntity)
			{
				return;
			}
			if (!spinCounterEntity.IsInteractive() || !spinCounterEntity.attachMaterial.gameObject.activeInHierarchy)
			{
				if (inScrew)
				{
					inScrew = false;
					StopSound();
				}
			}
			// Recovery starts only on the first frame after interaction ends. interactiveFrame
			// still holds the previous frame's count here because it is cleared further down.
			if (!spinCounterEntity.IsInteractive() && !inRecover && spinCounterEntity.attachMaterial.gameObject.activeInHierarchy && interactiveFrame > 0 && spinCounterEntity.recover)
			{
					MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(playScrewSoundAntiClockwise, base.gameObject);
					inRecover = true;
					inClockwise = false;
			}
			// Once the screw has wound back to a percent of 0, the recovery loop is ended.
			if (inRecover && spinCounterEntity.GetPercent() <= 0f)
			{
				inRecover = false;
				MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(stopScrewSoundAntiClockwise, base.gameObject);
			}
			if (!spinCounterEntity.IsInteractive() || !spinCounterEntity.attachMaterial.gameObject.activeInHierarchy)
			{
				interactiveFrame = 0;
				return;
			}
			interactiveFrame++;
			// If interaction resumes while the recovery loop is playing, that loop is stopped
			// before normal spin handling.
			if (inRecover)
			{
				inRecover = false;
				MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(stopScrewSoundAntiClockwise, base.gameObject);
			}
			if (spinCounterEntity.minDegree != spinCounterEntity.syncSpinAccumulatedAngle)
			{
				invalideFrame = 0;
				// inClockwise still holds last frame's direction because it is refreshed below. A
				// mismatch stops the current loop so that the next check restarts it with the new
				// direction's sound.
				if (inClockwise != spinCounterEntity.IsClockwise() && spinCounterEntity.IsInteractive())
				{
					inScrew = false;
					StopSound();
				}
			}
			else if (spinIndex != spinCounterEntity.syncSpinIndex)
			{
				// Rumble only every fifth blocked frame, and only on the local player's hands whose
				// contact type is LAND.
				if (invalideFrame % 5 == 0)
				{
					Creature interactiveCreature = spinCounterEntity.GetInteractiveCreature();
					if ((bool)interactiveCreature && interactiveCreature.IsLocalPlayer)
					{
						if (interactiveCreature.leftLimb.groundChecker.contactType == GroundCheckerContactType.LAND && (bool)interactiveCreature.vibration)
						{
							interactiveCreature.vibration.Vibrate(vibrationFrame, vibrationIntensity, 0, 0f, VibrationPriority.MEDIUM);
						}
						if (interactiveCreature.rightLimb.groundChecker.contactType == GroundCheckerContactType.LAND && (bool)interactiveCreature.vibration)
						{
							interactiveCreature.vibration.Vibrate(0, 0f, vibrationFrame, vibrationIntensity, VibrationPriority.MEDIUM);
						}
					}
				}
				// The equality test makes the invalid sound fire once per blocked run, because
				// invalideFrame keeps rising past the trigger value.
				if (invalideFrame == invalideSoundTriggerFrame)
				{
					StopSound();
					MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(invalideScrewSound, base.gameObject);
				}
				invalideFrame++;
			}
			inClockwise = spinCounterEntity.IsClockwise();
			// A loop starts only when a new spin index has arrived, no loop is already playing,
			// and the angle is away from the blocked minDegree.
			if (spinIndex != spinCounterEntity.syncSpinIndex && !inScrew && spinCounterEntity.minDegree != spinCounterEntity.syncSpinAccumulatedAngle)
			{
				if (inClockwise)
				{
					MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(playScrewSoundClockwise, base.gameObject);
				}
				else
				{
					MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(playScrewSoundAntiClockwise, base.gameObject);
				}
				inScrew = true;
			}
			spinIndex = spinCounterEntity.syncSpinIndex;
			// If the tick counter is 10 or more past syncSpinFrame, the loop is stopped.
			if (TimeCounter.TickID >= spinCounterEntity.syncSpinFrame + 10 && inScrew)
			{
				StopSound();
				inScrew = false;
			}
		}
	}
}
