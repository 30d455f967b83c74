/*
 * Declares two result codes, OK as 1 and Fail as 2; no member has the value zero.
 */
namespace Biped.Multiplayer.Photon
{
	public enum EResult
	{
		k_EResultOK = 1,
		k_EResultFail = 2
	}
}
