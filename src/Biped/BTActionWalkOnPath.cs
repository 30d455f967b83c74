/*
 * Sends a walk-along-curve command, with the Spline from targetSpline and the destination
 * position, to the NPC's CreatureGoodInputAI at task start. It then polls the AI each update until
 * the command completes.
 */
using System;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Biped
{
	[TaskCategory("Biped Action/NPC")]
	public class BTActionWalkOnPath : BTBipedNPCAction
	{
		public SharedTransform targetSpline;
		public SharedTransform targetDestination;
		public int targetLimbSwitchFrame;
		public float targetSleepDistance;
		public float targetAwakeDistance;

		public override void OnStart()
		{
			base.OnStart();
			if(creatureGoodInputAI)
			{
				creatureGoodInputAI.WalkAlongCurveCommand(targetSpline.Value.GetComponent<Spline>(), targetDestination.Value.position, this.targetLimbSwitchFrame, this.targetSleepDistance, this.targetAwakeDistance, commandID);
			}
		}

		public override TaskStatus OnUpdate()
		{
			if(creatureGoodInputAI)
			{
				// Fails once the AI's current command type is no longer WALKALONGCURVE. Otherwise
				// the completeTag in that type's commandList slot decides between Success and
				// Running.
				if(creatureGoodInputAI.commandType != CreatureGoodInputAICommandType.WALKALONGCURVE)
				{
					return TaskStatus.Failure;
				}
				else
				{
					if(creatureGoodInputAI.commandList[(int)CreatureGoodInputAICommandType.WALKALONGCURVE].completeTag)
					{
						return TaskStatus.Success;
					}
					else
					{
						return TaskStatus.Running;
					}
				}
			}
			else
			{
				// Without an input AI nothing was sent, and the task succeeds at once.
				return TaskStatus.Success;
			}
		}

		public override void OnEnd()
		{
			base.OnEnd();
		}
	}
}
