/*
 * Drives a Cinemachine brain from an outside render call and derives a gravity-aligned input
 * rotation for the camera. Start finds the brain. When a virtual camera sits on the same object,
 * Start also creates a new target-group object and points that camera's LookAt and Follow at it.
 * Render passes the time step and mix to the brain, then rebuilds inputDefaultCameraRotation from
 * the camera's right vector and Physics.gravity, so the field matches the frame just rendered.
 */
using UnityEngine;
using Cinemachine;

namespace Biped
{
    [RequireComponent(typeof(CinemachineBrain))]
    public class AllRoundCamera : BaseCamera
    {
        public CinemachineBrain           brain;

        private CinemachineTargetGroupWithAllCreature targetGroup;
        private CinemachineVirtualCameraBase        baseVisualCamera;

        public override void Awake()
        {
            base.Awake();
        }

        public void Start()
        {
            // Start reassigns brain, so any inspector value is replaced by the component on this
            // object, which RequireComponent guarantees.
            brain    = GetComponent<CinemachineBrain>();
            baseVisualCamera = GetComponent<CinemachineVirtualCamera>();
            if (baseVisualCamera != null)
            {
                var targetGroupGO = new GameObject("CameraTargetGroup");
                targetGroup = targetGroupGO
                    .AddComponent<CinemachineTargetGroupWithAllCreature>();
                targetGroup.creatureRadius = 0;
                targetGroup.creatureWeight = 1;
                baseVisualCamera.LookAt = targetGroup.transform;
                baseVisualCamera.Follow = targetGroup.transform;
            }
        }

        public override void Render(float deltaTime, float mix)
        {
            // Render is a no-op while brain is null.
            if (brain == null)
            {
                return;
            }

            brain.Render(deltaTime, mix);
            RotationUpdate();
        }

        public CinemachineVirtualCameraBase GetDefaultVirtualCamera()
        {
            return baseVisualCamera;
        }

        /// <summary>
        /// 旋转控制补偿
        /// </summary>
        private void RotationUpdate()
        {
            // Projecting the right vector onto the plane perpendicular to gravity removes its
            // vertical part. Crossing gravity with it gives an up axis, and LookRotation then
            // faces along gravity. For example, gravity (0,-9.81,0) and right (1,0.2,0) give
            // forward2 (1,0,0) and up2 = cross((0,-1,0),(1,0,0)) = (0,0,1).
            var forward = thisCamera.transform.right;
            // 获得重力加速度方向
            var gravityForward = Physics.gravity.normalized;

            // If the right vector is parallel to gravity, the projection is zero and normalizing
            // yields a zero vector.
            var forward2 = Vector3.ProjectOnPlane(forward, gravityForward).normalized;
            var up2 = Vector3.Cross(gravityForward, forward2).normalized;

            // 获得角色最后真实朝向（经过体操运算，将方向移动到重力相对于场景为0时的情况）
            var rotation = Quaternion.LookRotation(gravityForward, up2);
            inputDefaultCameraRotation = rotation;
        }
    }
}
