/*
 * Represents one connected peer: its id, a connection index, load and acknowledgement progress,
 * and a keep-alive time. Connection indices come from static state shared by all hosts.
 */
using UnityEngine;
using System.Collections.Generic;
namespace Biped
{
    public class NetHost
    {
        public static int nextConnectIdx = 1;
        public static Queue<int> idleIdx = new Queue<int>();
        public ulong peerID;
        public int connectIdx;
        public bool loadFinish;
        public int ackFrame = -1;
        public int frameGap;
        public int lastUseInput;
        public int lastRecvInput;
        public float KeepAlive;
        public object connectObject;

        public NetHost(ulong peer)
        {
            peerID  = peer;

            // Indices queued in idleIdx are reused first. Otherwise nextConnectIdx is
            // pre-incremented, so after Reset the first new host gets 2.
            if (idleIdx.Count > 0)
            {
                connectIdx = idleIdx.Dequeue();
            }
            else
            {
                connectIdx = ++nextConnectIdx;
            }

            // Starts the keep-alive clock at creation time.
            KeepAlive = Timestamp.curRealTime;
        }

        public static void Reset()
        {
            idleIdx.Clear();
            nextConnectIdx = 1;
        }

        public bool inLevel { get { return loadFinish; } }
    }
}
