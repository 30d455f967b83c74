/*
 * Lists the save points of the current level in a pause-menu child panel and lets the player pick
 * one to load. On show, InitShowMenu hooks mouse listeners onto the SavePointDocItem children,
 * builds the save point list (from archive data on the authority side, from a synced bitmask
 * otherwise) and fills the items. Only the authority side takes input. Each frame SyncMenu pushes
 * the authority's selectIndex into GlobalSyncUI.targetLoad, and other peers copy that value and
 * re-highlight, so the selection is mirrored. Items sit in groups of itemRowCount: left and right
 * cycle inside a group, and up and down move between groups.
 */
using Biped.Multiplayer.Photon;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace Biped
{
    public class LoadSavePointUINode : GameUIChildNode
    {
        public Transform savePointList;
        /// <summary>
        /// Item views found under savePointList; item i shows listCurLvSavepoint[i] and is
        /// highlighted when i equals selectIndex.
        /// </summary>
        SavePointDocItem[] arrSavePointItem;
        /// <summary>
        /// Flat index of the highlighted item. On the authority it is set by keys and mouse; on
        /// other peers it follows GlobalSyncUI.targetLoad.
        /// </summary>
        int selectIndex;
        /// <summary>
        /// Save points of the current level, sorted by SavePoint; its Count, not the item array
        /// length, bounds keyboard navigation.
        /// </summary>
        List<LevelSavePoint> listCurLvSavepoint = new List<LevelSavePoint>();
        /// <summary>
        /// Group size for navigation: selectIndex % 3 is the position inside a group (rowIdx) and
        /// selectIndex / 3 is the group (colIdx), so index 4 is position 1 of group 1.
        /// </summary>
        int itemRowCount = 3;

        public JoystickHint hint;

        public override ChildMenuType menuType
        {
            get
            {
                return ChildMenuType.ChildMenu_Pause_LoadSavePoint;
            }
        }

        public override void InitShowMenu()
        {
            base.InitShowMenu();

            // Inactive children are included, so hidden items still get an index and a listener.
            arrSavePointItem = savePointList.GetComponentsInChildren<SavePointDocItem>(true);

            if (arrSavePointItem != null)
            {
                for (int i = 0; i < arrSavePointItem.Length; i++)
                {
                    // The listener is added only when the item has none, so showing the menu again
                    // does not subscribe the handlers twice.
                    if (arrSavePointItem[i].gameObject.GetComponent<UIEventListener>() == null)
                    {
                        var _uiEventListener = arrSavePointItem[i].gameObject.AddComponent<UIEventListener>();
                        _uiEventListener.OnMouseEnter += OnMouseEnter;
                        _uiEventListener.OnMouseExit += OnMouseExit;
                    }
                }
            }

            // When there is no current level or its id is negative, no list is built and the
            // previous list and items stay as they were.
            if (Level.CurLevel != null)
            {
                int nLevelId = Level.CurLevel.nSceneLevelId;
                if (nLevelId >= 0)
                {
                    // 根据当前关卡id拿对应关卡的存档
                    InitSavePointList(nLevelId);
                    RefreshSavePointsView();
                }
            }
        }

        #region Mouse Events

        /// <summary>
        /// Leaving an item clears the shared interact button; only the authority side reacts to the
        /// mouse.
        /// </summary>
        private void OnMouseExit(object sender)
        {
            if (!Game.hasAuthority)
            {
                return;
            }
            if (sender as GameObject)
            {
                BipedInputControl.interactButton = null;
            }
        }

        private void OnMouseEnter(object sender)
        {
            if (!Game.hasAuthority)
            {
                return;
            }
            GameObject button = sender as GameObject;
            if (button)
            {
                if (button.activeInHierarchy)
                    MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Select_Vertical", gameObject);

                // Matches the hovered object against the items, so a mouse selection uses the same
                // index as keyboard navigation. An object that is not an item leaves selectIndex
                // unchanged, but the highlight is still refreshed.
                for (int i = 0; i < arrSavePointItem.Length; i++)
                {
                    if (button == arrSavePointItem[i].gameObject)
                    {
                        BipedInputControl.interactButton = button;
                        selectIndex = i;
                        break;
                    }
                }
            }
            RefreshButtonStatus();
        }
        #endregion

        public override void ExitHideMenu()
        {
            base.ExitHideMenu();
        }

        protected override void UpdateMenu()
        {
            base.UpdateMenu();

            SyncMenu();
        }

        /// <summary>
        /// Runs every frame from UpdateMenu. The authority publishes its index and shows the
        /// joystick hint. Other peers take no input, so they adopt the index only when it changes,
        /// refresh the highlight then, and hide the hint.
        /// </summary>
        protected void SyncMenu()
        {
            if (Game.hasAuthority)
            {
                GlobalSyncUI.targetLoad = selectIndex;
                if(!hint.gameObject.activeInHierarchy)
                {
                    hint.gameObject.SetActive(true);
                }
            }     
            else
            {
                if(selectIndex != GlobalSyncUI.targetLoad)
                {
                    selectIndex = GlobalSyncUI.targetLoad;
                    RefreshButtonStatus();
                }
                if (hint.gameObject.activeInHierarchy)
                {
                    hint.gameObject.SetActive(false);
                }

            }

        }


        /// <summary>
        /// Returns false on non-authority peers, leaving their input unhandled. Cancel sends the
        /// exit event and returns at once. Direction keys only move the selection and fall through,
        /// so several can apply in one call before Submit is checked.
        /// </summary>
        protected override bool FireInputEvent()
        {
            if (!Game.hasAuthority)
            {
                return false;
            }
            if (BipedInputControl.isCancel)
            {
                GameMenuManager.GetInstance().SendMenuEvent(GameMenuType.Game_Menu_Gaming_Pause, MenuEventType.Evt_Button_Down, PauseEventMessage.Evt_Click_Exit_LoadSaveSelect, "");
                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Cancel", this.gameObject);
                return true;
            }

            if (BipedInputControl.isLeft)
            {
                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Select_Horizontal", this.gameObject);
                // Example with 5 save points at index 4: rowIdx 1, colIdx 1, colCount 4/3 = 1 and
                // reminder 2, so the last group holds 2 items and left wraps rowIdx to (1-1+2)%2 =
                // 0, which is index 3.
                int rowIdx = selectIndex % itemRowCount;
                int colIdx = selectIndex / itemRowCount;
                int colCount = Mathf.Max(0, listCurLvSavepoint.Count - 1) / itemRowCount;
                int reminder = listCurLvSavepoint.Count % itemRowCount;
                // Only the last group can be short; full groups, and lists whose size is a
                // multiple of 3, use all 3 slots.
                int currentColItemCount = colIdx == colCount && reminder != 0 ? reminder : itemRowCount;

                rowIdx = (rowIdx - 1 + currentColItemCount) % currentColItemCount;
                selectIndex = rowIdx + colIdx * itemRowCount;
                RefreshButtonStatus();
            }

            if (BipedInputControl.isRight)
            {
                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Select_Horizontal", this.gameObject);
                int rowIdx = selectIndex % itemRowCount;
                int colIdx = selectIndex / itemRowCount;
                int colCount = Mathf.Max(0, listCurLvSavepoint.Count - 1) / itemRowCount;
                int reminder = listCurLvSavepoint.Count % itemRowCount;
                int currentColItemCount = colIdx == colCount && reminder != 0 ? reminder : itemRowCount;

                // From index 4 of 5 items, (1+1)%2 = 0, so right wraps to index 3; in a full
                // group, position 2 wraps to 0.
                rowIdx = (rowIdx + 1) % currentColItemCount;
                selectIndex = rowIdx + colIdx * itemRowCount;
                RefreshButtonStatus();
            }

            if (BipedInputControl.isUp)
            {
                int rowIdx = selectIndex % itemRowCount;
                int colIdx = selectIndex / itemRowCount;
                // Up stops at the first group, and the sound plays only when the group actually
                // changes.
                if (colIdx - 1 >= 0)
                {
                    MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Select_Vertical", this.gameObject);
                    colIdx--;
                }

                selectIndex = rowIdx + colIdx * itemRowCount;
                RefreshButtonStatus();
            }
            if (BipedInputControl.isDown)
            {
                int rowIdx = selectIndex % itemRowCount;
                int colIdx = selectIndex / itemRowCount;
                int colCount = Mathf.Max(0, listCurLvSavepoint.Count - 1) / itemRowCount;
                if (colIdx + 1 <= colCount)
                {
                    colIdx++;
                    MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Select_Vertical", this.gameObject);
                }

                // The index is clamped to the last save point when the lower group is shorter:
                // from index 2 with 5 items, 2+3 = 5 becomes 4. With an empty list the clamp gives
                // -1.
                selectIndex = Mathf.Min(rowIdx + colIdx * itemRowCount, listCurLvSavepoint.Count - 1);
                RefreshButtonStatus();
            }

            // Submit loads only when selectIndex lies inside the item array, so a -1 from an empty
            // list loads nothing.
            if (BipedInputControl.isSubmit && selectIndex < arrSavePointItem.Length && selectIndex >= 0)
            {
                arrSavePointItem[selectIndex].LoadSavePoint();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Rebuilds listCurLvSavepoint for the given level; a negative id leaves the list
        /// untouched.
        /// </summary>
        private void InitSavePointList(int nLevelId)
        {
            if (nLevelId >= 0)
            {
                listCurLvSavepoint.Clear();
                if (Game.hasAuthority)
                {
                    // The authority filters the archived save points by level id.
                    for (int i = 0; i < ArchiveManager.data.SavePoints.Count; i++)
                    {
                        if (ArchiveManager.data.SavePoints[i].LevelID == nLevelId)
                        {
                            listCurLvSavepoint.Add(ArchiveManager.data.SavePoints[i]);
                        }
                    }
                }
                else
                {
                    // Other peers decode GlobalSyncUI.savePoints, where a set bit n means save
                    // point n exists: 5 (binary 101) yields save points 0 and 2. Their LevelID
                    // comes from the room's selected level rather than from nLevelId.
                    int bitStr = GlobalSyncUI.savePoints;
                    int bitCount = 0;
                    while(bitStr != 0)
                    {
                        if((bitStr & 1) != 0)
                        {
                            LevelSavePoint savePoint = new LevelSavePoint();
                            savePoint.LevelID = (int)SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected;
                            savePoint.SavePoint = bitCount;
                            listCurLvSavepoint.Add(savePoint);
                        }
                        bitStr = bitStr >> 1;
                        bitCount++;
                    }
                }
                // Sorting by SavePoint ascending matches the bit order of the decoded list, so
                // authority and peers order entries the same way for the shared index.
                listCurLvSavepoint.Sort((LevelSavePoint p1, LevelSavePoint p2) => p1.SavePoint.CompareTo(p2.SavePoint));
            }
        }
        /// <summary>
        /// Selects only the item at selectIndex and deselects the rest; an index outside the array
        /// leaves every item deselected.
        /// </summary>
        public void RefreshButtonStatus()
        {
            if (arrSavePointItem == null)
            {
                return;
            }
            for (int i = 0; i < arrSavePointItem.Length; i++)
            {
                if (i == selectIndex)
                {
                    arrSavePointItem[i].OnSelect();
                }
                else
                {
                    arrSavePointItem[i].OnDeSelect();
                }
            }
        }
        /// <summary>
        /// Resets the selection to the first item, gives each item its save point or clears items
        /// beyond the list, then redraws each item and the highlight.
        /// </summary>
        public void RefreshSavePointsView()
        {
            selectIndex = 0;
            for (int i = 0; i < arrSavePointItem.Length; i++)
            {
                if (listCurLvSavepoint != null && i < listCurLvSavepoint.Count)
                {
                    arrSavePointItem[i].SetSavepointItemData(listCurLvSavepoint[i], i);
                }
                else
                {
                    arrSavePointItem[i].ClearSavepointItemData();
                }
                arrSavePointItem[i].RefreshSavePointItemViewData();
            }
            RefreshButtonStatus();
        }
    }
}
