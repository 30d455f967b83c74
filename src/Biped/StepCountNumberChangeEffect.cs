/*
 * Shows the steps still remaining on a number decal and pops the decal whenever that number
 * changes.
 */
using UnityEngine;

namespace Biped
{
	public class StepCountNumberChangeEffect : AOIBehaviour
	{
		public SimpleDisplayNumberDecal displayNumber;

		public StepCountDown stepCountDown;

		private int count;

		private void FixedUpdate()
		{
			UpdateNumber();
		}

		private void UpdateNumber()
		{
			if (!displayNumber)
			{
				return;
			}
			// This is total - step; for example, total 3 and step 1 shows 2.
			int remaining = stepCountDown.count + 1 - stepCountDown.step;
			if (count != remaining)
			{
				count = remaining;
				displayNumber.SetNumber(count);
				displayNumber.Pop(8, 1.08f);
			}
		}
	}
}
