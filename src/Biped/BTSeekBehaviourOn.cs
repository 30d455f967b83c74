/*
 * Switches on seeking toward target on the NPC's CreatureGoodBehaviourAI at task start, passing
 * the slide flag and the walk settings, and succeeds at once.
 */
using System;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Biped
{
	[TaskCategory("Biped Action/NPC")]
	public class BTSeekBehaviourOn : BTBipedNPCAction 
	{
		public SharedTransform target;
		public int targetLimbSwitchFrame;
		public float targetSleepDistance;
		public float targetAwakeDistance;
		public bool slide;
		public override void OnStart()
		{
			base.OnStart();
			if(creatureGoodBehaviourAI)
			{
				creatureGoodBehaviourAI.Seek_On(target.Value, slide, targetLimbSwitchFrame, targetSleepDistance, targetAwakeDistance);
			}else
			{
				Debug.LogError("Can't find component CreatureGoodBehaviourAI on BT tree");
			}
		}
		public override TaskStatus OnUpdate()
		{
			// Succeeds without waiting on the seek. A missing component is only logged.
			return TaskStatus.Success;
		}
		public override void OnEnd()
		{
			base.OnEnd();
		}
	}
}
