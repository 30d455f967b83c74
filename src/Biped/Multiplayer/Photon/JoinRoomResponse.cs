/*
 * Pairs the result code of a join-room request with the Photon room, which stays null unless one
 * is passed.
 */
using Photon.Realtime;

namespace Biped.Multiplayer.Photon
{
    public struct JoinRoomResponse
    {
        public readonly EResult ResultCode;
        public readonly Room Room;

        public JoinRoomResponse(EResult resultcode, Room room = null)
        {
            ResultCode = resultcode;
            Room = room;
        }
    }
}
