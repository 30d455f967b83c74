namespace Biped
{
    /// <summary>
    /// Names for the SearchRet values of a room search, as the search dialog compares them.
    /// </summary>
    public static class LobbyRoomSearchReturnStatus
    {
        public const SearchRet OK = SearchRet.SearchSucc;
    }
}
