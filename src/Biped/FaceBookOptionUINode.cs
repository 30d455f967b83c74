/*
 * Runs an options screen whose rows are indexed 0 for volume, then 1 to 6 for language,
 * resolution, graphics quality, window mode, vibration and region. InitMenu fills the option
 * tables and loads the saved volume. OnEnable copies the saved preferences into one pending index
 * per row and rebuilds each scrolling list. FireInputEvent moves indexRow with up and down, and
 * changes the current row's pending index with left and right; volume is the exception and is
 * applied and saved at once. On submit, SaveRow writes rows 1 to 6 in that order and the archive
 * is then saved, so any choice left unsubmitted is replaced the next time OnEnable reloads the
 * preferences.
 */
using System.Collections;
using System.Collections.Generic;
using Biped.Multiplayer.Photon;
using Buped.UI.Connections;
using UnityEngine;

namespace Biped
{
	public class FaceBookOptionUINode : GameUIBaseNode
	{
		/// <summary>
		/// Rows by position: 0 volume, 1 language, 2 resolution, 3 quality, 4 window mode, 5
		/// vibration, 6 region. indexRow, UpdateLeftRightArrow, the list colors and SaveRow all
		/// rely on this order.
		/// </summary>
		public List<OptionRow> rows = new List<OptionRow>();

		/// <summary>
		/// Parallel to rows. RemoveMenuItem hides the entry at the same index in both lists, so
		/// labels needs an entry at every index it is given.
		/// </summary>
		public List<GameObject> labels = new List<GameObject>();

		/// <summary>
		/// Volume bar parts positioned by UpdateSound. The indicator is moved and soundProgress is
		/// widened in proportion to valSound, and soundTotal supplies the full width.
		/// </summary>
		public RectTransform soundIndicator;

		public RectTransform soundProgress;

		public RectTransform soundTotal;

		public UINodeList langDropDown;

		public UINodeList screenResolutionDropDown;

		public UINodeList qualityDropDown;

		public UINodeList windowDropDown;

		public UINodeList vibrationDropDown;

		public UINodeList chineseRegionDropDown;

		/// <summary>
		/// Shared by every list: items in the list whose row equals indexRow get langSelectColor,
		/// and items in all other lists get langDefaultColor.
		/// </summary>
		public Color langDefaultColor;

		public Color langSelectColor;

		public JoystickHint hint;

		public MouseButton selectPCButton;

		/// <summary>
		/// Maps a display name to a language code. A list position is the element index in
		/// langDropDown, and the code is compared with the active language in GetLangIndex.
		/// </summary>
		private List<KeyValuePair<string, string>> languageDatas = new List<KeyValuePair<string, string>>();

		/// <summary>
		/// Maps a localization key to a value; filled in InitMenu. A position in any of these
		/// tables is also the element index in its dropdown and the value held by its pending index
		/// field.
		/// </summary>
		private List<KeyValuePair<string, int>> qualityDatas = new List<KeyValuePair<string, int>>();

		private List<KeyValuePair<string, int>> windowDatas = new List<KeyValuePair<string, int>>();

		private List<KeyValuePair<string, int>> vibrationDatas = new List<KeyValuePair<string, int>>();

		private List<KeyValuePair<string, int>> chineseRegionDatas = new List<KeyValuePair<string, int>>();

		/// <summary>
		/// Pending choice per row. It is set from saved preferences on enable, changed by left and
		/// right input, compared with the saved values in IsDirty and written out by SaveRow.
		/// </summary>
		private int indexLang = 0;

		private int indexRes = 0;

		private int indexQuality = 0;

		private int indexWindow = 0;

		private int indexVibration = 0;

		private int indexChineseRegion = 0;

		/// <summary>
		/// Position in rows that currently has focus.
		/// </summary>
		private int indexRow = 0;

		/// <summary>
		/// Kept in 0 to 1 by every left or right adjustment. defaultSound replaces a missing, NaN
		/// or negative saved value.
		/// </summary>
		private float valSound = 0.5f;

		private float defaultSound = 1f;

		public override GameMenuType menuType
		{
			get
			{
				return GameMenuType.Game_Menu_FaceBook_Option;
			}
		}

		/// <summary>
		/// Selection is drawn first, then each row reloads its pending index from saved
		/// preferences, replacing anything unsubmitted. The hint comes last because it depends on
		/// indexRow and on the reloaded indices.
		/// </summary>
		public void OnEnable()
		{
			UpdateSound();
			UpdateRow();
			RefreshLanguage();
			RefreshResolution();
			RefreshQuality();
			RefreshWindow();
			RefreshVibration();
			RefreshChineseRegion();
			UpdateHint();
		}

