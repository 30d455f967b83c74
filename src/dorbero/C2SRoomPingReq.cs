/*
 * Packs and unpacks a request holding one 64-bit room identifier in a tagged TLV byte format, and
 * renders it as text. The byte[] packTLV surrounds the body written by the TdrWriteBuf overload
 * with a marker byte and a 4-byte length. The byte[] unpackTLV checks both and passes the body
 * span to the TdrReadBuf overload, which sets a presence bit as it decodes. The marker picks
 * varint or fixed 8-byte encoding, and the reader reads it back to match.
 */
namespace dorbero
{
    using System.Runtime.CompilerServices;
    using tsf4g_tdr_csharp;

    public class C2SRoomPingReq : tsf4g_csharp_interface, IPackable, IUnpackable
    {
        /// <summary>
        /// Field id 1 on the wire: an unsigned varint, or 8 bytes in fixed mode.
        /// </summary>
        public ulong ullRoomID;
        /// <summary>
        /// Bit 0 (value 1) is set when unpacking meets field 1. Packing does not look at it.
        /// </summary>
        private uint[] has_bits_ = new uint[1];

        public C2SRoomPingReq()
        {
        }

        public TdrError.ErrorType construct()
        {
            return TdrError.ErrorType.TDR_NO_ERROR;
        }

        public int requiredFieldNum()
        {
            return 0;
        }

        public string getLastLostRequiredFields()
        {
            return "";
        }

        public void set_has_RoomID()
        {
            this.has_bits_[0] |= 1;
        }

        public bool has_RoomID()
        {
            return ((this.has_bits_[0] & 1) != 0);
        }

        private void clear_has_RoomID()
        {
            // -2L is all ones except bit 0, so after widening and casting back, mask 1 becomes 0.
            this.has_bits_[0] = (uint) (this.has_bits_[0] & -2L);
        }

        /// <summary>
        /// size must not exceed buffer's length. On success, used receives the total bytes written,
        /// header included. On failure, used is left as it was.
        /// </summary>
        public TdrError.ErrorType packTLV(ref byte[] buffer, int size, ref int used, bool useVarInt)
        {
            TdrError.ErrorType start = TdrError.ErrorType.TDR_NO_ERROR;
            int usedSize;
            if ((buffer == null) || ((buffer.GetLength(0) == 0) || (size > buffer.GetLength(0))))
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
            }
            TdrWriteBuf destBuf = new TdrWriteBuf(ref buffer, size);
            // 0xaa marks varint encoding and 0x99 fixed width, matching the check in unpackTLV.
            if (useVarInt)
            {
                start = destBuf.writeUInt8(0xaa);
            }
            else
            {
                start = destBuf.writeUInt8(0x99);
            }
            if (start != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return start;
            }
            // This keeps the offset of the length slot right after the marker. It is filled only
            // once the body is written.
            usedSize = destBuf.getUsedSize();
            start = destBuf.reserve(4);
            if (start != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return start;
            }
            start = this.packTLV(ref destBuf, useVarInt);
            if (start != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return start;
            }
            // The slot gets the whole message size: a 4-byte body gives 1 + 4 + 4 = 9.
            used = destBuf.getUsedSize();
            destBuf.writeInt32(used, usedSize);
            return start;
        }

