/*
 * Serializes and parses one 64-bit room identifier, ullRoomID, as a tagged TLV message through the
 * tsf4g TDR buffer types, and can render it as text. The byte-array packTLV writes a one-byte
 * magic that selects varint or fixed-width encoding and reserves four bytes for the total length.
 * It then lets the TdrWriteBuf overload emit the field and back-fills the length. The byte-array
 * unpackTLV reverses this: it reads the magic to choose the decoding mode, checks the stored
 * length against the buffer, and hands the body to the TdrReadBuf overload, which walks the tags
 * and records presence in has_bits_.
 */
using tsf4g_tdr_csharp;
namespace dorbero
{
        public class C2SJoinRoomReq : tsf4g_csharp_interface, IPackable, IUnpackable
        {
            /// <summary>
            /// Presence bitmask in which bit 0 marks ullRoomID as seen. It is set by set_has_RoomID
            /// and by unpackTLV when tag 1 arrives. Packing never reads it, so ullRoomID is written
            /// whether or not the bit is set.
            /// </summary>
            private uint[] has_bits_ = new uint[1];
            public ulong ullRoomID;
            public void set_has_RoomID ()
            {
                // OR-ing in bit 0 leaves any other bits in the word unchanged.
                has_bits_[0] |= (uint)((uint)((uint)1u << (0)));
            }
            private void clear_has_RoomID ()
            {
                // Masks out only bit 0; because the method is private, code outside this class
                // cannot clear presence.
                has_bits_[0] = (uint)(has_bits_[0] & ~((uint)((uint)1u << (0))));
            }
            public bool has_RoomID ()
            {
                return (has_bits_[0] & (uint)(1u << 0)) != 0;;
            }
            /// <summary>
            /// No field is required, so the required-field check at the end of unpackTLV cannot
            /// fail for this type (0 &lt; 0 is false).
            /// </summary>
            public int requiredFieldNum()
            {
                                return 0;
            }
            /// <summary>
            /// Always empty, matching requiredFieldNum returning 0.
            /// </summary>
            public string getLastLostRequiredFields()
            {
                 return "";
            }
            public C2SJoinRoomReq()
            {
            }
            /// <summary>
            /// Nothing to initialise: ullRoomID keeps its default of 0 and the presence bit stays
            /// clear.
            /// </summary>
            public TdrError.ErrorType construct()
            {
                    return TdrError.ErrorType.TDR_NO_ERROR;
            }
            /// <summary>
            /// Packs the whole message into buffer and reports the total byte count through used. A
            /// null or empty buffer, or a size larger than the array, is rejected before anything
            /// is written.
            /// </summary>
            public TdrError.ErrorType packTLV(ref byte[] buffer, int size, ref int used, bool useVarInt)
            {
                if ((buffer == null) || (buffer.GetLength(0) == 0) || size > buffer.GetLength(0))
                {
                    TdrDebug.tdrTrace();
                    return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
                }
                TdrWriteBuf destBuf = new TdrWriteBuf(ref buffer, size);
                TdrError.ErrorType error = TdrError.ErrorType.TDR_NO_ERROR;
                // The magic byte tells the reader which integer encoding follows: 170 for varint,
                // 153 for fixed width. unpackTLV rejects any other value.
                if (useVarInt)
                {
                    error = destBuf.writeUInt8(170);
                }
                else
                {
                    error = destBuf.writeUInt8(153);
                }
                if (error != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return error;
                }
                // Records where the length slot starts, just after the magic, so it can be filled
                // once the body size is known.
                int usedSizePosition = destBuf.getUsedSize();
                error = destBuf.reserve(4);
                if (error != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return error;
                }
                error = packTLV(ref destBuf, useVarInt);
                if (error != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return error;
                }
                // used counts every byte written, including the magic and the length slot. For
                // example, with fixed encoding and a one-byte tag, 1 + 4 + 1 + 8 = 14 is stored in
                // the slot.
                used = destBuf.getUsedSize();
                destBuf.writeInt32(used, usedSizePosition);
                return error;
            }
            /// <summary>
            /// Writes only the body: the tag for field 1 followed by ullRoomID, in the encoding
            /// chosen by useVarInt. The type id packed into the tag lets a reader that does not
            /// know tag 1 skip the value.
            /// </summary>
            public TdrError.ErrorType packTLV(ref TdrWriteBuf destBuf, bool useVarInt)
            {
                TdrError.ErrorType error = TdrError.ErrorType.TDR_NO_ERROR;
                if (useVarInt)
                {
                    uint tmptagLength = TdrTLV.makeTag((uint)1u, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
                    error = destBuf.writeVarUInt32(tmptagLength);
                    if (error != TdrError.ErrorType.TDR_NO_ERROR)
                    {
                        TdrDebug.tdrTrace();
                        return error;
                    }
                    error = destBuf.writeVarUInt64(ullRoomID);
                    if (error != TdrError.ErrorType.TDR_NO_ERROR)
                    {
                        TdrDebug.tdrTrace();
                        return error;
                    }
                }
                else
                {
                    // Fixed mode pairs the 8-byte type id with writeUInt64, so the value always
                    // takes eight bytes. The tag itself is written as a varint in both modes.
                    uint tmptagLength = TdrTLV.makeTag((uint)1u, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_8_BYTE);
                    error = destBuf.writeVarUInt32(tmptagLength);
                    if (error != TdrError.ErrorType.TDR_NO_ERROR)
                    {
                        TdrDebug.tdrTrace();
                        return error;
                    }
                    error = destBuf.writeUInt64(ullRoomID);
                    if (error != TdrError.ErrorType.TDR_NO_ERROR)
                    {
                        TdrDebug.tdrTrace();
                        return error;
                    }
                }
                return error;
            }
            /// <summary>
            /// Parses a message produced by the byte-array packTLV and sets used to the number of
            /// bytes consumed. A size below TdrTLV.TLV_MSG_MIN_SIZE fails with
            /// TDR_ERR_SHORT_BUF_FOR_READ before any read.
            /// </summary>
            public TdrError.ErrorType unpackTLV(ref byte[] buffer, int size, ref int used)
            {
                if ((buffer == null) || (buffer.GetLength(0) == 0) || size > buffer.GetLength(0))
                {
                    TdrDebug.tdrTrace();
                    return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
                }
                if (size < TdrTLV.TLV_MSG_MIN_SIZE)
                {
                    TdrDebug.tdrTrace();
                    return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
                }
                TdrReadBuf srcBuf = new TdrReadBuf(ref buffer, size);
                TdrError.ErrorType error = TdrError.ErrorType.TDR_NO_ERROR;
                byte u8Magic = 0;
                bool isVarint = true;
                error = srcBuf.readUInt8(ref u8Magic);
                if (error != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return error;
                }
                // The magic read here decides the decoding mode for every field in the body. It
                // must match the value the packer wrote.
                if (170 == u8Magic)
                {
                    isVarint = true;
                }
                else if (153 == u8Magic)
                {
                    isVarint = false;
                }
                else
                {
                    TdrDebug.tdrTrace();
                    return TdrError.ErrorType.TDR_ERR_BAD_TLV_MAGIC;
                }
                // The stored length covers the whole message, so it must fit within size. The body
                // length passed on is that total minus TLV_MSG_MIN_SIZE.
                int u32FullMsgLen=0;
                srcBuf.readInt32(ref u32FullMsgLen);
                if (size < u32FullMsgLen)
                {
                    TdrDebug.tdrTrace();
                    return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
                }
                error = unpackTLV(ref srcBuf, (u32FullMsgLen - TdrTLV.TLV_MSG_MIN_SIZE), isVarint);
                if (error != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return error;
                }
                used = srcBuf.getUsedSize();
                return error;
            }
            /// <summary>
            /// Reads tag/value pairs from the current read position until length bytes are
            /// consumed, so fields may arrive in any order. A repeated tag 1 overwrites ullRoomID
            /// with the later value. A length of zero or less returns TDR_ERR_ARG_IS_NULL.
            /// </summary>
            public TdrError.ErrorType unpackTLV(ref TdrReadBuf srcBuf, int length, bool useVarInt)
            {
                if ((srcBuf == null) || (length <= 0))
                {
                    TdrDebug.tdrTrace();
                    return TdrError.ErrorType.TDR_ERR_ARG_IS_NULL;
                }
                TdrError.ErrorType error = TdrError.ErrorType.TDR_NO_ERROR;
                uint tmptagLength=0;
                uint tmptagId=0;
                int iRequiredCount = 0;
                int srcCurBegin = srcBuf.getUsedSize();
                while (srcBuf.getUsedSize() < (srcCurBegin + length))
                {
                    error = srcBuf.readVarUInt32(ref tmptagLength);
                    if (error != TdrError.ErrorType.TDR_NO_ERROR)
                    {
                        TdrDebug.tdrTrace();
                        return error;
                    }
                    // The field id picks the case. The type id carried in the same tag is used
                    // only to skip unknown fields.
                    tmptagId = TdrTLV.getFieldId(tmptagLength);
                    switch (tmptagId)
                    {
                        case 1:
                            if (!has_RoomID())
                            {
                                set_has_RoomID();
                            }
                            if (useVarInt)
                            {
                                error = srcBuf.readVarUInt64(ref ullRoomID);
                                if (error != TdrError.ErrorType.TDR_NO_ERROR)
                                {
                                    TdrDebug.tdrTrace();
                                    return error;
                                }
                            }
                            else
                            {
                                error = srcBuf.readUInt64(ref ullRoomID);
                                if (error != TdrError.ErrorType.TDR_NO_ERROR)
                                {
                                    TdrDebug.tdrTrace();
                                    return error;
                                }
                            }
                            break;
                        default:
                            {
                                // Unknown tags are skipped according to their encoded type, so
                                // messages carrying extra fields still parse.
                                uint lengthId = TdrTLV.getTypeId(tmptagLength);
                                error = TdrTLV.skipUnknownFields(ref srcBuf, (TdrTLV.TdrTLVTypeId)lengthId);
                                if (error != TdrError.ErrorType.TDR_NO_ERROR)
                                {
                                    TdrDebug.tdrTrace();
                                    return error;
                                }
                                break;
                            }
                    }
                }
                // If the last field ran past the declared end, the body and its length disagree,
                // and the message is rejected.
                if (srcBuf.getUsedSize() > (srcCurBegin + length))
                {
                    TdrDebug.tdrTrace();
                    return TdrError.ErrorType.TDR_ERR_UNMATCHED_LENGTH;
                }
                if (iRequiredCount < requiredFieldNum())
                {
                    TdrDebug.tdrTrace();
                    return TdrError.ErrorType.TDR_ERR_LOST_REQUIRED_FIELD;
                }
                return error;
            }
            /// <summary>
            /// Formats the fields into a fresh TdrVisualBuf and returns its text. buffer is
            /// assigned even when formatting fails, holding whatever was printed before the
            /// failure.
            /// </summary>
            public TdrError.ErrorType visualize(ref string buffer, int indent, char separator)
            {
                TdrVisualBuf destBuf = new TdrVisualBuf();
                TdrError.ErrorType error = visualize(ref destBuf, indent, separator);
                buffer = destBuf.getVisualBuf();
                return error;
            }
            public TdrError.ErrorType visualize(ref TdrVisualBuf destBuf, int indent, char separator)
            {
                TdrError.ErrorType error = TdrError.ErrorType.TDR_NO_ERROR;
                // Prints ullRoomID in decimal under its label, using the caller's indent and
                // separator.
                error = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[ullRoomID]", "{0:d}", ullRoomID);
                if (error != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return error;
                }
                return error;
            }
        }
}
