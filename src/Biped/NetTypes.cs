/*
 * Defines the networking contracts and records. An INetComponent captures its state into a
 * SnapShot, receives or applies states tagged with tick ids, and takes a begin/end pair with their
 * ticks and a float mix. An INetState keeps an index, attaches to a snapshot, encodes to a
 * WriteStream and decodes from a ReadStream, and offers delta, re-delta and assign operations
 * against other states. The enums number net events, message ids, operations, QoS phases and
 * search results.
 */
namespace Biped
{
    public delegate void GameMessageDelete(NetHost host, Message message);

    public interface INetComponent
    {
        void RecvState(INetState state, int remoteTickID);
        void ApplyState(INetState state, int tickID);
        INetState CaptureState(SnapShot shot);
        void RecvLerpState(INetState begin, INetState end, int beginTick, int endTick, float mix);
    }

    public interface INetState
    {
        int Idx();
        void SetIdx(int idx);
        void AttachTo(SnapShot snap);
        SnapShot GetAttached();
        void Encode(WriteStream stream);
        void Decode(ReadStream stream);
        void Reset();
        INetState DumpCreate(SnapShot dumpTo);
        INetState TryDelta(INetState st, SnapShot deltaTo);
        INetState TryReDelta(INetState delta, SnapShot result);
        bool HasDelta(INetState other);
        void Assign(INetState other);
    }

    public struct LostConnectionParams
    {
        public int ConnectIdx;
        public bool PlayerLeftGame;
    }

    internal struct LostStat
    {
        public uint seq;
        public float sendTime;
    }

    public enum NetEventType
    {
        NewMsg,
        P2PConnect,
        NetException,
    }

    public enum NetMsgId
    {
        C2SHello,
        S2CHello,
        LobbyInfo,
        StartGame,
        RoomCancel,
        GameCancel,
        LoadSavePoint,
        PauseGame,
        Stop,
        KeepAlive,
        C2SReady,
        S2CReady,
        ChangeLevel,
        ZlibMessage,
        C2SLoadFinish,
        S2CLoadFinish,
        SnapAck,
        PacketBunch,
        FullState,
        LevelUnlock,
        InLevelMsgBegin,
        DeltaState,
        FrameInput,
        QuickChat,
        CameraSync,
        DialogHide,
        DialogShow,
        LevelComplete,
        GameNotice,
        LeaveFinisNode,
        /// <summary>
        /// Equals 30, the number of ids before it. Ids are positional, so inserting one renumbers
        /// every later id, including InLevelMsgBegin at 20.
        /// </summary>
        Max,
    }

    public struct NetSend
    {
        public byte[] data;
        public int dataLen;
        public bool Reliable;
    }

    /// <summary>
    /// Each member is a single bit: Postion | Rotation is 3, and all four together make 15.
    /// </summary>
    internal enum ObjStateFlag
    {
        Postion = 1 << 0,
        Rotation = 1 << 1,
        LineVel = 1 << 2,
        angularVel = 1 << 3,
    }

    public enum OpType
    {
        OpAdd,
        OpUpdate,
        OpSub,
    }

    public enum QosState
    {
        Connect,
        Qos,
        End,
    }

    public enum SearchRet
    {
        SearchSucc,
        VersionMatchFail,
        FriendOnly,
        DiffRegion,
        NoSlot,
        NotFound,
        ConnectFail,
        Blocked,
    }

    public static class STREAMConstants
    {
        public const int MaxStringLength = 255;
        /// <summary>
        /// The stream error codes are fixed at 0 to 3, with STREAM_ERROR_NONE as 0.
        /// </summary>
        public const int STREAM_ERROR_NONE = 0;
        public const int STREAM_ERROR_OVERFLOW = 1;
        public const int STREAM_ERROR_ALIGNMENT = 2;
        public const int STREAM_ERROR_VALUE_OUT_OF_RANGE = 3;
    }

    /// <summary>
    /// One input sample: its tick id plus the left and right 2D inputs.
    /// </summary>
    [System.Serializable]
    public struct SequenceInputInfo
    {
        public int tickID;
        public UnityEngine.Vector2 leftInput;
        public UnityEngine.Vector2 rightInput;
    }
}
