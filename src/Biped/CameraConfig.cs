/*
 * Global, networked camera state shared by the camera systems. It holds the mode, the prefab, the
 * live camera list and the creature-to-camera map that CameraSystem fills. It also holds three
 * replicated values: the active virtual camera's entity id, the blend style and the blend time.
 * CaptureState packs these into a two-int snapshot, and RecvState or ApplyState unpack them.
 * isInCamera tests a transform against the first camera's depth range and screen bounds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;

namespace Biped
{
    /// <summary>
    /// CameraSystem.AssignCameraForCreature reads this mode. CM_1_N shares one camera among all
    /// creatures, while CM_1_1 and CM_ALL each create one camera per creature.
    /// </summary>
    public enum CameraMode
    {
        // 固定多个角色，一个摄像机
        CM_1_N,
        // 一个角色一个摄像机,自由视角
        CM_1_1,
        // 一个关卡一个摄像机,全景
        CM_ALL
    }

    [StatusComponentAttribute(GlobalComponentType.GCT_CameraConfig, StatusType.SimpleInt2)]

    public class CameraConfig : GlobalComponent,INetComponent
    {
        public static readonly float cameraDistanceMax = 24.0f;
        public static readonly float cameraDistanceMin = 1.0f;
        /// <summary>
        /// These have no initializer, so they stay 0. That makes isInCamera's margins collapse to
        /// the exact distance range and the exact screen edges.
        /// </summary>
        public static readonly float cameraDistanceDisplayExtend;
        public static readonly float cameraTargetOffScreenPixelExtend;

        public UnityEngine.GameObject playerCameraPrefab;

        public CameraMode cameraMode = CameraMode.CM_1_N;
        /// <summary>
        /// Filled by CameraSystem. In CM_1_N, many creatures map to the same camera.
        /// </summary>
        public Dictionary<Creature, BaseCamera> creatureCameras;
        /// <summary>
        /// Entry 0 is treated as the main view by isInCamera, by CameraSync and by
        /// BTActionCameraSetBlendStyle.
        /// </summary>
        public List<BaseCamera> cameras;

        [NonSerialized]
        public int cameraProtectedTickCount = 10;

        // Network
        public uint currentActiveCameraEntityID;
        public uint blendStyle;
        /// <summary>
        /// Stored in sixtieths of a second, so 2.0 s is stored as 120.
        /// </summary>
        public uint blendTime;

        [NonSerialized]
        public uint lastActiveCameraEntityID;

        public override void Init()
        {
            creatureCameras = new Dictionary<Creature, BaseCamera>();
            base.Init();
        }

        public override GlobalComponentType ComponentType
        {
            get { return GlobalComponentType.GCT_CameraConfig; }
        }

        public BaseCamera GetCamera(Creature creature)
        {
            // The Dictionary indexer throws KeyNotFoundException for a creature that has no
            // assigned camera.
            return creatureCameras[creature];
        }

        /// <summary>
        /// WorldToScreenPoint gives pixel x and y plus z as the world distance in front of the
        /// camera. A target passes when z is between 1 and 24 and its pixel position lies on
        /// screen. For example, z = 30 fails, and a point behind the camera (negative z) fails the
        /// minimum check.
        /// </summary>
        public static bool isInCamera(Transform cameraTargetTrans)
        {
            Camera viewCamera = (ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_CameraConfig) as CameraConfig).cameras[0].thisCamera;
            if (!viewCamera)
            {
                return false;
            }

            Vector3 pixelPoint = viewCamera.WorldToScreenPoint(cameraTargetTrans.position);
            float IsInDistance = pixelPoint.z;
            if (IsInDistance > (CameraConfig.cameraDistanceMax + CameraConfig.cameraDistanceDisplayExtend) || IsInDistance < (CameraConfig.cameraDistanceMin - CameraConfig.cameraDistanceDisplayExtend))
            {
                return false;
            }
            bool IsInX = !(pixelPoint.x < -CameraConfig.cameraTargetOffScreenPixelExtend || pixelPoint.x > (Screen.width + CameraConfig.cameraTargetOffScreenPixelExtend));
            bool IsInY = !(pixelPoint.y < -CameraConfig.cameraTargetOffScreenPixelExtend || pixelPoint.y > (Screen.height + CameraConfig.cameraTargetOffScreenPixelExtend));
            return IsInX && IsInY;
        }

        #region 网络相关

        public INetState CaptureState(SnapShot frameSnap)
        {
            SimpleIntState2 s = frameSnap.AllocStatus(StatusType.SimpleInt2) as SimpleIntState2;
            s.simpleValue1 = (int)currentActiveCameraEntityID;
            // Style goes in the high 16 bits and time in the low 16 bits. For example, style 2
            // with time 120 gives (2 << 16) | 120 = 131192. blendTime must fit in 16 bits, or it
            // spills into the style bits.
            s.simpleValue2 = ((int)blendStyle << 16) | (int)blendTime;
            return s;
        }

        public override void RecvState(INetState state, int remoteTickID)
        {
            SimpleIntState2 s = state as SimpleIntState2;
            currentActiveCameraEntityID = (uint)s.simpleValue1;
            // The masks reverse the packing done in CaptureState. The style is masked to 16 bits,
            // so a sign-extended shift cannot leak into it.
            blendStyle = (uint)((s.simpleValue2 >> 16) & 0xffff);
            blendTime = (uint)(s.simpleValue2 & 0xffff);
        }

        public void ApplyState(INetState instate, int remoteTick)
        {
            // Applying a state is the same as receiving it; no extra handling happens here.
            RecvState(instate, remoteTick);
        }
        #endregion
    }
}
