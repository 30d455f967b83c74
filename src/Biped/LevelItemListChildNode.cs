/*
 * Drives the level-group carousel of the level-select menu, for both local play and online rooms.
 * Group rows from the level-group table are loaded into a list, and a bit mask marks which rows
 * are shown and hold at least one level fit for the current solo or coop mode. The selected row
 * index, the mask and the child views (selection area and middle item) move together through the
 * left and right handlers. For a guest in an online room, each menu update follows the level the
 * room has selected. Snapshots of unlocked main levels are taken once and compared each time the
 * menu opens, and a newly unlocked level steps the carousel right.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Photon.Realtime;
using Biped.Multiplayer.Photon;

namespace Biped
{
    public class LevelItemListChildNode : GameUIChildNode
    {
        /// <summary>
        /// When this is null, FireInputEvent ignores every input except cancel.
        /// </summary>
        public Animator animLevelItem;
        public LevelSelectionAreaChildNode cpLevelSelectionArea;
        public LevelItemChildNode midLvItem;

        public JoystickHint hint;

        public JoystickHint storeHint;
        public MouseButton storeButton;
        public MouseButton cancelButton;

        // label/search display on bar of online
        public TMPro.TextMeshProUGUI inSyncLabel;
        public Image inSyncBg;
        public Image inSyncSection;

        /// <summary>
        /// Index of the selected row in levelItemList, and also the bit position checked in
        /// levelMask.
        /// </summary>
        private int nLevelIndicatorIndex = 0;
        /// <summary>
        /// One bit per group row: bit i is set when row i is shown and holds at least one
        /// qualifying level. For example, rows 0 and 2 qualifying and row 1 hidden gives 0b101 = 5.
        /// </summary>
        private int levelMask = 0;
        /// <summary>
        /// Set by InitShowMenu so that the first UpdateMenu after the menu opens resets the button
        /// groups once.
        /// </summary>
        private bool bFirst;
        /// <summary>
        /// Play mode that was in force when the group list was last built. InitShowMenu compares it
        /// with the current mode to decide whether to keep the selected row.
        /// </summary>
        private LevelListPlayMode prePlyerMode;

        /// <summary>
        /// Last room-selected level id that SyncNetLevelListItem applied, so the same selection is
        /// not applied again on every frame. InitShowMenu resets it to MaxValue so the first sync
        /// after opening always applies.
        /// </summary>
        private uint nLevelPreId = System.UInt32.MaxValue;

        /// <summary>
        /// Holds every group row in sheet order, including hidden and null rows, so that list index
        /// i matches mask bit i.
        /// </summary>
        private List<LevelGroupDataTableItem> levelItemList = new List<LevelGroupDataTableItem>();

        // final check for number of players for double and single unlock
        private List<int> curDoubleUnlockLevelList = new List<int>();
        /// <summary>
        /// The pre lists keep the previous snapshot of unlocked main level ids, coop and solo, for
        /// comparison in UpdateLvLockState.
        /// </summary>
        private List<int> preDoubleUnlockLevelList = new List<int>();
        private List<int> curSingleUnlockLevelList = new List<int>();
        private List<int> preSingleUnlockLevelList = new List<int>();

        public override ChildMenuType menuType
        {
            get
            {
                return ChildMenuType.ChildMenu_LevelList_LevelItemList;
            }
        }

        /// <summary>
        /// Returns true when the input was consumed. Directions, submit, cancel and continue are
        /// handled only while the online state check is needed and the animator is set; otherwise
        /// only cancel is handled.
        /// </summary>
        protected override bool FireInputEvent()
        {
            if (GameUIDataUtil.GetInstance().IsNeedToCheckOnlineState())
            {
                if (animLevelItem != null)
                {
                    if (BipedInputControl.isUp)
                    {
                        midLvItem.ButtonsGroupUp();
                        return true;
                    }
                    if (BipedInputControl.isDown)
                    {
                        midLvItem.ButtonsGroupDown();
                        return true;
                    }
                    if (BipedInputControl.isRight)
                    {
                        // With one group or none there is nothing to scroll to, but the input is
                        // still consumed.
                        if (levelItemList.Count > 1)
                        {
                            // Pre moves the indicator and the selection area first, so the view
                            // refresh in the second call reads the new index.
                            PreLevelItemListMoveRight();
                            LevelItemListMoveRight();
                        }
                        return true;
                    }
                    if (BipedInputControl.isLeft)
                    {
                        if (levelItemList.Count > 1)
                        {
                            PreLevelItemListMoveLeft();
                            LevelItemListMoveLeft();
                        }
                        return true;
                    }

                    if (BipedInputControl.isSubmit)
                    {
                        midLvItem.HandleButton01();
                        return true;
                    }

                    if (BipedInputControl.isCancel)
                    {
                        MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Cancel", gameObject);
                        SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELeaveRoomOp, null);
                        GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_Facebook);
                        return true;
                    }
                    if (BipedInputControl.isContinue)
                    {
                        // The store opens only in a local room or in the menu state; in any other
                        // case the key falls through and false is returned.
                        if (GameState.IsLocalRoom() || GameState.CurState() == GameWorld.State.Menu)
                        {
                            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Store", gameObject);
                            GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_Store, true);
                            return true;
                        }
                    }
                }
            }
            else if (BipedInputControl.isCancel)
            {
                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Cancel", gameObject);
                SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELeaveRoomOp, null);
                GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_Facebook);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sync level id
        /// </summary>
        private void SyncNetLevelListItem()
        {
            // Negative values mean the room has no selection, so nothing is synced.
            if (SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected >= 0)
            {
                LevelDataTableReader levData = ExcelDataManager.GetInstance().GetLevelDataTableReader();
                if (levData != null)
                {
                    for (int i = 0; i < levData.GetSheetDataLength(); ++i)
                    {
                        LevelDataTableItem curLvData = levData.GetSheetRecord(i);
                        // The check against nLevelPreId makes the selection apply only once per
                        // new room selection, even though this runs every frame.
                        if ((long)SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected == curLvData.levelId
                            && nLevelPreId != SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected)
                        {
                            // using group id to match level group index of level group container
                            for (int j = 0; j < levelItemList.Count; ++j)
                            {
                                // Rows are matched by group id, and the list index of the match
                                // becomes the indicator. This is the same index as the mask bit,
                                // because every sheet row is kept in levelItemList.
                                if (curLvData.nGroupId == levelItemList[j].id)
                                {
                                    nLevelIndicatorIndex = j;
                                    cpLevelSelectionArea.SetLevelSelection(nLevelIndicatorIndex, levelMask);
                                    MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Select_Horizontal", gameObject);

                                    RefreshGroupItemView();
                                    break;
                                }
                            }

                            if (midLvItem != null)
                            {
                                // Every entry with a matching id is focused, so if ids repeat, the
                                // last one wins.
                                for (int j = 0; j < midLvItem.GetLevelDataListLength(); ++j)
                                {
                                    if (midLvItem.GetLevelDataListItem(j).levelId == SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected)
                                    {
                                        midLvItem.SetButtonIndex(j);
                                        midLvItem.RefreshButtons(j);
                                        midLvItem.FocusButton();
                                    }
                                }
                            }
                            nLevelPreId = SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// On each menu update, a guest (not the room owner) follows the room's level selection and
        /// sees the sync banner; the owner has the banner hidden.
        /// </summary>
        protected override void UpdateMenu()
        {
            base.UpdateMenu();
            if (bFirst)
            {
                ResetButtonsGroups();
                bFirst = false;
            }
            if (!GameState.IsRoomOwner) // non room owner, focus on level desired
            {
                SyncNetLevelListItem();
                // The banner is sized only when it is switched on, not on every frame.
                if (!inSyncSection.gameObject.activeInHierarchy)
                {
                    inSyncSection.gameObject.SetActive(true);

                    if (inSyncLabel)
                    {
                        inSyncLabel.ForceMeshUpdate();
                        // The background width is the label's text width plus 90, and the height
                        // is kept. For example, text extents.x of 100 gives a width of 290.
                        inSyncBg.GetComponent<RectTransform>().sizeDelta = new Vector2(inSyncLabel.textBounds.extents.x * 2 + 90, inSyncBg.GetComponent<RectTransform>().sizeDelta.y);
                    }
                }
            }
            else
            {
                if (inSyncSection.gameObject.activeInHierarchy)
                {
                    inSyncSection.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Registers the reset and PS5 notification handlers, rebuilds the group list and mask,
        /// restores or resets the selection, then sets the hints and runs the unlock comparison
        /// last.
        /// </summary>
        public override void InitShowMenu()
        {
            base.InitShowMenu();
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EUIReset, OnUIReset, true);
            // Plain assignment replaces any handler set before; ExitHideMenu clears it again.
            PS5WebAPI.OnNotificationEvent = OnBlockConfirmed;

            // This has to come before DoUpdateLvLockState, so that the very first comparison
            // starts from a fresh snapshot and reports no change.
            DoInitialzLevelLockState();

            if (!GameState.IsLocalRoom())
            {
                GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_Level_List, ChildMenuType.ChildMenu_OnlinePlayerList);
            }
            if (animLevelItem != null)
            {
                animLevelItem.SetTrigger("EnterAnim");
            }
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Ani_Scene_Menu");

            LevelListPlayMode playerMode = GameMenuManager.GetInstance().GetPlayerMode();
            nLevelPreId = System.UInt32.MaxValue;

            // If the mode changed, or no mode was recorded yet, the selection goes back to the
            // first row. Otherwise the old index is kept, as long as it is still valid for the
            // rebuilt mask.
            if (prePlyerMode == LevelListPlayMode.Level_None_Mode || playerMode != prePlyerMode)
            {
                nLevelIndicatorIndex = 0;
                ResetButtonsGroups();
                RefreshLevelGroupListData();
                RefreshGroupItemView();
                LevelSelectionLock();
                LevelSelctionPos();
            }
            else
            {
                ResetButtonsGroups();
                RefreshLevelGroupListData();
                // The check runs after RefreshLevelGroupListData because it reads the new list
                // length and mask. RefreshGroupItemView, which comes next, indexes the list with
                // the result.
                nLevelIndicatorIndex = ValidateIndicate(nLevelIndicatorIndex);
                RefreshGroupItemView();
                LevelSelectionLock();
                LevelSelctionPos();
            }

            bFirst = true;
            if (GameState.IsLocalRoom() || GameState.CurState() == GameWorld.State.Menu)
            {
                hint.SetHint(new string[2] { "Button_Exit", "Button_Select" }, new JoystickIcon[2] { JoystickIcon.ButtonB, JoystickIcon.ButtonA });
                storeButton.display = true;
                cancelButton.display = true;
                storeHint.gameObject.SetActive(true);
            }
            else
            {
                // An online owner may both select and exit, while a guest only gets exit, since
                // the owner picks the level.
                if (GameState.IsRoomOwner)
                {
                    hint.SetHint(new string[2] { "Button_Exit", "Button_Select" }, new JoystickIcon[2] { JoystickIcon.ButtonB, JoystickIcon.ButtonA });
                }
                else
                {
                    hint.SetHint(new string[1] { "Button_Exit" }, new JoystickIcon[1] { JoystickIcon.ButtonB });
                }
                storeButton.display = false;
                cancelButton.display = true;
                storeHint.gameObject.SetActive(false);
            }
            // When a main level was unlocked since the last snapshot, this steps the carousel one
            // selectable group to the right.
            DoUpdateLvLockState();
        }

        /// <summary>
        /// Undoes what InitShowMenu set up: the reset listener and the PS5 notification handler,
        /// plus the online player list it showed.
        /// </summary>
        public override void ExitHideMenu()
        {
            Logger.LogInfo("#### " + this.GetType().Name + " :: ExitHideMenu()");

            base.ExitHideMenu();
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.EUIReset, OnUIReset);
            PS5WebAPI.OnNotificationEvent = null;
            if (animLevelItem != null)
            {
                // The exit trigger is set only on an active animator.
                if (animLevelItem.isActiveAndEnabled)
                {
                    animLevelItem.SetTrigger("ExitAnim");
                }
            }
            GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Level_List, ChildMenuType.ChildMenu_OnlinePlayerList);
        }

        /// <summary>
        /// OnBlockConfirmed of PS5
        /// </summary>
        /// <param name="blockedUserOnlineId"></param>
        private void OnBlockConfirmed(string blockedUserOnlineId)
        {
            Logger.LogInfo("#### " + this.GetType().Name + " :: OnBlockConfirmed : " + blockedUserOnlineId);
            Player p1 = PhotonClient.Instance.GetPlayer(0);
            Player p2 = PhotonClient.Instance.GetPlayer(1);

            Player blockedPlayer = p1.IsLocal ? p2 : p1;

            // if invalid
            if (blockedPlayer == null)
            {
                Logger.LogInfo("OnBlockConfirmed : Unblock");
                return;
            }

            Logger.LogInfo("#### blockedPlayer.NickName : " + blockedPlayer.NickName + " IsMasterClient : " + PhotonClient.Instance.Client.LocalPlayer.IsMasterClient + " IsServer : " + Game.isServer);

            // host kick blocked player from room
            if (PhotonClient.Instance.Client.LocalPlayer.IsMasterClient)
            {
                PhotonClient.Instance.KickPlayer(PS5WebAPI.Kick.LevelSelect);
            }
            // Leave room if blocked
            else
            {
                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Cancel", gameObject);
                SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELeaveRoomOp, null);
                GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_Facebook);
            }


        }

        /// <summary>
        /// Leaves the room and returns to the welcome screen when the UI is reset
        /// </summary>
        /// <param name="ev"></param>
        private void OnUIReset(object ev)
        {
            if (ev == null) return;
            if ((bool)ev)
            {
                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Cancel", gameObject);
                SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELeaveRoomOp, null);
                GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_Welcome);
            }
        }

        /// <summary>
        /// When the carousel's MoveRight animation state exits, the view is refreshed through
        /// LevelItemListMoveLeft, and MoveLeft does the reverse. Both refresh paths reset the
        /// buttons and redraw the current row.
        /// </summary>
        public override void SendMenuEvent(MenuEventType evtType, int nParam, string strParam)
        {
            if (evtType == MenuEventType.Evt_AnimState_Exit)
            {
                if (nParam == Animator.StringToHash("Base Layer.MoveRight"))
                {
                    LevelItemListMoveLeft();
                }
                else if (nParam == Animator.StringToHash("Base Layer.MoveLeft"))
                {
                    LevelItemListMoveRight();
                }
            }
        }


        /// <summary>
        /// Returns the index unchanged only when it is inside the list and its mask bit is set. In
        /// every other case it falls back to index 0.
        /// </summary>
        private int ValidateIndicate(int indicate)
        {
            if (indicate < 0 || indicate >= levelItemList.Count)
                return 0;

            if ((levelMask & (1 << indicate)) == 0)
                return 0;

            return indicate;
        }

        /// <summary>
        /// Moves to the nearest selectable row below the current one and updates the selection area
        /// with the new index and mask.
        /// </summary>
        public void PreLevelItemListMoveLeft()
        {
            if (cpLevelSelectionArea != null)
            {
                int leftIndicate = LeftIndicate(nLevelIndicatorIndex);
                // With no selectable group to the left, the selection stays where it is.
                if (leftIndicate < 0) leftIndicate = nLevelIndicatorIndex;
                nLevelIndicatorIndex = leftIndicate;
                cpLevelSelectionArea.SetLevelSelection(nLevelIndicatorIndex, levelMask);
                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Select_Horizontal", gameObject);
            }
        }

        public void PreLevelItemListMoveRight()
        {
            if (cpLevelSelectionArea != null && cpLevelSelectionArea != null)
            {
                int rightIndicate = RightIndicate(nLevelIndicatorIndex);
                // With no selectable row to the right, the index stays, but the selection area is
                // still refreshed and the sound still plays.
                if (rightIndicate < 0) rightIndicate = nLevelIndicatorIndex;
                nLevelIndicatorIndex = rightIndicate;
                cpLevelSelectionArea.SetLevelSelection(nLevelIndicatorIndex, levelMask);
                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Select_Horizontal", gameObject);
            }
        }

        /// <summary>
        /// Pushes the current mask to the selection area, so rows without qualifying levels are
        /// shown as locked.
        /// </summary>
        void LevelSelectionLock()
        {
            if (cpLevelSelectionArea != null)
            {
                cpLevelSelectionArea.SetLevelSelectionLock(levelMask);
            }
        }

        void LevelSelctionPos()
        {
            if (cpLevelSelectionArea != null)
            {
                cpLevelSelectionArea.SetLevelSelection(nLevelIndicatorIndex, levelMask);
            }
        }

        void SyncButtonGroupByIndicator(bool left)
        {
        }

        /// <summary>
        /// Both move methods do the same view refresh; the indicator must already have moved
        /// through the Pre method.
        /// </summary>
        public void LevelItemListMoveRight()
        {
            ResetButtonsGroups();            
            RefreshGroupItemView();
            SyncButtonGroupByIndicator(false);
        }

        public void LevelItemListMoveLeft()
        {
            ResetButtonsGroups();            
            RefreshGroupItemView();
            SyncButtonGroupByIndicator(true);
        }

        public void ResetButtonsGroups()
        {
            midLvItem.ResetButtonGroup();
        }

        /// <summary>
        /// Rebuilds levelItemList and levelMask from the tables. Every group row is appended, but a
        /// bit is set only when the group is shown and has a visible level of that group whose
        /// player count matches the mode (2 for coop, 1 otherwise). With bCheckLock true, that
        /// level must also be unlocked.
        /// </summary>
        public void RefreshLevelGroupListData(bool bCheckLock = true)
        {
            LevelGroupDataTableReader levelGroupReader = ExcelDataManager.GetInstance().GetLevelGroupDataTableReader();
            LevelDataTableReader levelReader = ExcelDataManager.GetInstance().GetLevelDataTableReader();
            levelItemList.Clear();
            // The mask is cleared even when a table reader is missing, so in that case every row
            // counts as unselectable.
            levelMask = 0;
            if (levelGroupReader != null && levelReader != null)
            {
                int nGroupLen = levelGroupReader.GetSheetDataLength();
                for (int i = 0; i < nGroupLen; ++i)
                {
                    LevelGroupDataTableItem curLevelGroup = levelGroupReader.GetSheetRecord(i);
                    if (curLevelGroup != null)
                    {
                        if (curLevelGroup.bShow)
                        {
                            int playerLimit = 0;
                            int nLevelLen = levelReader.GetSheetDataLength();
                            for (int j = 0; j < nLevelLen; ++j)
                            {
                                LevelDataTableItem levelItem = levelReader.GetSheetRecord(j);
                                LevelListPlayMode curListMode = GameMenuManager.GetInstance().GetPlayerMode();
                                // use screen to solo or coop
                                int nPlayMode = curListMode == LevelListPlayMode.Level_Coop_Mode ? 2 : 1;
                                // The mode is recorded only when this inner loop runs, which needs
                                // at least one shown group and a non-empty level table.
                                prePlyerMode = curListMode;
                                if (levelItem != null)
                                {
                                    if (levelItem.bShowLevel)
                                    {
                                        if (curLevelGroup.id == levelItem.nGroupId)
                                        {
                                            if (!bCheckLock || !GameUIDataUtil.GetInstance().IsLevelLock(levelItem.levelId))
                                            {
                                                if (nPlayMode == levelItem.defaultPlayerNum)
                                                {
                                                    playerLimit++;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            if (playerLimit > 0)
                            {
                                // Bit i matches sheet row i, since row i was added at list index i
                                // below.
                                levelMask |= 1 << i;
                            }
                        }
                    }
                    // The row is added whether it is null, hidden or empty, which keeps list
                    // positions lined up with mask bits.
                    levelItemList.Add(curLevelGroup);
                }
            }
        }

        /// <summary>
        /// Scans down from the row before the given index and returns the nearest set bit, or -1.
        /// For example, mask 0b101 with index 2 returns 0.
        /// </summary>
        private int LeftIndicate(int groupIndicate)
        {
            for (int i = groupIndicate - 1; i >= 0; i--)
            {
                if ((levelMask & (1 << i)) != 0)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Scans up to bit 31, the top bit of the int mask, and returns the nearest set bit above
        /// the index, or -1. For example, mask 0b101 with index 0 returns 2.
        /// </summary>
        private int RightIndicate(int groupIndicate)
        {
            for (int i = groupIndicate + 1; i < 32; i++)
            {
                if ((levelMask & (1 << i)) != 0)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Sends the selected row, plus its left and right selectable neighbours (-1 when there are
        /// none), to the middle item, then resets and focuses its buttons. An empty list sets the
        /// index back to 0 instead.
        /// </summary>
        public void RefreshGroupItemView()
        {
            if (midLvItem != null)
            {
                if (levelItemList.Count > 0)
                {
                    int leftIndex = LeftIndicate(nLevelIndicatorIndex);
                    int rightIndex = RightIndicate(nLevelIndicatorIndex);
                    midLvItem.SetLevelItemData(levelItemList[nLevelIndicatorIndex], nLevelIndicatorIndex, leftIndex, rightIndex, true);
                    midLvItem.ResetButtonGroup();
                    midLvItem.FocusButton();
                }
                else
                {
                    nLevelIndicatorIndex = 0;
                }
            }
        }

        /// <summary>
        /// Moves curList into preList, rebuilds curList from the displayable levels that are
        /// unlocked, are main levels and match the player count, and returns true only if some id
        /// in the new list was missing from the previous one. Removals alone return false.
        /// </summary>
        private bool UpdateLvLockState(List<int> curList, List<int> preList, int nPlyLimit)
        {
            bool bChanged = false;
            preList.Clear();
            preList.AddRange(curList);
            curList.Clear();

            // update lock state list
            LevelDataTableReader levelReader = ExcelDataManager.GetInstance().GetLevelDataTableReader();
            if (levelReader != null)
            {
                // This uses the display list of the level table, not the full sheet that
                // RefreshLevelGroupListData reads.
                int nLevelLen = levelReader.GetDisplayLevelDataLength();
                for (int j = 0; j < nLevelLen; ++j)
                {
                    LevelDataTableItem levelItem = levelReader.GetDiplayLevelData_ByIndex(j);
                    if (levelItem != null)
                    {
                        if (!GameUIDataUtil.GetInstance().IsLevelLock(levelItem.levelId) && levelItem.defaultPlayerNum == nPlyLimit && levelItem.bMainLevel)
                        {
                            curList.Add(levelItem.levelId);
                        }
                    }
                }
            }

            // check if the state is changed
            for (int i = 0; i < curList.Count; i++)
            {
                bool bFound = false;
                for (int j = 0; j < preList.Count; j++)
                {
                    if (preList[j] == curList[i])
                    {
                        bFound = true;
                        break;
                    }
                }
                if (!bFound)
                {
                    bChanged = true;
                    break;
                }
            }

            return bChanged;
        }

        /// <summary>
        /// Builds the same filtered list as UpdateLvLockState and copies it into preList, so both
        /// snapshots start equal.
        /// </summary>
        private void InitLvLockList(List<int> curList, List<int> preList, int nPlylimit)
        {
            curList.Clear();
            LevelDataTableReader levelReader = ExcelDataManager.GetInstance().GetLevelDataTableReader();
            if (levelReader != null)
            {
                int nLevelLen = levelReader.GetDisplayLevelDataLength();
                for (int j = 0; j < nLevelLen; ++j)
                {
                    LevelDataTableItem levelItem = levelReader.GetDiplayLevelData_ByIndex(j);
                    if (levelItem != null)
                    {
                        if (!GameUIDataUtil.GetInstance().IsLevelLock(levelItem.levelId) && levelItem.defaultPlayerNum == nPlylimit && levelItem.bMainLevel)
                        {
                            curList.Add(levelItem.levelId);
                        }
                    }
                }
            }
            preList.Clear();
            preList.AddRange(curList);
        }

        private void DoInitLvLockList()
        {
            InitLvLockList(curDoubleUnlockLevelList, preDoubleUnlockLevelList, 2);
            InitLvLockList(curSingleUnlockLevelList, preSingleUnlockLevelList, 1);
        }

        /// <summary>
        /// The flag is static, so the snapshot is built only on the first InitShowMenu of any
        /// instance of this class.
        /// </summary>
        private static bool bInitLevelLock = true;

        private void DoUpdateLvLockState()
        {
            // Because of the short-circuit, when the coop check reports a change, the solo lists
            // are not compared or rolled forward on that call.
            if (UpdateLvLockState(curDoubleUnlockLevelList, preDoubleUnlockLevelList, 2) ||
                UpdateLvLockState(curSingleUnlockLevelList, preSingleUnlockLevelList, 1))
            {
                // The step right happens only when there are at least two group rows, matching the
                // left and right input rule.
                if (levelItemList.Count > 1)
                {
                    PreLevelItemListMoveRight();
                    LevelItemListMoveRight();
                }
            }
        }
        private void DoInitialzLevelLockState()
        {
            if (bInitLevelLock)
            {
                DoInitLvLockList();
                bInitLevelLock = false;
            }
        }
    }
}
