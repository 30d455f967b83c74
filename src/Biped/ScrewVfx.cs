/*
 * Fires fireEvent each time the screw's accumulated angle, measured from where the current
 * interaction began, lands exactly on a multiple of fireInDegree.
 */
using UnityEngine;

namespace Biped
{
	[SwitchSynchronizeClass]
	public class ScrewVfx : Switch
	{
		private Screw spinCounterEntity;

		public float fireInDegree = 90f;

		private float recordDegree = -1f;

		public SwitchEvent fireEvent = new SwitchEvent();

		private float fromDegree;

		private bool isInteractive;

		public override EntityComponentType ComponentType => EntityComponentType.ECT_ScrewVfx;

		public override void Init(EntityID id, int tickID)
		{
			base.Init(id, tickID);
			spinCounterEntity = GetComponent<Screw>();
		}

		public override void Tick(int tickID)
		{
			if (!spinCounterEntity)
			{
				return;
			}
			if (spinCounterEntity.IsInteractive())
			{
				if (!isInteractive)
				{
					fromDegree = spinCounterEntity.syncSpinAccumulatedAngle;
					recordDegree = 0f;
					isInteractive = true;
				}
				// For example, with a start of 30 and a step of 90, an angle of 120 gives 90 % 90
				// == 0 and fires once. recordDegree then blocks refiring while the angle stays at
				// 120. At the start the difference is 0, which matches the recordDegree of 0 set
				// above, so nothing fires. The float remainder must be exactly 0.
				if (spinCounterEntity.syncSpinAccumulatedAngle != 0f && (spinCounterEntity.syncSpinAccumulatedAngle - fromDegree) % fireInDegree == 0f && recordDegree != spinCounterEntity.syncSpinAccumulatedAngle - fromDegree)
				{
					recordDegree = spinCounterEntity.syncSpinAccumulatedAngle - fromDegree;
					if (fireEvent != null)
					{
						fireEvent.SetEventState(true, true);
					}
				}
			}
			else
			{
				isInteractive = false;
			}
		}
	}
}