        /// <summary>
        /// Writes the single field as a varint tag, then its value, whether or not has_RoomID is
        /// set.
        /// </summary>
        public TdrError.ErrorType packTLV(ref TdrWriteBuf destBuf, bool useVarInt)
        {
            TdrError.ErrorType start = TdrError.ErrorType.TDR_NO_ERROR;
            if (useVarInt)
            {
                uint fieldValue = TdrTLV.makeTag(1, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
                start = destBuf.writeVarUInt32(fieldValue);
                if (start != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return start;
                }
                start = destBuf.writeVarUInt64(this.ullRoomID);
                if (start != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return start;
                }
            }
            else
            {
                // The 8-byte type id in the tag lets a reader that does not know field 1 skip it
                // by type.
                uint fieldTag = TdrTLV.makeTag(1, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_8_BYTE);
                start = destBuf.writeVarUInt32(fieldTag);
                if (start != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return start;
                }
                start = destBuf.writeUInt64(this.ullRoomID);
                if (start != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return start;
                }
            }
            return start;
        }

        /// <summary>
        /// Reads the marker, then the 4-byte total length, then the fields. On success, used
        /// receives how far the read buffer moved. On an error, used is not set, though a room id
        /// already decoded stays stored.
        /// </summary>
        public TdrError.ErrorType unpackTLV(ref byte[] buffer, int size, ref int used)
        {
            TdrError.ErrorType start = TdrError.ErrorType.TDR_NO_ERROR;
            if ((buffer == null) || ((buffer.GetLength(0) == 0) || (size > buffer.GetLength(0))))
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
            byte magic = 0;
            bool useVarInt = true;
            start = srcBuf.readUInt8(ref magic);
            if (start != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return start;
            }
            // An unknown marker leaves the encoding unknown, so it is refused.
            if (0xaa == magic)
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
                return TdrError.ErrorType.TDR_ERR_BAD_TLV_MAGIC;
            }
            int length = 0;
            srcBuf.readInt32(ref length);
            // A stored total larger than size means the message would run past the readable bytes.
            if (size < length)
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
            }
            // Only the field span goes on: the stored total minus TLV_MSG_MIN_SIZE.
            start = this.unpackTLV(ref srcBuf, length - TdrTLV.TLV_MSG_MIN_SIZE, useVarInt);
            if (start != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return start;
            }
            used = srcBuf.getUsedSize();
            return start;
        }

        /// <summary>
        /// Reads tags and values until length bytes are used up. A repeated field 1 overwrites the
        /// earlier value, and any other id is skipped by its wire type. A length of zero or less
        /// returns TDR_ERR_ARG_IS_NULL.
        /// </summary>
        public TdrError.ErrorType unpackTLV(ref TdrReadBuf srcBuf, int length, bool useVarInt)
        {
            TdrError.ErrorType start = TdrError.ErrorType.TDR_NO_ERROR;
            if ((srcBuf == null) || (length <= 0))
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_ARG_IS_NULL;
            }
            uint tag = 0;
            int requiredCount = 0;
            int startPos = srcBuf.getUsedSize();
            for (; srcBuf.getUsedSize() < (startPos + length); tag = 0)
            {
                start = srcBuf.readVarUInt32(ref tag);
                if (start != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return start;
                }
                switch (TdrTLV.getFieldId(tag))
                {
                    case 1:
                        // The presence bit is set before the value is read, so it stays set even
                        // if that read fails.
                        if (!this.has_RoomID())
                        {
                            this.has_bits_[0] |= 1;
                        }
                        // The mode comes from the message marker, not from the tag's wire type.
                        if (!useVarInt)
                        {
                            start = srcBuf.readUInt64(ref this.ullRoomID);
                            if (start != TdrError.ErrorType.TDR_NO_ERROR)
                            {
                                TdrDebug.tdrTrace();
                                return start;
                            }
                            break;
                        }
                        start = srcBuf.readVarUInt64(ref this.ullRoomID);
                        if (start != TdrError.ErrorType.TDR_NO_ERROR)
                        {
                            TdrDebug.tdrTrace();
                            return start;
                        }
                        break;

                    default:
                        start = TdrTLV.skipUnknownFields(ref srcBuf, (TdrTLV.TdrTLVTypeId) TdrTLV.getTypeId(tag));
                        if (start != TdrError.ErrorType.TDR_NO_ERROR)
                        {
                            TdrDebug.tdrTrace();
                            return start;
                        }
                        break;
                }
            }
            // A value crossing the end of the span carries the position past startPos + length.
            // For example, length 5 with a read ending at 7 gives TDR_ERR_UNMATCHED_LENGTH.
            if (srcBuf.getUsedSize() > (startPos + length))
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_UNMATCHED_LENGTH;
            }
            if (requiredCount < this.requiredFieldNum())
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_LOST_REQUIRED_FIELD;
            }
            return start;
        }

        /// <summary>
        /// The text is copied into buffer even when rendering failed, so it may be partial.
        /// </summary>
        public TdrError.ErrorType visualize(ref string buffer, int indent, char separator)
        {
            TdrVisualBuf destBuf = new TdrVisualBuf();
            TdrError.ErrorType start = this.visualize(ref destBuf, indent, separator);
            buffer = destBuf.getVisualBuf();
            return start;
        }

        /// <summary>
        /// Prints the room id as a decimal under the label [ullRoomID], with the given indent and
        /// separator.
        /// </summary>
        public TdrError.ErrorType visualize(ref TdrVisualBuf destBuf, int indent, char separator)
        {
            TdrError.ErrorType start = TdrError.ErrorType.TDR_NO_ERROR;
            object[] args = new object[] { this.ullRoomID };
            start = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[ullRoomID]", "{0:d}", args);
            if (start != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return start;
            }
            return start;
        }
    }
}
