/*
 * Lists command identifiers as one enum whose values are implicit and run from zero in declaration
 * order, so inserting a member shifts every later value.
 */
namespace Biped.GameCmd
{
	public enum GameCommadType
	{
		CMD_HELP,
		CMD_MOVETOCHECKPOINT,
		CMD_SIMPLEMOVE,
		CMD_LOAD,
		CMD_LOCK,
		CMD_UNLOCK,
		CMD_RELOADJSON,
		CMD_ENABLELEVELTICK,
		CMD_ENABLEGAMEOBJECT,

		CMD_SHADOW_RESOLUTION,
		CMD_FINISH,

		CMD_CLEAR,
		CMD_LMMTEST,

		CMD_ADDCOIN,
		CMD_CHALLENGE,
		CMD_CLEARSTAT,
		CMD_COUNT,
		CMD_DELEGATE,
	}
}
