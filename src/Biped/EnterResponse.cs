namespace Biped
{
    /// <summary>
    /// Result of entering a room. Success is 1, as the Steam room-enter response and Photon's
    /// EResult.k_EResultOK it is cast from; the Steam responses keep their numbers, and the
    /// game's own checks follow them.
    /// </summary>
    public enum EnterResponse
    {
        k_EChatRoomEnterResponseSuccess = 1,
        k_EChatRoomEnterResponseDoesntExist = 2,
        k_EChatRoomEnterResponseNotAllowed = 3,
        k_EChatRoomEnterResponseFull = 4,
        k_EChatRoomEnterResponseError = 5,
        k_EChatRoomEnterConnFail = 100,
        k_EChatRoomGameVersionMatchFail = 101,
        k_EChatRoomGameP2PRegionDiff = 102,
    }
}
