namespace Biped
{
    /// <summary>
    /// States of the GameState machine; sent as int between peers (SCLoadFinishMessage.svrState_).
    /// </summary>
    public enum EGameState
    {
        Idle,
        Init,
        LocalRoom,
        LocalGame,
        LobbyConnect,
        RoomSvr,
        RoomClient,
        GameLoading,
        GameSvr,
        GameClient,
        Store,
    }

    /// <summary>
    /// Why a level is left; sent with ELeaveGameOp.
    /// </summary>
    public enum ELeaveReason
    {
        LevelFinish,
        LevelAbort,
        LostConn,
        LEGame,
        BackToMenu,
    }

    /// <summary>
    /// Another name of the state outside any room, where a failed join (LobbyConnectState's P2P
    /// time-out) leaves the game.
    /// </summary>
    public static class CloudVolatileState
    {
        public const EGameState Lobby = EGameState.Idle;
    }

    /// <summary>
    /// Another name of the state of a host choosing a level in an online room.
    /// </summary>
    public static class GameWorld
    {
        public static class State
        {
            public const EGameState Menu = EGameState.RoomSvr;
        }
    }
}
