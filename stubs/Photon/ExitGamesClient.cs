// Stand-in for the ExitGames Photon client library (ExitGames.Client.Photon): the property table,
// peer states, send options and received events.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    /// <summary>Property table; reading a missing key gives null.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable()
        {
        }

        public Hashtable(IDictionary<object, object> other) : base(other)
        {
        }

        public new object this[object key]
        {
            get
            {
                object value;
                return TryGetValue(key, out value) ? value : null;
            }
            set
            {
                base[key] = value;
            }
        }
    }

    public enum PeerStateValue : byte
    {
        Disconnected = 0,
        Connecting = 1,
        Connected = 3,
        Disconnecting = 4,
    }

    public struct SendOptions
    {
        public static readonly SendOptions SendReliable = new SendOptions { Reliability = true };
        public static readonly SendOptions SendUnreliable = new SendOptions { Reliability = false };

        public bool Reliability;
    }

    public class EventData
    {
        public byte Code;
        public int Sender;
        public object CustomData;
    }
}
