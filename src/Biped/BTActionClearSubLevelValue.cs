/*
 * Resets one per-player sub-level counter, chosen by valueType, when the task starts. It writes
 * into the current SubLevelPlayerInfo records that SubLevelSystem holds for players P1 and P2. The
 * system is fetched from ECS.Current on each start, and nothing happens when it is absent.
 */
using System;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Action = BehaviorDesigner.Runtime.Tasks.Action;

namespace Biped
{
	[TaskCategory("Biped Action/SubLevel")]
	public class BTActionClearSubLevelValue : Action
	{
		public SubLevelCustomValue valueType;
		
		public override void OnStart()
		{
			SubLevelSystem subLevelSystem = (SubLevelSystem)ECS.Current.GetEntitySystem(EntitySystemType.EST_SubLevelSystem);
			
			if(subLevelSystem != null)
			{
				// Both records are fetched up front. Either may be null, so every case checks its
				// record before writing.
				SubLevelPlayerInfo info1 = subLevelSystem.GetCurrentSubLevelInfo(PlayerControllerType.PLAYER_CONTROLLER_P1);
				SubLevelPlayerInfo info2 = subLevelSystem.GetCurrentSubLevelInfo(PlayerControllerType.PLAYER_CONTROLLER_P2);
				switch(valueType)
				{
					case SubLevelCustomValue.TriggerInSubLevelTotal:
						break;
					// The total case zeroes the death count of both players, while the P1 and P2
					// cases below clear only one.
					case SubLevelCustomValue.DeadInSubLevelTotal:
						if(info1 != null)
							info1.nDeadTimes = 0;
						if(info2 != null)
							info2.nDeadTimes = 0;
						break;
					case SubLevelCustomValue.StayInSubLevelP1:
						if(info1 != null)
							info1.fStayTime = 0;
						break;
					case SubLevelCustomValue.StayInSubLevelP2:
						if(info2 != null)
							info2.fStayTime = 0;
						break;
					case SubLevelCustomValue.TriggerInSubLevelP1:
						if(info1 != null)
							info1.nTriggerTimes = 0;
						break;
					case SubLevelCustomValue.TriggerInSubLevelP2:
						if(info2 != null)
							info2.nTriggerTimes = 0;
						break;
					case SubLevelCustomValue.DeadInSubLevelP1:
						if(info1 != null)
							info1.nDeadTimes = 0;
						break;
					case SubLevelCustomValue.DeadInSubLevelP2:
						if(info2 != null)
							info2.nDeadTimes = 0;
						break;
				}
			}
		}
	}
}
