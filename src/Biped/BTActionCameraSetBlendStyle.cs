/*
 * Action that writes a default blend onto the CinemachineBrain of the first camera in the global
 * CameraConfig when the task starts, then succeeds on its first update. Cinemachine uses that
 * default blend when it switches between virtual cameras.
 */
using System;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Cinemachine;

namespace Biped
{
    /// <summary>
    ///     设置相机混合方式
    /// </summary>
    [TaskCategory("Biped Action/Camera")]
    public class BTActionCameraSetBlendStyle : BehaviorDesigner.Runtime.Tasks.Action
    {
        public CinemachineBlendDefinition.Style blendStyle = CinemachineBlendDefinition.Style.EaseInOut;
        public float blendTime = 2.0f;

        [NonSerialized]
        public CinemachineBrain cameraBrain;

        public override void OnStart()
        {
            base.OnStart();
            // 电影镜头
            CameraConfig cameraConfig =
                ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_CameraConfig) as
                    CameraConfig;
            // Requires CameraConfig.cameras to have an entry 0 whose camera carries a
            // CinemachineBrain; otherwise the next line dereferences null.
            cameraBrain = cameraConfig.cameras[0].thisCamera.GetComponent<CinemachineBrain>();
            // On the game authority, CameraSystem.CameraSync reads this blend back into
            // CameraConfig.blendStyle and blendTime so it is replicated.
            cameraBrain.m_DefaultBlend = new CinemachineBlendDefinition(blendStyle, blendTime);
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
