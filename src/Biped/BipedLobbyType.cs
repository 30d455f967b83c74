namespace Biped
{
    /// <summary>
    /// Who may join a created room; only FriendOnly changes what the lobbies do (room data C1 = "1").
    /// </summary>
    public enum BipedLobbyType
    {
        Public,
        Friends,
        FriendOnly,
    }
}
