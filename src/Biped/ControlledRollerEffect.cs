/*
 * Plays cliff sounds for creatures on a ControlledRoller each frame, working out the start and
 * stop edges locally from the roller's contact list and cliff ratio. The creature list it walks is
 * a copy of the roller's contact list, replaced only when the counts differ, so a new contact is
 * handled from the next frame.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
	public class ControlledRollerEffect : MonoBehaviour
	{
		private ControlledRoller controlledRoller;

		private List<Creature> creatures = new List<Creature>();

		public string creatureCliffyRTPCName = "Seesaw_Angle";

		public float creatureCliffyThreshold = 0.2f;

		private bool[] creatureCliffyTag = new bool[2];

		private void Awake()
		{
			controlledRoller = GetComponent<ControlledRoller>();
		}

		private void Update()
		{
			CreatureSoundUpdate();
		}

		private void CreatureSoundUpdate()
		{
			if (!controlledRoller)
			{
				return;
			}
			for (int i = 0; i < creatures.Count; i++)
			{
				bool cliffyStarted = false;
				bool cliffyStopped = false;
				Creature creature = creatures[i];
				// Edge flags are keyed by creatureIdx % 2, so creatures of the same parity share
				// one.
				int index = (int)creature.creatureIdx % 2;
				if (controlledRoller.GetCliffyRatio(creature) > creatureCliffyThreshold)
				{
					cliffyStarted = !creatureCliffyTag[index];
					creatureCliffyTag[index] = true;
				}
				else
				{
					cliffyStopped = creatureCliffyTag[index];
					creatureCliffyTag[index] = false;
				}
				// Out of contact, the tag is cleared and a stop is flagged if the tag had been
				// set.
				if (!controlledRoller.contactCreatureList.Contains(creature))
				{
					cliffyStopped = creatureCliffyTag[index];
					creatureCliffyTag[index] = false;
				}
				// Zero when the tag is off or the threshold is 1, which would divide by zero.
				// Otherwise the ratio, clamped to 1, maps from threshold..1 to 0..100, so a ratio
				// of 0.6 with threshold 0.2 gives 50.
				float cliffyRtpcValue = ((!creatureCliffyTag[index] || creatureCliffyThreshold == 1f) ? 0f : ((Mathf.Clamp01(controlledRoller.GetCliffyRatio(creature)) - creatureCliffyThreshold) / (1f - creatureCliffyThreshold) * 100f));
				MonoSingleton<SoundManager>.GetInstance().SetSoundRTPC(creatureCliffyRTPCName, cliffyRtpcValue, creature.core.corePart.transform.gameObject);
				CreatureLandSoundEffect landSoundEffect = creature.GetCreatureComponent(CreatureComponentType.CCT_LandSoundEffect) as CreatureLandSoundEffect;
				if ((bool)landSoundEffect)
				{
					if (cliffyStarted)
					{
						landSoundEffect.PlaySoundEffectManual(landSoundEffect.materialSwitch_cliffy);
					}
					if (cliffyStopped)
					{
						landSoundEffect.PlaySoundEffectManual(landSoundEffect.materialSwitch_cliffy_stop);
					}
				}
			}
			if (creatures.Count != controlledRoller.contactCreatureList.Count)
			{
				creatures = new List<Creature>(controlledRoller.contactCreatureList.ToArray());
			}
		}
	}
}
