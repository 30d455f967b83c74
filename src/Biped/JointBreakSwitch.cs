/*
 * Reports a value of 1 through the Switch base whenever a joint on this object breaks, whatever
 * the break force.
 */
using UnityEngine;

namespace Biped
{
	public class JointBreakSwitch : Switch
	{
		public override EntityComponentType ComponentType
		{
			get
			{
				return EntityComponentType.ECT_JointBreakSwitch;
			}
		}

		private void OnJointBreak(float breakForce)
		{
			base.ValueChanged(1);
		}
	}
}
