/*
 * Node state for the level-finish screen. On entry, when an ECS world is current, it disables the
 * first camera in the ECS camera config, then shows the level-finish menu; on exit it hides that
 * menu.
 */
using UnityEngine;

namespace Biped
{
    public class LevelFinishMenuState : GameUINodeState
    {
        public override MenuUINodeState menuNodeState
        {
            get
            {
                return MenuUINodeState.Game_NodeState_Gaming_Finish;
            }
        }

        public override GameMenuType mainMenuType
        {
            get
            {
                return GameMenuType.Game_Menu_Gaming_LevelFinish;
            }
        }

        public override void EnterState()
        {
            if (ECS.Current != null)
            {
                // The config is cast with as and then used directly, so a current ECS world must
                // hold a CameraConfig. A null or empty camera list skips the disable.
                CameraConfig config = ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_CameraConfig) as CameraConfig;
                if (config.cameras != null && config.cameras.Count > 0)
                {
                    config.cameras[0].thisCamera.enabled = false;
                }
            }

            GameMenuManager.GetInstance().ShowMenu(mainMenuType);
        }

        public override void ExitState()
        {
            GameMenuManager.GetInstance().HideMenu(mainMenuType);
        }
    } 
}
