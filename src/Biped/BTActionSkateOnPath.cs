/*
 * Sends a slide-along-curve command to the NPC's CreatureGoodInputAI at task start, using the
 * Spline on targetSpline and the position of targetDestination. It then polls the AI each update
 * until that command completes, passing the static id that base.OnStart has just advanced.
 */
using System;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Biped
{
	[TaskCategory("Biped Action/NPC")]
	public class BTActionSkateOnPath : BTBipedNPCAction
	{
		public SharedTransform targetSpline;
		public SharedTransform targetDestination;
		public float targetSquatAngle;
		public float targetSleepDistance;
		public float targetAwakeDistance;
		public float targetPredictionTime;

		public override void OnStart()
		{
			base.OnStart();
			if(creatureGoodInputAI)
			{
				creatureGoodInputAI.SlideAlongCurveCommand(targetSpline.Value.GetComponent<Spline>(), targetDestination.Value.position, targetSquatAngle, targetSleepDistance, targetAwakeDistance, targetPredictionTime, commandID);
			}
		}

		public override TaskStatus OnUpdate()
		{
			if(creatureGoodInputAI)
			{
				// Fails once the AI's current command type is no longer SLIDEALONGCURVE. Otherwise
				// the completeTag in that type's commandList slot decides between Success and
				// Running.
				if(creatureGoodInputAI.commandType != CreatureGoodInputAICommandType.SLIDEALONGCURVE)
				{
					return TaskStatus.Failure;
				}
				else
				{
					if(creatureGoodInputAI.commandList[(int)CreatureGoodInputAICommandType.SLIDEALONGCURVE].completeTag)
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
