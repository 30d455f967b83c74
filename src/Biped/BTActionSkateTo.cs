/*
 * Sends a slide-to command toward targetDestination's position to the NPC's CreatureGoodInputAI at
 * task start. It then polls the AI each update, returning Running until the command's commandList
 * slot reports completion.
 */
using System;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Biped
{
	[TaskCategory("Biped Action/NPC")]
	public class BTActionSkateTo : BTBipedNPCAction
	{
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
				creatureGoodInputAI.SlideToCommand(targetDestination.Value.position, targetSquatAngle, targetSleepDistance, targetAwakeDistance, targetPredictionTime, commandID);
			}
		}

		public override TaskStatus OnUpdate()
		{
			if(creatureGoodInputAI)
			{
				// Fails as soon as the AI's current command type is no longer SLIDETO.
				if(creatureGoodInputAI.commandType != CreatureGoodInputAICommandType.SLIDETO)
				{
					return TaskStatus.Failure;
				}
				else
				{
					if(creatureGoodInputAI.commandList[(int)CreatureGoodInputAICommandType.SLIDETO].completeTag)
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
				// With no input AI nothing was sent, so the task succeeds immediately.
				return TaskStatus.Success;
			}
		}

		public override void OnEnd()
		{
			base.OnEnd();
		}
	}
}
