/*
 * Parent node of the level-list menu that switches between three views: the item list with its
 * selection area, the drop list, and the play-mode panel. On show it hides every child and reopens
 * the item list and selection area only when coming back from gameplay or from the store.
 * Button-down and data-setting events carry a ChildMenuType in nParam and are routed to the
 * matching open or hide method. Animation-state events are forwarded by GameObject name to the
 * child that raised them.
 */
using UnityEngine;
using UnityEngine.UI;
using Biped.Multiplayer.Photon;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

namespace Biped
{
    public class LevelListUINode : GameUIBaseNode
    {
        private Dictionary<ChildMenuType, GameUIChildNode> dicChildNode = new Dictionary<ChildMenuType, GameUIChildNode>();
        public override GameMenuType menuType
        {
            get
            {
                return GameMenuType.Game_Menu_Level_List;
            }
        }
        public override void InitShowMenu()
        {
            base.InitShowMenu();
            HideAllChildNode();
            // A Gaming previous state and a Store previous top node lead to the same layout;
            // anything else starts with all three list children hidden.
            if (GameMenuManager.GetInstance().GetPreMenuState() == GameMenuStateType.Game_MenuState_Gaming)
            {
                ShowChildNodeByChildType(ChildMenuType.ChildMenu_LevelList_LevelItemList);
                ShowChildNodeByChildType(ChildMenuType.ChildMenu_LevelList_LevelSelection);
                HideChildNodeByChildType(ChildMenuType.ChildMenu_LevelList_LevelDropList);
            }
            else if (GameMenuManager.GetInstance().GetPreTopMenuUiNodeType() == MenuUINodeState.Game_NodeState_Store)
            {
                ShowChildNodeByChildType(ChildMenuType.ChildMenu_LevelList_LevelItemList);
                ShowChildNodeByChildType(ChildMenuType.ChildMenu_LevelList_LevelSelection);
                HideChildNodeByChildType(ChildMenuType.ChildMenu_LevelList_LevelDropList);
            }
            else
            {
                HideChildNodeByChildType(ChildMenuType.ChildMenu_LevelList_LevelItemList);
                HideChildNodeByChildType(ChildMenuType.ChildMenu_LevelList_LevelSelection);
                HideChildNodeByChildType(ChildMenuType.ChildMenu_LevelList_LevelDropList);
            }

            // HandleAnimStateEvent serves both the exit and the init animation events.
            RegisterMenuEvent(MenuEventType.Evt_Button_Down, HandleButtonDownEvent);
            RegisterMenuEvent(MenuEventType.Evt_AnimState_Exit, HandleAnimStateEvent);
            RegisterMenuEvent(MenuEventType.Evt_AnimState_Init, HandleAnimStateEvent);
        }

        /// <summary>
        /// nParam is cast to ChildMenuType to pick the view to open; UnlockLevel, LevelSelection
        /// and any other value are accepted and ignored.
        /// </summary>
        public void HandleButtonDownEvent(MenuEventType evtType, int nParam, string strParam)
        {
            switch ((ChildMenuType)nParam)
            {
                case ChildMenuType.ChildMenu_LevelList_LevelDropList:
                    OpenLevelDropList(nParam, strParam);
                    break;
                case ChildMenuType.ChildMenu_LevelList_LevelItemList:
                    OpenLevelListItem(nParam, strParam);
                    break;
                case ChildMenuType.ChildMenu_LevelList_PlayMode:
                    OpenLevelPlayMode(nParam, strParam);
                    break;
                case ChildMenuType.ChildMenu_LevelList_UnlockLevel:
                case ChildMenuType.ChildMenu_LevelList_LevelSelection:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// UnlockLevel hides the unlock tips and PlayMode closes the play-mode panel; any other
        /// type is ignored.
        /// </summary>
        public override void HandleDataSettingEvent(MenuEventType evtType, int nParam, string strParam)
        {
            switch ((ChildMenuType)nParam)
            {
                case ChildMenuType.ChildMenu_LevelList_UnlockLevel:
                    HideUnlockLevelTips(nParam, strParam);
                    break;
                case ChildMenuType.ChildMenu_LevelList_PlayMode:
                    HidePlayModePlane(nParam, strParam);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// strParam names the GameObject whose Animator raised the event, and every child whose
        /// GameObject has that name receives it. This is how LevelListPlayModeChildNode learns that
        /// its exit animation has finished.
        /// </summary>
        public void HandleAnimStateEvent(MenuEventType evtType, int nParam, string strParam)
        {
            for (int i = 0; i < listUiChildNodes.Count; ++i)
            {
                if (listUiChildNodes[i] != null 
                    && listUiChildNodes[i].gameObject != null
                    && listUiChildNodes[i].gameObject.name == strParam)
                {
                    listUiChildNodes[i].SendMenuEvent(evtType, nParam, strParam);
                }
            }
        }

        /// <summary>
        /// Each open method shows its own children and hides the others, so the play-mode panel,
        /// the drop list and the item list are never visible at the same time.
        /// </summary>
        public void OpenLevelListItem(int nParam, string strParam)
        {
            Debug.Log("OpenLevelListItem");
            ShowChildNodeByChildType(ChildMenuType.ChildMenu_LevelList_LevelItemList);
            ShowChildNodeByChildType(ChildMenuType.ChildMenu_LevelList_LevelSelection);
            HideChildNodeByChildType(ChildMenuType.ChildMenu_LevelList_LevelDropList);
            HideChildNodeByChildType(ChildMenuType.ChildMenu_LevelList_PlayMode);
        }

        public void HideUnlockLevelTips(int nParam, string strParam)
        {
            HideChildNodeByChildType(ChildMenuType.ChildMenu_LevelList_UnlockLevel);
        }

        public void HidePlayModePlane(int nParam, string strParam)
        {
            CloseChildNodeByChildType(ChildMenuType.ChildMenu_LevelList_PlayMode);
        }

        /// <summary>
        /// Shows only the drop list and hides the selection area, item list and play-mode panel.
        /// </summary>
        public void OpenLevelDropList(int nParam, string strParam)
        {
            Debug.Log("OpenLevelDropList");
            ShowChildNodeByChildType(ChildMenuType.ChildMenu_LevelList_LevelDropList);
            HideChildNodeByChildType(ChildMenuType.ChildMenu_LevelList_LevelSelection);
            HideChildNodeByChildType(ChildMenuType.ChildMenu_LevelList_LevelItemList);
            HideChildNodeByChildType(ChildMenuType.ChildMenu_LevelList_PlayMode);
        }

        /// <summary>
        /// Shows only the play-mode panel and hides the three list views.
        /// </summary>
        public void OpenLevelPlayMode(int nParam, string strParam)
        {
            Debug.Log("OpenLevelDropList");
            ShowChildNodeByChildType(ChildMenuType.ChildMenu_LevelList_PlayMode);
            HideChildNodeByChildType(ChildMenuType.ChildMenu_LevelList_LevelSelection);
            HideChildNodeByChildType(ChildMenuType.ChildMenu_LevelList_LevelItemList);
            HideChildNodeByChildType(ChildMenuType.ChildMenu_LevelList_LevelDropList);
        }
    }
}
