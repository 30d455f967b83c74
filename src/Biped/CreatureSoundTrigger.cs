/*
 * Plays a named sound on the core rig of the first player creature found in the ECS. When
 * playerGenderTag is set, that player's gender must also equal playerGender. Empty names do
 * nothing, and at most one sound is played per call.
 */
using UnityEngine;

namespace Biped
{
	public class CreatureSoundTrigger : MonoBehaviour
	{
		public PlayerGender playerGender = PlayerGender.PG_Boy;

		[Header("Creature")]
		public bool playerGenderTag;

		public void PlaySound(string targetSampleName)
		{
			if (string.IsNullOrEmpty(targetSampleName))
			{
				return;
			}
			ECS.EntityComponentIterator componentIterator = ECS.Current.GetComponentIterator(EntityComponentType.ECT_Creature);
			while (componentIterator.MoveNext())
			{
				Creature creature = componentIterator.Current as Creature;
				if (creature.IsPlayer)
				{
					if (!this.playerGenderTag || creature.playerGender == this.playerGender)
					{
						MonoSingleton<SoundManager>.Instance.PlaySoundEffect(targetSampleName, creature.core.coreRig.gameObject);
						break;
					}
				}
			}
		}
	}
}
