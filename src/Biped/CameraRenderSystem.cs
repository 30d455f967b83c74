/*
 * Render-stage system that, in LateRender and only while the current level's logic is running,
 * calls Render(deltaTime, mix) on every camera in CameraConfig.cameras in list order. The config
 * reference is cached at LevelInit, so that must run before any LateRender.
 */
using UnityEngine;

namespace Biped
{
    public class CameraRenderSystem : EntityBehaviourSystem
    {
        private string[] cameraName = new string[] { "camera1_render", "camera2_render", "camera3_render", "camera4_render", "camera5_render" };
        private CameraConfig config;

        public override void Init(ECS _ecs)
        {
            base.Init(_ecs);
        }

        public override EntitySystemType GetEntitySystemType()
        {
            return EntitySystemType.EST_CameraRenderSystem;
        }

        public override void LevelInit(Level level)
        {
            // Re-fetched for each level, so the cameras rendered are always the current level's
            // list.
            config = ecs.GetGlobalComponent(GlobalComponentType.GCT_CameraConfig) as CameraConfig;
            base.LevelInit(level);
        }

        public void CameraUpdateRender(float deltaTime, float mix)
        {
            for (int i = 0; i < config.cameras.Count; i++)
            {
                config.cameras[i].Render(deltaTime, mix);
            }
        }

        public override void LateRender(float deltaTime, float mix)
        {
            if (Level.CurLevel.LogicIsRunning)
            {
                CameraUpdateRender(deltaTime, mix);
            }
        }
    }
}
