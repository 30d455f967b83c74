/*
 * Holds one lobby room's Photon RoomInfo with its identifiers, host nickname and origin, and
 * formats them as a one-line bracketed label.
 */
using System;
using ExitGames.Client.Photon;
using Photon.Realtime;
using Biped.Multiplayer.Photon;

namespace Biped.Lobby
{
    [Serializable]
    public struct LobbyRoomInfo
    {
        public RoomInfo RoomInfo;
        public string RoomId;       //platform id
        public string RoomName;     //发送给其他人查询的id
        public string RoomSeq;      //序列id
        public string ServerId;     //分服id
        public string PlayerNick;
        public bool isFromLevelEditor;
        public Platform platform;

        public override string ToString()
        {
            // Null fields print as empty quotes, because string concatenation treats null as an
            // empty string.
            return "[Room \"" + RoomSeq + "\" \"" + RoomName + "\" (ID: \"" + RoomId + "\") by \"" + PlayerNick + "\" (ID: \"" + ServerId + "\")]";
        }
    }
}
