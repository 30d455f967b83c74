/*
 * Shows the levels of one level group as a column of buttons and tracks which button has focus.
 * SetLevelItemData filters the level table into levelDataList by group, visibility and player
 * count. RefreshItemView then shows, locks and labels one button per entry and stores the active
 * count in nBtnLen. nButtonsIndex is the shared selection: mouse enter, up/down navigation,
 * ResetButtonGroup and SetButtonIndex change it, RefreshButtons updates the preview and stats for
 * it, and FocusButton selects it and sets the arrow states. The HandleButtonNN methods check the
 * lock and controller state before DoHandleButton starts loading the chosen level.
 */
using System.Collections.Generic;
using DG.Tweening;
using Rewired;
using SRF;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Object = UnityEngine.Object;

namespace Biped
{
	public class LevelItemChildNode : MonoBehaviour
	{
		public LevelGameTimeValuePanel gameTimePanel;
		public LevelMatchValuePanel matchValuePanel;
		public LevelDeadTimesValuePanel deadTimesPanel;
		public LevelStarValuePanel starValuePanel;
		public GameObject titleBar;
		
		/// <summary>
		/// Group currently shown; stays null until SetLevelItemData accepts a visible group, and
		/// RefreshItemView does nothing while it is null.
		/// </summary>
		private LevelGroupDataTableItem lvMidItemData;
		private LevelListPlayMode curPlyMode;
		
		/// <summary>
		/// Index of the focused button, shared by arrButtons and levelDataList; navigation wraps it
		/// modulo nBtnLen, the active button count set by RefreshItemView.
		/// </summary>
		private int nButtonsIndex;
		private int nBtnLen;
		/// <summary>
		/// -1 means there is no neighbouring group on that side; FocusButton draws an arrow black
		/// only when its index is 0 or more.
		/// </summary>
		private int lvMidItemIndex = -1, lvRightItemIndex = -1, lvLeftItemIndex = -1;
		private List<LevelDataTableItem> levelDataList = new List<LevelDataTableItem>(); //UI上要显示的关卡按钮数据
		public UnityEngine.UI.Button[] arrButtons;
		public UnityEngine.UI.Image imgLevelGroup;

		private void Start()
		{
			for (int i = 0; i < arrButtons.Length; ++i)
			{
				// Buttons that already carry a UIEventListener are not given these enter and exit
				// handlers.
				if (arrButtons[i].GetComponent<UIEventListener>() == null)
				{
					var eventListener = arrButtons[i].gameObject.AddComponent<UIEventListener>();
					eventListener.OnMouseEnter += OnMouseEnter;
					eventListener.OnMouseExit += OnMouseExit;
				}
			}
		}

		private void OnEnable()
		{
			// Registered here and removed in OnDisable, so navigation changes refocus the buttons
			// only while the panel is enabled.
			SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ENavChange, OnChangeNav, false);
			FocusButton();
		}
		
