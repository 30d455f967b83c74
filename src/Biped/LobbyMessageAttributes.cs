/*
 * Attributes that mark a class as a lobby message sink and a method as the handler for one lobby
 * command, whose ID the method attribute stores.
 */
using Biped.Lobby;
using Biped.Lobby.SteamLobby;
using System;
using Steamworks;
using UnityEngine;

namespace Biped
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class LobbyMessageSinkAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method, Inherited = true)]
    public class LobbyMessageHandlerAttribute : Attribute
    {
        public dorbero.CS_CMD_ID ID;

        public LobbyMessageHandlerAttribute(dorbero.CS_CMD_ID cmd)
        {
            ID = cmd;
        }
    }
}
