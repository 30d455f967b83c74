/*
 * Turns on the look-at behaviour of the NPC's CreatureGoodBehaviourAI at task start toward target,
 * passing distance limits, angle ranges, a lostFrame value and two damping values. Then succeeds
 * at once.
 */
using System;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Biped
{
	[TaskCategory("Biped Action/NPC")]
	public class BTLookAtBehaviourOn : BTBipedNPCAction 
	{
		public SharedTransform target;
		public float minDistance;
		public float maxDistance;
		public float xAngleRange;
		public float lostFrame;
		public float yMaxAngleRange;
		public float yMinAngleRange;
		public float toTargetDamp;
		public float toSourceDamp;
		public override void OnStart()
		{
			base.OnStart();
			if(creatureGoodBehaviourAI)
			{
				creatureGoodBehaviourAI.LookAt_On(target.Value, 
					minDistance, 
					maxDistance, 
					xAngleRange, 
					lostFrame, 
					yMaxAngleRange, 
					yMinAngleRange, 
					toTargetDamp, 
					toSourceDamp);
			}
			else
			{
				Debug.LogError("Can't find component CreatureGoodBehaviourAI on BT tree");
			}
		}
		public override TaskStatus OnUpdate()
		{
			// Succeeds immediately, without waiting on the look-at behaviour. A missing component
			// is only logged.
			return TaskStatus.Success;
		}
		public override void OnEnd()
		{
			base.OnEnd();
		}
	}
}
