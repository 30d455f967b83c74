/*
 * Menu state for the level list. Entering shows the Game_Menu_Level_List menu, then at most two
 * hint popups driven by LevelUnlockMgr flags, and switches audio from the level to the UI. Each
 * flag is cleared before its popup, so each popup appears once per time its flag is set; the
 * unlock popup also plays an unlock sound. Exiting only hides the menu.
 */
namespace Biped
{
	public class LoadLevelMenuState : GameUINodeState
	{
		public override MenuUINodeState menuNodeState
		{
			get
			{
				return MenuUINodeState.Game_NodeState_LevelList;
			}
		}

		public override GameMenuType mainMenuType
		{
			get
			{
				return GameMenuType.Game_Menu_Level_List;
			}
		}

		public override void EnterState()
		{
			GameMenuManager.GetInstance().ShowMenu(mainMenuType);

			if (SimpleSingleton<LevelUnlockMgr>.GetInstance().isAllMainlineLevelFinished)
			{
				SimpleSingleton<LevelUnlockMgr>.GetInstance().isAllMainlineLevelFinished = false;
				GameMenuManager.GetInstance().Popup(PopupType.Hint, "",
					SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("After_Ending_Msg"), null,
					null, null, 2L, PopupIconType.None);
			}

			if (SimpleSingleton<LevelUnlockMgr>.GetInstance().isNewLevelUnlock)
			{
				SimpleSingleton<LevelUnlockMgr>.GetInstance().isNewLevelUnlock = false;
				GameMenuManager.GetInstance().Popup(PopupType.Hint, "",
					SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Level_Unlocked_Hint"), null,
					null, null, 2L, PopupIconType.Unlock);
				MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_level_Unlock");
			}

			// Runs after the popups on every entry, whether or not either flag was set.
			GameUIDataUtil.GetInstance().CloseLevelCamera();

			MonoSingleton<SoundManager>.GetInstance().DisableLevelListener();
			MonoSingleton<SoundManager>.GetInstance().EnableUIListener();
			MonoSingleton<SoundManager>.GetInstance().PlayUIMusic();
		}

		public override void ExitState()
		{
			GameMenuManager.GetInstance().HideMenu(mainMenuType);
		}
	}
}
