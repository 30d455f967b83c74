/*
 * Reads a throttle valve each tick and splits its signed angle ratio into forward and backward
 * magnitudes. Example: ratio 0.6 gives forward 0.6, and ratio -0.3 gives backward 0.3; with no
 * limb on the throttle both are zero.
 */
using UnityEngine;

namespace Biped
{
	public class VehicleInputSplit : EntityLogicComponent
	{
		public VehicleValve valveSteer;

		public VehicleValve valveThrottle;

		public override EntityComponentType ComponentType
		{
			get
			{
				return EntityComponentType.ECT_VehicleInputSplit;
			}
		}

		public override void Init(EntityID id, int tickID)
		{
			base.Init(id, tickID);
		}

		public override void Tick(int tickID)
		{
			base.Tick(tickID);
			if (valveSteer == null)
			{
				return;
			}
			float forwardInput = ((valveThrottle.angleRatio > 0f) ? valveThrottle.angleRatio : 0f);
			float backwardInput = ((valveThrottle.angleRatio < 0f) ? Mathf.Abs(valveThrottle.angleRatio) : 0f);
			if (valveThrottle.attachMat.limbCount == 0)
			{
				forwardInput = 0f;
				backwardInput = 0f;
			}
		}
	}
}
