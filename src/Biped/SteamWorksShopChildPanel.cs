/*
 * Workshop entry menu with two choices: open the level editor (button index 0) or the workshop
 * browser (index 1). Up and down move the selection, submit acts on it, and cancel returns to the
 * Facebook node state. The editor path hides all menus, turns off the camera captured in Awake and
 * loads the editor scene in place of the current one.
 */
using System;
using UnityEngine;

using UnityEngine.SceneManagement;

namespace Biped
{
    public class SteamWorksShopChildPanel : GameUIChildNode
    {
        public override ChildMenuType menuType
        {
            get { return ChildMenuType.ChildMenu_Workshop; }
        }

        [SerializeField] private Camera welcomeCamera;
        /// <summary>
        /// Static so that OpenEditor can reach the camera. Awake fills it from Camera.main, not
        /// from the serialized field.
        /// </summary>
        public static Camera WelcomeCamera { get; private set; }

        void Awake()
        {
            WelcomeCamera = Camera.main;
        }

        public override void InitShowMenu()
        {
            base.InitShowMenu();
            InitUIChildNode();
        }

        /// <summary>
        /// Each of the four handled inputs returns true. A submit whose index is neither 0 nor 1 is
        /// still used up without doing anything.
        /// </summary>
        protected override bool FireInputEvent()
        {
            if (BipedInputControl.isUp)
            {
                gameObject.GetComponent<ButtonGroup>().SelectUp();
                return true;
            }
            else if (BipedInputControl.isDown)
            {
                gameObject.GetComponent<ButtonGroup>().SelectDown();
                return true;
            }
            else if (BipedInputControl.isSubmit)
            {
                int nSelect = gameObject.GetComponent<ButtonGroup>().selectNum;
                // selectNum is a position in the group and is mapped to a button index before
                // being compared.
                int nIndex = gameObject.GetComponent<ButtonGroup>().GetButtonIndex(nSelect);
                if (nIndex == 0)
                {
                    MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", this.gameObject);
                    OpenEditor();
                }
                if (nIndex == 1)
                {
                    OpenBrowser();
                }
                return true;
            }
            else if (BipedInputControl.isCancel)
            {
                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Cancel", this.gameObject);
                GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_Facebook);
                return true;
            }

            return base.FireInputEvent();
        }

        private void OpenBrowser()
        {
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", this.gameObject);
            // The browser is opened by changing the node state, not by showing a child panel.
            GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_WorkshopBrowser);
        }

        private void OpenEditor()
        {
            GameMenuManager.GetInstance().HideAllMenu();
            // Depends on WelcomeCamera having been set in Awake.
            WelcomeCamera.gameObject.SetActive(false);
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", this.gameObject);
            // LoadSceneMode.Single unloads the scenes currently loaded and replaces them with the
            // editor scene.
            SceneManager.LoadScene("LevelEditorScene", LoadSceneMode.Single);
            var scene = SceneManager.GetSceneByName("LevelEditorScene");
        }
    }
}
