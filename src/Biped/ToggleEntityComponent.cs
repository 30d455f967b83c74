/*
 * Holds a networked integer value. On the authority side it changes through Select, which steps by
 * direction (wrapping or clamped) or picks a random different value, through ChangeStatus, or
 * through Reset to the value it had at Init. It replicates as a SimpleIntState.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
	[StatusComponent(EntityComponentType.ECT_ToggleEntityComponent, StatusType.SimpleInt)]
	public class ToggleEntityComponent : EntityLogicComponent, INetComponent
	{
		public int value;

		public int total = 2;

		public int direction = 1;

		public bool randomly;

		public bool wrap;

		private int defaultStatus_;

		public override EntityComponentType ComponentType => EntityComponentType.ECT_ToggleEntityComponent;

		public override void Init(EntityID id, int tickID)
		{
			base.Init(id, tickID);
			// The Init value is remembered as the target for Reset.
			defaultStatus_ = value;
		}

		public override void Tick(int tickID)
		{
		}

		public void ChangeStatus(int status)
		{
			if (gameAuthority)
			{
				value = status;
			}
		}

		public void Reset()
		{
			ChangeStatus(defaultStatus_);
		}

		public void Select()
		{
			if (gameAuthority)
			{
				if (!randomly)
				{
					NormalSelect();
				}
				else
				{
					RamdomSelect();
				}
			}
		}

		private void NormalSelect()
		{
			if (wrap)
			{
				// Adding total keeps the left side non-negative for small negative directions. For
				// example, value 0, direction -1 and total 3 gives (0 - 1 + 3) % 3 = 2.
				value = (value + direction + total) % total;
			}
			else
			{
				// The upper clamp is total itself, one past the highest wrapped index, so the
				// value can end at total.
				value = Mathf.Clamp(value + direction, 0, total);
			}
		}

		private void RamdomSelect()
		{
			List<int> list = new List<int>();
			for (int i = 0; i < total; i++)
			{
				if (i != value)
				{
					list.Add(i);
				}
			}
			// The choice is among every index from 0 to total - 1 except the current value, so the
			// value always changes.
			value = list[UnityEngine.Random.Range(0, list.Count)];
		}

		public INetState CaptureState(SnapShot frameSnap)
		{
			SimpleIntState simpleIntState = frameSnap.AllocStatus(StatusType.SimpleInt) as SimpleIntState;
			simpleIntState.simpleValue = value;
			return simpleIntState;
		}

		public override void RecvState(INetState instate, int remoteTick)
		{
			ApplyState(instate, remoteTick);
		}

		public void ApplyState(INetState instate, int remoteTick)
		{
			SimpleIntState simpleIntState = instate as SimpleIntState;
			value = simpleIntState.simpleValue;
		}
	}
}
