/*
 * Plays sound events on this object. Activate uses soundName, DeActivate plays soundStopName as
 * another event rather than stopping anything, and PlaySound takes the name as an argument. Null
 * or empty names are skipped.
 */
using UnityEngine;

namespace Biped
{
	public class SoundEffectTrigger : MonoBehaviour
	{
		public string soundName = "";

		public string soundStopName = "";

		public void Activate()
		{
			if (!string.IsNullOrEmpty(this.soundName))
			{
				MonoSingleton<SoundManager>.Instance.PlaySoundEffect(this.soundName, base.gameObject);
			}
		}

		public void DeActivate()
		{
			if (!string.IsNullOrEmpty(this.soundStopName))
			{
				MonoSingleton<SoundManager>.Instance.PlaySoundEffect(this.soundStopName, base.gameObject);
			}
		}

		public void PlaySound(string soundevt)
		{
			if (!string.IsNullOrEmpty(soundevt))
			{
				MonoSingleton<SoundManager>.Instance.PlaySoundEffect(soundevt, base.gameObject);
			}
		}
	}
}