		/// <summary>
		/// Every Refresh method follows the same steps: rebuild the list items, read the saved
		/// index, select and scroll to it, then update the arrows.
		/// </summary>
		private void RefreshChineseRegion()
		{
			RefreshChineseRegionList();
			indexChineseRegion = GetChineseRegionIndex();
			Debug.Log("RefreshChineseRegion: " + indexChineseRegion);
			chineseRegionDropDown.SelectElement(indexChineseRegion, true);
			chineseRegionDropDown.MoveElementInScrollArea(indexChineseRegion, true);
			UpdateLeftRightArrow();
		}

		private void RefreshVibration()
		{
			RefreshVibrationList();
			indexVibration = GetVibrationIndex();
			Debug.Log("indexVibration " + indexVibration);
			vibrationDropDown.SelectElement(indexVibration, true);
			vibrationDropDown.MoveElementInScrollArea(indexVibration, true);
			UpdateLeftRightArrow();
		}

		private void RefreshWindow()
		{
			RefreshWindowList();
			indexWindow = GetWindowIndex();
			windowDropDown.SelectElement(indexWindow, true);
			windowDropDown.MoveElementInScrollArea(indexWindow, true);
			UpdateLeftRightArrow();
		}

		private void RefreshQuality()
		{
			RefreshQualityList();
			indexQuality = GetQualityIndex();
			Debug.Log("###### RefreshQuality : " + indexQuality);
			qualityDropDown.SelectElement(indexQuality, true);
			qualityDropDown.MoveElementInScrollArea(indexQuality, true);
			UpdateLeftRightArrow();
			// Unlike the other Refresh methods, this one also applies the quality level to the
			// game, so each enable reapplies the saved or default quality.
			MonoSingleton<Game>.Instance.SetQuality(indexQuality);
		}

		private void RefreshResolution()
		{
			RefreshResolutionList();
			indexRes = GetResIndex();
			screenResolutionDropDown.SelectElement(indexRes, true);
			screenResolutionDropDown.MoveElementInScrollArea(indexRes, true);
			UpdateLeftRightArrow();
		}

		private void RefreshLanguage()
		{
			RefreshLanguageList();
			indexLang = GetLangIndex();
			langDropDown.SelectElement(indexLang, true);
			langDropDown.MoveElementInScrollArea(indexLang, true);
			UpdateLeftRightArrow();
		}

