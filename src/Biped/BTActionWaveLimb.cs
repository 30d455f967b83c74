/*
 * Sends a wave-at command to the NPC's CreatureGoodInputAI at task start, aiming at
 * targetAimTransform with the given limb, angle range and transition type. It also passes
 * targetDestination's position plus separate walk and step distances. Each update then polls the
 * AI until the WAVEAT slot of commandList is marked complete.
 */
using System;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Biped
{
	[TaskCategory("Biped Action/NPC")]
	public class BTActionWaveLimb : BTBipedNPCAction
	{
		public SharedTransform targetAimTransform;
	    public int targetIntervalFrame;
	    public int targetLimbIndex;
	    public float targetAngleMin;
	    public float targetAngleMax;
	    public CreatureGoodInputAIWaveAngleTransitionType targetAngleTransitionType;
	    public SharedTransform targetDestination;
	    public int targetWalkLimbSwitchFrame;
	    public float targetWalkSleepDistance;
	    public float targetWalkAwakeDistance;
	    public float targetStepSleepDistance;
	    public float targetStepAwakeDistance;

		public override void OnStart()
		{
			base.OnStart();
			if(creatureGoodInputAI)
			{
				// The aim is passed as a transform, but the destination only as a position read
				// once here.
				creatureGoodInputAI.WaveAtCommand(targetAimTransform.Value, targetIntervalFrame, targetLimbIndex, targetAngleMin, targetAngleMax, 
					targetAngleTransitionType, targetDestination.Value.position, targetWalkLimbSwitchFrame, targetWalkSleepDistance, 
					targetWalkAwakeDistance, targetStepSleepDistance, targetStepAwakeDistance, commandID);
			}else
			{
				Debug.LogError("BTActionWaveLimb null CreatureGoodInputAI " + gameObject);
			}
		}
		public override TaskStatus OnUpdate()
		{
			// Unlike the walk and skate tasks, a missing input AI fails here, after OnStart has
			// logged an error.
			if(!creatureGoodInputAI)
			{
				return TaskStatus.Failure;
			}
			else
			{
				if(creatureGoodInputAI.commandType != CreatureGoodInputAICommandType.WAVEAT)
				{
					return TaskStatus.Failure;
				}
				else
				{
					if(creatureGoodInputAI.commandList[(int)CreatureGoodInputAICommandType.WAVEAT].completeTag)
					{
						return TaskStatus.Success;
					}
					else
					{
						return TaskStatus.Running;
					}
				}
			}
		}
		public override void OnEnd()
		{
			base.OnEnd();
		}
	}
}
