/*
 * Pairs the result code of a join-random-room request with the Photon room, which stays null
 * unless one is passed.
 */
using Photon.Realtime;

namespace Biped.Multiplayer.Photon
{
    public struct JoinRandomRoomResponse
    {
        public readonly EResult ResultCode;
        public readonly Room Room;

        public JoinRandomRoomResponse(EResult resultcode, Room room = null)
        {
            ResultCode = resultcode;
            Room = room;
        }
    }
}
