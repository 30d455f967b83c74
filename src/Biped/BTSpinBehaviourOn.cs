/*
 * Switches on spinning on the NPC's CreatureGoodBehaviourAI at task start, passing the spin speed,
 * a limb index and angle, and separate walk and step distance settings. Then succeeds at once.
 */
using System;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Biped
{
	[TaskCategory("Biped Action/NPC")]
	public class BTSpinBehaviourOn : BTBipedNPCAction 
	{
		public float spinSpeed;
	    public int targetLimbIndex;
	    public float targetLimbAngle;
	    public int targetWalkLimbSwitchFrame;
	    public float targetWalkSleepDistance;
	    public float targetWalkAwakeDistance;
	    public float targetStepSleepDistance;
	    public float targetStepAwakeDistance;
		public override void OnStart()
		{
			base.OnStart();
			if(creatureGoodBehaviourAI)
			{
				creatureGoodBehaviourAI.Spin_On(spinSpeed, targetLimbIndex, targetLimbAngle, targetWalkLimbSwitchFrame, targetWalkSleepDistance, targetWalkAwakeDistance, targetStepSleepDistance, targetStepAwakeDistance);
			}else
			{
				Debug.LogError("Can't find component CreatureGoodBehaviourAI on BT tree");
			}
		}
		public override TaskStatus OnUpdate()
		{
			// Succeeds immediately without waiting on the spin. A missing component is only
			// logged.
			return TaskStatus.Success;
		}
		public override void OnEnd()
		{
			base.OnEnd();
		}
	}
}
