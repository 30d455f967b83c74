/*
 * Declares a delegate that receives a Steamworks LobbyCreated_t result for lobby-creation events.
 */
using Steamworks;

namespace Biped.Lobby.SteamLobby
{
	public delegate void LobbyCreateEvent(LobbyCreated_t createdT);
}
