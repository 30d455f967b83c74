/*
 * Behavior Designer action that deactivates a virtual camera at task start. OnStart caches the
 * VirtualCameraBehaviour found on the shared transform's object and calls DeactiveCamera(0) on it.
 * OnUpdate then succeeds if that component was found and fails if it was not.
 */
using System;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Biped
{
    /// <summary>
    ///     关闭监控
    /// </summary>
    [TaskCategory("Biped Action/Camera")]
    public class BTActionCameraDectivate : BehaviorDesigner.Runtime.Tasks.Action
    {
        public SharedTransform cameraTrans;
        [NonSerialized]
        public VirtualCameraBehaviour cameraBehaviour;

        public override void OnStart()
        {
            base.OnStart();
            // cameraTrans must hold a transform when the task starts. The cached lookup is what
            // OnUpdate later uses to choose Success or Failure.
            cameraBehaviour = cameraTrans.Value.GetComponent<VirtualCameraBehaviour>();
            if (cameraBehaviour)
            {
                cameraBehaviour.DeactiveCamera(0.0f);
            }
        }

        public override TaskStatus OnUpdate()
        {
            if (cameraBehaviour)
            {
                return TaskStatus.Success;
            }
            else
            {
                return TaskStatus.Failure;
            }
        }

        public override void OnEnd()
        {
            base.OnEnd();
        }
    }
}
