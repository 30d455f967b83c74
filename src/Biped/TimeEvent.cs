/*
 * Pairs a tick count with a switch event as serializable data.
 */
using UnityEngine;

namespace Biped
{
	[System.Serializable]
	public class TimeEvent
	{
		public int tickCount;

		public SwitchEvent switchEvent;
	}
}
