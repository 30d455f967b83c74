/*
 * An area that reports the EXPLOSIVE type and keeps the inherited upward force direction. Explode
 * schedules exploreFrame delay ticks ahead; for example, TickID 200 with delay 1 gives 201. Tick
 * only forwards to the base.
 */
using UnityEngine;

namespace Biped
{
	public class ExplosiveArea : global::Biped.ConstantForceArea
	{
		public int delay = 1;
		[HideInInspector]
		public int exploreFrame;
		public bool cubeArea;

		public override global::Biped.AreaType areaType
		{
			get
			{
				return global::Biped.AreaType.EXPLOSIVE;
			}
		}

		public override void Tick(int tickID)
		{
			base.Tick(tickID);
		}

		public void Explode()
		{
			exploreFrame = global::TimeCounter.TickID + delay;
		}
	}
}
