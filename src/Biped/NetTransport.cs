/*
 * Defines the contract each transport component implements: lifecycle calls for hosting and
 * joining, reliable and unreliable sends addressed by NetHost, and connection closing. StartServer
 * and JoinGame report their outcome through the delegates, where the transports pass a null error
 * on success.
 */
using UnityEngine;

namespace Biped
{
    public abstract class NetTransport : MonoBehaviour
    {
        public delegate void OnConnectDelegate(object connectionId);
        public delegate void OnDisconnectDelegate(object connectionId);
        public delegate void OnJoinGameDelegate(ulong peerID, string error);
        public delegate void OnStartHostDelegate(string error);

        public abstract void Init();

        public abstract void StartServer(OnStartHostDelegate callback);
        public abstract void StopServer();

        public abstract void JoinGame(ulong peerID, OnJoinGameDelegate callback);
        public abstract void LeaveGame();

        public abstract void SendReliable(NetHost host, byte[] data, int len);
        public abstract void SendUnreliable(NetHost host, byte[] data, int len);
        public abstract void SendUnreliableSS(NetHost host, byte[] data, int len, int NumTick);
        public abstract void SendReliableSS(NetHost host, byte[] data, int len, int NumTick);
        public abstract void CloseConnection(NetHost host);

        /// <summary>
        /// Returns true only when the given peer id equals host.peerID; host must not be null.
        /// </summary>
        public bool IsPeerConnection(ulong peer, NetHost host)
        {
            return peer == host.peerID;
        }

    }
}
