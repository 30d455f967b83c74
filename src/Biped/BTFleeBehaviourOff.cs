/*
 * Turns off the flee behaviour on the NPC's CreatureGoodBehaviourAI when the task starts and logs
 * an error if that component is missing. Succeeds on the first update either way.
 */
using System;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Biped
{
	[TaskCategory("Biped Action/NPC")]
	public class BTFleeBehaviourOff : BTBipedNPCAction 
	{
		public override void OnStart()
		{
			base.OnStart();
			if(creatureGoodBehaviourAI)
			{
				creatureGoodBehaviourAI.Flee_Off();
			}else
			{
				Debug.LogError("Can't find component CreatureGoodBehaviourAI on BT tree");
			}
		}
		public override TaskStatus OnUpdate()
		{
			return TaskStatus.Success;
		}
		public override void OnEnd()
		{
			base.OnEnd();
		}
	}
}
