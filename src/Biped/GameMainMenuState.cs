/*
 * Main-menu state that starts UI music on entry and, while active, listens for four lobby events:
 * friend join requests, received invites, lobby entry results and client room info. EnterState
 * registers the handlers, and ExitState removes each one with an equal delegate, so they only fire
 * while this state is current. A join request leaves any local room and then calls
 * LobbySystem.JoinRoom. An entry result either stores the room sequence or shows a localized hint
 * popup. Room info switches to a play-mode panel, and an invite opens a yes/no dialog wired to the
 * invite's own actions.
 */
using UnityEngine;

using Steamworks;

namespace Biped
{
    public class GameMainMenuState : GameMenuState
    {
        public override GameMenuStateType mainMenuState
        {
            get
            {
                return GameMenuStateType.Game_MenuState_MainMenu;
            }
        }

        public override void EnterState(GameMenuStateType state)
        {
            base.EnterState(state);

            // When GetInstance returns null, music is skipped but the lobby events below are still
            // registered.
            if (MonoSingleton<SoundManager>.GetInstance() != null)
            {
                MonoSingleton<SoundManager>.GetInstance().PlayUIMusic();
            }
            
            // Each registration is paired with a RemoveEvent in ExitState that passes a new
            // delegate for the same method. Delegate equality lets those removals match.
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELobbyJoinRequest, new OnEventDelegate(OnJoinRequest), true);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELobbyInviteReceive, new OnEventDelegate(OnInviteReceive), true);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELobbyEnter, new OnEventDelegate(OnEnterLobby), true);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELobbyClientRoomInfo, new OnEventDelegate(OnLobbyClientRoomInfo), true);
        }

        public override void ExitState()
        {
            base.ExitState();

            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELobbyJoinRequest, new OnEventDelegate(OnJoinRequest));
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELobbyInviteReceive, new OnEventDelegate(OnInviteReceive));
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELobbyEnter, new OnEventDelegate(OnEnterLobby));
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELobbyClientRoomInfo, new OnEventDelegate(OnLobbyClientRoomInfo));
        }

        private void OnJoinRequest(object evt)
        {
            LobbyJoinRequest request = evt as LobbyJoinRequest;
            // The payload is expected to be a LobbyJoinRequest. Only a positive friend id starts a
            // join; zero or a negative id ignores the request.
            if (request.m_IDFriend > 0)
            {
                // From a local room, the room is left and the menu is reset to the Facebook node
                // of the main menu before joining. From any other game state, the join goes ahead
                // directly.
                if (GameState.CurState() == EGameState.LocalRoom)
                {
                    SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELeaveRoomOp, false);
                    GameMenuManager.GetInstance().SetGameMenuState(GameMenuStateType.Game_MenuState_MainMenu);
                    GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_Facebook);
                }
                SimpleSingleton<LobbySystem>.Instance.JoinRoom(request.m_LobbyID, true);
            }
        }

        private void OnLobbyClientRoomInfo(object evt)
        {
            // The menu that receives the play-mode panel depends on whether the workshop browser
            // is showing. Each branch shows one play-mode child and hides the other panels of that
            // same menu, leaving only the play-mode panel open.
            if (GameMenuManager.GetInstance().IsMenuShow(GameMenuType.Game_Menu_WorkshopBrowser))
            {
                GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_WorkshopBrowser);
                GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser, ChildMenuType.ChildMenu_WorkshopLevelList_PlayMode);
                GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser, ChildMenuType.ChildMenu_FaceBook_Main_Panel);
                GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser, ChildMenuType.ChildMenu_WorkshopGameModeSelection);
                GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser, ChildMenuType.ChildMenu_OnlineModePanel);
                GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser, ChildMenuType.ChildMenu_PlayerWaiting);
                GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_WorkshopBrowser, ChildMenuType.ChildMenu_WorkshopPopUp_RoomId);
            }
            else
            {
                GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_Facebook);
                GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_LevelList_PlayMode);
                GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_FaceBook_Main_Panel);
                GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_ModeSelectionPanel);
                GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_OnlineModePanel);
                GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_PlayerWaiting);
                GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_OnlineModePanel);
                GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_PopUp_RoomId);
                GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_SocialPopup);
                GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_RegionPanel);
            }
        }

        private void OnEnterLobby(object evt)
        {
            LobbyRoomEnterEvent roomEnterEvent = evt as LobbyRoomEnterEvent;
            // Only success stores the room sequence and retitles an open room-id popup. Each known
            // failure code maps to its own localized hint, and any other response falls through to
            // the wrong-room-id hint.
            if (roomEnterEvent.response == EnterResponse.k_EChatRoomEnterResponseSuccess)
            {
                GameUIBaseNode uiNode = GameMenuManager.GetInstance().GetUINode(GameMenuType.Game_Menu_Facebook);
                if (uiNode != null)
                {
                    // The title is changed only when the child exists as a PopupRoomIdDialogNode
                    // and is visible. Otherwise that step is skipped, but the room id below is
                    // still stored.
                    GameUIChildNode childNode = uiNode.GetChildNodeByChildType(ChildMenuType.ChildMenu_PopUp_RoomId);
                    PopupRoomIdDialogNode dialog = childNode as PopupRoomIdDialogNode;
                    if (dialog != null && dialog.IsVisible())
                    {
                        dialog.SetTitleText(SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Connect_To_Host"));
                    }
                }

                GameUIDataUtil.GetInstance().SetOnlineRoomId(roomEnterEvent.roomSeq);
            }
            else if (roomEnterEvent.response == EnterResponse.k_EChatRoomEnterResponseFull)
            {
                GameMenuManager.GetInstance().Popup(PopupType.Hint, "", SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Room_Full"), null, null, null, 2, PopupIconType.None);
            }
            else if (roomEnterEvent.response == EnterResponse.k_EChatRoomEnterResponseNotAllowed)
            {
                GameMenuManager.GetInstance().Popup(PopupType.Hint, "", SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Room_Not_Available"), null, null, null, 2, PopupIconType.None);
            }
            else if (roomEnterEvent.response == EnterResponse.k_EChatRoomGameVersionMatchFail)
            {
                GameMenuManager.GetInstance().Popup(PopupType.Hint, "", SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Connect_Check_Version"), null, null, null, 2, PopupIconType.None);
            }
            else if (roomEnterEvent.response == EnterResponse.k_EChatRoomGameP2PRegionDiff)
            {
                GameMenuManager.GetInstance().Popup(PopupType.Hint, "", SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Online_Wrong_Area"), null, null, null, 2, PopupIconType.None);
            }
            else
            {
                GameMenuManager.GetInstance().Popup(PopupType.Hint, "", SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Wrong_RoomID"), null, null, null, 2, PopupIconType.None);
            }
        }

        private void OnInviteReceive(object ev)
        {
            LobbyInviteReceive inviteReceive = ev as LobbyInviteReceive;

            // Payloads that are not a LobbyInviteReceive are dropped here.
            if (inviteReceive == null)
            {
                return;
            }

            string info = SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Accept_Invite");

            // Only the literal "{0}" is replaced with the friend's nickname, using string.Replace
            // rather than string.Format. Any other braces in the localized text are left as they
            // are.
            info = info.Replace("{0}", inviteReceive.nicknameFriend);

            // The action, label and joystick icon arrays are parallel. Index 0 pairs reject with
            // No and button B, and index 1 pairs accept with Yes and button A, so reordering one
            // array means reordering all three.
            GameMenuManager.GetInstance().Popup(
                PopupType.Dialog,
                "",
                info,
                new System.Action[] { inviteReceive.rejectAction, inviteReceive.acceptAction },
                new string[] { "Button_No", "Button_Yes" },
                new JoystickIcon[] { JoystickIcon.ButtonB, JoystickIcon.ButtonA },
                -1,
                PopupIconType.None);
        }
    } 
}
