// Stand-in for Steamworks.NET SteamNetworking (peer-to-peer packets): a packet sent to a user is
// kept in that user's queue in this process; the local user reads its own queue. Nothing leaves
// the machine.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamNetworking
    {
        struct Packet
        {
            public CSteamID sender;
            public byte[] data;
        }

        static readonly Dictionary<ulong, Queue<Packet>> queues = new Dictionary<ulong, Queue<Packet>>();
        static readonly HashSet<ulong> sessions = new HashSet<ulong>();

        static Queue<Packet> QueueOf(ulong user)
        {
            Queue<Packet> q;
            if (!queues.TryGetValue(user, out q))
            {
                q = new Queue<Packet>();
                queues[user] = q;
            }
            return q;
        }

        public static bool SendP2PPacket(CSteamID steamIDRemote, byte[] pubData, uint cubData, EP2PSend eP2PSendType, int nChannel = 0)
        {
            if (pubData == null || cubData > pubData.Length)
                return false;
            var copy = new byte[cubData];
            Array.Copy(pubData, copy, cubData);
            lock (queues)
            {
                QueueOf(steamIDRemote.m_SteamID).Enqueue(new Packet { sender = LocalUser.Id, data = copy });
            }
            return true;
        }

        public static bool IsP2PPacketAvailable(out uint pcubMsgSize, int nChannel = 0)
        {
            lock (queues)
            {
                var q = QueueOf(LocalUser.Id.m_SteamID);
                pcubMsgSize = q.Count > 0 ? (uint)q.Peek().data.Length : 0;
                return q.Count > 0;
            }
        }

        /// <summary>Takes the oldest packet for the local user; it is dropped if it does not fit.</summary>
        public static bool ReadP2PPacket(byte[] pubDest, uint cubDest, out uint pcubMsgSize, out CSteamID psteamIDRemote, int nChannel = 0)
        {
            lock (queues)
            {
                var q = QueueOf(LocalUser.Id.m_SteamID);
                pcubMsgSize = 0;
                psteamIDRemote = new CSteamID(0);
                if (q.Count == 0)
                    return false;
                var p = q.Dequeue();
                if (p.data.Length > cubDest || p.data.Length > pubDest.Length)
                    return false;
                Array.Copy(p.data, pubDest, p.data.Length);
                pcubMsgSize = (uint)p.data.Length;
                psteamIDRemote = p.sender;
                return true;
            }
        }

        public static bool AcceptP2PSessionWithUser(CSteamID steamIDRemote)
        {
            lock (queues)
            {
                sessions.Add(steamIDRemote.m_SteamID);
            }
            return true;
        }

        public static bool CloseP2PSessionWithUser(CSteamID steamIDRemote)
        {
            lock (queues)
            {
                return sessions.Remove(steamIDRemote.m_SteamID);
            }
        }
    }
}
