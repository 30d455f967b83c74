namespace Biped
{
    /// <summary>
    /// Handler of EventManager and MessageManager; ev is the data sent with the event.
    /// </summary>
    public delegate void OnEventDelegate(object ev);

    /// <summary>
    /// Global event ids. The operations sent by menus come first; EventManager.SendEvent(EventBase)
    /// passes on only events from EModelStart on.
    /// </summary>
    public enum EEvent
    {
        ECreateLocalOp,
        ECreateNetGameOp,
        EJoinNetGameOp,
        EQuickGame,
        ELeaveRoomOp,
        ELobbyReadyOp,
        EChangeLevelOp,
        EStartGameOp,
        ELeaveGameOp,
        EForInviteFriends,

        EModelStart,
        EUINotify,
        EUIReset,
        ENavChange,
        ELanguageChange,
        EControllerTypeChange,
        EOutfitChange,
        EOutfitUnLock,
        ESaveTrigger,
        ELoadSavePoint,
        ETakenUnique,
        EAutoTakeTrackCoin,
        EChallengeStart,
        EChallengeOver,

        ELevelAwake,
        ELevelStart,
        ELevelSnapInit,
        ELevelLoadProcess,
        EAllLoadFinish,
        ELevelFinish,
        ELevelUIFinish,
        ELevelTerm,
        ELevelUnLoadFinish,

        ELobbyCreate,
        ELobbyEnter,
        ELobbySearch,
        ELobbyHostSucc,
        ELobbyOtherEnter,
        ELobbyOtherLeave,
        ELobbyJoinRequest,
        ELobbyInviteReceive,
        ELobbyClientRoomInfo,
        ELobbyUpdateUserInfo,
        ERoomListChanged,
        ESteamLogout,
        ESteamP2PRequest,
        ESteamTrophyRegister,
        ELostConnect,
        EAddPeer,
        ERemovePeer,
        EKeepAlive,
        EGameVaildCheck,
        ESvrStartGame,
    }

    public enum SceneOp
    {
        Load,
        UnLoad,
    }
}
