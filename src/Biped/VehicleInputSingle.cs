/*
 * Reads one steering valve each tick and splits its state into forward and turn inputs. With a
 * limb on the valve, an angle ratio within ±0.5 counts as forward and one beyond it counts as
 * turn; with no limb both are zero.
 */
using UnityEngine;

namespace Biped
{
	public class VehicleInputSingle : EntityLogicComponent
	{
		public VehicleValve valveSteer;

		public override EntityComponentType ComponentType
		{
			get
			{
				return EntityComponentType.ECT_VehicleInputSingle;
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
			float forwardInput = ((valveSteer.attachMat.limbCount > 0 && Mathf.Abs(valveSteer.angleRatio) <= 0.5f) ? 1f : 0f);
			float turnInput = ((valveSteer.attachMat.limbCount > 0 && Mathf.Abs(valveSteer.angleRatio) > 0.5f) ? 1f : 0f);
			if (valveSteer.attachMat.limbCount == 0)
			{
				forwardInput = 0f;
				turnInput = 0f;
			}
		}
	}
}
