/*
 * Drives the main menu panel: it sets up its button list when shown and turns player input into
 * menu actions. InitShowMenu hides the level-select child for a new player and shows it otherwise.
 * On the first showing only, it selects entry 0 for a new player and entry 1 for everyone else.
 * FireInputEvent moves the ButtonGroup selection on up and down. On submit it acts on the selected
 * button's index: starting a new game, opening the mode-selection child, options, workshop,
 * credits or a quit dialog. Cancel returns to the welcome state, and the dialog callbacks finish
 * the new-game and quit flows.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using DG.Tweening;
using Steamworks;

namespace Biped
{
    /// <summary>
    /// Each ButtonGroup call fetches the component from the same GameObject again, so the panel
    /// needs a ButtonGroup beside it.
    /// </summary>
    public class FaceBookMainPanelNode : GameUIChildNode
    {
        public JoystickHint hint;
        public MouseButton backButton;
        public GameObject biped2Banner;

        public override ChildMenuType menuType
        {
            get { return ChildMenuType.ChildMenu_FaceBook_Main_Panel; }
        }

        public override void InitShowMenu()
        {
            base.InitShowMenu();
            // The level-select child's visibility is set after InitUIChildNode, so the per-player
            // choice below is what remains in effect.
            InitUIChildNode();
            
            if(GameUIDataUtil.GetInstance().IsNewPlayerComing())
                HideChildNodeByChildType(ChildMenuType.ChildMenu_FaceBook_Select_Level);
            else
                ShowChildNodeByChildType(ChildMenuType.ChildMenu_FaceBook_Select_Level);

            hint.SetHint(new string[]{"Button_Select"}, new [] { JoystickIcon.ButtonA});
            backButton.display = false;
            // MarkDirty comes before SetSelectIndex so the group is refreshed before a starting
            // selection is applied.
            gameObject.GetComponent<ButtonGroup>().MarkDirty();
            
            // The selection is seeded only once; when the panel is shown again, the ButtonGroup
            // keeps its earlier selection.
            if (firstTime)
            {
                if (GameUIDataUtil.GetInstance().IsNewPlayerComing())
                    gameObject.GetComponent<ButtonGroup>().SetSelectIndex(0);
                else
                    gameObject.GetComponent<ButtonGroup>().SetSelectIndex(1);
                firstTime = false;
            }
        }

        /// <summary>
        /// Set to false at the end of the first InitShowMenu and never set back to true in this
        /// class.
        /// </summary>
        private bool firstTime = true;

        /// <summary>
        /// Returns true whenever one of up, down, submit or cancel is handled, which consumes the
        /// input; any other input goes to the base class.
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
                int selectNum = gameObject.GetComponent<ButtonGroup>().selectNum;
                // The branches below test the index that GetButtonIndex returns for the selection,
                // not selectNum itself.
                int index = gameObject.GetComponent<ButtonGroup>().GetButtonIndex(selectNum);
                // 开始单人游戏
                if (index == 0)
                {
                    MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm",gameObject);
                    
                    // A player with existing progress must confirm before it is overwritten; a new
                    // player starts straight away.
                    if(!GameUIDataUtil.GetInstance().IsNewPlayerComing()) {
                        // The callback, label and icon arrays match by position: No/B runs
                        // OnCancelNewGame and Yes/A runs OnConfirmNewGame.
                        GameMenuManager.GetInstance().Popup(PopupType.Dialog, "", SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("NewGame_Confirm_Again"), new System.Action[] { OnCancelNewGame, OnConfirmNewGame }, new string[] { "Button_No", "Button_Yes" }, new[] { JoystickIcon.ButtonB, JoystickIcon.ButtonA});
                    }
                    else{
                        OnConfirmNewGame();
                    }

                }
                // 开始合作游戏
                if (index == 1)
                {
                    MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", gameObject);
                    GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_FaceBook_Main_Panel);
                    GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_ModeSelectionPanel);
                }
                // 设置
                if (index == 2)
                {
                    MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", gameObject);
                    GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_FaceBook_Option);
                }
                // 创意工坊
                if (index == 3)
                {
                    MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", gameObject);
                    GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_Workshop);
                }
                // 制作人员名单
                if (index == 4)
                {
                    MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", gameObject);
                    GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_Credit);
                }
                // 离开游戏
                if (index == 5)
                {
                    MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", gameObject);
                    GameMenuManager.GetInstance().Popup(PopupType.Dialog, "", SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Menu_Quit_Confirm"), 
                        new System.Action[] { OnCancelQuitGame, OnConfirmQuitGame },
                        new string[] { "Button_No", "Button_Yes" },
                        new[] { JoystickIcon.ButtonB, JoystickIcon.ButtonA });
                }
                // Submit is always consumed, even when the index matches none of 0 to 5.
                return true;

            }
            else if (BipedInputControl.isCancel)
            {
                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Cancel",gameObject);
                GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_Welcome);
                return true;
            }
            return base.FireInputEvent();
        }

        public void OnCancelQuitGame()
        {
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Cancel",gameObject);
        }

        public void OnConfirmQuitGame()
        {
            Application.Quit();
        }
        
        public void OnCancelNewGame()
        {
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Cancel",gameObject);
        }

        /// <summary>
        /// Switches to the cut-scene state, then rebuilds and saves the archive. bAcceptAgreement
        /// is read before NewGame and written back after it, so the value from before survives
        /// whatever NewGame does. isNewGame is cleared, and both values are set before Save, so the
        /// saved archive contains them.
        /// </summary>
        public void OnConfirmNewGame()
        {
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm",gameObject);
            GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_CutScene);
            bool tempBAcceptAgreement = ArchiveManager.data.bAcceptAgreement;
            SimpleSingleton<ArchiveManager>.Instance.NewGame();
            ArchiveManager.data.bAcceptAgreement = tempBAcceptAgreement;
            ArchiveManager.data.isNewGame = false;
            SimpleSingleton<ArchiveManager>.Instance.Save();
        }
        
        public void WishlistLink()
        {
            Application.OpenURL ("https://store.steampowered.com/app/2560240/Biped_2/");
        }
    }
}
