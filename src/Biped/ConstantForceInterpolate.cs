/*
 * Ramps the force of the ConstantForceArea on the same object between zero and its authored value
 * over interpolateFrame Update calls. Awake stores the authored force and zeroes the area. Because
 * active starts true and frame starts at 0, the force fades in automatically. FadeIn and FadeOut
 * restart the ramp in either direction.
 */
using UnityEngine;

namespace Biped
{
	[RequireComponent(typeof(global::Biped.ConstantForceArea))]
	public class ConstantForceInterpolate : MonoBehaviour
	{
		private global::Biped.ConstantForceArea area;
		private float force;
		private int frame;
		public int interpolateFrame = 25;
		private bool active = true;

		private void Awake()
		{
			area = GetComponent<global::Biped.ConstantForceArea>();
			// The authored value is read before it is zeroed, so this Awake must run while
			// area.force still holds the inspector value.
			force = area.force;
			area.force = 0f;
		}

		private void Update()
		{
			frame++;
			if (active)
			{
				// With interpolateFrame 25, frame 10 gives 10/25 = 0.4 of the stored force. From
				// frame 25 on, the clamp holds the force at full.
				area.force = Mathf.Lerp(0f, force, Mathf.Clamp01((float)frame * 1f / (float)interpolateFrame));
			}
			else
			{
				area.force = Mathf.Lerp(force, 0f, Mathf.Clamp01((float)frame * 1f / (float)interpolateFrame));
			}
		}

		public void FadeIn()
		{
			active = true;
			frame = 0;
		}

		public void FadeOut()
		{
			active = false;
			frame = 0;
		}
	}
}
