/*
 * Node state that shows the joystick preference menu on entry and hides it on exit. When no level
 * is loaded at exit, UI music starts and the output volume is set from the first saved user
 * preference.
 */
using UnityEngine;

namespace Biped
{
    public class JoystickPreferenceMenuState : GameUINodeState
    {
        public override MenuUINodeState menuNodeState
        {
            get
            {
                return MenuUINodeState.Game_NodeState_JoystickPerference;
            }
        }

        public override GameMenuType mainMenuType
        {
            get
            {
                return GameMenuType.Game_Menu_JoystickPerference;
            }
        }

        public override void EnterState()
        {
            GameMenuManager.GetInstance().ShowMenu(mainMenuType);
        }

        public override void ExitState()
        {
            GameMenuManager.GetInstance().HideMenu(mainMenuType);

            if (Level.CurLevel == null)
            {
                MonoSingleton<SoundManager>.GetInstance().PlayUIMusic();

                // set UI bgm volume (SoundVolume)
                float volume = (ArchiveManager.data.UserPref.Count > 0) ? ArchiveManager.data.UserPref[0].SoundVolume : 1.0f;
                // SoundVolume is scaled by 100 for the RTPC. With no saved preferences the volume
                // is 1.0, which gives 100, and a stored 0.5 gives 50.
                MonoSingleton<SoundManager>.GetInstance().SetSoundRTPC("Audio_Output", volume * 100);
            }

        }
    }
}
