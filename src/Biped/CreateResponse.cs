namespace Biped
{
    /// <summary>
    /// Result of a room creation. The values are those of the lobby results it is cast from
    /// (Photon's EResult and the Steam result), so OK is 1 and Fail is 2.
    /// </summary>
    public enum CreateResponse
    {
        k_EResultOK = 1,
        k_EResultFail = 2,
        k_EResultTimeout = 16,
    }
}
