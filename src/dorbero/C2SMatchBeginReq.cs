/*
 * Packs and unpacks a request holding a 64-bit game version and two signed 32-bit integers in a
 * tagged TLV byte format, and renders it as text. The byte[] packTLV writes a one-byte marker,
 * claims a 4-byte length slot, lets the TdrWriteBuf overload encode the fields, then fills the
 * slot in. The byte[] unpackTLV reads the marker and length and passes the field span to the
 * TdrReadBuf overload. The marker decides whether numbers are varints or fixed width, so packer
 * and reader agree. A one-word bit mask records which fields unpacking met.
 */
namespace dorbero
{
    using System.Runtime.CompilerServices;
    using tsf4g_tdr_csharp;

    public class C2SMatchBeginReq : tsf4g_csharp_interface, IPackable, IUnpackable
    {
        /// <summary>
        /// Field id 1 on the wire: 8 bytes in fixed mode, an unsigned varint otherwise.
        /// </summary>
        public ulong ullGameVersion;
        /// <summary>
        /// Field id 2 on the wire: 4 bytes in fixed mode, a signed varint otherwise.
        /// </summary>
        public int iPlat;
        /// <summary>
        /// Field id 3 on the wire, encoded the same way as iPlat.
        /// </summary>
        public int iILevel;
        /// <summary>
        /// Presence mask set by unpackTLV: value 1 (bit 0) for ullGameVersion, 2 for iPlat and 4
        /// for iILevel. Packing writes every field whatever these bits say.
        /// </summary>
        private uint[] has_bits_ = new uint[1];

        public C2SMatchBeginReq()
        {
        }

        /// <summary>
        /// Nothing needs setting up, so this reports success.
        /// </summary>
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

        public void set_has_GameVersion()
        {
            this.has_bits_[0] |= 1;
        }

        public bool has_GameVersion()
        {
            return ((this.has_bits_[0] & 1) != 0);
        }

        private void clear_has_GameVersion()
        {
            // -2L is all ones except bit 0. The uint is widened to long for the AND and cast back,
            // so mask 7 (binary 111) becomes 6 (110) and the other presence bits survive.
            this.has_bits_[0] = (uint) (this.has_bits_[0] & -2L);
        }

        public void set_has_Plat()
        {
            this.has_bits_[0] |= 2;
        }

        public bool has_Plat()
        {
            return ((this.has_bits_[0] & 2) != 0);
        }

        private void clear_has_Plat()
        {
            // -3L clears only bit 1: mask 7 becomes 5.
            this.has_bits_[0] = (uint) (this.has_bits_[0] & -3L);
        }

        public void set_has_iLevel()
        {
            this.has_bits_[0] |= 4;
        }

        public bool has_iLevel()
        {
            return ((this.has_bits_[0] & 4) != 0);
        }

        private void clear_has_iLevel()
        {
            // -5L clears only bit 2: mask 7 becomes 3.
            this.has_bits_[0] = (uint) (this.has_bits_[0] & -5L);
        }

        /// <summary>
        /// Entry point for packing into a raw array. size is how many bytes of buffer may be used
        /// and must not exceed its length. On success, used receives the total bytes written,
        /// header included. On an error, used is left as it was and the buffer may hold a partial
        /// message.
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
            // The marker tells the reader which number encoding follows: 0xaa for varints, 0x99
            // for fixed-width values.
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
            // This remembers where the length slot starts, just after the marker, so it can be
            // filled once the body size is known. reserve claims the 4 bytes for it.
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
            // The stored length is the whole message size, with marker and slot counted. For
            // example, a 10-byte body gives 1 + 4 + 10 = 15. unpackTLV later subtracts
            // TLV_MSG_MIN_SIZE from this total.
            used = destBuf.getUsedSize();
            destBuf.writeInt32(used, usedSize);
            return start;
        }

