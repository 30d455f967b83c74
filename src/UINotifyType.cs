/// <summary>
/// UI notices sent with EEvent.EUINotify (UINoitfyParam.notifyType).
/// </summary>
public enum UINotifyType
{
    UI_NetInGame_DisConnect,
    UI_NetRoom_OwnerCancel,
    UI_NetInRoom_DisConnect,
    UI_NetGame_OwnerAbort,
    UI_NetGame_LoadingDisConnect,
    UI_NetLobby_PlayerLeave,
    UI_NetLobby_P2PFail,
    UI_InGame_SteamLogOut,
    UI_InRoom_SteamLogOut,
    UI_GLAXY_OVERLAY_DISABLE,
    UI_LOBBY_SINGNIN_FAIL,
    UI_EOS_LOGIN_FAIL,
    UI_EOS_LINK_CANCEL,
}
