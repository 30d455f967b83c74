/*
 * A behaviour tree condition that succeeds once the SplineMoveObject on a shared transform has
 * reached its destination locator.
 */
using System;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Biped
{
	[TaskCategory("Biped Condition/GameplayObjects")]
	public class CompareSplineMoveObjectDestinationReachTag : BTBipedCondition
	{
		public SharedTransform splineMoveObjectTrans;

		[NonSerialized]
		public SplineMoveObject move;

		public override void OnStart()
		{
			base.OnStart();
			if (!splineMoveObjectTrans.Value) { return; }
			// The component is looked up once, when the task starts, and not on each update.
			move = splineMoveObjectTrans.Value.GetComponent<SplineMoveObject>();
		}
		public override TaskStatus OnUpdate()
		{
			// The task fails when no SplineMoveObject was found or the destination has not been
			// reached yet.
			if (move && move.locatorDestinationReachTag) { return TaskStatus.Success; }
			return TaskStatus.Failure;
		}

	}
}
