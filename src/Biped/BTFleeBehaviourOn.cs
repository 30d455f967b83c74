/*
 * Turns on the flee behaviour of the NPC's CreatureGoodBehaviourAI at task start, away from target
 * with the given radii and walk settings, and succeeds at once.
 */
using System;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Biped
{
	[TaskCategory("Biped Action/NPC")]
	public class BTFleeBehaviourOn : BTBipedNPCAction 
	{
		public SharedTransform target;
	    public float escapeRadius;
	    public float safeRadius;
	    public int targetLimbSwitchFrame;
	    public float targetSleepDistance;
	    public float targetAwakeDistance;
		
		public override void OnStart()
		{
			base.OnStart();
			if(creatureGoodBehaviourAI)
			{
				creatureGoodBehaviourAI.Flee_On(target.Value, escapeRadius, safeRadius, targetLimbSwitchFrame, targetSleepDistance, targetAwakeDistance);
			}
			else
			{
				Debug.LogError("Can't find component CreatureGoodBehaviourAI on BT tree");
			}
		}
		public override TaskStatus OnUpdate()
		{
			// Success here does not wait for fleeing, since the task only switches the behaviour
			// on. A missing component is only logged.
			return TaskStatus.Success;
		}
		public override void OnEnd()
		{
			base.OnEnd();
		}
	}
}
