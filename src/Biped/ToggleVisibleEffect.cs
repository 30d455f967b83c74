/*
 * Shows toggleBody only while the toggle's value is 1, and raises onVisibleEvent or
 * onNotVisibleEvent each time that state changes.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Biped
{
	public class ToggleVisibleEffect : AOIBehaviour
	{
		public ToggleEntityComponent toggle;

		public Transform toggleBody;

		private bool visible = true;

		public UnityEvent onVisibleEvent;

		public UnityEvent onNotVisibleEvent;

		private void Awake()
		{
			if (toggle != null)
			{
				// visible is seeded from the starting value, so the initial state raises no event.
				visible = toggle.value == 1;
			}
		}

		private void FixedUpdate()
		{
			if (toggle != null && toggleBody != null)
			{
				bool isOn = toggle.value == 1;
				toggleBody.gameObject.SetActive(isOn);
				if (visible != isOn)
				{
					visible = isOn;
					if (visible)
					{
						onVisibleEvent.Invoke();
					}
					else
					{
						onNotVisibleEvent.Invoke();
					}
				}
			}
		}
	}
}