        /// <summary>
        /// Writes the fields in id order 1, 2, 3. Each is a varint tag built by makeTag from the
        /// field id and wire type, then the value. The first failing write ends the method with its
        /// error, leaving the earlier bytes in the buffer.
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
                start = destBuf.writeVarUInt64(this.ullGameVersion);
                if (start != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return start;
                }
            }
            else
            {
                // In fixed mode field 1 carries the 8-byte type id. A reader that does not know
                // the field can then pass that type to skipUnknownFields.
                uint versionTag = TdrTLV.makeTag(1, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_8_BYTE);
                start = destBuf.writeVarUInt32(versionTag);
                if (start != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return start;
                }
                start = destBuf.writeUInt64(this.ullGameVersion);
                if (start != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return start;
                }
            }
            if (useVarInt)
            {
                uint platTag = TdrTLV.makeTag(2, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
                start = destBuf.writeVarUInt32(platTag);
                if (start != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return start;
                }
                // This uses the signed varint writer, which pairs with readVarInt32 in unpackTLV.
                start = destBuf.writeVarInt32(this.iPlat);
                if (start != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return start;
                }
            }
            else
            {
                // In fixed mode both int fields use the 4-byte type id and writeInt32.
                uint platTag = TdrTLV.makeTag(2, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
                start = destBuf.writeVarUInt32(platTag);
                if (start != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return start;
                }
                start = destBuf.writeInt32(this.iPlat);
                if (start != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return start;
                }
            }
            // Field 3 copies field 2's choices of type id and writer.
            if (useVarInt)
            {
                uint levelTag = TdrTLV.makeTag(3, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
                start = destBuf.writeVarUInt32(levelTag);
                if (start != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return start;
                }
                start = destBuf.writeVarInt32(this.iILevel);
                if (start != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return start;
                }
            }
            else
            {
                uint levelTag = TdrTLV.makeTag(3, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
                start = destBuf.writeVarUInt32(levelTag);
                if (start != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return start;
                }
                start = destBuf.writeInt32(this.iILevel);
                if (start != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return start;
                }
            }
            return start;
        }

        /// <summary>
        /// Parses a whole message from the start of buffer: the marker byte, a 4-byte length, then
        /// the fields. size is the readable byte count. On success, used receives how far the read
        /// buffer moved. On an error, used is not set, but fields already decoded keep their new
        /// values.
        /// </summary>
        public TdrError.ErrorType unpackTLV(ref byte[] buffer, int size, ref int used)
        {
            TdrError.ErrorType start = TdrError.ErrorType.TDR_NO_ERROR;
            if ((buffer == null) || ((buffer.GetLength(0) == 0) || (size > buffer.GetLength(0))))
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
            }
            // Input shorter than TLV_MSG_MIN_SIZE is refused before any byte is read.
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
            // Only the two markers packTLV writes are accepted, since any other leaves the number
            // encoding unknown.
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
            // The stored length counts the whole message. A value above size means the message
            // runs past the readable bytes.
            if (size < length)
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
            }
            // Only the field bytes are passed on: the stored total minus TLV_MSG_MIN_SIZE, as
            // paired with the total written by packTLV.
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
        /// Decodes fields from the current read position until length bytes are used up. Fields may
        /// come in any order. A repeated id overwrites the earlier value, and ids other than 1 to 3
        /// are skipped by wire type. A length of zero or less returns TDR_ERR_ARG_IS_NULL.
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
            uint fieldId = 0;
            int requiredCount = 0;
            int startPos = srcBuf.getUsedSize();
            // The loop runs while the read position lies before startPos + length, and tag is
            // reset to 0 before each read.
            for (; srcBuf.getUsedSize() < (startPos + length); tag = 0)
            {
                start = srcBuf.readVarUInt32(ref tag);
                if (start != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return start;
                }
                // Only the field id picks the case. The tag's wire type is used just for unknown
                // ids, so known fields are read by the message-wide useVarInt mode.
                fieldId = TdrTLV.getFieldId(tag);
                switch (fieldId)
                {
                    case 1:
                        // The presence bit is set before the value is read, so it stays set even
                        // if that read fails.
                        if (!this.has_GameVersion())
                        {
                            this.has_bits_[0] |= 1;
                        }
                        if (!useVarInt)
                        {
                            start = srcBuf.readUInt64(ref this.ullGameVersion);
                            if (start != TdrError.ErrorType.TDR_NO_ERROR)
                            {
                                TdrDebug.tdrTrace();
                                return start;
                            }
                            break;
                        }
                        start = srcBuf.readVarUInt64(ref this.ullGameVersion);
                        if (start != TdrError.ErrorType.TDR_NO_ERROR)
                        {
                            TdrDebug.tdrTrace();
                            return start;
                        }
                        break;

                    case 2:
                        if (!this.has_Plat())
                        {
                            this.has_bits_[0] |= 2;
                        }
                        if (!useVarInt)
                        {
                            start = srcBuf.readInt32(ref this.iPlat);
                            if (start != TdrError.ErrorType.TDR_NO_ERROR)
                            {
                                TdrDebug.tdrTrace();
                                return start;
                            }
                            break;
                        }
                        start = srcBuf.readVarInt32(ref this.iPlat);
                        if (start != TdrError.ErrorType.TDR_NO_ERROR)
                        {
                            TdrDebug.tdrTrace();
                            return start;
                        }
                        break;

                    case 3:
                        if (!this.has_iLevel())
                        {
                            this.has_bits_[0] |= 4;
                        }
                        if (!useVarInt)
                        {
                            start = srcBuf.readInt32(ref this.iILevel);
                            if (start != TdrError.ErrorType.TDR_NO_ERROR)
                            {
                                TdrDebug.tdrTrace();
                                return start;
                            }
                            break;
                        }
                        start = srcBuf.readVarInt32(ref this.iILevel);
                        if (start != TdrError.ErrorType.TDR_NO_ERROR)
                        {
                            TdrDebug.tdrTrace();
                            return start;
                        }
                        break;

                    default:
                        // An unknown id is stepped over by the type id in its tag, so the fields
                        // after it can still be read.
                        start = TdrTLV.skipUnknownFields(ref srcBuf, (TdrTLV.TdrTLVTypeId) TdrTLV.getTypeId(tag));
                        if (start != TdrError.ErrorType.TDR_NO_ERROR)
                        {
                            TdrDebug.tdrTrace();
                            return start;
                        }
                        break;
                }
            }
            // A value that crosses the end can carry the position past startPos + length. For
            // example, with length 10 and a last value ending at 12, this returns
            // TDR_ERR_UNMATCHED_LENGTH.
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
        /// Renders into a fresh TdrVisualBuf and copies its text to buffer. The copy happens even
        /// when rendering stopped on an error, so buffer may hold partial output.
        /// </summary>
        public TdrError.ErrorType visualize(ref string buffer, int indent, char separator)
        {
            TdrVisualBuf destBuf = new TdrVisualBuf();
            TdrError.ErrorType start = this.visualize(ref destBuf, indent, separator);
            buffer = destBuf.getVisualBuf();
            return start;
        }

        /// <summary>
        /// Prints the fields in declaration order, each with its bracketed name and formatted with
        /// {0:d}, using the given indent and separator. The first failing print stops the output
        /// and returns its error.
        /// </summary>
        public TdrError.ErrorType visualize(ref TdrVisualBuf destBuf, int indent, char separator)
        {
            TdrError.ErrorType start = TdrError.ErrorType.TDR_NO_ERROR;
            object[] args = new object[] { this.ullGameVersion };
            start = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[ullGameVersion]", "{0:d}", args);
            if (start != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return start;
            }
            object[] platArgs = new object[] { this.iPlat };
            start = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[iPlat]", "{0:d}", platArgs);
            if (start != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return start;
            }
            object[] levelArgs = new object[] { this.iILevel };
            start = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[iILevel]", "{0:d}", levelArgs);
            if (start != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return start;
            }
            return start;
        }
    }
}
