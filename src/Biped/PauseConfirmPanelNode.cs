/*
 * Confirmation panel in the pause menu whose title text can be switched by localization key.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Biped
{
    public class PauseConfirmPanelNode : GameUIChildNode
    {
        public TextMeshProUGUI txtTitle;

        Localization localization;

        public override ChildMenuType menuType { get { return ChildMenuType.ChildMenu_Pause_ComfirmPanel; } }

        [HideInInspector]
        public ButtonGroup group;

        /// <summary>
        /// On every enable the ButtonGroup's selection returns to the first button, and the title's
        /// Localization is looked up for later use by SetTitleTextKey.
        /// </summary>
        public void OnEnable()
        {
            group = GetComponent<ButtonGroup>();
            group.selectNum = 0;
            group.Refresh();

            if (txtTitle)
            {
                localization = txtTitle.GetComponent<Localization>();
            }
        }

        public void SetTitleTextKey(string textStr)
        {
            // Without a title or its Localization, the key is ignored.
            if(localization)
            {
                localization.localizedKey = textStr;
                localization.Refresh();
            }
        }
    }

}
