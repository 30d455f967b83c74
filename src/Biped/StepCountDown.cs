/*
 * Counts steps through a ToggleEntityComponent. Step advances the toggle on the authority side,
 * and Tick mirrors the toggle's value into step and raises step, specific-step and complete events
 * on each change.
 */
using UnityEngine;

namespace Biped
{
	public class StepCountDown : EntityLogicComponent
	{
		public ToggleEntityComponent counter;

		[HideInInspector]
		public int count;

		[HideInInspector]
		public int step;

		public int specificStep = 1;

		public EventSwitch onStepEvent;

		public EventSwitch onCompleteEvent;

		public EventSwitch onHitSpecificStepEvent;

		public override EntityComponentType ComponentType => EntityComponentType.ECT_StepCountDown;

		public void Step()
		{
			// count is total - 1, so this allows steps while step < total. With total 3, steps
			// reach 1, 2 and 3, and then further calls are ignored.
			if (gameAuthority && step <= count && counter)
			{
				counter.Select();
			}
		}

		public void Reset()
		{
			if (gameAuthority)
			{
				step = 0;
				counter.Reset();
			}
		}

		public override void Init(EntityID id, int tickID)
		{
			base.Init(id, tickID);
			if (counter)
			{
				count = counter.total - 1;
			}
		}

		public override void Tick(int tickID)
		{
			if (step == counter.value)
			{
				return;
			}
			step = counter.value;
			if (onStepEvent != null)
			{
				onStepEvent.ValueChanged(1);
			}
			if (step == specificStep && onHitSpecificStepEvent != null)
			{
				onHitSpecificStepEvent.ValueChanged(1);
			}
			// Completion relies on the toggle reaching total itself, which its clamped,
			// non-wrapping select allows.
			if (step == counter.total && onCompleteEvent != null)
			{
				onCompleteEvent.ValueChanged(1);
			}
		}
	}
}
