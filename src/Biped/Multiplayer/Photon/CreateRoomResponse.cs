/*
 * Pairs the result code of a room-creation request with the Photon room, which stays null unless
 * one is passed.
 */
using Photon.Realtime;

namespace Biped.Multiplayer.Photon
{
    public struct CreateRoomResponse
    {
        public readonly EResult ResultCode;
        public readonly Room Room;

        public CreateRoomResponse(EResult resultcode, Room room = null)
        {
            ResultCode = resultcode;
            Room = room;
        }
    }
}
