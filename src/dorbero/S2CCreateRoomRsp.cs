/*
 * Serializes and parses a two-field message, a 64-bit room identifier and a 32-bit sequence
 * number, as tagged TLV data through the tsf4g TDR buffer types, and can render both as text. The
 * byte-array packTLV writes a magic byte choosing varint or fixed-width encoding, reserves a
 * four-byte length slot, has the TdrWriteBuf overload write field 1 then field 2, and finally
 * stores the total length. The byte-array unpackTLV checks the magic and length, then the
 * TdrReadBuf overload loops over tags in any order. It fills ullRoomID or iMatchSeq and sets the
 * matching presence bit in has_bits_, skipping tags it does not know.
 */
using tsf4g_tdr_csharp;
namespace dorbero
{
        public class S2CCreateRoomRsp : tsf4g_csharp_interface, IPackable, IUnpackable
        {
            /// <summary>
            /// Shared presence bitmask: bit 0 tracks ullRoomID and bit 1 tracks iMatchSeq. Bits are
            /// set only by the set_has_ methods, which unpackTLV calls. Packing never reads them,
            /// so both fields are always written.
            /// </summary>
            private uint[] has_bits_ = new uint[1];
            public ulong ullRoomID;
            public void set_has_RoomID ()
            {
                // Sets bit 0 only; bit 1 for iMatchSeq is left as it was.
                has_bits_[0] |= (uint)((uint)((uint)1u << (0)));
            }
            private void clear_has_RoomID ()
            {
                // Clears only bit 0; the iMatchSeq bit in the same word is preserved by the AND
                // with the inverted mask.
                has_bits_[0] = (uint)(has_bits_[0] & ~((uint)((uint)1u << (0))));
            }
            public bool has_RoomID ()
            {
                return (has_bits_[0] & (uint)(1u << 0)) != 0;;
            }
            /// <summary>
            /// Second field, tag 2. Its presence is tracked by bit 1 of the same has_bits_ word
            /// used for ullRoomID.
            /// </summary>
            public int iMatchSeq;
            public void set_has_MatchSeq ()
            {
                // Sets bit 1 (value 2), distinct from the RoomID bit (value 1), so both can be
                // present at once: a word value of 3 means both fields were seen.
                has_bits_[0] |= (uint)((uint)((uint)1u << (1)));
            }
            private void clear_has_MatchSeq ()
            {
                // Clears only bit 1; the RoomID bit survives.
                has_bits_[0] = (uint)(has_bits_[0] & ~((uint)((uint)1u << (1))));
            }
            public bool has_MatchSeq ()
            {
                return (has_bits_[0] & (uint)(1u << 1)) != 0;;
            }
            /// <summary>
            /// No field is required, so the final required-field check in unpackTLV never fails.
            /// </summary>
            public int requiredFieldNum()
            {
                                return 0;
            }
            public string getLastLostRequiredFields()
            {
                 return "";
            }
            public S2CCreateRoomRsp()
            {
            }
            /// <summary>
            /// No setup needed: both fields start at 0 and no presence bit is set.
            /// </summary>
            public TdrError.ErrorType construct()
            {
                    return TdrError.ErrorType.TDR_NO_ERROR;
            }
            /// <summary>
            /// Packs the full message into buffer and reports bytes written through used. A null or
            /// empty buffer, or a size larger than the array, is refused up front.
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
                // Magic 170 announces varint encoding and 153 fixed width. The reader needs this
                // byte to decode every field that follows.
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
                // Position of the four-byte length slot, right after the magic. It is filled only
                // after the body has been written.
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
                // used includes the magic and the length slot. For example, with fixed encoding
                // and one-byte tags, 1 + 4 + (1 + 8) + (1 + 4) = 19 is written into the slot.
                used = destBuf.getUsedSize();
                destBuf.writeInt32(used, usedSizePosition);
                return error;
            }
            /// <summary>
            /// Writes the body: tag 1 with ullRoomID, then tag 2 with iMatchSeq, each in the
            /// encoding chosen by useVarInt. The reader accepts either order, but this method
            /// always emits field 1 first.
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
                    // In fixed mode ullRoomID always takes eight bytes under the 8-byte type id.
                    // The tag is still a varint.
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
                // The second field uses the same mode flag, so one message never mixes varint and
                // fixed-width values.
                if (useVarInt)
                {
                    uint tmptagLength = TdrTLV.makeTag((uint)2u, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
                    error = destBuf.writeVarUInt32(tmptagLength);
                    if (error != TdrError.ErrorType.TDR_NO_ERROR)
                    {
                        TdrDebug.tdrTrace();
                        return error;
                    }
                    // Varint mode writes the signed value with writeVarInt32, and unpackTLV reads
                    // it back with readVarInt32. The two must stay paired.
                    error = destBuf.writeVarInt32(iMatchSeq);
                    if (error != TdrError.ErrorType.TDR_NO_ERROR)
                    {
                        TdrDebug.tdrTrace();
                        return error;
                    }
                }
                else
                {
                    // Fixed mode tags iMatchSeq with the 4-byte type id and writes exactly four
                    // bytes with writeInt32. This lets a reader that lacks tag 2 skip it.
                    uint tmptagLength = TdrTLV.makeTag((uint)2u, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
                    error = destBuf.writeVarUInt32(tmptagLength);
                    if (error != TdrError.ErrorType.TDR_NO_ERROR)
                    {
                        TdrDebug.tdrTrace();
                        return error;
                    }
                    error = destBuf.writeInt32(iMatchSeq);
                    if (error != TdrError.ErrorType.TDR_NO_ERROR)
                    {
                        TdrDebug.tdrTrace();
                        return error;
                    }
                }
                return error;
            }
            /// <summary>
            /// Parses a message made by the byte-array packTLV and sets used to the bytes consumed.
            /// A size below TdrTLV.TLV_MSG_MIN_SIZE fails with TDR_ERR_SHORT_BUF_FOR_READ before
            /// reading.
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
                // The stored total length must not exceed size. The body length handed on is that
                // total minus TLV_MSG_MIN_SIZE.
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
            /// Consumes tag/value pairs until length bytes past the starting position are read. A
            /// repeated tag overwrites the earlier value, and a field absent from the input keeps
            /// its prior value with its presence bit unchanged. A length of zero or less returns
            /// TDR_ERR_ARG_IS_NULL.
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
                    // Only the field id picks the case. The type id in the tag matters only for
                    // skipping unknown fields.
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
                        // Tag 2 fills iMatchSeq with the signed 32-bit reader that matches the
                        // decoding mode, and marks bit 1 as present.
                        case 2:
                            if (!has_MatchSeq())
                            {
                                set_has_MatchSeq();
                            }
                            if (useVarInt)
                            {
                                error = srcBuf.readVarInt32(ref iMatchSeq);
                                if (error != TdrError.ErrorType.TDR_NO_ERROR)
                                {
                                    TdrDebug.tdrTrace();
                                    return error;
                                }
                            }
                            else
                            {
                                error = srcBuf.readInt32(ref iMatchSeq);
                                if (error != TdrError.ErrorType.TDR_NO_ERROR)
                                {
                                    TdrDebug.tdrTrace();
                                    return error;
                                }
                            }
                            break;
                        default:
                            {
                                // Unknown tags are skipped by their encoded type, so a message
                                // with extra fields still decodes ullRoomID and iMatchSeq.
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
                // Reading past the declared end means a field straddled the boundary, so the
                // message is rejected as unmatched in length.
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
            /// Formats both fields into a new TdrVisualBuf and returns the text. buffer is assigned
            /// even when formatting stops early, holding whatever was printed.
            /// </summary>
            public TdrError.ErrorType visualize(ref string buffer, int indent, char separator)
            {
                TdrVisualBuf destBuf = new TdrVisualBuf();
                TdrError.ErrorType error = visualize(ref destBuf, indent, separator);
                buffer = destBuf.getVisualBuf();
                return error;
            }
            /// <summary>
            /// Prints ullRoomID and then iMatchSeq, each in decimal under its label. It stops at
            /// the first printing error, so a failure on the first field leaves the second
            /// unprinted.
            /// </summary>
            public TdrError.ErrorType visualize(ref TdrVisualBuf destBuf, int indent, char separator)
            {
                TdrError.ErrorType error = TdrError.ErrorType.TDR_NO_ERROR;
                error = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[ullRoomID]", "{0:d}", ullRoomID);
                if (error != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return error;
                }
                error = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[iMatchSeq]", "{0:d}", iMatchSeq);
                if (error != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return error;
                }
                return error;
            }
        }
}
