/*
 * Sends a walk-to command toward targetPosition's position to the NPC's CreatureGoodInputAI at
 * task start. It then polls the AI each update until the command's commandList slot is marked
 * complete.
 */
using System;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Biped
{
	[TaskCategory("Biped Action/NPC")]
	public class BTActionWalkTo : BTBipedNPCAction
	{
		public SharedTransform targetPosition;
		/// <summary>
		/// These defaults, 10, 0.5 and 1, are passed to WalkToCommand unless the tree changes them.
		/// </summary>
		public int targetLimbSwitchFrame = 10;
		public float targetSleepDistance = 0.5f;
		public float targetAwakeDistance = 1f;

		public override void OnStart()
		{
			base.OnStart();
			if(creatureGoodInputAI)
			{
				creatureGoodInputAI.WalkToCommand(targetPosition.Value.position, this.targetLimbSwitchFrame, this.targetSleepDistance, this.targetAwakeDistance, commandID);
			}
		}

		public override TaskStatus OnUpdate()
		{
			if(creatureGoodInputAI)
			{
				// A changed command type on the AI fails the task, while a missing AI lets it
				// succeed at once.
				if(creatureGoodInputAI.commandType != CreatureGoodInputAICommandType.WALKTO)
				{
					return TaskStatus.Failure;
				}
				else
				{
					if(creatureGoodInputAI.commandList[(int)CreatureGoodInputAICommandType.WALKTO].completeTag)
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
				return TaskStatus.Success;
			}
		}

		public override void OnEnd()
		{
			base.OnEnd();
		}
	}
}
