/*
 * Holds four int fields, one long and one ulong, and converts them to and from a tagged byte
 * format (TLV: tag, then value), with a text dump for debugging. The byte[] packTLV writes a
 * one-byte marker that picks varint or fixed-width encoding and reserves four bytes for a length.
 * It then calls the TdrWriteBuf overload, which writes every field as a tag plus a value in id
 * order 1 to 6, and finally stores the total size in the reserved slot. The byte[] unpackTLV reads
 * that marker and length and passes the rest to the TdrReadBuf overload. That overload loops over
 * tags, stores known fields, sets their presence bits in has_bits_ and skips unknown ids. Packing
 * never consults has_bits_, so all six fields are always written.
 */
using tsf4g_tdr_csharp;

namespace dorbero {
public class Args : tsf4g_csharp_interface, IPackable, IUnpackable {
    public int iArg1;

    public int iArg2;

    public int iArg3;

    public int iArg4;

    public long llArg5;

    public ulong ullArg6;


    /// <summary>
    /// One 32-bit word of presence flags: bit 0 (0x01) through bit 5 (0x20) stand for Arg1 through
    /// Arg6. unpackTLV only ever sets these bits, so an instance unpacked twice keeps a bit set
    /// from the first message even when the second lacks that field.
    /// </summary>
    private uint[] has_bits_ = new uint[1];


    /// <summary>
    /// has_iArg1
    /// </summary>
    public void set_has_Arg1()
    {
        // ORing in the mask leaves the other five flags untouched, and calling it again changes
        // nothing.
        this.has_bits_[0] |= 0x00000001;
    }

    private void clear_has_Arg1()
    {
        // The u suffix keeps the complement a uint (0xFFFFFFFE); an int complement would make the
        // &= against a uint element fail to compile.
        this.has_bits_[0] &= ~0x00000001u;
    }

    public bool has_Arg1() {
        // True only when bit 0 is set, that is, after set_has_Arg1 or after unpacking a tag with
        // field id 1.
        return (this.has_bits_[0] & 0x00000001) != 0;
    }
    /// <summary>
    /// has_iArg2
    /// </summary>
    public void set_has_Arg2()
    {
        this.has_bits_[0] |= 0x00000002;
    }

    private void clear_has_Arg2()
    {
        this.has_bits_[0] &= ~0x00000002u;
    }

    public bool has_Arg2() {
        return (this.has_bits_[0] & 0x00000002) != 0;
    }
    /// <summary>
    /// has_iArg3
    /// </summary>
    public void set_has_Arg3()
    {
        this.has_bits_[0] |= 0x00000004;
    }

    private void clear_has_Arg3()
    {
        this.has_bits_[0] &= ~0x00000004u;
    }

    public bool has_Arg3() {
        return (this.has_bits_[0] & 0x00000004) != 0;
    }
    /// <summary>
    /// has_iArg4
    /// </summary>
    public void set_has_Arg4()
    {
        this.has_bits_[0] |= 0x00000008;
    }

    private void clear_has_Arg4()
    {
        this.has_bits_[0] &= ~0x00000008u;
    }

    public bool has_Arg4() {
        return (this.has_bits_[0] & 0x00000008) != 0;
    }
    /// <summary>
    /// has_llArg5
    /// </summary>
    public void set_has_Arg5()
    {
        // Bit 4 (0x10) belongs to the long field llArg5.
        this.has_bits_[0] |= 0x00000010;
    }

    private void clear_has_Arg5()
    {
        this.has_bits_[0] &= ~0x00000010u;
    }

    public bool has_Arg5() {
        return (this.has_bits_[0] & 0x00000010) != 0;
    }
    /// <summary>
    /// has_ullArg6
    /// </summary>
    public void set_has_Arg6()
    {
        // Bit 5 (0x20) is the highest flag in use; the single uint word still has room for 26
        // more.
        this.has_bits_[0] |= 0x00000020;
    }

    private void clear_has_Arg6()
    {
        this.has_bits_[0] &= ~0x00000020u;
    }

