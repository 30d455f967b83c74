/*
 * Serializes a seven-field message to and from a tag-length-value byte stream, and renders it as
 * indented text. The buffer-level packTLV writes a magic byte and a 4-byte length placeholder,
 * then calls the stream-level packTLV to append every field, then back-fills the total length.
 * unpackTLV mirrors this: it reads the magic and the total length, then loops over tagged fields
 * until the declared body length is used up. Each field has a presence bit in has_bits_, which the
 * decoder sets for every field it reads. The magic byte records whether integers were written as
 * varints or at fixed width, so both sides use the same mode.
 */
using tsf4g_tdr_csharp;

namespace dorbero{
public class S2CStop : tsf4g_tdr_csharp.tsf4g_csharp_interface, IPackable, IUnpackable
{
    /// <summary>
    /// Wire field ids are fixed by position: iReason is 1, iArg1 through iArg4 are 2 to 5, llArg5
    /// is 6 and ullArg6 is 7; these ids must match between packTLV and unpackTLV.
    /// </summary>
    public int iReason;
    public int iArg1;
    public int iArg2;
    public int iArg3;
    public int iArg4;
    /// <summary>
    /// Encoded as a signed varint in varint mode, or as 8 fixed bytes otherwise.
    /// </summary>
    public long llArg5;
    /// <summary>
    /// Encoded as an unsigned varint in varint mode, or as 8 fixed bytes otherwise.
    /// </summary>
    public ulong ullArg6;
    /// <summary>
    /// Presence bit i sits in word i/64 at bit i%64; for Reason, i is 0, so word 0 and mask 1.
    /// </summary>
    public void set_has_Reason()
    {
        has_bits_[0 / 64] |= (uint)(1UL << (0 % 64));
    }
    /// <summary>
    /// Clears the bit by AND-ing with the inverted mask; unchecked allows the 64-bit complement to
    /// be narrowed to uint.
    /// </summary>
    private void clear_has_Reason()
    {
        has_bits_[0 / 64] &= unchecked((uint)~(1UL << (0 % 64)));
    }
    public bool has_Reason()
    {
        return (has_bits_[0 / 64] & (uint)(1UL << (0 % 64))) != 0;
    }
    public void set_has_Arg1()
    {
        has_bits_[1 / 64] |= (uint)(1UL << (1 % 64));
    }
    private void clear_has_Arg1()
    {
        has_bits_[1 / 64] &= unchecked((uint)~(1UL << (1 % 64)));
    }
    public bool has_Arg1()
    {
        return (has_bits_[1 / 64] & (uint)(1UL << (1 % 64))) != 0;
    }
    public void set_has_Arg2()
    {
        has_bits_[2 / 64] |= (uint)(1UL << (2 % 64));
    }
    private void clear_has_Arg2()
    {
        has_bits_[2 / 64] &= unchecked((uint)~(1UL << (2 % 64)));
    }
    public bool has_Arg2()
    {
        return (has_bits_[2 / 64] & (uint)(1UL << (2 % 64))) != 0;
    }
    public void set_has_Arg3()
    {
        has_bits_[3 / 64] |= (uint)(1UL << (3 % 64));
    }
    private void clear_has_Arg3()
    {
        has_bits_[3 / 64] &= unchecked((uint)~(1UL << (3 % 64)));
    }
    public bool has_Arg3()
    {
        return (has_bits_[3 / 64] & (uint)(1UL << (3 % 64))) != 0;
    }
    /// <summary>
    /// For Arg4, i is 4: word 4/64 = 0 and mask 1 &lt;&lt; 4 = 16, so the bit coexists with the
    /// others in the same uint.
    /// </summary>
    public void set_has_Arg4()
    {
        has_bits_[4 / 64] |= (uint)(1UL << (4 % 64));
    }
    private void clear_has_Arg4()
    {
        has_bits_[4 / 64] &= unchecked((uint)~(1UL << (4 % 64)));
    }
    public bool has_Arg4()
    {
        return (has_bits_[4 / 64] & (uint)(1UL << (4 % 64))) != 0;
    }
    public void set_has_Arg5()
    {
        has_bits_[5 / 64] |= (uint)(1UL << (5 % 64));
    }
    private void clear_has_Arg5()
    {
        has_bits_[5 / 64] &= unchecked((uint)~(1UL << (5 % 64)));
    }
    public bool has_Arg5()
    {
        return (has_bits_[5 / 64] & (uint)(1UL << (5 % 64))) != 0;
    }
    public void set_has_Arg6()
    {
        has_bits_[6 / 64] |= (uint)(1UL << (6 % 64));
    }
    private void clear_has_Arg6()
    {
        has_bits_[6 / 64] &= unchecked((uint)~(1UL << (6 % 64)));
    }
    public bool has_Arg6()
    {
        return (has_bits_[6 / 64] & (uint)(1UL << (6 % 64))) != 0;
    }
    /// <summary>
    /// One uint holds all seven presence bits (0 to 6). A field numbered 64 or higher would need a
    /// larger array, because i/64 would index past it.
    /// </summary>
    private uint[] has_bits_ = new uint[1];
    public S2CStop()
    {
    }
    /// <summary>
    /// With zero required fields, the lost-required check at the end of the stream-level unpackTLV
    /// compares 0 &lt; 0 and never fails.
    /// </summary>
    public int requiredFieldNum()
    {
        return 0;
    }
    public string getLastLostRequiredFields()
    {
        return "";
    }
    /// <summary>
    /// Nothing to initialise: the fields keep their default of zero.
    /// </summary>
    public TdrError.ErrorType construct()
    {
        return TdrError.ErrorType.TDR_NO_ERROR;
    }
    /// <summary>
    /// size is the writable prefix of buffer and may be smaller than its length; a size above the
    /// array length is rejected before any write. On success, used holds the whole message length,
    /// header included.
    /// </summary>
    public TdrError.ErrorType packTLV(ref byte[] buffer, int size, ref int used, bool useVarInt)
    {
        if (buffer == null || buffer.GetLength(0) == 0 || size > buffer.GetLength(0))
        {
            TdrDebug.tdrTrace();
            return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
        }
        // destBuf writes from offset 0 of buffer, so the magic byte is always the first byte.
        TdrWriteBuf destBuf = new TdrWriteBuf(ref buffer, size);
        TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;
        // The magic byte is the only thing telling unpackTLV which integer encoding follows: 0xAA
        // marks varints and 0x99 marks fixed width.
        if (useVarInt)
        {
            ret = destBuf.writeUInt8(0xAA);
        }
        else
        {
            ret = destBuf.writeUInt8(0x99);
        }
        if (ret != TdrError.ErrorType.TDR_NO_ERROR)
        {
            TdrDebug.tdrTrace();
            return ret;
        }
        // Record where the length word starts, so it can be filled in once the body size is known.
        int tlvLengthUsedBeg = destBuf.getUsedSize();
        // Skips 4 bytes for the length, which cannot be written until every field has been
        // encoded.
        ret = destBuf.reserve(4);
        if (ret != TdrError.ErrorType.TDR_NO_ERROR)
        {
            TdrDebug.tdrTrace();
            return ret;
        }

        // Calls the stream overload, which appends the fields after the reserved slot.
        ret = packTLV(ref destBuf, useVarInt);
        if (ret != TdrError.ErrorType.TDR_NO_ERROR)
        {
            TdrDebug.tdrTrace();
            return ret;
        }
        // The used size counts the magic byte, the length word and the body together.
        used = destBuf.getUsedSize();
        // Writes that total into the reserved slot at its saved offset; unpackTLV compares this
        // value against the caller's size.
        destBuf.writeInt32(used, tlvLengthUsedBeg);
        return ret;
    }
    /// <summary>
    /// Writes all seven fields in id order, whether or not their presence bits are set. Each field
    /// is a varint-encoded tag built from the field id and a wire type, then the value. The method
    /// stops at the first write error and leaves whatever was written so far in destBuf.
    /// </summary>
    public TdrError.ErrorType packTLV(ref TdrWriteBuf destBuf, bool useVarInt)
    {
        TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;
        // The tag is written as a varint in both modes; only the value encoding and the wire type
        // inside the tag change.
        if (useVarInt)
        {
            // The VARINT wire type in the tag lets a decoder that does not know field 1 skip it.
            uint Tag_Reason = TdrTLV.makeTag(1, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
            ret = destBuf.writeVarUInt32(Tag_Reason);
            if (ret != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return ret;
            }
            ret = destBuf.writeVarInt32(iReason);
            if (ret != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return ret;
            }


        }
        else
        {
            // In fixed mode, 32-bit fields are tagged as 4-byte values.
            uint Tag_Reason = TdrTLV.makeTag(1, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
            ret = destBuf.writeVarUInt32(Tag_Reason);
            if (ret != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return ret;
            }
            // Fixed mode writes the value at full width, so a small value such as 1 still takes 4
            // bytes.
            ret = destBuf.writeInt32(iReason);
            if (ret != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return ret;
            }
        }
        if (useVarInt)
        {
            uint Tag_Arg1 = TdrTLV.makeTag(2, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
            ret = destBuf.writeVarUInt32(Tag_Arg1);
            if (ret != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return ret;
            }
            ret = destBuf.writeVarInt32(iArg1);
            if (ret != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return ret;
            }


        }
        else
        {
            uint Tag_Arg1 = TdrTLV.makeTag(2, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
            ret = destBuf.writeVarUInt32(Tag_Arg1);
            if (ret != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return ret;
            }
            ret = destBuf.writeInt32(iArg1);
            if (ret != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return ret;
            }
        }
        if (useVarInt)
        {
            uint Tag_Arg2 = TdrTLV.makeTag(3, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
            ret = destBuf.writeVarUInt32(Tag_Arg2);
            if (ret != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return ret;
            }
            ret = destBuf.writeVarInt32(iArg2);
            if (ret != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return ret;
            }


        }
        else
        {
            uint Tag_Arg2 = TdrTLV.makeTag(3, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
            ret = destBuf.writeVarUInt32(Tag_Arg2);
            if (ret != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return ret;
            }
            ret = destBuf.writeInt32(iArg2);
            if (ret != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return ret;
            }
        }
        if (useVarInt)
        {
            uint Tag_Arg3 = TdrTLV.makeTag(4, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
            ret = destBuf.writeVarUInt32(Tag_Arg3);
            if (ret != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return ret;
            }
            ret = destBuf.writeVarInt32(iArg3);
            if (ret != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return ret;
            }


        }
        else
        {
            uint Tag_Arg3 = TdrTLV.makeTag(4, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
            ret = destBuf.writeVarUInt32(Tag_Arg3);
            if (ret != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return ret;
            }
            ret = destBuf.writeInt32(iArg3);
            if (ret != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return ret;
            }
        }
        if (useVarInt)
        {
            uint Tag_Arg4 = TdrTLV.makeTag(5, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
            ret = destBuf.writeVarUInt32(Tag_Arg4);
            if (ret != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return ret;
            }
            ret = destBuf.writeVarInt32(iArg4);
            if (ret != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return ret;
            }


        }
        else
        {
            uint Tag_Arg4 = TdrTLV.makeTag(5, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
            ret = destBuf.writeVarUInt32(Tag_Arg4);
            if (ret != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return ret;
            }
            ret = destBuf.writeInt32(iArg4);
            if (ret != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return ret;
            }
        }
        if (useVarInt)
        {
            uint Tag_Arg5 = TdrTLV.makeTag(6, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
            ret = destBuf.writeVarUInt32(Tag_Arg5);
            if (ret != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return ret;
            }
            // A signed varint is used for the 64-bit signed field.
            ret = destBuf.writeVarInt64(llArg5);
            if (ret != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return ret;
            }


        }
        else
        {
            // 64-bit fields are tagged as 8-byte values in fixed mode, so skipUnknownFields can
            // step over them.
            uint Tag_Arg5 = TdrTLV.makeTag(6, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_8_BYTE);
            ret = destBuf.writeVarUInt32(Tag_Arg5);
            if (ret != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return ret;
            }
            ret = destBuf.writeInt64(llArg5);
            if (ret != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return ret;
            }
        }
        if (useVarInt)
        {
            uint Tag_Arg6 = TdrTLV.makeTag(7, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
            ret = destBuf.writeVarUInt32(Tag_Arg6);
            if (ret != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return ret;
            }
            // ullArg6 is unsigned, so it uses the unsigned varint writer, unlike the five signed
            // int fields and llArg5.
            ret = destBuf.writeVarUInt64(ullArg6);
            if (ret != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return ret;
            }


        }
        else
        {
            // Field 7 takes the same 8-byte wire type as field 6, but the value is written
            // unsigned.
            uint Tag_Arg6 = TdrTLV.makeTag(7, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_8_BYTE);
            ret = destBuf.writeVarUInt32(Tag_Arg6);
            if (ret != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return ret;
            }
            ret = destBuf.writeUInt64(ullArg6);
            if (ret != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return ret;
            }
        }
        return ret;
    }
    /// <summary>
    /// Validates the buffer, reads the header that packTLV wrote, and decodes the body into this
    /// object's fields. On success, used holds the bytes consumed, header included.
    /// </summary>
    public TdrError.ErrorType unpackTLV(ref byte[] buffer, int size,ref int used)
    {
        if (buffer == null || buffer.GetLength(0) == 0 || size > buffer.GetLength(0))
        {
            TdrDebug.tdrTrace();
            return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
        }
        // A buffer shorter than the minimum TLV message cannot hold the magic byte and the length
        // word, so it is rejected before reading.
        if (size < TdrTLV.TLV_MSG_MIN_SIZE)
        {
            TdrDebug.tdrTrace();
            return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
        }
        TdrReadBuf srcBuf = new TdrReadBuf(ref buffer, size);
        TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;
        // The default is overwritten in both accepted branches below; any other magic value
        // returns an error.
        bool useVarInt = true;
        byte magic = 0;
        ret = srcBuf.readUInt8(ref magic);
        if (ret != TdrError.ErrorType.TDR_NO_ERROR)
        {
            TdrDebug.tdrTrace();
            return ret;
        }
        // Only the two magic values that packTLV writes are accepted.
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
            return TdrError.ErrorType.TDR_ERR_BAD_TLV_MAGIC;
        }
        // This is the total that packTLV back-filled, counting the magic byte and the length word
        // as well as the body.
        int tlvTotalLen = 0;
        srcBuf.readInt32(ref tlvTotalLen);
        // Example: a total of 40 with a caller size of 30 returns TDR_ERR_SHORT_BUF_FOR_READ
        // before any field is decoded.
        if (size < tlvTotalLen)
        {
            TdrDebug.tdrTrace();
            return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
        }
        // Subtracting TLV_MSG_MIN_SIZE from the declared total gives the body length that bounds
        // the field loop.
        ret = unpackTLV(ref srcBuf, tlvTotalLen - TdrTLV.TLV_MSG_MIN_SIZE, useVarInt);

        if (ret != TdrError.ErrorType.TDR_NO_ERROR)
        {
            TdrDebug.tdrTrace();
            return ret;
        }
        // The used size counts the header plus every byte the field loop consumed, including
        // skipped unknown fields.
        used = srcBuf.getUsedSize();
        return ret;
    }
    /// <summary>
    /// Reads tagged fields until length bytes past the starting position are consumed. Known ids
    /// overwrite their member and set its presence bit. Unknown ids are skipped using the wire type
    /// in their tag, so a message from a sender with extra fields still decodes. Presence bits are
    /// only set here, never cleared, so bits from an earlier decode into the same object remain
    /// set.
    /// </summary>
    public TdrError.ErrorType unpackTLV(ref TdrReadBuf srcBuf, int length, bool useVarInt)
    {
        // A zero or negative body length is treated as an argument error, so an empty body fails
        // rather than decoding to nothing.
        if (srcBuf == null || length <= 0)
        {
            TdrDebug.tdrTrace();
            return TdrError.ErrorType.TDR_ERR_ARG_IS_NULL;
        }
        TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;
        uint tag = 0;
        uint typeId = 0;
        int lostReqFlag = 0;
        uint fieldId = 0;

        // The loop bound is relative to this start position, so the method also works when the
        // body sits mid-stream.
        int saveUsedSize = srcBuf.getUsedSize();

        // The check runs only before each tag, so a field that begins inside the bound but ends
        // past it is caught by the overrun test after the loop.
        while (srcBuf.getUsedSize() < saveUsedSize + length)
        {
            ret = srcBuf.readVarUInt32(ref tag);
            if (ret != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return ret;
            }
            // Only the field id chooses the member. For known ids, the wire type in the tag is
            // ignored and the value is read using the mode from the magic byte.
            fieldId = TdrTLV.getFieldId(tag);
            switch (fieldId)
            {
                case 1:
                    // If field 1 appears twice, the later value replaces the earlier one; the
                    // presence bit is simply left set.
                    if (!has_Reason())
                    {
                        set_has_Reason();
                    }
                    // The read must use the same encoding the writer chose, or every later tag
                    // would be read from the wrong offset.
                    if (useVarInt)
                    {
                        ret = srcBuf.readVarInt32(ref iReason);
                        if (ret != TdrError.ErrorType.TDR_NO_ERROR)
                        {
                            TdrDebug.tdrTrace();
                            return ret;
                        }

                    }
                    else
                    {
                        ret = srcBuf.readInt32(ref iReason);
                        if (ret != TdrError.ErrorType.TDR_NO_ERROR)
                        {
                            TdrDebug.tdrTrace();
                            return ret;
                        }
                    }
                    break;
                case 2:
                    if (!has_Arg1())
                    {
                        set_has_Arg1();
                    }
                    if (useVarInt)
                    {
                        ret = srcBuf.readVarInt32(ref iArg1);
                        if (ret != TdrError.ErrorType.TDR_NO_ERROR)
                        {
                            TdrDebug.tdrTrace();
                            return ret;
                        }

                    }
                    else
                    {
                        ret = srcBuf.readInt32(ref iArg1);
                        if (ret != TdrError.ErrorType.TDR_NO_ERROR)
                        {
                            TdrDebug.tdrTrace();
                            return ret;
                        }
                    }
                    break;
                case 3:
                    if (!has_Arg2())
                    {
                        set_has_Arg2();
                    }
                    if (useVarInt)
                    {
                        ret = srcBuf.readVarInt32(ref iArg2);
                        if (ret != TdrError.ErrorType.TDR_NO_ERROR)
                        {
                            TdrDebug.tdrTrace();
                            return ret;
                        }

                    }
                    else
                    {
                        ret = srcBuf.readInt32(ref iArg2);
                        if (ret != TdrError.ErrorType.TDR_NO_ERROR)
                        {
                            TdrDebug.tdrTrace();
                            return ret;
                        }
                    }
                    break;
                case 4:
                    if (!has_Arg3())
                    {
                        set_has_Arg3();
                    }
                    if (useVarInt)
                    {
                        ret = srcBuf.readVarInt32(ref iArg3);
                        if (ret != TdrError.ErrorType.TDR_NO_ERROR)
                        {
                            TdrDebug.tdrTrace();
                            return ret;
                        }

                    }
                    else
                    {
                        ret = srcBuf.readInt32(ref iArg3);
                        if (ret != TdrError.ErrorType.TDR_NO_ERROR)
                        {
                            TdrDebug.tdrTrace();
                            return ret;
                        }
                    }
                    break;
                case 5:
                    if (!has_Arg4())
                    {
                        set_has_Arg4();
                    }
                    if (useVarInt)
                    {
                        ret = srcBuf.readVarInt32(ref iArg4);
                        if (ret != TdrError.ErrorType.TDR_NO_ERROR)
                        {
                            TdrDebug.tdrTrace();
                            return ret;
                        }

                    }
                    else
                    {
                        ret = srcBuf.readInt32(ref iArg4);
                        if (ret != TdrError.ErrorType.TDR_NO_ERROR)
                        {
                            TdrDebug.tdrTrace();
                            return ret;
                        }
                    }
                    break;
                case 6:
                    if (!has_Arg5())
                    {
                        set_has_Arg5();
                    }
                    if (useVarInt)
                    {
                        // Signed 64-bit varint read, matching writeVarInt64 in packTLV.
                        ret = srcBuf.readVarInt64(ref llArg5);
                        if (ret != TdrError.ErrorType.TDR_NO_ERROR)
                        {
                            TdrDebug.tdrTrace();
                            return ret;
                        }

                    }
                    else
                    {
                        ret = srcBuf.readInt64(ref llArg5);
                        if (ret != TdrError.ErrorType.TDR_NO_ERROR)
                        {
                            TdrDebug.tdrTrace();
                            return ret;
                        }
                    }
                    break;
                case 7:
                    if (!has_Arg6())
                    {
                        set_has_Arg6();
                    }
                    if (useVarInt)
                    {
                        // Unsigned read, matching the writer used for ullArg6.
                        ret = srcBuf.readVarUInt64(ref ullArg6);
                        if (ret != TdrError.ErrorType.TDR_NO_ERROR)
                        {
                            TdrDebug.tdrTrace();
                            return ret;
                        }

                    }
                    else
                    {
                        ret = srcBuf.readUInt64(ref ullArg6);
                        if (ret != TdrError.ErrorType.TDR_NO_ERROR)
                        {
                            TdrDebug.tdrTrace();
                            return ret;
                        }
                    }
                    break;
                // Unrecognised ids are skipped by the size their wire type implies, so decoding
                // continues at the next tag.
                default:
                    typeId = TdrTLV.getTypeId(tag);
                    ret = TdrTLV.skipUnknownFields(ref srcBuf, (TdrTLV.TdrTLVTypeId)typeId);
                    if (ret != TdrError.ErrorType.TDR_NO_ERROR)
                    {
                        TdrDebug.tdrTrace();
                        return ret;
                    }
                    break;
            }

        }

        // Example: a body length of 10 where the last field ends at 12 bytes gives
        // TDR_ERR_UNMATCHED_LENGTH, even though every field was read.
        if (srcBuf.getUsedSize() > saveUsedSize + length)
        {
            TdrDebug.tdrTrace();
            return TdrError.ErrorType.TDR_ERR_UNMATCHED_LENGTH;
        }
        // lostReqFlag is never incremented and requiredFieldNum returns 0, so this test passes for
        // any decoded body.
        if (lostReqFlag < requiredFieldNum())
        {
            TdrDebug.tdrTrace();
            return TdrError.ErrorType.TDR_ERR_LOST_REQUIRED_FIELD;
        }
        return ret;
    }
    /// <summary>
    /// Delegates to the stream overload, then copies its text out.
    /// </summary>
    public TdrError.ErrorType visualize(ref string buffer, int indent, char separator)
    {
        TdrVisualBuf destBuf = new TdrVisualBuf();
        TdrError.ErrorType ret = visualize(ref destBuf, indent, separator);
        // buffer is assigned even when ret is an error, so the caller gets the lines printed
        // before the failure.
        buffer = destBuf.getVisualBuf();
        return ret;
    }
    /// <summary>
    /// Prints one labelled line per field, in declaration order, whether or not its presence bit is
    /// set, and stops at the first print error.
    /// </summary>
    public TdrError.ErrorType visualize(ref TdrVisualBuf destBuf, int indent, char separator)
    { 
        TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR; 
        // The "{0:d}" format prints the integer in decimal, with no padding.
        ret = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[iReason]", "{0:d}", iReason);

        if (ret != TdrError.ErrorType.TDR_NO_ERROR)
        {
            TdrDebug.tdrTrace();
            return ret;
        }
        ret = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[iArg1]", "{0:d}", iArg1);

        if (ret != TdrError.ErrorType.TDR_NO_ERROR)
        {
            TdrDebug.tdrTrace();
            return ret;
        }
        ret = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[iArg2]", "{0:d}", iArg2);

        if (ret != TdrError.ErrorType.TDR_NO_ERROR)
        {
            TdrDebug.tdrTrace();
            return ret;
        }
        ret = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[iArg3]", "{0:d}", iArg3);

        if (ret != TdrError.ErrorType.TDR_NO_ERROR)
        {
            TdrDebug.tdrTrace();
            return ret;
        }
        ret = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[iArg4]", "{0:d}", iArg4);

        if (ret != TdrError.ErrorType.TDR_NO_ERROR)
        {
            TdrDebug.tdrTrace();
            return ret;
        }
        // The same decimal format applies to the 64-bit signed field.
        ret = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[llArg5]", "{0:d}", llArg5);

        if (ret != TdrError.ErrorType.TDR_NO_ERROR)
        {
            TdrDebug.tdrTrace();
            return ret;
        }
        // ullArg6 is printed in decimal as an unsigned value, so values above the signed 64-bit
        // maximum do not appear negative.
        ret = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[ullArg6]", "{0:d}", ullArg6);

        if (ret != TdrError.ErrorType.TDR_NO_ERROR)
        {
            TdrDebug.tdrTrace();
            return ret;
        }
        return ret; 
}
}
}
