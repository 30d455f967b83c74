/*
 * Logic system that assigns cameras to creatures and keeps the active virtual camera in step
 * across the network. Each Tick first runs CameraAddRemoveTick, which gives a camera to each
 * player whose initTick matches, takes cameras back at removeTick, and redoes the viewports if
 * anything changed. It then runs CameraSync. On the authority, CameraSync records the live virtual
 * camera's entity id and blend into CameraConfig for replication. Elsewhere, it applies the
 * replicated id by rewriting virtual camera priorities. Camera lists and the map live in
 * CameraConfig, which is shared with the render system and the behavior-tree actions.
 */
using System;
using UnityEngine;
using Cinemachine;

namespace Biped
{
    public class CameraSystem : EntityLogicSystem
    {
        private CreatureRegisterSystem registerSystem;
        private CameraConfig config;

        public override void Init(ECS _ecs)
        {
            base.Init(_ecs);
        }

        public override void LevelInit(Level level)
        {
            // 加载相机行为
            config = ecs.GetGlobalComponent(GlobalComponentType.GCT_CameraConfig) as CameraConfig;
            
            base.LevelInit(level);
            
            registerSystem = ecs.GetEntitySystem(EntitySystemType.EST_CreatureRegisterSystem) as CreatureRegisterSystem;
        }

        public override EntitySystemType GetEntitySystemType()
        {
            return EntitySystemType.EST_CameraSystem;
        }

        /// <summary>
        /// Only register.players is scanned. A player whose initTick and removeTick both equal
        /// tickID is assigned and then taken back in the same pass.
        /// </summary>
        public void CameraAddRemoveTick(int tickID)
        {
            bool changed = false;

            // 组合相机新增运动体
            for (int i = 0; i < registerSystem.register.players.Count; i++)
            {
                Creature creature = registerSystem.register.players[i];

                if (creature.initTick == tickID)
                {
                    // 分配摄像机
                    AssignCameraForCreature(creature);
                    changed = true;
                }
                if (creature.removeTick == tickID)
                {
                    // 回收相机
                    TakeBackCamera(creature);
                    changed = true;
                }
            }

            if (changed)
            {
                // The layout is recomputed once per tick, even when several players changed.
                RefleshCameraViewport();
            }
        }

        public override void Tick(int tickID)
        {
            CameraAddRemoveTick(tickID);
            CameraSync();
        }

        public void CameraSync()
        {
            BaseCamera anyCamera = null;
            if (config.cameras.Count > 0)
            {
                anyCamera = config.cameras[0];
            }

            AllRoundCamera inputCamera = anyCamera as AllRoundCamera;
            // An empty camera list, or a first camera that is not an AllRoundCamera, skips syncing
            // entirely.
            if (inputCamera == null)
            {
                return;
            }

            if (EntitySystem.gameAuthority)
            {
                // Reset every tick, so 0 is replicated whenever the brain has no live virtual
                // camera or that camera lacks a VirtualCameraBehaviour.
                config.currentActiveCameraEntityID = 0;
                var liveCamera = inputCamera.brain.ActiveVirtualCamera;
                GameObject cameraObject = liveCamera != null ? liveCamera.VirtualCameraGameObject : null;
                if (cameraObject != null)
                {
                    VirtualCameraBehaviour vcamera = cameraObject.GetComponent<VirtualCameraBehaviour>();
                    if (vcamera != null)
                    {
                        config.currentActiveCameraEntityID = vcamera.entityID.id;
                        config.blendStyle = (uint)inputCamera.brain.m_DefaultBlend.m_Style;
                        // Time is turned into sixtieths of a second and truncated. For example,
                        // 2.5 s becomes 150 and 0.01 s becomes 0.
                        config.blendTime = (uint)(inputCamera.brain.m_DefaultBlend.m_Time * 60.0f);
                    }
                }

            }
            else
            {
                // 镜头服务器执行复制状态
                ECS.EntityComponentIterator cameraIter = ECS.Current.GetComponentIterator(EntityComponentType.ECT_VirtualCamera);
                // This counts down on every tick while any camera is active, not only on switches.
                // Only switches in the first few ticks after a camera becomes active are therefore
                // cut.
                if (config.currentActiveCameraEntityID != 0)
                {
                    config.cameraProtectedTickCount--;
                }

                if (config.currentActiveCameraEntityID != config.lastActiveCameraEntityID)
                {
                    CinemachineBlendDefinition.Style blendStyle = (CinemachineBlendDefinition.Style)config.blendStyle;
                    float blendTime = config.blendTime / 60.0f;
                    inputCamera.brain.m_DefaultBlend =
                        new CinemachineBlendDefinition(blendStyle, blendTime);

                    // Whichever branch runs sets the blend the brain keeps: a hard cut while
                    // protected ticks remain, otherwise a 3-second ease in and out.
                    if (config.cameraProtectedTickCount > 0)
                    {
                        inputCamera.brain.m_DefaultBlend =
                            new CinemachineBlendDefinition
                                (CinemachineBlendDefinition.Style.Cut,
                                    0.0f);
                    }
                    else
                    {
                        inputCamera.brain.m_DefaultBlend =
                            new CinemachineBlendDefinition
                                (CinemachineBlendDefinition.Style.EaseInOut,
                                    3.0f);
                    }

                    // Every virtual camera drops to priority 0 and the matching one is raised to
                    // 11. Cinemachine makes the highest-priority camera live, using the default
                    // blend just set.
                    while (cameraIter.MoveNext())
                    {
                        VirtualCameraBehaviour camera = cameraIter.Current as VirtualCameraBehaviour;
                        camera.virtualCamera.Priority = 0;

                        if (camera.entityID.id == config.currentActiveCameraEntityID)
                        {
                            camera.virtualCamera.Priority = 11;
                        }
                    }

                    // Remembered so that blend and priorities are touched again only when the
                    // replicated id changes.
                    config.lastActiveCameraEntityID = config.currentActiveCameraEntityID;
                }
            }
        }

