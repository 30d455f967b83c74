/*
 * Switches up to two constant-force areas on or off together and plays the matching sound event.
 * Missing areas are skipped, and an empty event name plays no sound.
 */
using UnityEngine;

namespace Biped
{
	[RequireComponent(typeof(ConstantForceArea))]
	[RequireComponent(typeof(Rigidbody))]
	public class WindElevator : MonoBehaviour
	{
		public ConstantForceArea area1;

		public ConstantForceArea area2;

		public string windLoopEv;

		public string windStopEv;

		public void Awake()
		{
		}

		public void StartElevator()
		{
			if (area1)
			{
				area1.enabled = true;
			}
			if (area2)
			{
				area2.enabled = true;
			}
			if (!string.IsNullOrEmpty(windLoopEv))
			{
				MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(windLoopEv, base.gameObject);
			}
		}

		public void StopElevator()
		{
			if (area1)
			{
				area1.enabled = false;
			}
			if (area2)
			{
				area2.enabled = false;
			}
			if (!string.IsNullOrEmpty(windStopEv))
			{
				MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(windStopEv, base.gameObject);
			}
		}
	}
}
