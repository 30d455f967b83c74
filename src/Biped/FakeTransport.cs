/*
 * Acts as a transport that never connects. Starting a server or joining a game reports an error
 * string through the supplied callback. The other lifecycle calls only log the class name and the
 * call, and every send method discards its data. It still drives SimpleSingleton<SnapShotMgr> from
 * both Unity loops, so snapshot processing keeps running with no network.
 */
using UnityEngine;

namespace Biped
{
    public class FakeTransport : NetTransport
    {
        public override void Init() { Debug.Log($"{GetType().Name} :: Init()"); }

        public override void StartServer(OnStartHostDelegate callback)
        {
            Debug.Log($"{GetType().Name} :: StartServer()");
            // The callback is optional here and a null one is skipped; the real transports pass
            // null to mean success, while this one passes a non-null error.
            if (callback != null)
                callback("Can not start Server using a fake transport.");
        }

        public override void StopServer() { Debug.Log($"{GetType().Name} :: StopServer()"); }

        public override void JoinGame(ulong peerId, OnJoinGameDelegate callback)
        {
            Debug.Log($"{GetType().Name} :: Init(peerId: {peerId})");
            if (callback != null)
                callback(peerId, "Can not join game using a fake transport.");
        }

        public override void LeaveGame()
        {
            Debug.Log($"{GetType().Name} :: LeaveGame()");
        }

        public override void SendReliable(NetHost host, byte[] data, int len)
        {

        }

        public override void SendUnreliable(NetHost host, byte[] data, int len)
        {

        }

        public override void SendReliableSS(NetHost host, byte[] data, int len, int NumTick)
        {

        }

        public override void SendUnreliableSS(NetHost host, byte[] data, int len, int NumTick)
        {

        }

        public override void CloseConnection(NetHost host)
        {
            // host is dereferenced for the log line, so it must not be null.
            Debug.Log($"{GetType().Name} :: CloseConnection(host: {host.peerID})");
        }


        public void Update()
        {
            // Because this runs from both Update and FixedUpdate, SnapShotMgr.Update runs once per
            // rendered frame and once per physics step.
            SimpleSingleton<SnapShotMgr>.Instance.Update();
        }

        private void FixedUpdate()
        {
            SimpleSingleton<SnapShotMgr>.Instance.Update();

        }
    }
}
