using System;
using UnityEngine;
using UnityEngine.UI;

namespace Biped
{
    /// <summary>
    /// Pad and keyboard navigation over the buttons of the workshop browser, top to bottom: up and
    /// down move the selection, submit presses the selected button. Other input is left to the
    /// browser node, so cancel still leaves it.
    /// </summary>
    public class SteamWorkshopNavigation : MonoBehaviour
    {
        public Button[] buttons;

        private int index = 0;

        public bool HandleInput()
        {
            if (buttons == null || buttons.Length == 0)
            {
                return false;
            }

            if (BipedInputControl.isDown)
            {
                index = Math.Min(buttons.Length - 1, index + 1);
                buttons[index].Select();
                return true;
            }

            if (BipedInputControl.isUp)
            {
                index = Math.Max(0, index - 1);
                buttons[index].Select();
                return true;
            }

            if (BipedInputControl.isSubmit)
            {
                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", gameObject);
                buttons[index].onClick.Invoke();
                return true;
            }

            return false;
        }
    }
}