        /// <summary>
        /// A null creature or one already in the map returns early, so no creature gets two
        /// cameras. In CM_1_1 and CM_ALL, each call appends a new camera. In CM_1_N, cameras[0] is
        /// reused and is created on the first call. For example, CM_1_N with three players gives
        /// one camera and three map entries.
        /// </summary>
        public void AssignCameraForCreature(Creature creature)
        {
            if (creature == null)
            {
                return;
            }
            if (creature != null && config.creatureCameras.ContainsKey(creature))
            {
                return;
            }
            BaseCamera cr = null;
            switch (config.cameraMode)
            {
                case CameraMode.CM_1_1:
                case CameraMode.CM_ALL:
                    cr = InstantiateCamera();
                    config.cameras.Add(cr);
                    break;
                case CameraMode.CM_1_N:
                    // 不是空，则获取第一个
                    if (config.cameras.Count == 0)
                    {
                        cr = InstantiateCamera();
                        config.cameras.Add(cr);
                    }
                    else
                    {
                        cr = config.cameras[0];
                    }
                    break;
            }

            // 进行单体绑定
            cr.AddCreature(creature);
            config.creatureCameras.Add(creature, cr);
        }

        /// <summary>
        /// In CM_1_N the one shared camera is the prefab object itself. The other modes create a new
        /// copy of the prefab for each call. The object is activated and its component returned.
        /// </summary>
        public BaseCamera InstantiateCamera()
        {
            GameObject playerCameraPrefab = config.cameraMode == CameraMode.CM_1_N ? config.playerCameraPrefab : UnityEngine.Object.Instantiate(config.playerCameraPrefab);
            playerCameraPrefab.SetActive(true);
            BaseCamera cameraComponent = playerCameraPrefab.GetComponent<BaseCamera>();
            cameraComponent.Initialize(Level.CurLevel);
            return cameraComponent;
        }

        /// <summary>
        /// The creature must be in the map, or GetCamera throws. Every mode detaches the creature
        /// from its camera. Only CM_1_1 and CM_ALL also drop the list and map entries and destroy
        /// the camera. In CM_1_N the map entry stays, so a later AssignCameraForCreature for the
        /// same creature returns at its ContainsKey check.
        /// </summary>
        public void TakeBackCamera(Creature creature)
        {
            BaseCamera spawnCameraComponent = config.GetCamera(creature);
            spawnCameraComponent.RemoveCreature(creature);
            switch (config.cameraMode)
            {
                case CameraMode.CM_1_1:
                case CameraMode.CM_ALL:
                    config.cameras.Remove(spawnCameraComponent);
                    config.creatureCameras.Remove(creature);
                    DestroyCamera(spawnCameraComponent);
                    break;
            }
        }

        public void DestroyCamera(BaseCamera camera)
        {
            // Unity destroys the object at the end of the frame, not immediately.
            UnityEngine.Object.Destroy(camera.gameObject);
        }

        /// <summary>
        /// One camera fills the screen, and two split it left and right. Three or more fill the
        /// quadrants top-left, top-right, bottom-left, then bottom-right. Any camera past the
        /// fourth keeps its old rect. With zero cameras there is nothing to lay out.
        /// </summary>
        public void RefleshCameraViewport()
        {
            if (config.cameras.Count == 0)
            {
                return;
            }

            if(config.cameras.Count == 1)
            {
                config.cameras[0].thisCamera.rect = new Rect(0, 0, 1, 1);
                return;
            }

            if (config.cameras.Count == 2)
            {
                config.cameras[0].thisCamera.rect = new Rect(0, 0, 0.5f, 1);
                config.cameras[1].thisCamera.rect = new Rect(0.5f, 0, 0.5f, 1);
                return;
            }

            // Unity viewport rects start at the bottom-left, so y = 0.5 is the top half.
            config.cameras[0].thisCamera.rect = new Rect(0, 0.5f, 0.5f, 0.5f);
            config.cameras[1].thisCamera.rect = new Rect(0.5f, 0.5f, 0.5f, 0.5f);
            config.cameras[2].thisCamera.rect = new Rect(0, 0.0f, 0.5f, 0.5f);
            if (config.cameras.Count >= 4)
            {
                config.cameras[3].thisCamera.rect = new Rect(0.5f, 0, 0.5f, 0.5f);
            }
        }
    }
}
