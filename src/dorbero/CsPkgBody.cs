/*
 * Holds one message body out of a fixed set of request, response and notification types and
 * converts it to and from a tag-length-value byte format, keyed by a numeric selector. Every
 * member field sits at offset zero, so they all share one storage slot and only one body object is
 * held at a time. select, construct and visualize fetch or create that object for a selector and
 * hand the work to it. The byte-array packTLV writes a magic byte and a four-byte total length,
 * then the stream packTLV appends one tagged, length-prefixed member. The byte-array unpackTLV
 * reads that header and calls the stream unpackTLV, which reads one tag, fills the matching member
 * and reports the tag's field id back through selector.
 */
using tsf4g_tdr_csharp;
using System;
using System.Runtime.InteropServices;
namespace dorbero
{
/// <summary>
/// Explicit layout with every field at offset 0 turns the fields into a union: storing through any
/// field changes what every other field reads. A non-null field therefore need not hold its
/// declared type, which is why select and unpackTLV test the object's type before reusing it.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
public class CsPkgBody
{
/// <summary>
/// Selector and TLV field id 337; like every field below, it occupies the shared offset-0 slot.
/// </summary>
[FieldOffset(0)] public Notify stS2CNotify;
/// <summary>
/// Selector and field id 338.
/// </summary>
[FieldOffset(0)] public Err stS2CErr;
/// <summary>
/// Selector and field id 339.
/// </summary>
[FieldOffset(0)] public S2CStop stS2CStop;
/// <summary>
/// Selector and field id 513.
/// </summary>
[FieldOffset(0)] public C2SGmCmd stC2SGmCmd;
/// <summary>
/// Selector and field id 593.
/// </summary>
[FieldOffset(0)] public S2CGmCmd stS2CGmCmd;
/// <summary>
/// Selector and field id 769.
/// </summary>
[FieldOffset(0)] public C2SCheckVaildReq stC2SCheckVaild;
/// <summary>
/// Selector and field id 770.
/// </summary>
[FieldOffset(0)] public S2CInitRsp stS2CInit;
/// <summary>
/// Selector and field id 771.
/// </summary>
[FieldOffset(0)] public S2CUDPPing stS2CUDPPing;
/// <summary>
/// Selector and field id 772.
/// </summary>
[FieldOffset(0)] public C2SUDPPing stC2SUDPPing;
/// <summary>
/// Selector and field id 1025.
/// </summary>
[FieldOffset(0)] public C2SRoomListReq stC2SRoomListReq;
/// <summary>
/// Selector and field id 1026.
/// </summary>
[FieldOffset(0)] public S2CRoomListRsp stS2CRoomListRsp;
/// <summary>
/// Selector and field id 1027.
/// </summary>
[FieldOffset(0)] public C2SCreateRoomReq stC2SCreateRoom;
/// <summary>
/// Selector and field id 1028.
/// </summary>
[FieldOffset(0)] public S2CCreateRoomRsp stS2CCreateRoomRsp;
/// <summary>
/// Selector and field id 1029.
/// </summary>
[FieldOffset(0)] public C2SDestoryRoomReq stC2SDestoryRoomReq;
/// <summary>
/// Selector and field id 1030.
/// </summary>
[FieldOffset(0)] public C2SJoinRoomReq stC2SJoinRoomReq;
/// <summary>
/// Selector and field id 1031.
/// </summary>
[FieldOffset(0)] public S2CJoinRoomRsp stS2CJoinRoomRsp;
/// <summary>
/// Selector and field id 1032.
/// </summary>
[FieldOffset(0)] public C2SRoomPingReq stC2SRoomPingReq;
/// <summary>
/// Selector and field id 1033.
/// </summary>
[FieldOffset(0)] public S2CTryJionRoomNtf stS2CTryJoinRoom;
/// <summary>
/// Selector and field id 1040.
/// </summary>
[FieldOffset(0)] public C2SAllowJoinReq stC2SAllowJoinRoom;
/// <summary>
/// Selector and field id 1282.
/// </summary>
[FieldOffset(0)] public S2CMatchBeginRsp stS2CMatchBegin;
/// <summary>
/// Selector and field id 1283.
/// </summary>
[FieldOffset(0)] public S2CMatchResultNtf stS2CMatchResult;
/// <summary>
/// Selector and field id 1284.
/// </summary>
[FieldOffset(0)] public C2SMatchKeepReq stC2SMatchKeep;
/// <summary>
/// Selector and field id 1286.
/// </summary>
[FieldOffset(0)] public C2SMatchCancelReq stC2SMatchCancel;
/// <summary>
/// Selector and field id 1287.
/// </summary>
[FieldOffset(0)] public C2SMatchReadyReq stC2SMatchReady;
/// <summary>
/// Selector and field id 4356.
/// </summary>
[FieldOffset(0)] public C2SProofSeq stC2SProofSeq;
/// <summary>
/// Selector and field id 4361.
/// </summary>
[FieldOffset(0)] public C2SPing stC2SPing;
/// <summary>
/// Selector and field id 4439, the highest value any method here recognises.
/// </summary>
[FieldOffset(0)] public S2CPing stS2CPing;
/// <summary>
/// Leaves the shared slot null; select, construct and unpackTLV create the member on demand.
/// </summary>
public CsPkgBody()
{
}

/// <summary>
/// Maps a selector to its union member and returns it as the common interface. It creates a fresh
/// instance when the shared slot is null or holds an object of a different exact type. An unknown
/// selector returns null and leaves the slot untouched. Because the slot is shared, selecting one
/// type discards whatever body another field had stored.
/// </summary>
public tsf4g_csharp_interface select(long selector)
{
if (selector == (long)337) {
   // GetType() equality rejects other union types and also subclasses, so any mismatched object
   // found in the slot is replaced rather than reused.
   if ( stS2CNotify == null || stS2CNotify.GetType() != typeof(Notify) )
   {
       stS2CNotify = new Notify();
   }
   // The stored reference itself is returned, so anything set through the interface is what
   // packTLV later writes.
   return stS2CNotify;
}
if (selector == (long)338) {
   // Selector 338 follows the same reuse-or-replace rule as 337.
   if ( stS2CErr == null || stS2CErr.GetType() != typeof(Err) )
   {
       stS2CErr = new Err();
   }
   return stS2CErr;
}
if (selector == (long)339) {
   // An object left here by another selector, such as the Err stored for 338, fails the type test
   // and is replaced by a new S2CStop.
   if ( stS2CStop == null || stS2CStop.GetType() != typeof(S2CStop) )
   {
       stS2CStop = new S2CStop();
   }
   return stS2CStop;
}
if (selector == (long)513) {
   // Selector 513 and selector 593 are separate members with separate types, so each reallocates
   // when the other was stored last.
   if ( stC2SGmCmd == null || stC2SGmCmd.GetType() != typeof(C2SGmCmd) )
   {
       stC2SGmCmd = new C2SGmCmd();
   }
   return stC2SGmCmd;
}
if (selector == (long)593) {
   if ( stS2CGmCmd == null || stS2CGmCmd.GetType() != typeof(S2CGmCmd) )
   {
       stS2CGmCmd = new S2CGmCmd();
   }
   return stS2CGmCmd;
}
if (selector == (long)769) {
   // The field name and the type name differ here; the test is on the type C2SCheckVaildReq.
   if ( stC2SCheckVaild == null || stC2SCheckVaild.GetType() != typeof(C2SCheckVaildReq) )
   {
       stC2SCheckVaild = new C2SCheckVaildReq();
   }
   return stC2SCheckVaild;
}
if (selector == (long)770) {
   // Selector 770 creates an S2CInitRsp in the same way.
   if ( stS2CInit == null || stS2CInit.GetType() != typeof(S2CInitRsp) )
   {
       stS2CInit = new S2CInitRsp();
   }
   return stS2CInit;
}
if (selector == (long)771) {
   if ( stS2CUDPPing == null || stS2CUDPPing.GetType() != typeof(S2CUDPPing) )
   {
       stS2CUDPPing = new S2CUDPPing();
   }
   return stS2CUDPPing;
}
if (selector == (long)772) {
   // Selector 772 creates C2SUDPPing and 771 creates S2CUDPPing, two different types, so
   // alternating between them allocates a new object each time.
   if ( stC2SUDPPing == null || stC2SUDPPing.GetType() != typeof(C2SUDPPing) )
   {
       stC2SUDPPing = new C2SUDPPing();
   }
   return stC2SUDPPing;
}
if (selector == (long)1025) {
   // Selectors 1025 to 1033 and 1040 repeat the same pattern with their own types.
   if ( stC2SRoomListReq == null || stC2SRoomListReq.GetType() != typeof(C2SRoomListReq) )
   {
       stC2SRoomListReq = new C2SRoomListReq();
   }
   return stC2SRoomListReq;
}
if (selector == (long)1026) {
   if ( stS2CRoomListRsp == null || stS2CRoomListRsp.GetType() != typeof(S2CRoomListRsp) )
   {
       stS2CRoomListRsp = new S2CRoomListRsp();
   }
   return stS2CRoomListRsp;
}
if (selector == (long)1027) {
   if ( stC2SCreateRoom == null || stC2SCreateRoom.GetType() != typeof(C2SCreateRoomReq) )
   {
       stC2SCreateRoom = new C2SCreateRoomReq();
   }
   return stC2SCreateRoom;
}
if (selector == (long)1028) {
   if ( stS2CCreateRoomRsp == null || stS2CCreateRoomRsp.GetType() != typeof(S2CCreateRoomRsp) )
   {
       stS2CCreateRoomRsp = new S2CCreateRoomRsp();
   }
   return stS2CCreateRoomRsp;
}
if (selector == (long)1029) {
   if ( stC2SDestoryRoomReq == null || stC2SDestoryRoomReq.GetType() != typeof(C2SDestoryRoomReq) )
   {
       stC2SDestoryRoomReq = new C2SDestoryRoomReq();
   }
   return stC2SDestoryRoomReq;
}
if (selector == (long)1030) {
   if ( stC2SJoinRoomReq == null || stC2SJoinRoomReq.GetType() != typeof(C2SJoinRoomReq) )
   {
       stC2SJoinRoomReq = new C2SJoinRoomReq();
   }
   return stC2SJoinRoomReq;
}
if (selector == (long)1031) {
   if ( stS2CJoinRoomRsp == null || stS2CJoinRoomRsp.GetType() != typeof(S2CJoinRoomRsp) )
   {
       stS2CJoinRoomRsp = new S2CJoinRoomRsp();
   }
   return stS2CJoinRoomRsp;
}
if (selector == (long)1032) {
   if ( stC2SRoomPingReq == null || stC2SRoomPingReq.GetType() != typeof(C2SRoomPingReq) )
   {
       stC2SRoomPingReq = new C2SRoomPingReq();
   }
   return stC2SRoomPingReq;
}
if (selector == (long)1033) {
   // Field stS2CTryJoinRoom is tested against the type S2CTryJionRoomNtf as spelled.
   if ( stS2CTryJoinRoom == null || stS2CTryJoinRoom.GetType() != typeof(S2CTryJionRoomNtf) )
   {
       stS2CTryJoinRoom = new S2CTryJionRoomNtf();
   }
   return stS2CTryJoinRoom;
}
if (selector == (long)1040) {
   if ( stC2SAllowJoinRoom == null || stC2SAllowJoinRoom.GetType() != typeof(C2SAllowJoinReq) )
   {
       stC2SAllowJoinRoom = new C2SAllowJoinReq();
   }
   return stC2SAllowJoinRoom;
}
if (selector == (long)1282) {
   // Selectors 1282 to 1287 repeat the pattern; 1285 has no branch and would fall through to null.
   if ( stS2CMatchBegin == null || stS2CMatchBegin.GetType() != typeof(S2CMatchBeginRsp) )
   {
       stS2CMatchBegin = new S2CMatchBeginRsp();
   }
   return stS2CMatchBegin;
}
if (selector == (long)1283) {
   if ( stS2CMatchResult == null || stS2CMatchResult.GetType() != typeof(S2CMatchResultNtf) )
   {
       stS2CMatchResult = new S2CMatchResultNtf();
   }
   return stS2CMatchResult;
}
if (selector == (long)1284) {
   if ( stC2SMatchKeep == null || stC2SMatchKeep.GetType() != typeof(C2SMatchKeepReq) )
   {
       stC2SMatchKeep = new C2SMatchKeepReq();
   }
   return stC2SMatchKeep;
}
if (selector == (long)1286) {
   if ( stC2SMatchCancel == null || stC2SMatchCancel.GetType() != typeof(C2SMatchCancelReq) )
   {
       stC2SMatchCancel = new C2SMatchCancelReq();
   }
   return stC2SMatchCancel;
}
if (selector == (long)1287) {
   if ( stC2SMatchReady == null || stC2SMatchReady.GetType() != typeof(C2SMatchReadyReq) )
   {
       stC2SMatchReady = new C2SMatchReadyReq();
   }
   return stC2SMatchReady;
}
if (selector == (long)4356) {
   // Selectors 4356, 4361 and 4439 are the last three known values.
   if ( stC2SProofSeq == null || stC2SProofSeq.GetType() != typeof(C2SProofSeq) )
   {
       stC2SProofSeq = new C2SProofSeq();
   }
   return stC2SProofSeq;
}
if (selector == (long)4361) {
   if ( stC2SPing == null || stC2SPing.GetType() != typeof(C2SPing) )
   {
       stC2SPing = new C2SPing();
   }
   return stC2SPing;
}
if (selector == (long)4439) {
   if ( stS2CPing == null || stS2CPing.GetType() != typeof(S2CPing) )
   {
       stS2CPing = new S2CPing();
   }
   return stS2CPing;
}
  // No branch matched. construct and visualize treat this null as nothing to do and return
  // TDR_NO_ERROR.
  return null;
}

/// <summary>
/// Runs the selected member's construct, allocating the member through select first if the slot is
/// empty or holds another type, and returns that member's result.
/// </summary>
public TdrError.ErrorType construct(long selector)
{
  TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;
  // The do/while(false) never repeats; it only gives break a shared exit point, a pattern used by
  // every method below.
  do
  {
    tsf4g_csharp_interface selectMsg = select(selector);
    // An unknown selector yields null, so ret stays TDR_NO_ERROR and nothing is constructed.
    if (null != selectMsg)
    {
      ret = selectMsg.construct();
      break;
    }
  } while (false);
  return ret;
}

/// <summary>
/// Serialises the member for selector as a complete message into buffer: one magic byte, a
/// four-byte total length, then one tagged field. On success used receives the total number of
/// bytes written; size is the byte count the caller declares usable in buffer.
/// </summary>
public TdrError.ErrorType packTLV(long selector, ref byte[] buffer, int size, ref int used, bool useVarInt)
{
  // check arguments at first, avoid mass code
  if (null == buffer || 0 == buffer.GetLength(0) || size > buffer.GetLength(0))
  {
    // Rejected when buffer is null, empty, or shorter than the claimed size; nothing is written
    // and used is unchanged.
    return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
  }

  TdrWriteBuf destBuf = new TdrWriteBuf(ref buffer, size);
  TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;
  do
  {
    //写入魔术字
    if (useVarInt)
    {
      // 0xAA marks a message packed with useVarInt true; unpackTLV maps this byte back to true.
      ret = destBuf.writeUInt8((byte)0xAA);
    }
    else
    {
      // 0x99 marks useVarInt false; unpackTLV rejects any first byte other than these two.
      ret = destBuf.writeUInt8((byte)0x99);
    }
    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
    {
      TdrDebug.tdrTrace();
      break;
    }

    //写入预留的总长度长度
    int startSize = destBuf.getUsedSize();
    // Four bytes are held at startSize as a placeholder, because the total is only known after the
    // body has been packed.
    ret = destBuf.reserve(4);
    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
    {
      TdrDebug.tdrTrace();
      break;
    }

    // Appends the tag, the field length and the member payload after the placeholder, passing the
    // same integer mode down.
    ret = packTLV(selector, ref destBuf, useVarInt);
    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
    {
      TdrDebug.tdrTrace();
      break;
    }

    // used counts every byte written including the magic byte and the length field. For example, a
    // 1-byte magic, a 4-byte length and a 20-byte field give 25, which is then stored at
    // startSize, offset 1.
    used = destBuf.getUsedSize();
    // Back-patches the placeholder, so the stored total counts the magic byte and the length field
    // itself as well as the body.
    destBuf.writeInt32(used, startSize);
  } while (false);

  // On any failure ret carries the error and used keeps the caller's value.
  return ret;
}
/// <summary>
/// Writes one field for selector at destBuf's current position: a varint tag built from the
/// selector and the length-delimited type id, a four-byte length placeholder, the member's own TLV
/// encoding, then the back-patched payload length. A selector with no branch writes nothing and
/// returns TDR_NO_ERROR, in which case the byte-array overload emits only its header.
/// </summary>
public TdrError.ErrorType packTLV(long selector, ref TdrWriteBuf destBuf, bool useVarInt)
{
  // check arguments at first, avoid mass code
  if (null == destBuf)
  {
    TdrDebug.tdrTrace();
    // A null destBuf is reported as TDR_ERR_ARG_IS_NULL, a different code from the byte-array
    // overload's buffer error.
    return TdrError.ErrorType.TDR_ERR_ARG_IS_NULL;
  }

  TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;
  // Each failure breaks to the single return; a completed branch also breaks, so no later selector
  // is tested.
  do
  {
if (selector == (long)337) {
  // The member must already exist, for example through select or construct; a null slot returns
  // TDR_ERR_UNION_SELECTE_FIELD_IS_NULL at once, before anything is written.
  if (null == stS2CNotify)
  {
    TdrDebug.tdrTrace();
    return TdrError.ErrorType.TDR_ERR_UNION_SELECTE_FIELD_IS_NULL;
  }
   // The tag combines field id 337 with the length-delimited wire type; the reader recovers the id
   // with TdrTLV.getFieldId and the type with TdrTLV.getTypeId.
   uint stS2CNotifyTag = TdrTLV.makeTag(337, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
   ret = destBuf.writeVarUInt32(stS2CNotifyTag);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   // The offset is taken before reserving, so it points at the first of the four length bytes.
   int stS2CNotifyLengthOffset = destBuf.getUsedSize();
   ret = destBuf.reserve(4);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   // useVarInt is passed down so the member encodes its own integers in the mode chosen for the
   // whole message.
   ret = stS2CNotify.packTLV(ref destBuf, useVarInt);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   // The payload length excludes the four length bytes: with the offset at 3 and 19 bytes used
   // after packing, the length is 19 - 3 - 4 = 12.
   int stS2CNotifyTagLength = destBuf.getUsedSize() - stS2CNotifyLengthOffset - 4;
   // Writing at the saved offset fills the reserved bytes in place instead of appending after the
   // payload.
   ret = destBuf.writeUInt32((UInt32)stS2CNotifyTagLength, stS2CNotifyLengthOffset);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   // Leaves the loop with ret still TDR_NO_ERROR after one complete field.
   break;
}
if (selector == (long)338) {
  // Selector 338 packs stS2CErr with the same null check, tag, placeholder, payload and back-patch
  // sequence.
  if (null == stS2CErr)
  {
    TdrDebug.tdrTrace();
    return TdrError.ErrorType.TDR_ERR_UNION_SELECTE_FIELD_IS_NULL;
  }
   uint stS2CErrTag = TdrTLV.makeTag(338, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
   ret = destBuf.writeVarUInt32(stS2CErrTag);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stS2CErrLengthOffset = destBuf.getUsedSize();
   ret = destBuf.reserve(4);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   ret = stS2CErr.packTLV(ref destBuf, useVarInt);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stS2CErrTagLength = destBuf.getUsedSize() - stS2CErrLengthOffset - 4;
   ret = destBuf.writeUInt32((UInt32)stS2CErrTagLength, stS2CErrLengthOffset);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   break;
}
if (selector == (long)339) {
  // Selector 339 follows the same framing for stS2CStop.
  if (null == stS2CStop)
  {
    TdrDebug.tdrTrace();
    return TdrError.ErrorType.TDR_ERR_UNION_SELECTE_FIELD_IS_NULL;
  }
   uint stS2CStopTag = TdrTLV.makeTag(339, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
   ret = destBuf.writeVarUInt32(stS2CStopTag);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stS2CStopLengthOffset = destBuf.getUsedSize();
   ret = destBuf.reserve(4);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   ret = stS2CStop.packTLV(ref destBuf, useVarInt);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stS2CStopTagLength = destBuf.getUsedSize() - stS2CStopLengthOffset - 4;
   ret = destBuf.writeUInt32((UInt32)stS2CStopTagLength, stS2CStopLengthOffset);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   break;
}
if (selector == (long)513) {
  // Selector 513 follows the same framing; only the id in the tag and the member differ.
  if (null == stC2SGmCmd)
  {
    TdrDebug.tdrTrace();
    return TdrError.ErrorType.TDR_ERR_UNION_SELECTE_FIELD_IS_NULL;
  }
   uint stC2SGmCmdTag = TdrTLV.makeTag(513, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
   ret = destBuf.writeVarUInt32(stC2SGmCmdTag);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stC2SGmCmdLengthOffset = destBuf.getUsedSize();
   ret = destBuf.reserve(4);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   ret = stC2SGmCmd.packTLV(ref destBuf, useVarInt);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stC2SGmCmdTagLength = destBuf.getUsedSize() - stC2SGmCmdLengthOffset - 4;
   ret = destBuf.writeUInt32((UInt32)stC2SGmCmdTagLength, stC2SGmCmdLengthOffset);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   break;
}
if (selector == (long)593) {
  // Selector 593 follows the same framing for stS2CGmCmd.
  if (null == stS2CGmCmd)
  {
    TdrDebug.tdrTrace();
    return TdrError.ErrorType.TDR_ERR_UNION_SELECTE_FIELD_IS_NULL;
  }
   uint stS2CGmCmdTag = TdrTLV.makeTag(593, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
   ret = destBuf.writeVarUInt32(stS2CGmCmdTag);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stS2CGmCmdLengthOffset = destBuf.getUsedSize();
   ret = destBuf.reserve(4);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   ret = stS2CGmCmd.packTLV(ref destBuf, useVarInt);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stS2CGmCmdTagLength = destBuf.getUsedSize() - stS2CGmCmdLengthOffset - 4;
   ret = destBuf.writeUInt32((UInt32)stS2CGmCmdTagLength, stS2CGmCmdLengthOffset);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   break;
}
if (selector == (long)769) {
  // Selector 769 follows the same framing for stC2SCheckVaild.
  if (null == stC2SCheckVaild)
  {
    TdrDebug.tdrTrace();
    return TdrError.ErrorType.TDR_ERR_UNION_SELECTE_FIELD_IS_NULL;
  }
   uint stC2SCheckVaildTag = TdrTLV.makeTag(769, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
   ret = destBuf.writeVarUInt32(stC2SCheckVaildTag);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stC2SCheckVaildLengthOffset = destBuf.getUsedSize();
   ret = destBuf.reserve(4);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   ret = stC2SCheckVaild.packTLV(ref destBuf, useVarInt);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stC2SCheckVaildTagLength = destBuf.getUsedSize() - stC2SCheckVaildLengthOffset - 4;
   ret = destBuf.writeUInt32((UInt32)stC2SCheckVaildTagLength, stC2SCheckVaildLengthOffset);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   break;
}
if (selector == (long)770) {
  // Selector 770 follows the same framing for stS2CInit.
  if (null == stS2CInit)
  {
    TdrDebug.tdrTrace();
    return TdrError.ErrorType.TDR_ERR_UNION_SELECTE_FIELD_IS_NULL;
  }
   uint stS2CInitTag = TdrTLV.makeTag(770, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
   ret = destBuf.writeVarUInt32(stS2CInitTag);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stS2CInitLengthOffset = destBuf.getUsedSize();
   ret = destBuf.reserve(4);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   ret = stS2CInit.packTLV(ref destBuf, useVarInt);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stS2CInitTagLength = destBuf.getUsedSize() - stS2CInitLengthOffset - 4;
   ret = destBuf.writeUInt32((UInt32)stS2CInitTagLength, stS2CInitLengthOffset);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   break;
}
if (selector == (long)771) {
  // Selector 771 follows the same framing for stS2CUDPPing.
  if (null == stS2CUDPPing)
  {
    TdrDebug.tdrTrace();
    return TdrError.ErrorType.TDR_ERR_UNION_SELECTE_FIELD_IS_NULL;
  }
   uint stS2CUDPPingTag = TdrTLV.makeTag(771, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
   ret = destBuf.writeVarUInt32(stS2CUDPPingTag);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stS2CUDPPingLengthOffset = destBuf.getUsedSize();
   ret = destBuf.reserve(4);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   ret = stS2CUDPPing.packTLV(ref destBuf, useVarInt);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stS2CUDPPingTagLength = destBuf.getUsedSize() - stS2CUDPPingLengthOffset - 4;
   ret = destBuf.writeUInt32((UInt32)stS2CUDPPingTagLength, stS2CUDPPingLengthOffset);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   break;
}
if (selector == (long)772) {
  // Selector 772 follows the same framing for stC2SUDPPing.
  if (null == stC2SUDPPing)
  {
    TdrDebug.tdrTrace();
    return TdrError.ErrorType.TDR_ERR_UNION_SELECTE_FIELD_IS_NULL;
  }
   uint stC2SUDPPingTag = TdrTLV.makeTag(772, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
   ret = destBuf.writeVarUInt32(stC2SUDPPingTag);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stC2SUDPPingLengthOffset = destBuf.getUsedSize();
   ret = destBuf.reserve(4);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   ret = stC2SUDPPing.packTLV(ref destBuf, useVarInt);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stC2SUDPPingTagLength = destBuf.getUsedSize() - stC2SUDPPingLengthOffset - 4;
   ret = destBuf.writeUInt32((UInt32)stC2SUDPPingTagLength, stC2SUDPPingLengthOffset);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   break;
}
if (selector == (long)1025) {
  // Selector 1025 follows the same framing; larger ids only make the varint tag longer, which the
  // saved offset already accounts for.
  if (null == stC2SRoomListReq)
  {
    TdrDebug.tdrTrace();
    return TdrError.ErrorType.TDR_ERR_UNION_SELECTE_FIELD_IS_NULL;
  }
   uint stC2SRoomListReqTag = TdrTLV.makeTag(1025, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
   ret = destBuf.writeVarUInt32(stC2SRoomListReqTag);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stC2SRoomListReqLengthOffset = destBuf.getUsedSize();
   ret = destBuf.reserve(4);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   ret = stC2SRoomListReq.packTLV(ref destBuf, useVarInt);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stC2SRoomListReqTagLength = destBuf.getUsedSize() - stC2SRoomListReqLengthOffset - 4;
   ret = destBuf.writeUInt32((UInt32)stC2SRoomListReqTagLength, stC2SRoomListReqLengthOffset);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   break;
}
if (selector == (long)1026) {
  // Selector 1026 follows the same framing for stS2CRoomListRsp.
  if (null == stS2CRoomListRsp)
  {
    TdrDebug.tdrTrace();
    return TdrError.ErrorType.TDR_ERR_UNION_SELECTE_FIELD_IS_NULL;
  }
   uint stS2CRoomListRspTag = TdrTLV.makeTag(1026, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
   ret = destBuf.writeVarUInt32(stS2CRoomListRspTag);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stS2CRoomListRspLengthOffset = destBuf.getUsedSize();
   ret = destBuf.reserve(4);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   ret = stS2CRoomListRsp.packTLV(ref destBuf, useVarInt);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stS2CRoomListRspTagLength = destBuf.getUsedSize() - stS2CRoomListRspLengthOffset - 4;
   ret = destBuf.writeUInt32((UInt32)stS2CRoomListRspTagLength, stS2CRoomListRspLengthOffset);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   break;
}
if (selector == (long)1027) {
  // Selector 1027 follows the same framing for stC2SCreateRoom.
  if (null == stC2SCreateRoom)
  {
    TdrDebug.tdrTrace();
    return TdrError.ErrorType.TDR_ERR_UNION_SELECTE_FIELD_IS_NULL;
  }
   uint stC2SCreateRoomTag = TdrTLV.makeTag(1027, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
   ret = destBuf.writeVarUInt32(stC2SCreateRoomTag);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stC2SCreateRoomLengthOffset = destBuf.getUsedSize();
   ret = destBuf.reserve(4);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   ret = stC2SCreateRoom.packTLV(ref destBuf, useVarInt);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stC2SCreateRoomTagLength = destBuf.getUsedSize() - stC2SCreateRoomLengthOffset - 4;
   ret = destBuf.writeUInt32((UInt32)stC2SCreateRoomTagLength, stC2SCreateRoomLengthOffset);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   break;
}
if (selector == (long)1028) {
  // Selector 1028 follows the same framing for stS2CCreateRoomRsp.
  if (null == stS2CCreateRoomRsp)
  {
    TdrDebug.tdrTrace();
    return TdrError.ErrorType.TDR_ERR_UNION_SELECTE_FIELD_IS_NULL;
  }
   uint stS2CCreateRoomRspTag = TdrTLV.makeTag(1028, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
   ret = destBuf.writeVarUInt32(stS2CCreateRoomRspTag);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stS2CCreateRoomRspLengthOffset = destBuf.getUsedSize();
   ret = destBuf.reserve(4);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   ret = stS2CCreateRoomRsp.packTLV(ref destBuf, useVarInt);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stS2CCreateRoomRspTagLength = destBuf.getUsedSize() - stS2CCreateRoomRspLengthOffset - 4;
   ret = destBuf.writeUInt32((UInt32)stS2CCreateRoomRspTagLength, stS2CCreateRoomRspLengthOffset);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   break;
}
if (selector == (long)1029) {
  // Selector 1029 follows the same framing for stC2SDestoryRoomReq.
  if (null == stC2SDestoryRoomReq)
  {
    TdrDebug.tdrTrace();
    return TdrError.ErrorType.TDR_ERR_UNION_SELECTE_FIELD_IS_NULL;
  }
   uint stC2SDestoryRoomReqTag = TdrTLV.makeTag(1029, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
   ret = destBuf.writeVarUInt32(stC2SDestoryRoomReqTag);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stC2SDestoryRoomReqLengthOffset = destBuf.getUsedSize();
   ret = destBuf.reserve(4);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   ret = stC2SDestoryRoomReq.packTLV(ref destBuf, useVarInt);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stC2SDestoryRoomReqTagLength = destBuf.getUsedSize() - stC2SDestoryRoomReqLengthOffset - 4;
   ret = destBuf.writeUInt32((UInt32)stC2SDestoryRoomReqTagLength, stC2SDestoryRoomReqLengthOffset);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   break;
}
if (selector == (long)1030) {
  // Selector 1030 follows the same framing for stC2SJoinRoomReq.
  if (null == stC2SJoinRoomReq)
  {
    TdrDebug.tdrTrace();
    return TdrError.ErrorType.TDR_ERR_UNION_SELECTE_FIELD_IS_NULL;
  }
   uint stC2SJoinRoomReqTag = TdrTLV.makeTag(1030, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
   ret = destBuf.writeVarUInt32(stC2SJoinRoomReqTag);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stC2SJoinRoomReqLengthOffset = destBuf.getUsedSize();
   ret = destBuf.reserve(4);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   ret = stC2SJoinRoomReq.packTLV(ref destBuf, useVarInt);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stC2SJoinRoomReqTagLength = destBuf.getUsedSize() - stC2SJoinRoomReqLengthOffset - 4;
   ret = destBuf.writeUInt32((UInt32)stC2SJoinRoomReqTagLength, stC2SJoinRoomReqLengthOffset);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   break;
}
if (selector == (long)1031) {
  // Selector 1031 follows the same framing for stS2CJoinRoomRsp.
  if (null == stS2CJoinRoomRsp)
  {
    TdrDebug.tdrTrace();
    return TdrError.ErrorType.TDR_ERR_UNION_SELECTE_FIELD_IS_NULL;
  }
   uint stS2CJoinRoomRspTag = TdrTLV.makeTag(1031, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
   ret = destBuf.writeVarUInt32(stS2CJoinRoomRspTag);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stS2CJoinRoomRspLengthOffset = destBuf.getUsedSize();
   ret = destBuf.reserve(4);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   ret = stS2CJoinRoomRsp.packTLV(ref destBuf, useVarInt);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stS2CJoinRoomRspTagLength = destBuf.getUsedSize() - stS2CJoinRoomRspLengthOffset - 4;
   ret = destBuf.writeUInt32((UInt32)stS2CJoinRoomRspTagLength, stS2CJoinRoomRspLengthOffset);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   break;
}
if (selector == (long)1032) {
  // Selector 1032 follows the same framing for stC2SRoomPingReq.
  if (null == stC2SRoomPingReq)
  {
    TdrDebug.tdrTrace();
    return TdrError.ErrorType.TDR_ERR_UNION_SELECTE_FIELD_IS_NULL;
  }
   uint stC2SRoomPingReqTag = TdrTLV.makeTag(1032, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
   ret = destBuf.writeVarUInt32(stC2SRoomPingReqTag);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stC2SRoomPingReqLengthOffset = destBuf.getUsedSize();
   ret = destBuf.reserve(4);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   ret = stC2SRoomPingReq.packTLV(ref destBuf, useVarInt);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stC2SRoomPingReqTagLength = destBuf.getUsedSize() - stC2SRoomPingReqLengthOffset - 4;
   ret = destBuf.writeUInt32((UInt32)stC2SRoomPingReqTagLength, stC2SRoomPingReqLengthOffset);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   break;
}
if (selector == (long)1033) {
  // Selector 1033 follows the same framing for stS2CTryJoinRoom.
  if (null == stS2CTryJoinRoom)
  {
    TdrDebug.tdrTrace();
    return TdrError.ErrorType.TDR_ERR_UNION_SELECTE_FIELD_IS_NULL;
  }
   uint stS2CTryJoinRoomTag = TdrTLV.makeTag(1033, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
   ret = destBuf.writeVarUInt32(stS2CTryJoinRoomTag);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stS2CTryJoinRoomLengthOffset = destBuf.getUsedSize();
   ret = destBuf.reserve(4);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   ret = stS2CTryJoinRoom.packTLV(ref destBuf, useVarInt);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stS2CTryJoinRoomTagLength = destBuf.getUsedSize() - stS2CTryJoinRoomLengthOffset - 4;
   ret = destBuf.writeUInt32((UInt32)stS2CTryJoinRoomTagLength, stS2CTryJoinRoomLengthOffset);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   break;
}
if (selector == (long)1040) {
  // Selector 1040 follows the same framing for stC2SAllowJoinRoom.
  if (null == stC2SAllowJoinRoom)
  {
    TdrDebug.tdrTrace();
    return TdrError.ErrorType.TDR_ERR_UNION_SELECTE_FIELD_IS_NULL;
  }
   uint stC2SAllowJoinRoomTag = TdrTLV.makeTag(1040, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
   ret = destBuf.writeVarUInt32(stC2SAllowJoinRoomTag);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stC2SAllowJoinRoomLengthOffset = destBuf.getUsedSize();
   ret = destBuf.reserve(4);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   ret = stC2SAllowJoinRoom.packTLV(ref destBuf, useVarInt);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stC2SAllowJoinRoomTagLength = destBuf.getUsedSize() - stC2SAllowJoinRoomLengthOffset - 4;
   ret = destBuf.writeUInt32((UInt32)stC2SAllowJoinRoomTagLength, stC2SAllowJoinRoomLengthOffset);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   break;
}
if (selector == (long)1282) {
  // Selector 1282 follows the same framing for stS2CMatchBegin.
  if (null == stS2CMatchBegin)
  {
    TdrDebug.tdrTrace();
    return TdrError.ErrorType.TDR_ERR_UNION_SELECTE_FIELD_IS_NULL;
  }
   uint stS2CMatchBeginTag = TdrTLV.makeTag(1282, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
   ret = destBuf.writeVarUInt32(stS2CMatchBeginTag);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stS2CMatchBeginLengthOffset = destBuf.getUsedSize();
   ret = destBuf.reserve(4);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   ret = stS2CMatchBegin.packTLV(ref destBuf, useVarInt);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stS2CMatchBeginTagLength = destBuf.getUsedSize() - stS2CMatchBeginLengthOffset - 4;
   ret = destBuf.writeUInt32((UInt32)stS2CMatchBeginTagLength, stS2CMatchBeginLengthOffset);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   break;
}
if (selector == (long)1283) {
  // Selector 1283 follows the same framing for stS2CMatchResult.
  if (null == stS2CMatchResult)
  {
    TdrDebug.tdrTrace();
    return TdrError.ErrorType.TDR_ERR_UNION_SELECTE_FIELD_IS_NULL;
  }
   uint stS2CMatchResultTag = TdrTLV.makeTag(1283, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
   ret = destBuf.writeVarUInt32(stS2CMatchResultTag);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stS2CMatchResultLengthOffset = destBuf.getUsedSize();
   ret = destBuf.reserve(4);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   ret = stS2CMatchResult.packTLV(ref destBuf, useVarInt);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stS2CMatchResultTagLength = destBuf.getUsedSize() - stS2CMatchResultLengthOffset - 4;
   ret = destBuf.writeUInt32((UInt32)stS2CMatchResultTagLength, stS2CMatchResultLengthOffset);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   break;
}
if (selector == (long)1284) {
  // Selector 1284 follows the same framing for stC2SMatchKeep.
  if (null == stC2SMatchKeep)
  {
    TdrDebug.tdrTrace();
    return TdrError.ErrorType.TDR_ERR_UNION_SELECTE_FIELD_IS_NULL;
  }
   uint stC2SMatchKeepTag = TdrTLV.makeTag(1284, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
   ret = destBuf.writeVarUInt32(stC2SMatchKeepTag);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stC2SMatchKeepLengthOffset = destBuf.getUsedSize();
   ret = destBuf.reserve(4);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   ret = stC2SMatchKeep.packTLV(ref destBuf, useVarInt);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stC2SMatchKeepTagLength = destBuf.getUsedSize() - stC2SMatchKeepLengthOffset - 4;
   ret = destBuf.writeUInt32((UInt32)stC2SMatchKeepTagLength, stC2SMatchKeepLengthOffset);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   break;
}
if (selector == (long)1286) {
  // Selector 1286 follows the same framing for stC2SMatchCancel.
  if (null == stC2SMatchCancel)
  {
    TdrDebug.tdrTrace();
    return TdrError.ErrorType.TDR_ERR_UNION_SELECTE_FIELD_IS_NULL;
  }
   uint stC2SMatchCancelTag = TdrTLV.makeTag(1286, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
   ret = destBuf.writeVarUInt32(stC2SMatchCancelTag);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stC2SMatchCancelLengthOffset = destBuf.getUsedSize();
   ret = destBuf.reserve(4);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   ret = stC2SMatchCancel.packTLV(ref destBuf, useVarInt);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stC2SMatchCancelTagLength = destBuf.getUsedSize() - stC2SMatchCancelLengthOffset - 4;
   ret = destBuf.writeUInt32((UInt32)stC2SMatchCancelTagLength, stC2SMatchCancelLengthOffset);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   break;
}
if (selector == (long)1287) {
  // Selector 1287 follows the same framing for stC2SMatchReady.
  if (null == stC2SMatchReady)
  {
    TdrDebug.tdrTrace();
    return TdrError.ErrorType.TDR_ERR_UNION_SELECTE_FIELD_IS_NULL;
  }
   uint stC2SMatchReadyTag = TdrTLV.makeTag(1287, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
   ret = destBuf.writeVarUInt32(stC2SMatchReadyTag);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stC2SMatchReadyLengthOffset = destBuf.getUsedSize();
   ret = destBuf.reserve(4);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   ret = stC2SMatchReady.packTLV(ref destBuf, useVarInt);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stC2SMatchReadyTagLength = destBuf.getUsedSize() - stC2SMatchReadyLengthOffset - 4;
   ret = destBuf.writeUInt32((UInt32)stC2SMatchReadyTagLength, stC2SMatchReadyLengthOffset);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   break;
}
if (selector == (long)4356) {
  // Selector 4356 follows the same framing for stC2SProofSeq.
  if (null == stC2SProofSeq)
  {
    TdrDebug.tdrTrace();
    return TdrError.ErrorType.TDR_ERR_UNION_SELECTE_FIELD_IS_NULL;
  }
   uint stC2SProofSeqTag = TdrTLV.makeTag(4356, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
   ret = destBuf.writeVarUInt32(stC2SProofSeqTag);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stC2SProofSeqLengthOffset = destBuf.getUsedSize();
   ret = destBuf.reserve(4);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   ret = stC2SProofSeq.packTLV(ref destBuf, useVarInt);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stC2SProofSeqTagLength = destBuf.getUsedSize() - stC2SProofSeqLengthOffset - 4;
   ret = destBuf.writeUInt32((UInt32)stC2SProofSeqTagLength, stC2SProofSeqLengthOffset);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   break;
}
if (selector == (long)4361) {
  // Selector 4361 follows the same framing for stC2SPing.
  if (null == stC2SPing)
  {
    TdrDebug.tdrTrace();
    return TdrError.ErrorType.TDR_ERR_UNION_SELECTE_FIELD_IS_NULL;
  }
   uint stC2SPingTag = TdrTLV.makeTag(4361, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
   ret = destBuf.writeVarUInt32(stC2SPingTag);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stC2SPingLengthOffset = destBuf.getUsedSize();
   ret = destBuf.reserve(4);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   ret = stC2SPing.packTLV(ref destBuf, useVarInt);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stC2SPingTagLength = destBuf.getUsedSize() - stC2SPingLengthOffset - 4;
   ret = destBuf.writeUInt32((UInt32)stC2SPingTagLength, stC2SPingLengthOffset);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   break;
}
if (selector == (long)4439) {
  // Selector 4439, the last branch, follows the same framing for stS2CPing.
  if (null == stS2CPing)
  {
    TdrDebug.tdrTrace();
    return TdrError.ErrorType.TDR_ERR_UNION_SELECTE_FIELD_IS_NULL;
  }
   uint stS2CPingTag = TdrTLV.makeTag(4439, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
   ret = destBuf.writeVarUInt32(stS2CPingTag);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stS2CPingLengthOffset = destBuf.getUsedSize();
   ret = destBuf.reserve(4);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   ret = stS2CPing.packTLV(ref destBuf, useVarInt);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   int stS2CPingTagLength = destBuf.getUsedSize() - stS2CPingLengthOffset - 4;
   ret = destBuf.writeUInt32((UInt32)stS2CPingTagLength, stS2CPingLengthOffset);
   if (TdrError.ErrorType.TDR_NO_ERROR != ret)
   {
      TdrDebug.tdrTrace();
      break;
   }
   break;
}
  } while (false);

  // Returns the first error met, or TDR_NO_ERROR when a field was written or when no branch
  // matched.
  return ret;
}


/// <summary>
/// Reads a message laid out as the byte-array packTLV writes it. It checks the buffer, reads the
/// magic byte to choose the integer mode and reads the total length, then hands the body to the
/// stream overload, which sets selector to the decoded field id. used receives the number of bytes
/// consumed.
/// </summary>
public TdrError.ErrorType unpackTLV(ref long selector, ref byte[] buffer, int size, ref int used)
{
  // check arguments at first, avoid mass code
  if (null == buffer || 0 == buffer.GetLength(0) || size > buffer.GetLength(0))
  {
    // Same buffer rule as packTLV: null, empty, or shorter than size is refused.
    TdrDebug.tdrTrace();
    return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
  }

  // A size below TdrTLV.TLV_MSG_MIN_SIZE cannot hold the header, so nothing is read.
  if (size < TdrTLV.TLV_MSG_MIN_SIZE)
  {
    TdrDebug.tdrTrace();
    return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
  }

  TdrReadBuf srcBuf = new TdrReadBuf(ref buffer, size);
  TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;
  byte magic = 0;
  // The initial true is never used, because the magic check below either sets useVarInt or
  // returns.
  bool useVarInt = true;
  do
  {
    ret = srcBuf.readUInt8(ref magic);
    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
    {
      TdrDebug.tdrTrace();
      return ret;
    }
    // The magic byte sets the integer mode for the whole body, mirroring the 0xAA/0x99 choice in
    // packTLV.
    if (0xAA == magic)
    {
      useVarInt = true;
    }
    else if (0x99 == magic)
    {
      useVarInt = false;
    }
    else
    {
      TdrDebug.tdrTrace();
      // Any other first byte ends decoding with TDR_ERR_BAD_TLV_MAGIC; nothing further is read and
      // used is unchanged.
      return TdrError.ErrorType.TDR_ERR_BAD_TLV_MAGIC;
    }

    int length = 0;
    // The stored total includes the header, exactly as packTLV back-patches it.
    srcBuf.readInt32(ref length);
    // A declared total larger than the supplied size means the message is incomplete in buffer.
    if (size < length)
    {
      TdrDebug.tdrTrace();
      return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
    }
    // Subtracting TdrTLV.TLV_MSG_MIN_SIZE leaves the byte count of the tagged field. When that is
    // zero or less the message is header only: selector keeps its value and only used is set.
    int remainSize = length - TdrTLV.TLV_MSG_MIN_SIZE;
    if (remainSize > 0)
    {
      // The stream overload reads exactly one field and uses remainSize only for its overrun
      // check.
      ret = unpackTLV(ref selector, ref srcBuf, remainSize, useVarInt);
      if (TdrError.ErrorType.TDR_NO_ERROR != ret)
      {
        TdrDebug.tdrTrace();
        break;
      }
    }
    // used comes from the read position, so it reflects the bytes actually consumed; it stays
    // unchanged when the body fails to decode.
    used = srcBuf.getUsedSize();
  } while (false);

  return ret;
}

/// <summary>
/// Reads one tagged field from srcBuf at its current position into the matching union member and,
/// on success, stores the field id in selector. length is the number of bytes the field may occupy
/// and is checked only after decoding. Unknown field ids are skipped by wire type, and their id is
/// still copied into selector.
/// </summary>
public TdrError.ErrorType unpackTLV(ref long selector, ref TdrReadBuf srcBuf, int length, bool useVarInt)
{
  // check arguments at first, avoid mass code
  if (null == srcBuf)
  {
    TdrDebug.tdrTrace();
    // A null srcBuf is reported as a buffer-parameter error, unlike the pack side's
    // TDR_ERR_ARG_IS_NULL.
    return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
  }

  TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;
  // Zero length means there is no field: nothing is read and selector keeps its prior value.
  if (0 == length)
  {
    return ret;
  }

  // start is the offset before the tag, so the overrun check covers tag, length and payload
  // together.
  int start = srcBuf.getUsedSize();
  UInt32 fieldTag = 0;
  ret = srcBuf.readVarUInt32(ref fieldTag);
  if (TdrError.ErrorType.TDR_NO_ERROR != ret)
  {
    TdrDebug.tdrTrace();
    return ret;
  }
  // Only the id part of the tag picks the branch; the type part is used just for skipping unknown
  // fields.
  UInt32 fieldId = TdrTLV.getFieldId(fieldTag);
  do
  {
if (fieldId == (UInt32)337) {
  // IsInstanceOfType accepts the exact type or a subclass; anything else left in the shared slot
  // by another field is replaced with a new Notify before decoding.
  if (null == stS2CNotify || !typeof(Notify).IsInstanceOfType(stS2CNotify))
  {
    stS2CNotify = new Notify();
  }
    int tmpStS2CNotifyLength = 0;
    // Reads back the four-byte payload length that packTLV back-patched into its placeholder.
    ret = srcBuf.readInt32(ref tmpStS2CNotifyLength);
    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
    {
      TdrDebug.tdrTrace();
      break;
    }
    // A zero or negative length skips the member's decode, leaving the new or reused object as it
    // was.
    if (0 < tmpStS2CNotifyLength)
    {
      // The member decodes within tmpStS2CNotifyLength bytes using the mode taken from the magic
      // byte.
      ret = stS2CNotify.unpackTLV(ref srcBuf, tmpStS2CNotifyLength, useVarInt);
      if (TdrError.ErrorType.TDR_NO_ERROR != ret)
      {
        TdrDebug.tdrTrace();
        break;
      }
    }
  // Leaves the loop after this field, so the unknown-field block after the branches does not run.
  break;
}
if (fieldId == (UInt32)338) {
  // Field id 338 decodes into stS2CErr the same way, replacing any other type found in the slot.
  if (null == stS2CErr || !typeof(Err).IsInstanceOfType(stS2CErr))
  {
    stS2CErr = new Err();
  }
    int tmpStS2CErrLength = 0;
    ret = srcBuf.readInt32(ref tmpStS2CErrLength);
    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
    {
      TdrDebug.tdrTrace();
      break;
    }
    if (0 < tmpStS2CErrLength)
    {
      ret = stS2CErr.unpackTLV(ref srcBuf, tmpStS2CErrLength, useVarInt);
      if (TdrError.ErrorType.TDR_NO_ERROR != ret)
      {
        TdrDebug.tdrTrace();
        break;
      }
    }
  break;
}
if (fieldId == (UInt32)339) {
  // Field id 339 decodes into stS2CStop the same way.
  if (null == stS2CStop || !typeof(S2CStop).IsInstanceOfType(stS2CStop))
  {
    stS2CStop = new S2CStop();
  }
    int tmpStS2CStopLength = 0;
    ret = srcBuf.readInt32(ref tmpStS2CStopLength);
    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
    {
      TdrDebug.tdrTrace();
      break;
    }
    if (0 < tmpStS2CStopLength)
    {
      ret = stS2CStop.unpackTLV(ref srcBuf, tmpStS2CStopLength, useVarInt);
      if (TdrError.ErrorType.TDR_NO_ERROR != ret)
      {
        TdrDebug.tdrTrace();
        break;
      }
    }
  break;
}
if (fieldId == (UInt32)513) {
  // Field id 513 decodes into stC2SGmCmd the same way.
  if (null == stC2SGmCmd || !typeof(C2SGmCmd).IsInstanceOfType(stC2SGmCmd))
  {
    stC2SGmCmd = new C2SGmCmd();
  }
    int tmpStC2SGmCmdLength = 0;
    ret = srcBuf.readInt32(ref tmpStC2SGmCmdLength);
    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
    {
      TdrDebug.tdrTrace();
      break;
    }
    if (0 < tmpStC2SGmCmdLength)
    {
      ret = stC2SGmCmd.unpackTLV(ref srcBuf, tmpStC2SGmCmdLength, useVarInt);
      if (TdrError.ErrorType.TDR_NO_ERROR != ret)
      {
        TdrDebug.tdrTrace();
        break;
      }
    }
  break;
}
if (fieldId == (UInt32)593) {
  // Field id 593 decodes into stS2CGmCmd the same way.
  if (null == stS2CGmCmd || !typeof(S2CGmCmd).IsInstanceOfType(stS2CGmCmd))
  {
    stS2CGmCmd = new S2CGmCmd();
  }
    int tmpStS2CGmCmdLength = 0;
    ret = srcBuf.readInt32(ref tmpStS2CGmCmdLength);
    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
    {
      TdrDebug.tdrTrace();
      break;
    }
    if (0 < tmpStS2CGmCmdLength)
    {
      ret = stS2CGmCmd.unpackTLV(ref srcBuf, tmpStS2CGmCmdLength, useVarInt);
      if (TdrError.ErrorType.TDR_NO_ERROR != ret)
      {
        TdrDebug.tdrTrace();
        break;
      }
    }
  break;
}
if (fieldId == (UInt32)769) {
  // Field id 769 decodes into stC2SCheckVaild, tested against C2SCheckVaildReq.
  if (null == stC2SCheckVaild || !typeof(C2SCheckVaildReq).IsInstanceOfType(stC2SCheckVaild))
  {
    stC2SCheckVaild = new C2SCheckVaildReq();
  }
    int tmpStC2SCheckVaildLength = 0;
    ret = srcBuf.readInt32(ref tmpStC2SCheckVaildLength);
    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
    {
      TdrDebug.tdrTrace();
      break;
    }
    if (0 < tmpStC2SCheckVaildLength)
    {
      ret = stC2SCheckVaild.unpackTLV(ref srcBuf, tmpStC2SCheckVaildLength, useVarInt);
      if (TdrError.ErrorType.TDR_NO_ERROR != ret)
      {
        TdrDebug.tdrTrace();
        break;
      }
    }
  break;
}
if (fieldId == (UInt32)770) {
  // Field id 770 decodes into stS2CInit the same way.
  if (null == stS2CInit || !typeof(S2CInitRsp).IsInstanceOfType(stS2CInit))
  {
    stS2CInit = new S2CInitRsp();
  }
    int tmpStS2CInitLength = 0;
    ret = srcBuf.readInt32(ref tmpStS2CInitLength);
    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
    {
      TdrDebug.tdrTrace();
      break;
    }
    if (0 < tmpStS2CInitLength)
    {
      ret = stS2CInit.unpackTLV(ref srcBuf, tmpStS2CInitLength, useVarInt);
      if (TdrError.ErrorType.TDR_NO_ERROR != ret)
      {
        TdrDebug.tdrTrace();
        break;
      }
    }
  break;
}
if (fieldId == (UInt32)771) {
  // Field id 771 decodes into stS2CUDPPing; a C2SUDPPing left by 772 is a different type and gets
  // replaced.
  if (null == stS2CUDPPing || !typeof(S2CUDPPing).IsInstanceOfType(stS2CUDPPing))
  {
    stS2CUDPPing = new S2CUDPPing();
  }
    int tmpStS2CUDPPingLength = 0;
    ret = srcBuf.readInt32(ref tmpStS2CUDPPingLength);
    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
    {
      TdrDebug.tdrTrace();
      break;
    }
    if (0 < tmpStS2CUDPPingLength)
    {
      ret = stS2CUDPPing.unpackTLV(ref srcBuf, tmpStS2CUDPPingLength, useVarInt);
      if (TdrError.ErrorType.TDR_NO_ERROR != ret)
      {
        TdrDebug.tdrTrace();
        break;
      }
    }
  break;
}
if (fieldId == (UInt32)772) {
  // Field id 772 decodes into stC2SUDPPing the same way.
  if (null == stC2SUDPPing || !typeof(C2SUDPPing).IsInstanceOfType(stC2SUDPPing))
  {
    stC2SUDPPing = new C2SUDPPing();
  }
    int tmpStC2SUDPPingLength = 0;
    ret = srcBuf.readInt32(ref tmpStC2SUDPPingLength);
    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
    {
      TdrDebug.tdrTrace();
      break;
    }
    if (0 < tmpStC2SUDPPingLength)
    {
      ret = stC2SUDPPing.unpackTLV(ref srcBuf, tmpStC2SUDPPingLength, useVarInt);
      if (TdrError.ErrorType.TDR_NO_ERROR != ret)
      {
        TdrDebug.tdrTrace();
        break;
      }
    }
  break;
}
if (fieldId == (UInt32)1025) {
  // Field id 1025 decodes into stC2SRoomListReq the same way.
  if (null == stC2SRoomListReq || !typeof(C2SRoomListReq).IsInstanceOfType(stC2SRoomListReq))
  {
    stC2SRoomListReq = new C2SRoomListReq();
  }
    int tmpStC2SRoomListReqLength = 0;
    ret = srcBuf.readInt32(ref tmpStC2SRoomListReqLength);
    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
    {
      TdrDebug.tdrTrace();
      break;
    }
    if (0 < tmpStC2SRoomListReqLength)
    {
      ret = stC2SRoomListReq.unpackTLV(ref srcBuf, tmpStC2SRoomListReqLength, useVarInt);
      if (TdrError.ErrorType.TDR_NO_ERROR != ret)
      {
        TdrDebug.tdrTrace();
        break;
      }
    }
  break;
}
if (fieldId == (UInt32)1026) {
  // Field id 1026 decodes into stS2CRoomListRsp the same way.
  if (null == stS2CRoomListRsp || !typeof(S2CRoomListRsp).IsInstanceOfType(stS2CRoomListRsp))
  {
    stS2CRoomListRsp = new S2CRoomListRsp();
  }
    int tmpStS2CRoomListRspLength = 0;
    ret = srcBuf.readInt32(ref tmpStS2CRoomListRspLength);
    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
    {
      TdrDebug.tdrTrace();
      break;
    }
    if (0 < tmpStS2CRoomListRspLength)
    {
      ret = stS2CRoomListRsp.unpackTLV(ref srcBuf, tmpStS2CRoomListRspLength, useVarInt);
      if (TdrError.ErrorType.TDR_NO_ERROR != ret)
      {
        TdrDebug.tdrTrace();
        break;
      }
    }
  break;
}
if (fieldId == (UInt32)1027) {
  // Field id 1027 decodes into stC2SCreateRoom the same way.
  if (null == stC2SCreateRoom || !typeof(C2SCreateRoomReq).IsInstanceOfType(stC2SCreateRoom))
  {
    stC2SCreateRoom = new C2SCreateRoomReq();
  }
    int tmpStC2SCreateRoomLength = 0;
    ret = srcBuf.readInt32(ref tmpStC2SCreateRoomLength);
    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
    {
      TdrDebug.tdrTrace();
      break;
    }
    if (0 < tmpStC2SCreateRoomLength)
    {
      ret = stC2SCreateRoom.unpackTLV(ref srcBuf, tmpStC2SCreateRoomLength, useVarInt);
      if (TdrError.ErrorType.TDR_NO_ERROR != ret)
      {
        TdrDebug.tdrTrace();
        break;
      }
    }
  break;
}
if (fieldId == (UInt32)1028) {
  // Field id 1028 decodes into stS2CCreateRoomRsp the same way.
  if (null == stS2CCreateRoomRsp || !typeof(S2CCreateRoomRsp).IsInstanceOfType(stS2CCreateRoomRsp))
  {
    stS2CCreateRoomRsp = new S2CCreateRoomRsp();
  }
    int tmpStS2CCreateRoomRspLength = 0;
    ret = srcBuf.readInt32(ref tmpStS2CCreateRoomRspLength);
    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
    {
      TdrDebug.tdrTrace();
      break;
    }
    if (0 < tmpStS2CCreateRoomRspLength)
    {
      ret = stS2CCreateRoomRsp.unpackTLV(ref srcBuf, tmpStS2CCreateRoomRspLength, useVarInt);
      if (TdrError.ErrorType.TDR_NO_ERROR != ret)
      {
        TdrDebug.tdrTrace();
        break;
      }
    }
  break;
}
if (fieldId == (UInt32)1029) {
  // Field id 1029 decodes into stC2SDestoryRoomReq the same way.
  if (null == stC2SDestoryRoomReq || !typeof(C2SDestoryRoomReq).IsInstanceOfType(stC2SDestoryRoomReq))
  {
    stC2SDestoryRoomReq = new C2SDestoryRoomReq();
  }
    int tmpStC2SDestoryRoomReqLength = 0;
    ret = srcBuf.readInt32(ref tmpStC2SDestoryRoomReqLength);
    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
    {
      TdrDebug.tdrTrace();
      break;
    }
    if (0 < tmpStC2SDestoryRoomReqLength)
    {
      ret = stC2SDestoryRoomReq.unpackTLV(ref srcBuf, tmpStC2SDestoryRoomReqLength, useVarInt);
      if (TdrError.ErrorType.TDR_NO_ERROR != ret)
      {
        TdrDebug.tdrTrace();
        break;
      }
    }
  break;
}
if (fieldId == (UInt32)1030) {
  // Field id 1030 decodes into stC2SJoinRoomReq the same way.
  if (null == stC2SJoinRoomReq || !typeof(C2SJoinRoomReq).IsInstanceOfType(stC2SJoinRoomReq))
  {
    stC2SJoinRoomReq = new C2SJoinRoomReq();
  }
    int tmpStC2SJoinRoomReqLength = 0;
    ret = srcBuf.readInt32(ref tmpStC2SJoinRoomReqLength);
    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
    {
      TdrDebug.tdrTrace();
      break;
    }
    if (0 < tmpStC2SJoinRoomReqLength)
    {
      ret = stC2SJoinRoomReq.unpackTLV(ref srcBuf, tmpStC2SJoinRoomReqLength, useVarInt);
      if (TdrError.ErrorType.TDR_NO_ERROR != ret)
      {
        TdrDebug.tdrTrace();
        break;
      }
    }
  break;
}
if (fieldId == (UInt32)1031) {
  // Field id 1031 decodes into stS2CJoinRoomRsp the same way.
  if (null == stS2CJoinRoomRsp || !typeof(S2CJoinRoomRsp).IsInstanceOfType(stS2CJoinRoomRsp))
  {
    stS2CJoinRoomRsp = new S2CJoinRoomRsp();
  }
    int tmpStS2CJoinRoomRspLength = 0;
    ret = srcBuf.readInt32(ref tmpStS2CJoinRoomRspLength);
    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
    {
      TdrDebug.tdrTrace();
      break;
    }
    if (0 < tmpStS2CJoinRoomRspLength)
    {
      ret = stS2CJoinRoomRsp.unpackTLV(ref srcBuf, tmpStS2CJoinRoomRspLength, useVarInt);
      if (TdrError.ErrorType.TDR_NO_ERROR != ret)
      {
        TdrDebug.tdrTrace();
        break;
      }
    }
  break;
}
if (fieldId == (UInt32)1032) {
  // Field id 1032 decodes into stC2SRoomPingReq the same way.
  if (null == stC2SRoomPingReq || !typeof(C2SRoomPingReq).IsInstanceOfType(stC2SRoomPingReq))
  {
    stC2SRoomPingReq = new C2SRoomPingReq();
  }
    int tmpStC2SRoomPingReqLength = 0;
    ret = srcBuf.readInt32(ref tmpStC2SRoomPingReqLength);
    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
    {
      TdrDebug.tdrTrace();
      break;
    }
    if (0 < tmpStC2SRoomPingReqLength)
    {
      ret = stC2SRoomPingReq.unpackTLV(ref srcBuf, tmpStC2SRoomPingReqLength, useVarInt);
      if (TdrError.ErrorType.TDR_NO_ERROR != ret)
      {
        TdrDebug.tdrTrace();
        break;
      }
    }
  break;
}
if (fieldId == (UInt32)1033) {
  // Field id 1033 decodes into stS2CTryJoinRoom, tested against S2CTryJionRoomNtf as spelled.
  if (null == stS2CTryJoinRoom || !typeof(S2CTryJionRoomNtf).IsInstanceOfType(stS2CTryJoinRoom))
  {
    stS2CTryJoinRoom = new S2CTryJionRoomNtf();
  }
    int tmpStS2CTryJoinRoomLength = 0;
    ret = srcBuf.readInt32(ref tmpStS2CTryJoinRoomLength);
    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
    {
      TdrDebug.tdrTrace();
      break;
    }
    if (0 < tmpStS2CTryJoinRoomLength)
    {
      ret = stS2CTryJoinRoom.unpackTLV(ref srcBuf, tmpStS2CTryJoinRoomLength, useVarInt);
      if (TdrError.ErrorType.TDR_NO_ERROR != ret)
      {
        TdrDebug.tdrTrace();
        break;
      }
    }
  break;
}
if (fieldId == (UInt32)1040) {
  // Field id 1040 decodes into stC2SAllowJoinRoom the same way.
  if (null == stC2SAllowJoinRoom || !typeof(C2SAllowJoinReq).IsInstanceOfType(stC2SAllowJoinRoom))
  {
    stC2SAllowJoinRoom = new C2SAllowJoinReq();
  }
    int tmpStC2SAllowJoinRoomLength = 0;
    ret = srcBuf.readInt32(ref tmpStC2SAllowJoinRoomLength);
    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
    {
      TdrDebug.tdrTrace();
      break;
    }
    if (0 < tmpStC2SAllowJoinRoomLength)
    {
      ret = stC2SAllowJoinRoom.unpackTLV(ref srcBuf, tmpStC2SAllowJoinRoomLength, useVarInt);
      if (TdrError.ErrorType.TDR_NO_ERROR != ret)
      {
        TdrDebug.tdrTrace();
        break;
      }
    }
  break;
}
if (fieldId == (UInt32)1282) {
  // Field id 1282 decodes into stS2CMatchBegin the same way.
  if (null == stS2CMatchBegin || !typeof(S2CMatchBeginRsp).IsInstanceOfType(stS2CMatchBegin))
  {
    stS2CMatchBegin = new S2CMatchBeginRsp();
  }
    int tmpStS2CMatchBeginLength = 0;
    ret = srcBuf.readInt32(ref tmpStS2CMatchBeginLength);
    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
    {
      TdrDebug.tdrTrace();
      break;
    }
    if (0 < tmpStS2CMatchBeginLength)
    {
      ret = stS2CMatchBegin.unpackTLV(ref srcBuf, tmpStS2CMatchBeginLength, useVarInt);
      if (TdrError.ErrorType.TDR_NO_ERROR != ret)
      {
        TdrDebug.tdrTrace();
        break;
      }
    }
  break;
}
if (fieldId == (UInt32)1283) {
  // Field id 1283 decodes into stS2CMatchResult the same way.
  if (null == stS2CMatchResult || !typeof(S2CMatchResultNtf).IsInstanceOfType(stS2CMatchResult))
  {
    stS2CMatchResult = new S2CMatchResultNtf();
  }
    int tmpStS2CMatchResultLength = 0;
    ret = srcBuf.readInt32(ref tmpStS2CMatchResultLength);
    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
    {
      TdrDebug.tdrTrace();
      break;
    }
    if (0 < tmpStS2CMatchResultLength)
    {
      ret = stS2CMatchResult.unpackTLV(ref srcBuf, tmpStS2CMatchResultLength, useVarInt);
      if (TdrError.ErrorType.TDR_NO_ERROR != ret)
      {
        TdrDebug.tdrTrace();
        break;
      }
    }
  break;
}
if (fieldId == (UInt32)1284) {
  // Field id 1284 decodes into stC2SMatchKeep the same way.
  if (null == stC2SMatchKeep || !typeof(C2SMatchKeepReq).IsInstanceOfType(stC2SMatchKeep))
  {
    stC2SMatchKeep = new C2SMatchKeepReq();
  }
    int tmpStC2SMatchKeepLength = 0;
    ret = srcBuf.readInt32(ref tmpStC2SMatchKeepLength);
    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
    {
      TdrDebug.tdrTrace();
      break;
    }
    if (0 < tmpStC2SMatchKeepLength)
    {
      ret = stC2SMatchKeep.unpackTLV(ref srcBuf, tmpStC2SMatchKeepLength, useVarInt);
      if (TdrError.ErrorType.TDR_NO_ERROR != ret)
      {
        TdrDebug.tdrTrace();
        break;
      }
    }
  break;
}
if (fieldId == (UInt32)1286) {
  // Field id 1286 decodes into stC2SMatchCancel the same way.
  if (null == stC2SMatchCancel || !typeof(C2SMatchCancelReq).IsInstanceOfType(stC2SMatchCancel))
  {
    stC2SMatchCancel = new C2SMatchCancelReq();
  }
    int tmpStC2SMatchCancelLength = 0;
    ret = srcBuf.readInt32(ref tmpStC2SMatchCancelLength);
    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
    {
      TdrDebug.tdrTrace();
      break;
    }
    if (0 < tmpStC2SMatchCancelLength)
    {
      ret = stC2SMatchCancel.unpackTLV(ref srcBuf, tmpStC2SMatchCancelLength, useVarInt);
      if (TdrError.ErrorType.TDR_NO_ERROR != ret)
      {
        TdrDebug.tdrTrace();
        break;
      }
    }
  break;
}
if (fieldId == (UInt32)1287) {
  // Field id 1287 decodes into stC2SMatchReady the same way.
  if (null == stC2SMatchReady || !typeof(C2SMatchReadyReq).IsInstanceOfType(stC2SMatchReady))
  {
    stC2SMatchReady = new C2SMatchReadyReq();
  }
    int tmpStC2SMatchReadyLength = 0;
    ret = srcBuf.readInt32(ref tmpStC2SMatchReadyLength);
    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
    {
      TdrDebug.tdrTrace();
      break;
    }
    if (0 < tmpStC2SMatchReadyLength)
    {
      ret = stC2SMatchReady.unpackTLV(ref srcBuf, tmpStC2SMatchReadyLength, useVarInt);
      if (TdrError.ErrorType.TDR_NO_ERROR != ret)
      {
        TdrDebug.tdrTrace();
        break;
      }
    }
  break;
}
if (fieldId == (UInt32)4356) {
  // Field id 4356 decodes into stC2SProofSeq the same way.
  if (null == stC2SProofSeq || !typeof(C2SProofSeq).IsInstanceOfType(stC2SProofSeq))
  {
    stC2SProofSeq = new C2SProofSeq();
  }
    int tmpStC2SProofSeqLength = 0;
    ret = srcBuf.readInt32(ref tmpStC2SProofSeqLength);
    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
    {
      TdrDebug.tdrTrace();
      break;
    }
    if (0 < tmpStC2SProofSeqLength)
    {
      ret = stC2SProofSeq.unpackTLV(ref srcBuf, tmpStC2SProofSeqLength, useVarInt);
      if (TdrError.ErrorType.TDR_NO_ERROR != ret)
      {
        TdrDebug.tdrTrace();
        break;
      }
    }
  break;
}
if (fieldId == (UInt32)4361) {
  // Field id 4361 decodes into stC2SPing the same way.
  if (null == stC2SPing || !typeof(C2SPing).IsInstanceOfType(stC2SPing))
  {
    stC2SPing = new C2SPing();
  }
    int tmpStC2SPingLength = 0;
    ret = srcBuf.readInt32(ref tmpStC2SPingLength);
    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
    {
      TdrDebug.tdrTrace();
      break;
    }
    if (0 < tmpStC2SPingLength)
    {
      ret = stC2SPing.unpackTLV(ref srcBuf, tmpStC2SPingLength, useVarInt);
      if (TdrError.ErrorType.TDR_NO_ERROR != ret)
      {
        TdrDebug.tdrTrace();
        break;
      }
    }
  break;
}
if (fieldId == (UInt32)4439) {
  // Field id 4439 decodes into stS2CPing, the last recognised id; any other id reaches the skip
  // block below.
  if (null == stS2CPing || !typeof(S2CPing).IsInstanceOfType(stS2CPing))
  {
    stS2CPing = new S2CPing();
  }
    int tmpStS2CPingLength = 0;
    ret = srcBuf.readInt32(ref tmpStS2CPingLength);
    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
    {
      TdrDebug.tdrTrace();
      break;
    }
    if (0 < tmpStS2CPingLength)
    {
      ret = stS2CPing.unpackTLV(ref srcBuf, tmpStS2CPingLength, useVarInt);
      if (TdrError.ErrorType.TDR_NO_ERROR != ret)
      {
        TdrDebug.tdrTrace();
        break;
      }
    }
  break;
}
    {
      // ignore unknown fields
      UInt32 typeId = TdrTLV.getTypeId(fieldTag);
      // Reached only when no branch matched, since every branch breaks out first. The wire type
      // from the tag tells TdrTLV.skipUnknownFields how to pass over the field, so an id not
      // listed here does not stop decoding.
      ret = TdrTLV.skipUnknownFields(ref srcBuf, (TdrTLV.TdrTLVTypeId)typeId);
      if (TdrError.ErrorType.TDR_NO_ERROR != ret)
      {
        TdrDebug.tdrTrace();
        break;
      }
    }
  } while (false);

  // Any error, from a branch or from the skip, returns before the overrun check and before
  // selector is touched.
  if (TdrError.ErrorType.TDR_NO_ERROR != ret)
  {
    TdrDebug.tdrTrace();
    return ret;
  }
  // Consuming more than length bytes means the declared length disagrees with the data. For
  // example, start 5 and length 20 allow reading up to offset 25, so ending at 27 returns
  // TDR_ERR_UNMATCHED_LENGTH; ending before 25 is accepted.
  int currentOffset = srcBuf.getUsedSize();

  // check if the length is corrupt
  if (currentOffset > start + length)
  {
    TdrDebug.tdrTrace();
    return TdrError.ErrorType.TDR_ERR_UNMATCHED_LENGTH;
  }
  // selector is set even for a skipped unknown id, and select returns null for such an id
  // afterwards.
  selector = fieldId;

  return ret;
}

/// <summary>
/// Renders the selected member as text into a fresh TdrVisualBuf and copies the result into buffer;
/// buffer is assigned even when ret reports an error.
/// </summary>
public TdrError.ErrorType visualize(long selector, ref string buffer, int indent, char separator)
{
	TdrVisualBuf tmpVisualBuf = new TdrVisualBuf();
	TdrError.ErrorType ret = visualize(selector, ref tmpVisualBuf, indent, separator);
	buffer = tmpVisualBuf.getVisualBuf();
	return ret;
}
	
/// <summary>
/// Fetches the member through select and lets it write its own text at the given indent and
/// separator. Because select replaces a null or differently typed slot, visualizing with a selector
/// that does not match the stored body creates a new empty member and discards the old one. An
/// unknown selector writes nothing and returns TDR_NO_ERROR.
/// </summary>
public TdrError.ErrorType visualize(long selector, ref TdrVisualBuf destBuf, int indent, char separator)
{
	TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;
	do
	{
		tsf4g_csharp_interface selectMsg = select(selector);
		if (null != selectMsg)
		{
			// The member's own status is returned directly, so the ret above only applies when
			// select yields null.
			return selectMsg.visualize(ref destBuf, indent, separator);
		}
	}while(false);
	return ret;
}
}
}
