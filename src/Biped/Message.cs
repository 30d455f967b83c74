/*
 * Defines the game's network messages and how each is written to a WriteStream and read back from
 * a ReadStream. Every message carries a MsgHead; Message.Encode writes that head and then calls
 * the subclass's DoEncode. Each DoDecode must read fields in exactly the order its DoEncode writes
 * them, or every later field lands in the wrong place. Message.CreateMessage produces instances
 * either from the pooled MessageCreator singleton or by constructing a class chosen by NetMsgId,
 * then stamps the room ID and creation time. ZlibMessage carries a gzip-compressed payload, which
 * it inflates into a fixed buffer and exposes as a ReadStream.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.IO.Compression;

namespace Biped
{
    public static class StreamExtensions
    {
        /// <summary>
        /// Reads up to 16 KiB at a time into the shared static buffer and writes each chunk to
        /// output, stopping when Read returns 0. Neither stream is flushed, rewound or closed here.
        /// </summary>
        public static void CopyTo(Stream input, Stream output)
        {
            int bytesRead;
            while ((bytesRead = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, bytesRead);
            }
        }
        /// <summary>
        /// One 16 KiB buffer shared by every CopyTo call, so it is not allocated on each call.
        /// </summary>
        static byte[] buffer = new byte[16 * 1024];
    }

    /// <summary>
    /// Wraps a compressed block of bytes. DoDecode fills zipBuffer and dataLen, and
    /// UnCompressMessage then inflates them, so the two must be called in that order.
    /// </summary>
    public class ZlibMessage : Message
	{
		public ZlibMessage() : base(NetMsgId.ZlibMessage)
		{
			name = "ZlibMessage";
		}
		/// <summary>
		/// Written and read as the first int of the body. UnCompressMessage does not use it to size
		/// its output.
		/// </summary>
		public int orgLen = 0;
		/// <summary>
		/// Count of valid bytes at the start of zipBuffer. Decode keeps it between 0 and
		/// zipBuffer.Length.
		/// </summary>
		public int dataLen = 0;
		/// <summary>
		/// Fixed 32 KiB output area, which caps the inflated size that UnCompressMessage accepts.
		/// </summary>
		public byte[] unzipBuffer = new byte[32*1024];
		public byte[] zipBuffer = new byte[32*1024];
        /// <summary>
        /// The one ReadStream handed out by UnCompressMessage. Each call restarts it over
        /// unzipBuffer, so a caller must finish reading before the next call.
        /// </summary>
        public ReadStream readSteam = new ReadStream();
		public override void DoEncode(WriteStream stream)
		{
			stream.WriteInt(orgLen);
			stream.WriteInt(dataLen);
			stream.WriteBuffer(ref zipBuffer, dataLen);
		}

		public override void DoDecode(ReadStream stream)
		{
			stream.ReadInt(ref orgLen);
			stream.ReadInt(ref dataLen);
			// Rejects a length the buffer can't hold before any bytes are copied. For example, a
			// dataLen of 40000 is larger than 32768 and throws InvalidDataException.
			if (dataLen < 0 || dataLen > zipBuffer.Length)
				throw new InvalidDataException("ZlibMessage data length out of range: " + dataLen);
			stream.ReadBuffer(ref zipBuffer, dataLen);
		}

		/// <summary>
		/// Inflates zipBuffer[0..dataLen) with GZipStream into unzipBuffer. It returns the shared
		/// readSteam positioned over the first size bytes of that buffer.
		/// </summary>
		public ReadStream UnCompressMessage()
		{
			int size = 0;
			using (var inMs = new MemoryStream(zipBuffer, 0, dataLen))
			{
				using (GZipStream zipStream = new GZipStream(inMs, CompressionMode.Decompress))
				{
                    int cnt = 0;
                    // Reads at most 1024 bytes per call and never beyond the buffer's end. It
                    // stops when the stream reports end of data or the buffer is full.
                    while (size < unzipBuffer.Length && (cnt = zipStream.Read(unzipBuffer, size, Math.Min(1024, unzipBuffer.Length - size))) > 0)
                        size += cnt;
                    // A full buffer may hold exactly the whole payload, so the code probes one
                    // more byte. An inflated size of exactly 32768 passes; 32769 bytes throws
                    // InvalidDataException.
                    if (size >= unzipBuffer.Length && zipStream.ReadByte() != -1)
                        throw new InvalidDataException("ZlibMessage uncompressed data exceeds buffer size");
                }
			}
			readSteam.Start(ref unzipBuffer, size);
			return readSteam;
        }
		
		/// <summary>
		/// Shared instance. Its buffers and readSteam are reused by everyone who uses it.
		/// </summary>
		public static ZlibMessage instance = new ZlibMessage();
	}

	/// <summary>
	/// Header written in front of every message body. Decode reads the fields in the same order
	/// Encode writes them: reliable flag, room ID, message ID, send sequence, ack sequence.
	/// </summary>
	public struct MsgHead
	{
		public NetMsgId msgId;
		public bool msgReliable;
		public UInt32 sendSeq;
		public UInt32 ackSeq;
		public UInt64 RoomID;

		public void Encode(WriteStream stream)
		{
			stream.WriteBool(msgReliable);
			stream.WriteUInt64(RoomID);
			stream.WriteMsgId(msgId);
			stream.WriteUInt(sendSeq);
			stream.WriteUInt(ackSeq);
		}
		public void Decode(ReadStream stream)
		{
			stream.ReadBool(ref msgReliable);
			stream.ReadUInt64(ref RoomID);
			stream.ReadMsgId(ref msgId);
			stream.ReadUInt(ref sendSeq);
			stream.ReadUInt(ref ackSeq);
		}
	}

	public class Message
	{
		public MsgHead head;
		public string name;
        public int recvTime;

		/// <summary>
		/// Messages are reliable unless the subclass passes false. Here that is FrameInputMessage,
		/// DeltaStateMessage and SnapAckMessage.
		/// </summary>
		public Message(NetMsgId id, bool reliable = true)
		{
			head.msgId = id;
			head.msgReliable = reliable;
		}

		/// <summary>
		/// The head must come first, because the reader decodes the head to learn the ID before it
		/// can pick a body decoder.
		/// </summary>
		public void Encode(WriteStream stream)
		{
			head.Encode(stream);
			DoEncode(stream);
		}
		public static readonly int magic = 107;
		/// <summary>
		/// Hands the message to the same MessageCreator singleton that CreateMessage draws pooled
		/// instances from when reuse is true.
		/// </summary>
		public static void ResetMessage(Message msg)
        {
			SimpleSingleton<MessageCreator>.Instance.Reset(msg);
        }
		/// <summary>
		/// With reuse set, the instance comes from MessageCreator.Alloc; otherwise the switch below
		/// constructs a new object of the class mapped to the id. Either way the message gets the
		/// current room ID and a creation timestamp.
		/// </summary>
		public static Message CreateMessage(NetMsgId id, bool reuse=true)
		{
			Message msg = null;
			if (reuse)
				msg = SimpleSingleton<MessageCreator>.Instance.Alloc(id);
			else{
				// Some IDs map to class names that differ from the ID. For example, CameraSync
				// builds CameraChangeMessage, ChangeLevel builds S2CChangeLevel and PacketBunch
				// builds BunchMessage.
				switch (id)
				{
					case NetMsgId.C2SHello: msg = new C2SHelloMessage(); break;
					case NetMsgId.S2CHello: msg = new S2CHelloMessage(); break;
					case NetMsgId.Stop: msg = new StopMessage(); break;
					case NetMsgId.LobbyInfo: msg = new LobbyInfoMessage(); break;
					case NetMsgId.SnapAck: msg = new SnapAckMessage(); break;
					case NetMsgId.FrameInput: msg = new FrameInputMessage(); break;
					case NetMsgId.FullState: msg = new FullStateMessage(); break;
					case NetMsgId.DeltaState: msg = new DeltaStateMessage(); break;
					case NetMsgId.StartGame: msg = new StartGameMessage(); break;
					case NetMsgId.QuickChat: msg = new QuickChatMessage(); break;
					case NetMsgId.KeepAlive: msg = new KeepAliveMessage(); break;
					case NetMsgId.CameraSync: msg = new CameraChangeMessage(); break;
					case NetMsgId.C2SReady: msg = new C2SReady(); break;
					case NetMsgId.S2CReady: msg = new S2CReady(); break;
					case NetMsgId.ChangeLevel: msg = new S2CChangeLevel(); break;
					case NetMsgId.DialogShow: msg = new DialogShowMessage(); break;
					case NetMsgId.DialogHide: msg = new DialogHideMessage(); break;
					case NetMsgId.C2SLoadFinish: msg = new CSLoadFinishMessage(); break;
					case NetMsgId.S2CLoadFinish: msg = new SCLoadFinishMessage(); break;
					case NetMsgId.RoomCancel: msg = new RoomOwnerCancelMessage(); break;
					case NetMsgId.GameCancel: msg = new GameCancelMessage(); break;
					case NetMsgId.LevelComplete: msg = new LevelCompleteMessage(); break;
					case NetMsgId.GameNotice: msg = new GameNoticeMessage(); break;
					case NetMsgId.PacketBunch: msg = new BunchMessage(); break;
					case NetMsgId.LeaveFinisNode: msg = new LeaveFinishNodeMsg(); break;
					case NetMsgId.LevelUnlock: msg = new LevelUnLockMessage(); break;
					case NetMsgId.LoadSavePoint: msg = new LoadSavePointMessage(); break;
				}
            }
            {
				// Runs on both paths, so a pooled message never keeps the room ID from its earlier
				// use.
				msg.head.RoomID = GameState.RoomID;
			}
			// Realtime milliseconds are truncated to int and stored as the message's creation
			// time.
			msg.recvTime = (int)Timestamp.CurrentRealtimeMs;
			return msg;
		}
		/// <summary>
		/// The defaults write and read nothing. Subclasses that don't override them, such as
		/// StopMessage and GameCancelMessage, go on the wire as the head alone.
		/// </summary>
		public virtual void DoEncode(WriteStream stream) { }
		public virtual void DoDecode(ReadStream stream) { }
	}

	/// <summary>
	/// Carries one piece of a larger block, with a sequence number, the piece count, this piece's
	/// index and up to 1024 bytes of data.
	/// </summary>
	public class BunchMessage : Message
	{
		public static BunchMessage instance = new BunchMessage();

        /// <summary>
        /// Pool that Alloc takes instances from before it constructs new ones.
        /// </summary>
        private static Queue<BunchMessage> BunchPool = new Queue<BunchMessage>();
        public int Seq = 0;
		public int bunchCnt = 0;
		public int index = 0;
		/// <summary>
		/// Number of valid bytes in bunchBuffer. Decode limits it to 0..1024.
		/// </summary>
		public int bunchLen = 0;
		public byte[] bunchBuffer = new byte[1024];
		public int recvSeq;

        public BunchMessage() : base(NetMsgId.PacketBunch)
		{
			name = "BunchMessage";
		}
        public override void DoEncode(WriteStream stream)
        {
            stream.WriteInt(Seq);
            stream.WriteInt(bunchCnt);
            stream.WriteInt(index);
            stream.WriteInt(bunchLen);
            stream.WriteBuffer(ref bunchBuffer, bunchLen);
        }

        public override void DoDecode(ReadStream stream)
        {
            stream.ReadInt(ref Seq);
            stream.ReadInt(ref bunchCnt);
            stream.ReadInt(ref index);
            stream.ReadInt(ref bunchLen);
            // Checked before ReadBuffer so an oversized or negative length throws
            // InvalidDataException instead of being copied. For example, 1025 fails.
            if (bunchLen < 0 || bunchLen > bunchBuffer.Length)
                throw new InvalidDataException("BunchMessage length out of range: " + bunchLen);
            stream.ReadBuffer(ref bunchBuffer, bunchLen);
        }

		/// <summary>
		/// Returns the oldest pooled instance if the queue holds one, otherwise a fresh
		/// BunchMessage. A pooled instance keeps whatever field values it last had.
		/// </summary>
		public static BunchMessage Alloc()
		{
            if(BunchPool.Count > 0) {
                return BunchPool.Dequeue();
            }
            else {
                return new BunchMessage(); 
            }
		}

		public static void Destory(BunchMessage msg)
        {
        }
    }


    public class S2CHelloMessage : Message
	{
		public S2CHelloMessage() : base(NetMsgId.S2CHello)
		{
			name = "S2CHelloMessage";
		}
		public int ret;
		public string errorMsg="";
		public string VoiceRoom = "";
		public int uniqueTaken;
		public int levelUnlock;

		/// <summary>
		/// The error text goes first on the wire, ahead of ret, which is not the order the fields
		/// are declared in. DoDecode follows the same wire order.
		/// </summary>
		public override void DoEncode(WriteStream stream)
		{
			stream.WriteString(errorMsg);
			stream.WriteInt(ret);
			stream.WriteString(VoiceRoom);
			stream.WriteInt(uniqueTaken);
			stream.WriteInt(levelUnlock);//level
		}

		public override void DoDecode(ReadStream stream)
		{
			stream.ReadString(ref errorMsg);
			stream.ReadInt(ref ret);
			stream.ReadString(ref VoiceRoom);
			stream.ReadInt(ref uniqueTaken);
			stream.ReadInt(ref levelUnlock);
		}

		public static S2CHelloMessage instance = new S2CHelloMessage();
	}

	public class C2SHelloMessage : Message
	{
		public C2SHelloMessage() : base(NetMsgId.C2SHello)
		{
			name = "C2SHelloMessage";
		}
		public UInt64 localUID;
        public int netCode;
        public int girlSuitData;
        /// <summary>
        /// netCode is written before localUID, and DoDecode reads them in that same order.
        /// </summary>
        public override void DoEncode(WriteStream stream)
		{
            stream.WriteInt(netCode);
            stream.WriteUInt64(localUID);
			stream.WriteInt(girlSuitData);
		}

		public override void DoDecode(ReadStream stream)
		{
            stream.ReadInt(ref netCode);
            stream.ReadUInt64(ref localUID);
			stream.ReadInt(ref girlSuitData);
		}

		public static C2SHelloMessage instance = new C2SHelloMessage();
	}

	public class C2SReady : Message
	{
		public C2SReady() : base(NetMsgId.C2SReady)
		{
			name = "C2SReady";
		}
		public UInt64 ReadyUID;

		public override void DoEncode(WriteStream stream)
		{
			stream.WriteUInt64(ReadyUID);
		}

		public override void DoDecode(ReadStream stream)
		{
			stream.ReadUInt64(ref ReadyUID);
		}

		public static C2SReady instance = new C2SReady();
	}
	public class S2CReady : Message
	{
		public S2CReady() : base(NetMsgId.S2CReady)
		{
			name = "S2CReady";
		}
		public UInt64 ReadyUID;
		public bool ReadyFlag;

		public override void DoEncode(WriteStream stream)
		{
			stream.WriteUInt64(ReadyUID);
			stream.WriteBool(ReadyFlag);
		}

		public override void DoDecode(ReadStream stream)
		{
			stream.ReadUInt64(ref ReadyUID);
			stream.ReadBool(ref ReadyFlag);
		}

		public static S2CReady instance = new S2CReady();
	}

	public class S2CChangeLevel : Message
	{
		public S2CChangeLevel() : base(NetMsgId.ChangeLevel)
		{
			name = "S2CChangeLevel";
		}
		public UInt32 level;
		public int uniqueTaken;
		public override void DoEncode(WriteStream stream)
		{
			stream.WriteUInt(level);
			stream.WriteInt(uniqueTaken);
		}

		public override void DoDecode(ReadStream stream)
		{
			stream.ReadUInt(ref level);
			stream.ReadInt(ref uniqueTaken);
		}

		public static S2CChangeLevel instance = new S2CChangeLevel();
	}
	public class StopMessage : Message
	{
		public StopMessage() : base(NetMsgId.Stop)
		{
			name = "StopMessage";
		}


		public static StopMessage instance = new StopMessage();
	}

	public class LeaveMessage : Message
	{
		/// <summary>
		/// Built with the Stop ID, the same ID StopMessage uses, and its encode and decode write
		/// and read no body.
		/// </summary>
		public LeaveMessage() : base(NetMsgId.Stop)
		{
			name = "LeaveMessage";
		}

		public override void DoEncode(WriteStream stream)
		{
		}

		public override void DoDecode(ReadStream stream)
		{
		}

		public static LeaveMessage instance = new LeaveMessage();
	}

	public class CameraChangeMessage : Message
	{
		public CameraChangeMessage() : base(NetMsgId.CameraSync)
		{
			name = "CameraChangeMessage";
		}

		public List<CameraChange> changeList = new List<CameraChange>();
		/// <summary>
		/// Writes the entry count as an int, then each entry's entity ID, priority and time. The
		/// time goes through WriteFloat with factor 500, and ReadFloat uses the same factor, so the
		/// two must change together.
		/// </summary>
		public override void DoEncode(WriteStream stream)
		{
			stream.WriteInt(changeList.Count);
			for (int i = 0; i < changeList.Count; i++)
			{
				stream.WriteUInt(changeList[i].entityId);
				stream.WriteInt(changeList[i].Priority);
				stream.WriteFloat(changeList[i].time, 500);
			}
		}

		public override void DoDecode(ReadStream stream)
		{
			// Clearing first matters on a reused instance. Without it, a second decode would
			// append after the entries from the previous message.
			changeList.Clear();
			int count = 0;
			stream.ReadInt(ref count);
			for (int i = 0; i < count; i++)
			{
				CameraChange node = new CameraChange();
				stream.ReadUInt(ref node.entityId);
				stream.ReadInt(ref node.Priority);
				stream.ReadFloat(ref node.time, 500);
				changeList.Add(node);
			}
		}

		public static CameraChangeMessage instance = new CameraChangeMessage();
	}

	public class LobbyInfoMessage : Message
	{
		public List<CreatureData> creatureInfos = new List<CreatureData>();
		public UInt32 curLevel;

		public LobbyInfoMessage() : base(NetMsgId.LobbyInfo)
		{
			name = "LobbyInfoMessage";
		}
		/// <summary>
		/// Writes the current level, then the creature count, then each CreatureData in list order.
		/// Decode reads the level before the count to match.
		/// </summary>
		public override void DoEncode(WriteStream stream)
		{
			stream.WriteUInt(curLevel);
			stream.WriteInt(creatureInfos.Count);
			for (int i = 0; i<creatureInfos.Count; i++)
			{
				creatureInfos[i].Encode(stream);
			}
		}

		public override void DoDecode(ReadStream stream)
		{
			// Emptied before decoding so a reused instance holds only the creatures from this
			// message.
			creatureInfos.Clear();
			stream.ReadUInt(ref curLevel);
			int count = 0;
			stream.ReadInt(ref count);
			for (int i = 0; i < count; i++)
			{
				CreatureData node = new CreatureData();
				node.Decode(stream);
				creatureInfos.Add(node);
			}
		}

		public static LobbyInfoMessage instance = new LobbyInfoMessage();
	}

	/// <summary>
	/// Per-player lobby entry. Encode and Decode walk the same field order: user ID, ready, suit,
	/// name, creature index, load-finished flag.
	/// </summary>
	public struct CreatureData
    {
		public static CreatureData def = new CreatureData();
		public UInt64 userID;
		public bool ready;
		public string playerName;
		public int suit;
		public UInt32 creatureIdx;
		public bool loadFinish;

		/// <summary>
		/// Copies the matching fields from a CreatureInfo. suit comes from info.suitID.
		/// </summary>
		public CreatureData(CreatureInfo info)
        {
			userID = info.userID; 
			ready = info.ready;
			suit = info.suitID;
			playerName = info.playerName;
			creatureIdx = info.creatureIdx;
			loadFinish = info.loadFinish;
		}
		public void Encode(WriteStream stream)
        {
			stream.WriteUInt64(userID);
			stream.WriteBool(ready);
			stream.WriteInt(suit);
			stream.WriteString(playerName);
			stream.WriteUInt(creatureIdx);
			stream.WriteBool(loadFinish);
		}

		public void Decode(ReadStream stream)
        {
			stream.ReadUInt64(ref userID);
			stream.ReadBool(ref ready);
			stream.ReadInt(ref suit);
			stream.ReadString(ref playerName);
			stream.ReadUInt(ref creatureIdx);
			stream.ReadBool(ref loadFinish);
		}
	}

	/// <summary>
	/// Has no body, so only the head is sent.
	/// </summary>
	public class KeepAliveMessage : Message
	{
		public KeepAliveMessage() : base(NetMsgId.KeepAlive)
		{
			name = "KeepAliveMessage";
		}

		public override void DoEncode(WriteStream stream)
		{
		}

		public override void DoDecode(ReadStream stream)
		{
		}

		public static KeepAliveMessage instance = new KeepAliveMessage();
	}

	public struct MoveData
    {
		public UInt32 userIdx;
        public Vector2 left;
        public Vector2 right;
        public float leftSnap;
        public float rightSnap;
        public float leftAction;
        public float rightAction;
        public Vector3 cameraForward;

        /// <summary>
        /// Stick vectors use factor 1000, the four snap and action values use 255 and the camera
        /// direction uses 10000. Decode passes identical factors, and any change has to be made on
        /// both sides.
        /// </summary>
        public void Encode(WriteStream stream)
        {
            stream.WriteUInt(userIdx);
            stream.WriteVector2(ref left, 1000);
            stream.WriteVector2(ref right, 1000);
            stream.WriteFloat(leftSnap, 255);
            stream.WriteFloat(rightSnap, 255);
            stream.WriteFloat(leftAction, 255);
            stream.WriteFloat(rightAction, 255);
            stream.WriteVector3(ref cameraForward, 10000);
        }
        public void Decode(ReadStream stream)
        {
            stream.ReadUInt(ref userIdx);
            stream.ReadVector2(ref left, 1000);
            stream.ReadVector2(ref right, 1000);
            stream.ReadFloat(ref leftSnap, 255);
            stream.ReadFloat(ref rightSnap, 255);
            stream.ReadFloat(ref leftAction, 255);
            stream.ReadFloat(ref rightAction, 255);
            stream.ReadVector3(ref cameraForward, 10000);
        }
    }

	public class FrameInputMessage : Message
	{
		public FrameInputMessage() : base(NetMsgId.FrameInput, false)
		{
			name = "FrameInputMessage";
		}

		public int frame;
		public int seq;
		public float inputTime;
		public List<EntityFrameInput> inputData = new List<EntityFrameInput>();
		/// <summary>
		/// Writes frame, seq, inputTime and then the count followed by each EntityFrameInput. This
		/// message is sent unreliable, as set in the constructor.
		/// </summary>
		public override void DoEncode(WriteStream stream)
		{
			stream.WriteInt(frame);
			stream.WriteInt(seq);
			stream.WriteFloat(inputTime, 0);
			stream.WriteInt(inputData.Count);
			for(int i = 0; i<inputData.Count; i++)
            {
				inputData[i].Encode(stream);
			}
		}

		public override void DoDecode(ReadStream stream)
		{
			// Cleared before reading so inputs from a previous decode on this instance do not
			// remain.
			inputData.Clear();
			stream.ReadInt(ref frame);
			stream.ReadInt(ref seq);
			stream.ReadFloat(ref inputTime, 0);
			int count = 0;
			stream.ReadInt(ref count);
			for(int i = 0; i<count; i++)
            {
				EntityFrameInput node = new EntityFrameInput();
				node.Decode(stream);
				inputData.Add(node);
			}
		}
        public static FrameInputMessage instance = new FrameInputMessage();
    }

	public class FullStateMessage : Message
	{
        /// <summary>
        /// One SnapShot object kept for the life of the message and reused by every encode and
        /// decode.
        /// </summary>
        public SnapShot shot = new SnapShot();
		public FullStateMessage() : base(NetMsgId.FullState, true)
		{
			name = "FullStateMessage";
		}
		public override void DoEncode(WriteStream stream)
		{
			shot.Encode(stream);
		}

		public override void DoDecode(ReadStream stream)
		{
			// Reset runs before Decode because the same SnapShot is filled again on every decode
			// of this message.
			shot.Reset();
			shot.Decode(stream);
		}
		public static FullStateMessage instance = new FullStateMessage();
	}

    public class DeltaStateMessage : Message
    {
		public SnapShot shot = new SnapShot();
		/// <summary>
		/// Same body as FullStateMessage, but sent unreliable.
		/// </summary>
		public DeltaStateMessage() : base(NetMsgId.DeltaState, false)
        {
            name = "DeltaStateMessage";
        }
        public override void DoEncode(WriteStream stream)
        {
			shot.Encode(stream);
		}

        public override void DoDecode(ReadStream stream)
        {
			shot.Reset();
			shot.Decode(stream);
		}
        public static DeltaStateMessage instance = new DeltaStateMessage();
    }

	public class SnapAckMessage : Message
	{
        public int ackFrame;
        public int localFrame;
		public SnapAckMessage() : base(NetMsgId.SnapAck, false)
		{
			name = "SnapAckMessage";
		}
		/// <summary>
		/// Writes two ints, ackFrame then localFrame, and DoDecode reads them in that order. The
		/// message is sent unreliable.
		/// </summary>
		public override void DoEncode(WriteStream stream)
		{
			stream.WriteInt(ackFrame);
			stream.WriteInt(localFrame);
		}

		public override void DoDecode(ReadStream stream)
		{
			stream.ReadInt(ref ackFrame);
			stream.ReadInt(ref localFrame);
		}
		public static SnapAckMessage instance = new SnapAckMessage();
	}

    public class CSLoadFinishMessage : Message
    {
		public ulong finishUID;
        public CSLoadFinishMessage(): base(NetMsgId.C2SLoadFinish)
        {
            name = "CSLoadFinishMessage";
        }
		public override void DoEncode(WriteStream stream)
		{
			stream.WriteUInt64(finishUID);
		}

		public override void DoDecode(ReadStream stream)
		{
			stream.ReadUInt64(ref finishUID);
		}

		public static CSLoadFinishMessage instance = new CSLoadFinishMessage();
	}
	public class SCLoadFinishMessage : Message
	{
		public ulong finishUID;
		public int svrState_;
		public SCLoadFinishMessage() : base(NetMsgId.S2CLoadFinish)
		{
			name = "SCLoadFinishMessage";
		}
		/// <summary>
		/// The finish UID goes first, followed by the server state int.
		/// </summary>
		public override void DoEncode(WriteStream stream)
		{
			stream.WriteUInt64(finishUID);
			stream.WriteInt(svrState_);
		}

		public override void DoDecode(ReadStream stream)
		{
			stream.ReadUInt64(ref finishUID);
			stream.ReadInt(ref svrState_);
		}

		public static SCLoadFinishMessage instance = new SCLoadFinishMessage();
	}
	

	public class StartGameMessage : Message
	{
        public int gameIdx;
		public bool isReconnect;
		public StartGameMessage() : base(NetMsgId.StartGame)
		{
			name = "StartGameMessage";
		}

		/// <summary>
		/// Writes the game index followed by the reconnect flag.
		/// </summary>
		public override void DoEncode(WriteStream stream)
		{
			stream.WriteInt(gameIdx);
			stream.WriteBool(isReconnect);
		}

		public override void DoDecode(ReadStream stream)
		{
			stream.ReadInt(ref gameIdx);
			stream.ReadBool(ref isReconnect);
		}

		public static StartGameMessage instance = new StartGameMessage();
	}

	public class RoomOwnerCancelMessage : Message
	{
		/// <summary>
		/// A room ID in the body, separate from head.RoomID, which CreateMessage fills from
		/// GameState.
		/// </summary>
		public ulong roomID;
		public RoomOwnerCancelMessage() : base(NetMsgId.RoomCancel)
		{
			name = "RoomOwnerCancelMessage";
		}
		public override void DoEncode(WriteStream stream)
		{
			stream.WriteUInt64(roomID);
		}

		public override void DoDecode(ReadStream stream)
		{
			stream.ReadUInt64(ref roomID);
		}

		public static RoomOwnerCancelMessage instance = new RoomOwnerCancelMessage();
	}

	/// <summary>
	/// Has no body; only the head is sent.
	/// </summary>
	public class GameCancelMessage : Message
	{
		public GameCancelMessage() : base(NetMsgId.GameCancel)
		{
			name = "GameCancelMessage";
		}

		public static GameCancelMessage instance = new GameCancelMessage();
	}

	public struct SpawnData
    {
		public int prefabIndex_;
		public UInt32 entityID;
		public NetVector3 pos;
		public NetQuaternion rot;

		/// <summary>
		/// Writes the prefab index, entity ID, position and rotation. Decode reads them back in the
		/// same order.
		/// </summary>
		public void Encode(WriteStream stream)
		{
			stream.WriteInt(prefabIndex_);
			stream.WriteUInt(entityID);
			stream.WriteNetVector3(ref pos);
			stream.WriteNetQuaternion(ref rot);
		}
		public void Decode(ReadStream stream)
		{
			stream.ReadInt(ref prefabIndex_);
			stream.ReadUInt(ref entityID);
			stream.ReadNetVector3(ref pos);
			stream.ReadNetQuaternion(ref rot);
		}
	}
}