		/// <summary>
		/// Returns 0 only when curP2PType is 1, and 1 for any other value.
		/// </summary>
		public int GetNetworkIndex()
		{
			if (GameNetWorkSystem.curP2PType != 1)
			{
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// When the GPU pipeline is supported and nothing is saved, the default is 3, the last
		/// entry in qualityDatas. Without that support the result is 0 whatever is saved.
		/// </summary>
		public int GetQualityIndex()
		{
			if (Game.SupportGPUPipeline())
			{
				if (ArchiveManager.data.UserPref.Count <= 0)
				{
					return 3;
				}
				return ArchiveManager.data.UserPref[0].Quality;
			}
			return 0;
		}

		/// <summary>
		/// Falls back to the first resolution entry when nothing is saved.
		/// </summary>
		public int GetResIndex()
		{
			if (ArchiveManager.data.UserPref.Count > 0)
			{
				return ArchiveManager.data.UserPref[0].Resolution;
			}
			return 0;
		}

		/// <summary>
		/// Index 0 is the full screen entry, which comes first in windowDatas, and 1 is the
		/// windowed entry. A saved FullScreen of true gives 0, and so does having no saved
		/// preference.
		/// </summary>
		public int GetWindowIndex()
		{
			if (ArchiveManager.data.UserPref.Count > 0)
			{
				if (ArchiveManager.data.UserPref[0].FullScreen)
				{
					return 0;
				}
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// A saved MuteVibration of true maps to index 1, the Option_Vibration_Off entry. SaveRow
		/// passes indexVibration != 0 back, so reading and writing use the same mapping.
		/// </summary>
		public int GetVibrationIndex()
		{
			if (ArchiveManager.data.UserPref.Count > 0)
			{
				if (ArchiveManager.data.UserPref[0].MuteVibration)
				{
					return 1;
				}
				return 0;
			}
			return 0;
		}

		/// <summary>
		/// Index 1 is the Option_China entry and matches a saved ChineseRegion of true. No saved
		/// preference gives 0.
		/// </summary>
		public int GetChineseRegionIndex()
		{
			if (ArchiveManager.data.UserPref.Count > 0)
			{
				if (!ArchiveManager.data.UserPref[0].ChineseRegion)
				{
					return 0;
				}
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Searches languageDatas in order for the active language code. An unmatched code falls
		/// back to 0, the English entry. Before InitMenu fills the list the loop never runs, so the
		/// result is 0.
		/// </summary>
		public int GetLangIndex()
		{
			for (int i = 0; i < languageDatas.Count; i++)
			{
				if (languageDatas[i].Value == SimpleSingleton<LocalizationManager>.GetInstance().GetLanguage())
				{
					return i;
				}
			}
			return 0;
		}

		/// <summary>
		/// SetElementAmount sizes the list before the loop so that GetElemenet can return one item
		/// per entry; null items are skipped. Labels are localized with whatever language is active
		/// at the time of the call.
		/// </summary>
		private void RefreshVibrationList()
		{
			vibrationDropDown.SetElementAmount(vibrationDatas.Count);
			for (int i = 0; i < vibrationDatas.Count; i++)
			{
				UINodeListItem element = vibrationDropDown.GetElemenet(i);
				if ((bool)element)
				{
					QualityItem component = element.GetComponent<QualityItem>();
					component.SetLabel(SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString(vibrationDatas[i].Key));
					component.SetLocalizationKey(vibrationDatas[i].Key);
					// Row 5 owns this list, so its items take the select color only while that row
					// has focus.
					component.SetColor((indexRow != 5) ? langDefaultColor : langSelectColor);
				}
			}
		}

		private void RefreshChineseRegionList()
		{
			chineseRegionDropDown.SetElementAmount(chineseRegionDatas.Count);
			for (int i = 0; i < chineseRegionDatas.Count; i++)
			{
				UINodeListItem element = chineseRegionDropDown.GetElemenet(i);
				if ((bool)element)
				{
					QualityItem component = element.GetComponent<QualityItem>();
					component.SetLabel(SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString(chineseRegionDatas[i].Key));
					component.SetLocalizationKey(chineseRegionDatas[i].Key);
					component.SetColor((indexRow != 6) ? langDefaultColor : langSelectColor);
				}
			}
		}

		/// <summary>
		/// Labels come straight from the supported resolution table and are not localized.
		/// </summary>
		private void RefreshResolutionList()
		{
			screenResolutionDropDown.SetElementAmount(SimpleSingleton<ScreenResolutionUtils>.GetInstance().supportRsolutionDatas.Count);
			for (int i = 0; i < SimpleSingleton<ScreenResolutionUtils>.GetInstance().supportRsolutionDatas.Count; i++)
			{
				UINodeListItem element = screenResolutionDropDown.GetElemenet(i);
				if ((bool)element)
				{
					ResolutionItem component = element.GetComponent<ResolutionItem>();
					component.SetLabel(SimpleSingleton<ScreenResolutionUtils>.GetInstance().supportRsolutionDatas[i].Key);
					component.SetColor((indexRow != 2) ? langDefaultColor : langSelectColor);
				}
			}
		}

		private void RefreshWindowList()
		{
			windowDropDown.SetElementAmount(windowDatas.Count);
			for (int i = 0; i < windowDatas.Count; i++)
			{
				UINodeListItem element = windowDropDown.GetElemenet(i);
				if ((bool)element)
				{
					QualityItem component = element.GetComponent<QualityItem>();
					component.SetLabel(SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString(windowDatas[i].Key));
					component.SetLocalizationKey(windowDatas[i].Key);
					component.SetColor((indexRow != 4) ? langDefaultColor : langSelectColor);
				}
			}
		}

		private void RefreshQualityList()
		{
			qualityDropDown.SetElementAmount(qualityDatas.Count);
			for (int i = 0; i < qualityDatas.Count; i++)
			{
				UINodeListItem element = qualityDropDown.GetElemenet(i);
				if ((bool)element)
				{
					QualityItem component = element.GetComponent<QualityItem>();
					component.SetLabel(SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString(qualityDatas[i].Key));
					component.SetLocalizationKey(qualityDatas[i].Key);
					component.SetColor((indexRow != 3) ? langDefaultColor : langSelectColor);
				}
			}
		}

		/// <summary>
		/// SetFont receives each entry's own language code, not the active language, so every name
		/// is set up for its own language.
		/// </summary>
		private void RefreshLanguageList()
		{
			langDropDown.SetElementAmount(languageDatas.Count);
			for (int i = 0; i < languageDatas.Count; i++)
			{
				UINodeListItem element = langDropDown.GetElemenet(i);
				if ((bool)element)
				{
					LanguageItem component = element.GetComponent<LanguageItem>();
					component.SetLabel(languageDatas[i].Key);
					component.SetFont(languageDatas[i].Value);
					component.SetColor((indexRow != 1) ? langDefaultColor : langSelectColor);
				}
			}
		}

		/// <summary>
		/// Row 0 (volume) is skipped because the loop starts at 1. If the last active controller
		/// was a joystick, an arrow is hidden when the pending index is at that end of its list.
		/// For example, indexLang 0 hides the left arrow, and indexLang 10 (the last of 11
		/// languages) hides the right arrow. Rows past 6 keep both flags false and show both
		/// arrows. With any other controller, both arrows show on every row.
		/// </summary>
		private void UpdateLeftRightArrow()
		{
			for (int i = 1; i < rows.Count; i++)
			{
				if (MonoSingleton<BipedInputControl>.GetInstance().lastActiveControllerType == Rewired.ControllerType.Joystick)
				{
					bool atFirstEntry = false;
					bool atLastEntry = false;
					if (i == 1)
					{
						atFirstEntry = indexLang == 0;
						atLastEntry = indexLang == languageDatas.Count - 1;
					}
					if (i == 2)
					{
						atFirstEntry = indexRes == 0;
						atLastEntry = indexRes == SimpleSingleton<ScreenResolutionUtils>.GetInstance().supportRsolutionDatas.Count - 1;
					}
					if (i == 3)
					{
						atFirstEntry = indexQuality == 0;
						atLastEntry = indexQuality == qualityDatas.Count - 1;
					}
					if (i == 4)
					{
						atFirstEntry = indexWindow == 0;
						atLastEntry = indexWindow == windowDatas.Count - 1;
					}
					if (i == 5)
					{
						atFirstEntry = indexVibration == 0;
						atLastEntry = indexVibration == vibrationDatas.Count - 1;
					}
					if (i == 6)
					{
						atFirstEntry = indexChineseRegion == 0;
						atLastEntry = indexChineseRegion == chineseRegionDatas.Count - 1;
					}
					// A row may have no arrow on either side; a missing arrow is skipped.
					if ((bool)rows[i].leftArrow)
					{
						rows[i].leftArrow.gameObject.SetActive(!atFirstEntry);
					}
					if ((bool)rows[i].rightArrow)
					{
						rows[i].rightArrow.gameObject.SetActive(!atLastEntry);
					}
				}
				else
				{
					if ((bool)rows[i].leftArrow)
					{
						rows[i].leftArrow.gameObject.SetActive(true);
					}
					if ((bool)rows[i].rightArrow)
					{
						rows[i].rightArrow.gameObject.SetActive(true);
					}
				}
			}
		}

		/// <summary>
		/// Fills the option tables, whose order sets every dropdown index. It then loads the saved
		/// volume, hooks mouse hover on each row and hides row 4.
		/// </summary>
		public override void InitMenu()
		{
			base.InitMenu();
			languageDatas.Add(new KeyValuePair<string, string>("English", "en"));
			languageDatas.Add(new KeyValuePair<string, string>("简体中文", "zh"));
			languageDatas.Add(new KeyValuePair<string, string>("繁體中文", "zh_tw"));
			languageDatas.Add(new KeyValuePair<string, string>("日本語", "jp"));
			languageDatas.Add(new KeyValuePair<string, string>("한국어", "kr"));
			languageDatas.Add(new KeyValuePair<string, string>("Français", "fr"));
			languageDatas.Add(new KeyValuePair<string, string>("Deutsch", "de"));
			languageDatas.Add(new KeyValuePair<string, string>("Русский", "ru"));
			languageDatas.Add(new KeyValuePair<string, string>("Español", "es"));
			languageDatas.Add(new KeyValuePair<string, string>("Português brasileiro", "pt"));
			languageDatas.Add(new KeyValuePair<string, string>("Italiano", "it"));
			qualityDatas.Add(new KeyValuePair<string, int>("Option_Image_VeryLow", 0));
			qualityDatas.Add(new KeyValuePair<string, int>("Option_Image_Low", 1));
			qualityDatas.Add(new KeyValuePair<string, int>("Option_Image_Midium", 2));
			qualityDatas.Add(new KeyValuePair<string, int>("Option_Image_High", 3));
			windowDatas.Add(new KeyValuePair<string, int>("Option_Full_Screen", 1));
			windowDatas.Add(new KeyValuePair<string, int>("Option_Window_Screen", 0));
			vibrationDatas.Add(new KeyValuePair<string, int>("Option_Vibration_On", 0));
			vibrationDatas.Add(new KeyValuePair<string, int>("Option_Vibration_Off", 1));
			chineseRegionDatas.Add(new KeyValuePair<string, int>("Option_Others", 0));
			chineseRegionDatas.Add(new KeyValuePair<string, int>("Option_China", 1));
			// For example, a saved NaN or -0.2 becomes 1. With no saved preference, the default of
			// 1 is used directly.
			valSound = ((ArchiveManager.data.UserPref.Count != 0) ? ArchiveManager.data.UserPref[0].SoundVolume : defaultSound);
			if (float.IsNaN(valSound) || valSound < 0f)
			{
				valSound = defaultSound;
			}
			for (int i = 0; i < rows.Count; i++)
			{
				// The listener is added only when it is absent, so running this again does not
				// subscribe the handlers twice.
				if (!rows[i].gameObject.GetComponent<UIEventListener>())
				{
					UIEventListener uIEventListener = rows[i].gameObject.AddComponent<UIEventListener>();
					uIEventListener.OnMouseEnter += OnMouseEnter;
					uIEventListener.OnMouseExit += OnMouseExit;
				}
			}
			// Hides the window mode row and its label. Up and down navigation then skips it
			// because it checks activeSelf.
			RemoveMenuItem(4);
		}

		/// <summary>
		/// Does nothing when index is past the end of rows.
		/// </summary>
		private void RemoveMenuItem(int index)
		{
			if (rows.Count > index)
			{
				rows[index].gameObject.SetActive(false);
				labels[index].gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Any hover exit with a live sender clears the shared interact button, whichever row it
		/// was.
		/// </summary>
		private void OnMouseExit(object sender)
		{
			if ((bool)(GameObject)sender)
			{
				BipedInputControl.interactButton = null;
			}
		}

		/// <summary>
		/// Hovering gives focus to the row under the pointer. The sound plays only for rows active
		/// in the hierarchy, and UpdateRow redraws even when the sender matches no row.
		/// </summary>
		private void OnMouseEnter(object sender)
		{
			GameObject hoveredRow = (GameObject)sender;
			if ((bool)hoveredRow)
			{
				if (hoveredRow.activeInHierarchy)
				{
					MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Select_Vertical", hoveredRow.gameObject);
				}
				for (int i = 0; i < rows.Count; i++)
				{
					if (rows[i].gameObject == hoveredRow)
					{
						indexRow = i;
						break;
					}
				}
			}
			UpdateRow();
		}

		/// <summary>
		/// Initializes every dropdown as the menu is first shown.
		/// </summary>
		public override void InitShowMenu()
		{
			base.InitShowMenu();
			langDropDown.Init();
			screenResolutionDropDown.Init();
			qualityDropDown.Init();
			windowDropDown.Init();
			chineseRegionDropDown.Init();
			vibrationDropDown.Init();
		}

		/// <summary>
		/// Example: valSound 0.5 with a soundTotal width of 510 puts the indicator at
		/// soundProgress.x + 0.5 × 400 − 10, which is soundProgress.x + 190, and sets the progress
		/// width to 255.
		/// </summary>
		private void UpdateSound()
		{
			soundIndicator.anchoredPosition = new Vector2(soundProgress.anchoredPosition.x + valSound * (soundTotal.sizeDelta.x - 110f) - 10f, soundIndicator.anchoredPosition.y);
			soundProgress.sizeDelta = new Vector2(valSound * soundTotal.sizeDelta.x, soundProgress.sizeDelta.y);
		}

		/// <summary>
		/// True when any pending index differs from what the saved preferences give. Volume is not
		/// compared because it is saved as soon as it changes.
		/// </summary>
		private bool IsDirty()
		{
			if (indexLang == GetLangIndex() && indexRes == GetResIndex() && indexQuality == GetQualityIndex() && indexWindow == GetWindowIndex() && indexChineseRegion == GetChineseRegionIndex())
			{
				return indexVibration != GetVibrationIndex();
			}
			return true;
		}

		private void UpdateHint()
		{
			// The select prompt and mouse button appear only on an option row with unsaved
			// changes. The volume row offers only exit.
			if (indexRow != 0 && IsDirty())
			{
				selectPCButton.display = true;
				hint.SetHint(new string[2] { "Button_Exit", "Button_Select" }, new JoystickIcon[2]
				{
					JoystickIcon.ButtonB,
					JoystickIcon.ButtonA
				});
			}
			else
			{
				selectPCButton.display = false;
				hint.SetHint(new string[1] { "Button_Exit" }, new JoystickIcon[1] { JoystickIcon.ButtonB });
			}
		}

		/// <summary>
		/// Besides marking the selection, rebuilds all six lists so the highlight color follows
		/// indexRow.
		/// </summary>
		private void UpdateRow()
		{
			for (int i = 0; i < rows.Count; i++)
			{
				if (i == indexRow)
				{
					rows[i].Select();
				}
				else
				{
					rows[i].UnSelect();
				}
			}
			RefreshLanguageList();
			RefreshResolutionList();
			RefreshQualityList();
			RefreshWindowList();
			RefreshVibrationList();
			RefreshChineseRegionList();
		}

		/// <summary>
		/// Releases the cursor, waits three end-of-frame steps, then confines it again. It is
		/// started after each resolution or window mode change.
		/// </summary>
		private IEnumerator RefineCursorState()
		{
			Cursor.lockState = CursorLockMode.None;
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			Cursor.lockState = CursorLockMode.Confined;
		}

		/// <summary>
		/// Saves one row's pending choice and refreshes the hint. The caller saves the archive
		/// afterwards.
		/// </summary>
		private void SaveRow(int row)
		{
			if (row == 1)
			{
				SimpleSingleton<LocalizationManager>.GetInstance().SetLanguage(languageDatas[indexLang].Value, true);
				ArchiveManager.data.ChangeLanguage(languageDatas[indexLang].Value);
				// The language list is re-read against the new active language, and the
				// resolution, quality and window lists are rebuilt.
				RefreshLanguage();
				RefreshResolutionList();
				RefreshQualityList();
				RefreshWindowList();
			}
			else if (row == 2)
			{
				ArchiveManager.data.ChangeResolution(indexRes);
				// Uses the saved FullScreen flag. When submit saves all rows, row 4 runs after
				// this and applies the resolution again with the pending window mode.
				SimpleSingleton<ScreenResolutionUtils>.GetInstance().ApplyResolution(indexRes, ArchiveManager.data.UserPref[0].FullScreen);
				RefreshResolution();
				StartCoroutine(RefineCursorState());
			}
			else if (row == 3)
			{
				ArchiveManager.data.ChangeGraphicsQuality(indexQuality);
				RefreshQuality();
			}
			else if (row == 4)
			{
				ArchiveManager.data.ChangeFullScreen(indexWindow == 0);
				SimpleSingleton<ScreenResolutionUtils>.GetInstance().ApplyResolution(indexRes, indexWindow == 0);
				RefreshWindow();
				StartCoroutine(RefineCursorState());
			}
			else if (row == 5)
			{
				ArchiveManager.data.ChangeVibration(indexVibration != 0);
			}
			else if (row == 6)
			{
				// The old saved value is read before ChangeChineseRegion overwrites it, so the
				// reconnect happens only when the value actually changes.
				int chineseRegionIndex = GetChineseRegionIndex();
				ArchiveManager.data.ChangeChineseRegion(indexChineseRegion == 1);
				if (indexChineseRegion != chineseRegionIndex)
				{
					// Index 1 connects to the cn region; index 0 uses the region saved in
					// preferences.
					string region = ((indexChineseRegion != 1) ? ArchiveManager.data.UserPref[0].PhotonRegion : "cn");
					MonoSingleton<PhotonClient>.Instance.ConnectToPhotonRegion(region);
				}
			}
			UpdateHint();
			MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", base.gameObject);
		}

		/// <summary>
		/// Returns true when the input was handled here; unhandled input is passed to the base
		/// class.
		/// </summary>
		protected override bool FireInputEvent()
		{
			if (BipedInputControl.isCancel)
			{
				GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_Facebook);
				MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Game_Option", base.gameObject);
				return true;
			}
			if (BipedInputControl.isUp)
			{
				if (indexRow > 0)
				{
					MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Select_Vertical", base.gameObject);
				}
				// Searches upward for the nearest row whose object is active, so hidden rows are
				// skipped. If no such row exists, indexRow stays the same.
				for (int i = indexRow - 1; i >= 0; i--)
				{
					if (rows[i].gameObject.activeSelf)
					{
						indexRow = i;
						break;
					}
				}
				UpdateRow();
				return true;
			}
			if (BipedInputControl.isDown)
			{
				if (indexRow < rows.Count - 1)
				{
					MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Select_Vertical", base.gameObject);
				}
				for (int i = indexRow + 1; i < rows.Count; i++)
				{
					if (rows[i].gameObject.activeSelf)
					{
						indexRow = i;
						break;
					}
				}
				UpdateRow();
				return true;
			}
			if (BipedInputControl.isLeft)
			{
				// Volume moves in steps of 0.05 and is applied, stored and saved immediately.
				// Example: 0.5 becomes 0.45 and Audio_Output is set to 45; at 0, the clamp keeps
				// it at 0.
				if (indexRow == 0)
				{
					valSound -= 0.05f;
					valSound = Mathf.Clamp(valSound, 0f, 1f);
					MonoSingleton<SoundManager>.GetInstance().SetSoundRTPC("Audio_Output", valSound * 100f);
					ArchiveManager.data.ChangeSoundVolume(valSound);
					UpdateSound();
					SimpleSingleton<ArchiveManager>.GetInstance().Save();
					MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Volume_Change", base.gameObject);
					return true;
				}
				if (indexRow == 1)
				{
					// On an option row, left only moves the pending index within its list. Nothing
					// is applied until submit.
					indexLang--;
					indexLang = Mathf.Clamp(indexLang, 0, languageDatas.Count - 1);
					langDropDown.MoveElementInScrollArea(indexLang, false);
					langDropDown.SelectElement(indexLang, true);
					RefreshLanguageList();
					UpdateHint();
					UpdateLeftRightArrow();
					MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Select_Horizontal", base.gameObject);
					return true;
				}
				if (indexRow == 2)
				{
					indexRes--;
					indexRes = Mathf.Clamp(indexRes, 0, SimpleSingleton<ScreenResolutionUtils>.GetInstance().supportRsolutionDatas.Count - 1);
					screenResolutionDropDown.MoveElementInScrollArea(indexRes, false);
					screenResolutionDropDown.SelectElement(indexRes, true);
					RefreshResolutionList();
					UpdateHint();
					UpdateLeftRightArrow();
					MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Select_Horizontal", base.gameObject);
					return true;
				}
				if (indexRow == 3)
				{
					indexQuality--;
					indexQuality = Mathf.Clamp(indexQuality, 0, qualityDatas.Count - 1);
					qualityDropDown.MoveElementInScrollArea(indexQuality, false);
					qualityDropDown.SelectElement(indexQuality, true);
					RefreshQualityList();
					UpdateHint();
					UpdateLeftRightArrow();
					MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Select_Horizontal", base.gameObject);
					return true;
				}
				if (indexRow == 4)
				{
					indexWindow--;
					indexWindow = Mathf.Clamp(indexWindow, 0, windowDatas.Count - 1);
					windowDropDown.MoveElementInScrollArea(indexWindow, false);
					windowDropDown.SelectElement(indexWindow, true);
					RefreshWindowList();
					UpdateHint();
					UpdateLeftRightArrow();
					MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Select_Horizontal", base.gameObject);
				}
				else if (indexRow == 5)
				{
					indexVibration--;
					indexVibration = Mathf.Clamp(indexVibration, 0, vibrationDatas.Count - 1);
					vibrationDropDown.MoveElementInScrollArea(indexVibration, false);
					vibrationDropDown.SelectElement(indexVibration, true);
					RefreshVibrationList();
					UpdateHint();
					UpdateLeftRightArrow();
					MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Select_Horizontal", base.gameObject);
				}
				else if (indexRow == 6)
				{
					indexChineseRegion--;
					indexChineseRegion = Mathf.Clamp(indexChineseRegion, 0, chineseRegionDatas.Count - 1);
					chineseRegionDropDown.MoveElementInScrollArea(indexChineseRegion, false);
					chineseRegionDropDown.SelectElement(indexChineseRegion, true);
					RefreshChineseRegionList();
					UpdateHint();
					UpdateLeftRightArrow();
					MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Select_Horizontal", base.gameObject);
				}
			}
			if (BipedInputControl.isRight)
			{
				if (indexRow == 0)
				{
					valSound += 0.05f;
					valSound = Mathf.Clamp(valSound, 0f, 1f);
					MonoSingleton<SoundManager>.GetInstance().SetSoundRTPC("Audio_Output", valSound * 100f);
					ArchiveManager.data.ChangeSoundVolume(valSound);
					UpdateSound();
					SimpleSingleton<ArchiveManager>.GetInstance().Save();
					MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Select_Horizontal", base.gameObject);
					return true;
				}
				if (indexRow == 1)
				{
					indexLang++;
					indexLang = Mathf.Clamp(indexLang, 0, languageDatas.Count - 1);
					langDropDown.MoveElementInScrollArea(indexLang, false);
					langDropDown.SelectElement(indexLang, true);
					RefreshLanguageList();
					UpdateHint();
					UpdateLeftRightArrow();
					MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Select_Horizontal", base.gameObject);
					return true;
				}
				if (indexRow == 2)
				{
					indexRes++;
					indexRes = Mathf.Clamp(indexRes, 0, SimpleSingleton<ScreenResolutionUtils>.GetInstance().supportRsolutionDatas.Count - 1);
					screenResolutionDropDown.MoveElementInScrollArea(indexRes, false);
					screenResolutionDropDown.SelectElement(indexRes, true);
					RefreshResolutionList();
					UpdateHint();
					UpdateLeftRightArrow();
					MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Select_Horizontal", base.gameObject);
					return true;
				}
				if (indexRow == 3)
				{
					indexQuality++;
					indexQuality = Mathf.Clamp(indexQuality, 0, qualityDatas.Count - 1);
					qualityDropDown.MoveElementInScrollArea(indexQuality, false);
					qualityDropDown.SelectElement(indexQuality, true);
					RefreshQualityList();
					UpdateHint();
					UpdateLeftRightArrow();
					MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Select_Horizontal", base.gameObject);
				}
				else if (indexRow == 4)
				{
					indexWindow++;
					indexWindow = Mathf.Clamp(indexWindow, 0, windowDatas.Count - 1);
					windowDropDown.MoveElementInScrollArea(indexWindow, false);
					windowDropDown.SelectElement(indexWindow, true);
					RefreshWindowList();
					UpdateHint();
					UpdateLeftRightArrow();
					MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Select_Horizontal", base.gameObject);
				}
				else if (indexRow == 5)
				{
					indexVibration++;
					indexVibration = Mathf.Clamp(indexVibration, 0, vibrationDatas.Count - 1);
					vibrationDropDown.MoveElementInScrollArea(indexVibration, false);
					vibrationDropDown.SelectElement(indexVibration, true);
					RefreshVibrationList();
					UpdateHint();
					UpdateLeftRightArrow();
					MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Select_Horizontal", base.gameObject);
				}
				else if (indexRow == 6)
				{
					indexChineseRegion++;
					indexChineseRegion = Mathf.Clamp(indexChineseRegion, 0, chineseRegionDatas.Count - 1);
					chineseRegionDropDown.MoveElementInScrollArea(indexChineseRegion, false);
					chineseRegionDropDown.SelectElement(indexChineseRegion, true);
					RefreshChineseRegionList();
					UpdateHint();
					UpdateLeftRightArrow();
					MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Select_Horizontal", base.gameObject);
				}
			}
			// Saves rows 1 to 6 in order, then writes the archive once. Rows whose pending value
			// equals the saved value are still written and applied again.
			if (BipedInputControl.isSubmit)
			{
				SaveRow(1);
				SaveRow(2);
				SaveRow(3);
				SaveRow(4);
				SaveRow(5);
				SaveRow(6);
				SimpleSingleton<ArchiveManager>.GetInstance().Save();
				return true;
			}
			// Calls OnClick on the child node of type ChildMenu_EpicGamesButton when it exists.
			// The input counts as handled either way.
			if (BipedInputControl.isSquare)
			{
				EpicGamesButton epicGamesButton = GetChildNodeByChildType(ChildMenuType.ChildMenu_EpicGamesButton) as EpicGamesButton;
				if (epicGamesButton != null)
				{
					epicGamesButton.OnClick();
				}
				return true;
			}
			return base.FireInputEvent();
		}
	}
}