    public bool has_Arg6() {
        return (this.has_bits_[0] & 0x00000020) != 0;
    }
    /// <summary>
    /// Zero means no field is mandatory, so the lost-required-field check at the end of unpackTLV
    /// can never fail.
    /// </summary>
    public int requiredFieldNum() {
        return 0;
    }

    /// <summary>
    /// With no required fields there is never a missing one to name, so the result is always empty.
    /// </summary>
    public string getLastLostRequiredFields() {
        return "";
    }

    public Args() {
    }

    /// <summary>
    /// Resets nothing and only reports success, so field values and presence bits keep whatever
    /// they held before.
    /// </summary>
    public TdrError.ErrorType construct() {
        return TdrError.ErrorType.TDR_NO_ERROR;
    }

    /// <summary>
    /// 打包函数,用于返回打包是否成功的函数,已不建议使用,需要用户直接调用函数,自行创建返回实例
    /// </summary>
    /// <param name="buffer">目标缓冲区</param>
    /// <param name="size">目标缓冲区大小</param>
    /// <param name="used">实际打包大小</param>
    /// <returns>成功则返回TDR_NO_ERROR,否则返回对应错误</returns>
    ///
    public TdrError.ErrorType packTLV(ref byte[] buffer, int size, ref int used, bool useVarInt)
    {
        // Only the first size bytes are used, so a buffer larger than size is fine; a size past
        // the buffer's end, a null buffer or an empty one are all rejected before anything is
        // written.
        if (buffer == null || buffer.GetLength(0) == 0 || size > buffer.GetLength(0))
        {
            TdrDebug.tdrTrace();
            return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
        }

        TdrWriteBuf dstbuffCtrl = new TdrWriteBuf(ref buffer, size);
        TdrError.ErrorType tdrRet = TdrError.ErrorType.TDR_NO_ERROR;

        // The marker tells the reader how every value that follows is encoded: 0xAA for
        // variable-length integers, 0x99 for fixed 4- and 8-byte values. unpackTLV accepts only
        // these two bytes.
        if (useVarInt)
        {
            tdrRet = dstbuffCtrl.writeUInt8(0xAA);
        }
        else
        {
            tdrRet = dstbuffCtrl.writeUInt8(0x99);
        }
        if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
        {
            TdrDebug.tdrTrace();
            return tdrRet;
        }

        // Records where the length slot starts, which is offset 1 right after the marker, before
        // reserve skips its four bytes; the real value is patched in after the body is written.
        int unLenOffSet = (int)dstbuffCtrl.getUsedSize();
        tdrRet = dstbuffCtrl.reserve(4);
        if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
        {
            TdrDebug.tdrTrace();
            return tdrRet;
        }

        // The body must be written before the length is known, which is why the slot was reserved
        // first.
        tdrRet = packTLV(ref dstbuffCtrl, useVarInt);
        if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
        {
            TdrDebug.tdrTrace();
            return tdrRet;
        }
        // used counts the whole message, header included. For example, a 30-byte body gives used =
        // 1 + 4 + 30 = 35, and 35 is written into the slot at offset 1.
        used = dstbuffCtrl.getUsedSize();
        dstbuffCtrl.writeInt32(used, unLenOffSet);
        return tdrRet;
    }


    /// <summary>
    /// 打包函数,用于返回打包是否成功的函数,建议使用,不需要用户直接调用函数,无需用户自行创建返回实例
    /// </summary>
    /// <param name="destBuf">唯一一份实际数据缓冲区实例</param>
    /// <returns>成功则返回TDR_NO_ERROR,否则返回对应错误</returns>
    ///
    public TdrError.ErrorType packTLV(ref TdrWriteBuf destBuf, bool useVarInt)
    {
        // Each field goes out as a varuint32 tag followed by its value, in id order 1 to 6,
        // regardless of has_bits_. useVarInt applies to every field at once, and the first failed
        // write returns immediately, leaving destBuf partly filled.
        TdrError.ErrorType tdrRet = TdrError.ErrorType.TDR_NO_ERROR;

        if (useVarInt)
        {
            // The tag combines field id 1 with a type id, and the type id lets a reader that does
            // not know the field skip the right number of bytes.
            uint tlvtag = TdrTLV.makeTag(1,TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
            tdrRet =  destBuf.writeVarUInt32(tlvtag);
            if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return tdrRet;
            }

            // In varint form the number of bytes depends on the value, so small values take less
            // space than the fixed four bytes.
            tdrRet = destBuf.writeVarInt32(this.iArg1);
            if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return tdrRet;
            }

        }else
        {
            // The fixed path labels the value as exactly 4 bytes, matching the writeInt32 that
            // follows.
            uint tlvtag_1 = TdrTLV.makeTag(1,TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
            tdrRet =  destBuf.writeVarUInt32(tlvtag_1);
            if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return tdrRet;
            }

            tdrRet = destBuf.writeInt32(this.iArg1);
            if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return tdrRet;
            }

        }


