/*
 * Declares voice-room states, from NoneState at 0 through joining, in-room and quitting.
 */
namespace Biped
{
	public enum VoiceRoomState
	{
		NoneState = 0,
		JoinRoomState,
		InRoomState,
		QuitRoomState
	}
}
