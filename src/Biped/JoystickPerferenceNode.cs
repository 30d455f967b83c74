/*
 * Timed splash node. Each show resets the timer and plays the IN animation, and UpdateMenu adds
 * Time.deltaTime, starting the OUT animation one second before SplashTime. Once OUT has started
 * and SplashTime is reached, it moves to the welcome node. The hint text is localized once in
 * Start.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Biped
{
    public class JoystickPerferenceNode : GameUIBaseNode
    {
        /// <summary>
        /// Total splash length in seconds. With 4, the OUT animation starts at 3 s and the welcome
        /// node is set from 4 s.
        /// </summary>
        public static float SplashTime = 4f;

        [SerializeField]
        private Sprite loadingIcon;
        [SerializeField]
        private TMP_Text txt;
        [SerializeField]
        private Image img;
        [SerializeField]
        private GameObject healthWarning;

        private float time;
        private bool triggered;

        public override GameMenuType menuType
        {
            get
            {
                return GameMenuType.Game_Menu_JoystickPerference;
            }
        }

        private void Start()
        {
            txt.text = SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("EnterGame_Controller_Hint");
        }

        public override void InitShowMenu()
        {
            base.InitShowMenu();

            time = 0f;
            triggered = false;
            GetComponent<Animator>().Play("Joystick_Preference_IN");
        }

        protected override void UpdateMenu()
        {
            time += Time.deltaTime;

            if (time >= SplashTime - 1f && !triggered)
            {
                triggered = true;
                GetComponent<Animator>().Play("Joystick_Preference_OUT");
            }

            // Both checks run in the same call, so a single long frame that jumps past SplashTime
            // starts OUT and sets the welcome node together. SetNodeState is then requested again
            // on each call while UpdateMenu keeps running.
            if (triggered && time >= SplashTime)
            {
                GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_Welcome);
            }
        }
    }
}
