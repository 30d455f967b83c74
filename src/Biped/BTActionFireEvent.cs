/*
 * Fires the EventSwitch on the transform held in eventTrans once when the task starts, then
 * reports success on the first update.
 */
using System;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Action = BehaviorDesigner.Runtime.Tasks.Action;

namespace Biped
{
	[TaskCategory("Biped Action/Utils")]
	public class BTActionFireEvent : Action
	{
		public SharedTransform eventTrans;
		
		public override void OnStart()
		{
			base.OnStart();
			// Unity's implicit bool test skips null or destroyed transforms.
			if(eventTrans.Value)
			{
				eventTrans.Value.GetComponent<EventSwitch>().Fire();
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