        // Fields 2 to 4 repeat field 1's pattern exactly, changing only the id and the source
        // field.
        if (useVarInt)
        {
            uint tlvtag_2 = TdrTLV.makeTag(2,TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
            tdrRet =  destBuf.writeVarUInt32(tlvtag_2);
            if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return tdrRet;
            }

            tdrRet = destBuf.writeVarInt32(this.iArg2);
            if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return tdrRet;
            }

        }else
        {
            uint tlvtag_3 = TdrTLV.makeTag(2,TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
            tdrRet =  destBuf.writeVarUInt32(tlvtag_3);
            if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return tdrRet;
            }

            tdrRet = destBuf.writeInt32(this.iArg2);
            if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return tdrRet;
            }

        }


        if (useVarInt)
        {
            uint tlvtag_4 = TdrTLV.makeTag(3,TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
            tdrRet =  destBuf.writeVarUInt32(tlvtag_4);
            if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return tdrRet;
            }

            tdrRet = destBuf.writeVarInt32(this.iArg3);
            if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return tdrRet;
            }

        }else
        {
            uint tlvtag_5 = TdrTLV.makeTag(3,TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
            tdrRet =  destBuf.writeVarUInt32(tlvtag_5);
            if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return tdrRet;
            }

            tdrRet = destBuf.writeInt32(this.iArg3);
            if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return tdrRet;
            }

        }


        if (useVarInt)
        {
            uint tlvtag_6 = TdrTLV.makeTag(4,TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
            tdrRet =  destBuf.writeVarUInt32(tlvtag_6);
            if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return tdrRet;
            }

            tdrRet = destBuf.writeVarInt32(this.iArg4);
            if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return tdrRet;
            }

        }else
        {
            uint tlvtag_7 = TdrTLV.makeTag(4,TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
            tdrRet =  destBuf.writeVarUInt32(tlvtag_7);
            if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return tdrRet;
            }

            tdrRet = destBuf.writeInt32(this.iArg4);
            if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return tdrRet;
            }

        }


        // Field 5 is the 64-bit signed value, so the fixed path marks it as 8 bytes and the varint
        // path uses the 64-bit writer.
        if (useVarInt)
        {
            uint tlvtag_8 = TdrTLV.makeTag(5,TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
            tdrRet =  destBuf.writeVarUInt32(tlvtag_8);
            if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return tdrRet;
            }

            tdrRet = destBuf.writeVarInt64(this.llArg5);
            if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return tdrRet;
            }

        }else
        {
            uint tlvtag_9 = TdrTLV.makeTag(5,TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_8_BYTE);
            tdrRet =  destBuf.writeVarUInt32(tlvtag_9);
            if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return tdrRet;
            }

            tdrRet = destBuf.writeInt64(this.llArg5);
            if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return tdrRet;
            }

        }


        // Field 6 is unsigned, so it uses the unsigned 64-bit writers and keeps the full ulong
        // range.
        if (useVarInt)
        {
            uint tlvtag_10 = TdrTLV.makeTag(6,TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
            tdrRet =  destBuf.writeVarUInt32(tlvtag_10);
            if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return tdrRet;
            }

            tdrRet = destBuf.writeVarUInt64(this.ullArg6);
            if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return tdrRet;
            }

        }else
        {
            uint tlvtag_11 = TdrTLV.makeTag(6,TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_8_BYTE);
            tdrRet =  destBuf.writeVarUInt32(tlvtag_11);
            if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return tdrRet;
            }

            tdrRet = destBuf.writeUInt64(this.ullArg6);
            if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return tdrRet;
            }

        }
        // Reaching here means all twelve writes (six tags and six values) succeeded.
        return tdrRet;
    }

    /// <summary>
    /// 解包函数,用于返回解包是否成功的函数,已不建议使用,需要用户直接调用函数,自行创建返回实例
    /// </summary>
    /// <param name="buffer">源缓冲区</param>
    /// <param name="size">源缓冲区大小</param>
    /// <param name="used ">实际解包数据大小</param>
    /// <returns>成功则返回TDR_NO_ERROR,否则返回对应错误</returns>
    ///
    public TdrError.ErrorType unpackTLV(ref byte[] buffer, int size, ref int used)
    {
        // Same buffer rules as packing: only the first size bytes are read.
        if (buffer == null || buffer.GetLength(0) == 0 || size > buffer.GetLength(0))
        {
            TdrDebug.tdrTrace();
            return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
        }

        // The same constant is later subtracted from the stored length to get the body length, so
        // here it acts as the header size; a smaller input cannot even hold the marker and length.
        if (size < TdrTLV.TLV_MSG_MIN_SIZE)
        {
            TdrDebug.tdrTrace();
            return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
        }

        TdrReadBuf srcBuf = new TdrReadBuf(ref buffer, size);
        TdrError.ErrorType tdrRet = TdrError.ErrorType.TDR_NO_ERROR;

        byte tag = 0;
        bool useVarInt = true;

        tdrRet = srcBuf.readUInt8(ref tag);
        if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
        {
            TdrDebug.tdrTrace();
            return tdrRet;
        }

        // The marker fixes the encoding for the whole body. Any byte other than the two that
        // packTLV writes ends unpacking with TDR_ERR_BAD_TLV_MAGIC.
        if (0xAA == tag)
        {
            useVarInt = true;

        }else if (0x99 == tag)
        {
            useVarInt = false;

        }else
        {
            TdrDebug.tdrTrace();
            return TdrError.ErrorType.TDR_ERR_BAD_TLV_MAGIC;
        }

        // The stored length counts the header too, as written by packTLV. It must not exceed size,
        // so a declared length of 40 with only 35 bytes supplied is refused.
        int unLen = 0;
        srcBuf.readInt32(ref unLen);
        if (size < unLen)
        {
            TdrDebug.tdrTrace();
            return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
        }

        // The body length is the stored total minus the header, so 35 gives 35 - TLV_MSG_MIN_SIZE.
        // A message holding only a header yields 0, which the inner overload rejects.
        tdrRet = unpackTLV(ref srcBuf, unLen - TdrTLV.TLV_MSG_MIN_SIZE, useVarInt);
        if (tdrRet  != TdrError.ErrorType.TDR_NO_ERROR)
        {
            TdrDebug.tdrTrace();
            return tdrRet;
        }

        // Reports how many bytes were consumed from the start of buffer, header included.
        used = srcBuf.getUsedSize();
        return tdrRet;
    }

    /// <summary>
    /// 解包函数,用于返回解包是否成功的函数,建议使用,不需要用户直接调用函数,无需用户自行创建返回实例
    /// </summary>
    /// <param name="srcBuf">唯一一份实际数据缓冲区</param>
    /// <returns>成功则返回TDR_NO_ERROR,否则返回对应错误</returns>
    ///
    public TdrError.ErrorType unpackTLV(ref TdrReadBuf srcBuf, int length, bool useVarInt)
    {
        // A zero or negative length is refused with the same code as a null buffer, so an empty
        // body never counts as success.
        if (srcBuf == null  || length <= 0)
        {
            TdrDebug.tdrTrace();
            return TdrError.ErrorType.TDR_ERR_ARG_IS_NULL;
        }
        TdrError.ErrorType tdrRet = TdrError.ErrorType.TDR_NO_ERROR;

        uint tlvtag = 0;
        uint fieldLabel = 0;
        int count = 0;
        // The loop runs until length bytes past this starting offset are consumed, so srcBuf can
        // sit inside a larger stream.
        int usedsize = srcBuf.getUsedSize();
        while (srcBuf.getUsedSize() < (usedsize + length))
        {
            tdrRet = srcBuf.readVarUInt32(ref tlvtag);
            if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return tdrRet;
            }
            // Only the field id picks the case. For known ids the value width comes from useVarInt
            // rather than from the tag's own type id.
            fieldLabel = TdrTLV.getFieldId(tlvtag);
              switch(fieldLabel)
            {
                case 1:
                {
                    // The presence bit is set before the value is read, so a read that fails still
                    // leaves the field marked as present. If the same id appears twice, the later
                    // value overwrites the earlier one.
                    if (!has_Arg1())
                    {
                        this.set_has_Arg1();
                    }

                    if (useVarInt)
                    {
                        tdrRet = srcBuf.readVarInt32(ref this.iArg1);
                        if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
                        {
                            TdrDebug.tdrTrace();
                            return tdrRet;
                        }

                    }else
                    {
                        tdrRet = srcBuf.readInt32(ref this.iArg1);
                        if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
                        {
                            TdrDebug.tdrTrace();
                            return tdrRet;
                        }

                    }
                    break;
                }
                case 2:
                {
                    if (!has_Arg2())
                    {
                        this.set_has_Arg2();
                    }

                    if (useVarInt)
                    {
                        tdrRet = srcBuf.readVarInt32(ref this.iArg2);
                        if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
                        {
                            TdrDebug.tdrTrace();
                            return tdrRet;
                        }

                    }else
                    {
                        tdrRet = srcBuf.readInt32(ref this.iArg2);
                        if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
                        {
                            TdrDebug.tdrTrace();
                            return tdrRet;
                        }

                    }
                    break;
                }
                case 3:
                {
                    if (!has_Arg3())
                    {
                        this.set_has_Arg3();
                    }

                    if (useVarInt)
                    {
                        tdrRet = srcBuf.readVarInt32(ref this.iArg3);
                        if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
                        {
                            TdrDebug.tdrTrace();
                            return tdrRet;
                        }

                    }else
                    {
                        tdrRet = srcBuf.readInt32(ref this.iArg3);
                        if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
                        {
                            TdrDebug.tdrTrace();
                            return tdrRet;
                        }

                    }
                    break;
                }
                case 4:
                {
                    if (!has_Arg4())
                    {
                        this.set_has_Arg4();
                    }

                    if (useVarInt)
                    {
                        tdrRet = srcBuf.readVarInt32(ref this.iArg4);
                        if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
                        {
                            TdrDebug.tdrTrace();
                            return tdrRet;
                        }

                    }else
                    {
                        tdrRet = srcBuf.readInt32(ref this.iArg4);
                        if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
                        {
                            TdrDebug.tdrTrace();
                            return tdrRet;
                        }

                    }
                    break;
                }
                // Field 5 reads into the long with the same varint-or-fixed choice as the packer,
                // so both sides must agree on the marker.
                case 5:
                {
                    if (!has_Arg5())
                    {
                        this.set_has_Arg5();
                    }

                    if (useVarInt)
                    {
                        tdrRet = srcBuf.readVarInt64(ref this.llArg5);
                        if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
                        {
                            TdrDebug.tdrTrace();
                            return tdrRet;
                        }

                    }else
                    {
                        tdrRet = srcBuf.readInt64(ref this.llArg5);
                        if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
                        {
                            TdrDebug.tdrTrace();
                            return tdrRet;
                        }

                    }
                    break;
                }
                // Field 6 reads with the unsigned 64-bit readers, mirroring the packer.
                case 6:
                {
                    if (!has_Arg6())
                    {
                        this.set_has_Arg6();
                    }

                    if (useVarInt)
                    {
                        tdrRet = srcBuf.readVarUInt64(ref this.ullArg6);
                        if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
                        {
                            TdrDebug.tdrTrace();
                            return tdrRet;
                        }

                    }else
                    {
                        tdrRet = srcBuf.readUInt64(ref this.ullArg6);
                        if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
                        {
                            TdrDebug.tdrTrace();
                            return tdrRet;
                        }

                    }
                    break;
                }
                // Unknown ids are skipped using the type id in their tag, so a message carrying
                // extra fields still unpacks; a failed skip stops the loop.
                default:
                {
                    uint typeID = TdrTLV.getTypeId(tlvtag);
                    tdrRet = TdrTLV.skipUnknownFields(ref srcBuf, (TdrTLV.TdrTLVTypeId)typeID);
                    if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
                    {
                        TdrDebug.tdrTrace();
                        return tdrRet;
                    }
                    break;
                }
            }
        }
        // The loop checks the boundary only before each tag, so the last value can run past the
        // declared body. That overrun is reported here even though the fields are already stored.
        if (srcBuf.getUsedSize() > (usedsize + length))
        {
            TdrDebug.tdrTrace();
            return TdrError.ErrorType.TDR_ERR_UNMATCHED_LENGTH;
        }
        // count stays 0 and requiredFieldNum returns 0, so this comparison never fails.
        if (count < requiredFieldNum())
        {
            TdrDebug.tdrTrace();
            return TdrError.ErrorType.TDR_ERR_LOST_REQUIRED_FIELD;
        }
        return tdrRet;
    }

    /// <summary>
    ///可视化函数，辅助调试使用
    /// </summary>
    /// <param name="buffer">形成的字符串信息</param>
    /// <param name="indent">每个字符串前需要加入的缩进符数目</param>
    /// <param name="separator">缩进符</param>
    /// <returns>成功则返回TDR_NO_ERROR,否则返回对应错误</returns>
    ///
    public TdrError.ErrorType visualize(ref string buffer , int indent, char separator)
    {
        // The text is copied into buffer even when visualize fails, so a caller may get partial
        // output along with an error code.
        TdrVisualBuf buf = new TdrVisualBuf();
        TdrError.ErrorType tdrRet = visualize(ref buf , indent, separator);
        buffer = buf.getVisualBuf();
        return tdrRet;
    }

    /// <summary>
    ///可视化函数，辅助调试使用
    /// </summary>
    /// <param name="destBuf">可视化缓冲区</param>
    /// <param name="indent">每个字符串前需要加入的缩进符数目</param>
    /// <param name="separator">缩进符</param>
    /// <returns>成功则返回TDR_NO_ERROR,否则返回对应错误</returns>
    ///
    public TdrError.ErrorType visualize(ref TdrVisualBuf destBuf, int indent, char separator)
    {
        // Prints one line per field in declaration order, labelled with the field's bracketed name
        // and formatted as a decimal, and stops at the first failure.
        TdrError.ErrorType tdrRet = TdrError.ErrorType.TDR_NO_ERROR;

          tdrRet = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[iArg1]", "{0:d}", this.iArg1);
        if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
        {
            TdrDebug.tdrTrace();
            return tdrRet;
        }

        tdrRet = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[iArg2]", "{0:d}", this.iArg2);
        if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
        {
            TdrDebug.tdrTrace();
            return tdrRet;
        }

        tdrRet = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[iArg3]", "{0:d}", this.iArg3);
        if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
        {
            TdrDebug.tdrTrace();
            return tdrRet;
        }

        tdrRet = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[iArg4]", "{0:d}", this.iArg4);
        if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
        {
            TdrDebug.tdrTrace();
            return tdrRet;
        }

        tdrRet = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[llArg5]", "{0:d}", this.llArg5);
        if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
        {
            TdrDebug.tdrTrace();
            return tdrRet;
        }

        // The "{0:d}" decimal format also works for the ulong, so values above long.MaxValue print
        // in full.
        tdrRet = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[ullArg6]", "{0:d}", this.ullArg6);
        if (tdrRet != TdrError.ErrorType.TDR_NO_ERROR)
        {
            TdrDebug.tdrTrace();
            return tdrRet;
        }

        return tdrRet;
    }


}
}
