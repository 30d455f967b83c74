/*
 * Behavior-tree action that, on start, finds the VirtualCameraBehaviour on the shared transform
 * and activates it with argument 0. Its update succeeds when that component was found and fails
 * otherwise.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Biped
{
	[TaskCategory("Biped Action/Camera")]
	public class BTActionCameraActivate : BehaviorDesigner.Runtime.Tasks.Action {
		public BehaviorDesigner.Runtime.SharedTransform cameraTrans;

		[System.NonSerialized]
		public VirtualCameraBehaviour cameraBehaviour;

		public override void OnStart() {
			base.OnStart();
			cameraBehaviour = cameraTrans.Value.GetComponent<VirtualCameraBehaviour>();
			if (cameraBehaviour)
			{
				cameraBehaviour.ActiveCamera(0);
			}
		}

		public override TaskStatus OnUpdate() {
			return cameraBehaviour != null ? TaskStatus.Success : TaskStatus.Failure;
		}

		public override void OnEnd() {
			base.OnEnd();
		}
	}
}