		private void OnDisable()
		{
			SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ENavChange, OnChangeNav);
		}

		private void OnChangeNav(object sender)
		{
			FocusButton();
		}
		
		private void OnMouseExit(object sender)
		{
			var go = (GameObject)sender;
			// The shared interactButton is cleared only when the pointer leaves an interactable
			// button, and focus then returns to the tracked index.
			if (go && go.GetComponent<Button>())
			{
				if (go.GetComponent<Button>().interactable)
				{
					BipedInputControl.interactButton = null;
				}
			}

			FocusButton();
		}

		private void OnMouseEnter(object sender)
		{
			var go = (GameObject)sender;
			if (go)
			{
				if (go.activeInHierarchy)
				{
					// sound is not played when MouseEnter is called when object is disabled
					MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Select_Vertical", gameObject);
				}

				var btn = go.GetComponent<Button>();
				// A locked (non-interactable) button breaks out without changing nButtonsIndex, so
				// the refresh below redraws the previous selection.
				for (var i = 0; i < arrButtons.Length; ++i)
				{
					if (btn == arrButtons[i])
					{
						if (!btn.interactable)
						{
							break;
						}

						BipedInputControl.interactButton = btn.gameObject;

						nButtonsIndex = i;
						break;
					}
				}
			}

			RefreshButtons(nButtonsIndex);
			FocusButton();
		}

		public void RefreshItemView(bool bCheckLock = true)
		{
			if (lvMidItemData != null)
			{
				//刷新界面上所有的关卡按钮
				int btnIndex = 0;
				// Buttons past the list length are hidden, so nBtnLen ends as the smaller of the
				// list count and the button count; with 5 levels and 8 buttons, buttons 0-4 show,
				// 5-7 hide and nBtnLen is 5.
				for (int i = 0; i < arrButtons.Length; ++i)
				{
					if (i < levelDataList.Count)
					{
						arrButtons[i].gameObject.SetActive(true);
						arrButtons[i].interactable = !GameUIDataUtil.GetInstance().IsLevelLock(levelDataList[i].levelId); //SetLockState
						//获取UI上LevelButtonItem
						LevelButtonItem levelItem = arrButtons[i].GetComponent<LevelButtonItem>();
						if (levelItem != null)
						{
							levelItem.levelNameTxt.text = SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString(levelDataList[i].levelName);
							// The new tip needs a level never entered and, when locks are checked,
							// not locked; with bCheckLock false the next lines always turn it off.
							var bNewTipsEnable = GameUIDataUtil.GetInstance().GetLevelEnterCountByLevelId(levelDataList[i].levelId) == 0 && (!bCheckLock || !GameUIDataUtil.GetInstance().IsLevelLock(levelDataList[i].levelId));
							if (!bCheckLock)
							{
								bNewTipsEnable = false;
							}
							levelItem.SetNewTipsEnable(bNewTipsEnable);
						}

						btnIndex++;
					}
					else
					{
						arrButtons[i].gameObject.SetActive(false);
					}
				}

				nBtnLen = btnIndex;
			}
		}

		/// <summary>
		/// Thresholds are tested from the highest down, and a count equal to a threshold reaches
		/// that tier; with thresholds 10, 20 and 30, a count of 25 gives 2 stars.
		/// </summary>
		private int CalcBadgeStarCount(int nBadge, int nStar01, int nStar02, int nStar03)
		{
			int nStarCount = 0;
			if (nBadge >= nStar03)
			{
				nStarCount = 3;
			}
			else if (nBadge >= nStar02)
			{
				nStarCount = 2;
			}
			else if (nBadge >= nStar01)
			{
				nStarCount = 1;
			}
			else
			{
				nStarCount = 0;
			}

			return nStarCount;
		}

		//传入关卡组数据
		public void SetLevelItemData(LevelGroupDataTableItem item, int midIndex, int leftIndex, int rightIndex, bool bCheckLock = true)
		{
			LevelListPlayMode curMode = GameMenuManager.GetInstance().GetPlayerMode();
			// Coop mode matches records whose defaultPlayerNum is 2, every other mode matches 1.
			int playerNumType = curMode == LevelListPlayMode.Level_Coop_Mode ? 2 : 1;
			if (item != null)
			{
				// The list is rebuilt only when the group id, play mode or a neighbour index
				// changes; a change of midIndex alone, or a group with bShow false, keeps the
				// previous list.
				if (lvMidItemData == null || item.id != lvMidItemData.id || curPlyMode != curMode || lvLeftItemIndex != leftIndex || lvRightItemIndex != rightIndex)
				{
					if (item.bShow == true)
					{
						curPlyMode = curMode;
						lvMidItemData = item;
						lvMidItemIndex = midIndex;
						lvLeftItemIndex = leftIndex;
						lvRightItemIndex = rightIndex;
						levelDataList.Clear();

						var ldReader = ExcelDataManager.GetInstance().GetLevelDataTableReader();

						if (ldReader != null)
						{
							int sheetDataLength = ldReader.GetSheetDataLength();

							if (sheetDataLength > 0)
							{
								// Records past index 30 are never scanned, even when they belong
								// to this group.
								sheetDataLength = sheetDataLength > 31 ? 31 : sheetDataLength; //最多取31个关卡

								int count = 0;
								//获取关卡组所包含的具体指定玩家数目模式关卡列表

								for (int i = 0; i < sheetDataLength; ++i)
								{
									var ldi = ldReader.GetSheetRecord(i);
									if (ldi != null)
									{
										// A record is kept when it is shown, belongs to this group
										// and matches the player count; the list keeps table
										// order.
										if (ldi.bShowLevel && ldi.nGroupId == lvMidItemData.id && playerNumType == ldi.defaultPlayerNum)
										{
											count++;
											if (count == 1)
											{
												// The list is also cleared when the first matching
												// record is found.
												levelDataList.Clear();
											}

											levelDataList.Add(ldi);
										}
									}
								}
							}
						}
					}
				}
			}

			// Runs on every call, even for a null or unchanged group, with lock checking taken
			// from the online state.
			RefreshItemView(GameUIDataUtil.GetInstance().IsNeedToCheckOnlineState());
		}

		public void ButtonsGroupDown()
		{
			// The guard keeps the modulo below from dividing by zero when no buttons are active.
			if (nBtnLen > 0)
			{
				var lastTimeLoc = nButtonsIndex;
				FindNextAvailableDown(GameUIDataUtil.GetInstance().IsNeedToCheckOnlineState());
				nButtonsIndex = (nButtonsIndex + nBtnLen) % nBtnLen;
				// When every other level is locked the index stays put, so no sound plays.
				if (lastTimeLoc != nButtonsIndex)
				{
					MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Select_Vertical", gameObject);
				}

				RefreshButtons(nButtonsIndex);
				FocusButton();
			}
		}

		public void ButtonsGroupUp()
		{
			if (nBtnLen > 0)
			{
				var lastTimeLoc = nButtonsIndex;
				FindNextAvailableUp(GameUIDataUtil.GetInstance().IsNeedToCheckOnlineState());
				nButtonsIndex = (nButtonsIndex + nBtnLen) % nBtnLen;

				if (lastTimeLoc != nButtonsIndex)
				{
					MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Select_Vertical", gameObject);
				}

				RefreshButtons(nButtonsIndex);
				FocusButton();
			}
		}

		public void ResetButtonGroup()
		{
			nButtonsIndex = 0;
			RefreshButtons(nButtonsIndex);
			FocusButton();
		}

		public void FocusButton()
		{
			for (int i = 0; i < arrButtons.Length; ++i)
			{
				var lb = arrButtons[i].GetComponent<LevelButtonItem>();
				if (i != nButtonsIndex)
				{
					arrButtons[nButtonsIndex].OnDeselect(null);
				}
			}

			// Arrow states below are set on the focused button's LevelButtonItem, not on each
			// button.
			if (nButtonsIndex < arrButtons.Length)
			{
				arrButtons[nButtonsIndex].Select();
				arrButtons[nButtonsIndex].OnSelect(null);
				var levelItem = arrButtons[nButtonsIndex].GetComponent<LevelButtonItem>();
				var lgReader = ExcelDataManager.GetInstance().GetLevelGroupDataTableReader();
				// Fallback group count, used when the group table reader is missing.
				int lgReaderLen = 8;
				if (lgReader != null)
				{
					lgReaderLen = lgReader.GetSheetDataLength();
				}

				if (levelItem != null)
				{
					// Example: with 8 groups, a middle index of 7 and no right neighbour, the
					// right arrow is disabled; with a right neighbour it is black whatever the
					// index.
					if (lvRightItemIndex >= 0)
					{
						levelItem.SetArrowState(LevelButtonItemType.RIGHT_BUTTON, LevelButtonItemState.BTN_BLACK);
					}
					else
					{
						if (lvMidItemIndex == lgReaderLen - 1)
						{
							levelItem.SetArrowState(LevelButtonItemType.RIGHT_BUTTON, LevelButtonItemState.BTN_DISABLE);
						}
						else
						{
							levelItem.SetArrowState(LevelButtonItemType.RIGHT_BUTTON, LevelButtonItemState.BTN_GRAY);
						}
					}

					if (lvLeftItemIndex >= 0)
					{
						levelItem.SetArrowState(LevelButtonItemType.LEFT_BUTTON, LevelButtonItemState.BTN_BLACK);
					}
					else
					{
						if (lvMidItemIndex == 0)
						{
							levelItem.SetArrowState(LevelButtonItemType.LEFT_BUTTON, LevelButtonItemState.BTN_DISABLE);
						}
						else
						{
							levelItem.SetArrowState(LevelButtonItemType.LEFT_BUTTON, LevelButtonItemState.BTN_GRAY);
						}
					}
				}
			}
		}

		public void RefreshButtons(int btnIndex)
		{
			// Indexes outside the active buttons are ignored, leaving the preview and room
			// selection unchanged.
			if (nBtnLen > 0 && btnIndex >= 0 && btnIndex < nBtnLen)
			{
				btnIndex %= nBtnLen;
				if (imgLevelGroup != null && btnIndex < levelDataList.Count)
				{
					// The preview sprite is loaded from Resources under the "UI/" folder by the
					// level's image name.
					imgLevelGroup.sprite = Resources.Load<Sprite>("UI/" + levelDataList[btnIndex].levelImage);
					RefreshLevelInfoData(levelDataList[btnIndex]);
					// Only the room owner stores the selected level id and broadcasts it with
					// EChangeLevelOp.
					if (GameState.IsRoomOwner)
					{
						SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected = (uint)levelDataList[btnIndex].levelId;
						SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.EChangeLevelOp, SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected);
					}
				}
			}
		}

		/// <summary>
		/// All four handlers act on nButtonsIndex, not on which button raised the call.
		/// </summary>
		public void HandleButton01()
		{
			HandleButton();
		}

		public void HandleButton02()
		{
			HandleButton();
		}

		public void HandleButton03()
		{
			HandleButton();
		}

		public void HandleButton04()
		{
			HandleButton();
		}

		void DoHandleButton()
		{
			if (nBtnLen > 0)
			{
				var playCount = nButtonsIndex % nBtnLen;

				if (playCount < levelDataList.Count)
				{
					Debug.LogFormat("LevelItemChildNode {0}", levelDataList[playCount].levelName);
					MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Enter_Game", gameObject);

					// Menus are hidden and the loading state is set before the loading menu
					// receives the level id.
					GameMenuManager.GetInstance().HideAllMenu();
					GameMenuManager.GetInstance().SetGameMenuState(GameMenuStateType.Game_MenuState_Loading);
					GameMenuManager.GetInstance().SendMenuEvent(GameMenuType.Game_Menu_Loading, MenuEventType.Evt_Button_Down, levelDataList[playCount].levelId, "");
				}
			}
		}
		
		void HandleButton()
		{
			// Clicks do nothing unless the level list is the top menu node.
			if (GameMenuManager.GetInstance().GetTopNodeState() == MenuUINodeState.Game_NodeState_LevelList)
			{
				if (nBtnLen > 0)
				{
					var playCount = nButtonsIndex % nBtnLen;

					if (playCount < levelDataList.Count)
					{
						// A locked level ends the click silently.
						if (GameUIDataUtil.GetInstance().IsLevelLock(levelDataList[playCount].levelId))
						{
							return;
						}
					}
				}

				if (GameMenuManager.GetInstance().GetPlayerMode() == LevelListPlayMode.Level_Coop_Mode)
				{
					// In a local coop room with no recorded controller, a hint dialog opens whose
					// only action, OnConfirmReject, has an empty body, so the level is not
					// entered.
					if (GameState.IsLocalRoom() && MonoSingleton<BipedInputControl>.GetInstance().joystickCountRecord <= 0)
					{
						GameMenuManager.GetInstance()
							.Popup(PopupType.Dialog, "", SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("EnterLevel_Hint_Controller"), new System.Action[] { OnConfirmReject }, new[] { "Button_Yes" }, new JoystickIcon[1], -1, PopupIconType.None);
						return;
					}
				}

				DoHandleButton();
			}
		}

		void OnConfirmReject()
		{
		}


		//IsLevelLock
		void FindNextAvailableDown(bool bCheckLock = true)
		{
			// Steps forward through the other nBtnLen-1 buttons and takes the first unlocked one;
			// with 4 buttons at index 3 it checks 0, 1 then 2, and if all are locked the index is
			// unchanged.
			for (int i = 1; i < nBtnLen; ++i)
			{
				var index = (nButtonsIndex + i + nBtnLen) % nBtnLen;

				if (!bCheckLock || !GameUIDataUtil.GetInstance().IsLevelLock(levelDataList[index].levelId))
				{
					nButtonsIndex = index;
					break;
				}
			}
		}

		void FindNextAvailableUp(bool bCheckLock = true)
		{
			for (int i = 1; i < nBtnLen; ++i)
			{
				// Adding nBtnLen keeps the value non-negative before the modulo; at index 0 with 4
				// buttons it checks 3, 2 then 1.
				var index = (nButtonsIndex - i + nBtnLen) % nBtnLen;

				if (!bCheckLock || !GameUIDataUtil.GetInstance().IsLevelLock(levelDataList[index].levelId))
				{
					nButtonsIndex = index;
					break;
				}
			}
		}

		public void RefreshLevelInfoData(LevelDataTableItem item)
		{
			// Non-owners only hide the title bar; the stats panels keep their last values.
			if (GameState.IsRoomOwner)
			{
				var bNewLevel = GameUIDataUtil.GetInstance().GetLevelEnterCountByLevelId(item.levelId) == 0;

				var deadCount = GameUIDataUtil.GetInstance().GetDeadTimesByLevelId(item.levelId);
				var curTime = GameUIDataUtil.GetInstance().GetLevelTimeByLevelId(item.levelId);
				if (titleBar) titleBar.SetActive(true);

				if (deadTimesPanel != null)
				{
					var eValue = DeadTimesValueType.DEAD_TIME_VALUE_EMPTY;
					// Dead times show only when a time above zero is recorded and the count is
					// non-negative; NEW when within nLimitDeath, NORMAL above it, and EMPTY for a
					// level never entered.
					if (deadCount >= 0 && curTime > 0)
					{
						eValue = deadCount <= item.nLimitDeath ? DeadTimesValueType.DEAD_TIME_VALUE_NEW : DeadTimesValueType.DEAD_TIME_VALUE_NORMAL;
						eValue = bNewLevel ? DeadTimesValueType.DEAD_TIME_VALUE_EMPTY : eValue;
					}

					deadTimesPanel.SetDeadTimesValue(eValue);
				}

				if (gameTimePanel != null)
				{
					var eValue = GameTimeValueType.GAME_TIME_VALUE_EMPTY;
					if (curTime > 0)
					{
						// A time at or below nLimitTime is NEW, a longer one NORMAL; a level never
						// entered stays EMPTY.
						eValue = curTime <= item.nLimitTime ? GameTimeValueType.GAME_TIME_VALUE_NEW : GameTimeValueType.GAME_TIME_VALUE_NORMAL;
						eValue = bNewLevel ? GameTimeValueType.GAME_TIME_VALUE_EMPTY : eValue;
					}

					gameTimePanel.SetGameTimeValue(eValue);
				}

				var count = GameUIDataUtil.GetInstance().GetStarCountByLevelId(item.levelId);

				// A negative star count leaves the star panel unchanged.
				if (starValuePanel != null && count >= 0)
				{
					var eValue = count >= item.nBadgeMax ? StarValueType.STAR_VALUE_MAX : StarValueType.STAR_VALUE_NORMAL;
					starValuePanel.SetLevelStarValue(eValue);
				}

				var matchValue = GameUIDataUtil.GetInstance().GetMatchValueByLevelId(item.levelId);

				if (matchValuePanel != null)
				{
					// 50 or more gives MEDIUM and less gives LARGE, then about 100 overrides to
					// FULL and about 0 to NONE; 30 gives LARGE.
					var eValue = matchValue >= 50 ? MatchValueType.MATCH_VALUE_MEDIUM : MatchValueType.MATCH_VALUE_LARGE;
					if (Mathf.Approximately(matchValue, 100))
					{
						eValue = MatchValueType.MATCH_VALUE_FULL;
					}
					else if (Mathf.Approximately(matchValue, 0))
					{
						eValue = MatchValueType.MATCH_VALUE_NONE;
					}

					matchValuePanel.SetLevelMatchValue(eValue);
					// The match panel is visible only in coop mode.
					matchValuePanel.gameObject.SetActive(curPlyMode == LevelListPlayMode.Level_Coop_Mode);
				}
			}
			else 
			{
				if (titleBar) titleBar.SetActive(false);
			}
		}

		public int GetLevelDataListLength()
		{
			return levelDataList.Count;
		}

		public LevelDataTableItem GetLevelDataListItem(int index)
		{
			LevelDataTableItem item = null;

			// Out-of-range indexes return null.
			if (index >= 0 && index < levelDataList.Count)
			{
				item = levelDataList[index];
			}

			return item;
		}

		public void SetButtonIndex(int index)
		{
			// The bound is the total button count, not nBtnLen, and nothing is refreshed or
			// focused here; an index past the active buttons is kept, and RefreshButtons later
			// ignores it.
			if (index < arrButtons.Length && index >= 0)
			{
				nButtonsIndex = index;
			}
		}
	}
}
