/*
 * Defines protocol constants and Any, a tagged union that holds one value of eight kinds: bool,
 * signed and unsigned 32- and 64-bit integers, float, and two strings. The kind is chosen by a
 * selector from 1 to 8, the same numbers as the ANY_ codes. Any keeps no selector of its own;
 * every method takes it as an argument, and unpackTLV returns the one it read. Packing writes a
 * magic byte that picks varint or fixed-width integers, a 4-byte total length, then a single tag
 * and value, and unpacking reads that layout back. The numeric fields share one storage slot and
 * the strings share another, so only the field that matches the selector holds meaningful data.
 */
using System;

using tsf4g_tdr_csharp;

namespace dorbero
{
    /// <summary>
    /// Holds only compile-time constants; nothing in this file reads the eCLILOR_ or eCLIGOPT_
    /// values, so their meaning lies with the code that compares against them.
    /// </summary>
    public class MACROS_APPPROTO
    {
        //MACROS BEG
        public const int ANY_STR_LEN = 128; //ANY中字符串的最大长度
        /// <summary>
        /// ANY_STR_LEN and ANY_BIN_LEN equal Any.LENGTH_szVStr and LENGTH_szVBin and the 128 and
        /// 1024 literals passed to writeCString in Any.packTLV; these copies are independent, so
        /// changing a size means changing every one of them.
        /// </summary>
        public const int ANY_BIN_LEN = 1024; //ANY中二进制块的最大长度
        public const int VAR_LEN = 256; //变量名称的最大长度
        /// <summary>
        /// The ANY_ codes 1 to 8 are the numbers Any uses as selectors and TLV field ids, but Any
        /// hard-codes them as literals instead of reading these constants, so the two must be kept
        /// equal by hand.
        /// </summary>
        public const int ANY_BOOL = 1; //布尔类型
        public const int ANY_INT32 = 2; //INT32类型
        public const int ANY_UINT32 = 3; //UINT32类型
        public const int ANY_INT64 = 4; //INT64类型
        public const int ANY_UINT64 = 5; //UINT64类型
        public const int ANY_FLOAT = 6; //FLOAT类型
        public const int ANY_STR = 7; //字符串类型
        public const int ANY_BIN = 8; //二进制块类型
        /// <summary>
        /// The eCLILOR_ codes run from 0 to 19 but skip 15, so code that treats them as a dense
        /// range, or indexes an array by them, must allow for the gap.
        /// </summary>
        public const int eCLILOR_None = 0;
        public const int eCLILOR_Opening = 1;
        public const int eCLILOR_Closed = 2;
        public const int eCLILOR_PlatNotMatch = 3;
        public const int eCLILOR_AccNotMatch = 4;
        public const int eCLILOR_ZoneNotMatch = 5;
        public const int eCLILOR_InvalidUin = 6;
        public const int eCLILOR_NoLoginAcc = 7;
        public const int eCLILOR_VerNotMatch = 8;
        public const int eCLILOR_CloseGate = 9;
        public const int eCLILOR_CloseRegist = 10;
        public const int eCLILOR_InvalidDev = 11;
        public const int eCLILOR_CapacityFull = 12;
        public const int eCLILOR_BeKick = 13;
        public const int eCLILOR_DumpLogin = 14;
        public const int eCLILOR_LastOnline = 16;
        public const int eCLILOR_InvalidRelay = 17;
        public const int eCLILOR_InvalidC2sProtoSeq = 18;
        public const int eClILOR_OtherKickDumpOnline = 19;
        /// <summary>
        /// The eCLIGOPT_ codes restart at 0, so the same integer means different things in the two
        /// families.
        /// </summary>
        public const int eCLIGOPT_None = 0;
        public const int eCLIGOPT_Lgc = 1;
        //MACROS END
    }

    //!
    //! MACROS_APPPROTO::数据类型:结构
    //! \brief any有效值：vint32、vuint32、vint64、vuint64、vfloat、vstr、vbin
    //!
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
    public class Any
    {
        /// <summary>
        /// Leaves the numeric slot at zero and both strings null, so packing or visualizing
        /// selector 7 or 8 before construct or an assignment returns
        /// TDR_ERR_UNION_SELECTE_FIELD_IS_NULL.
        /// </summary>
        public Any()
        {
        }

        /// <summary>
        /// Always returns null, so construct and visualize never delegate and always go on to their
        /// own per-selector branches.
        /// </summary>
        public tsf4g_csharp_interface select(long selector)
        {
            return null;
        }

        /// <summary>
        /// Resets only the field the selector names, to zero or an empty string, and returns
        /// TDR_NO_ERROR; a selector outside 1 to 8 changes nothing and still reports success.
        /// </summary>
        public TdrError.ErrorType construct(long selector)
        {
            TdrError.ErrorType retValue = TdrError.ErrorType.TDR_NO_ERROR;
            tsf4g_csharp_interface currentObject = select(selector);
            if (null != currentObject)
            {
                return currentObject.construct();
            }

            if (1 == selector)
            {
                chVBool = 0;
            }
            else if (2 == selector)
            {
                // Because the numeric fields overlap, zeroing the 4-byte iVInt32 clears only part
                // of the shared 8-byte slot; selectors 4 and 5 clear all of it.
                iVInt32 = 0;
            }
            else if (3 == selector)
            {
                dwVUInt32 = 0;
            }
            else if (4 == selector)
            {
                llVInt64 = 0;
            }
            else if (5 == selector)
            {
                ullVUInt64 = 0;
            }
            else if (6 == selector)
            {
                fVFloat = 0.0f;
            }
            else if (7 == selector)
            {
                // Setting szVStr also replaces szVBin, since both fields occupy the same reference
                // slot at offset 0.
                szVStr = string.Empty;
            }
            else if (8 == selector)
            {
                // An empty string rather than null is stored, so packTLV and visualize accept
                // selector 8 afterwards instead of reporting a null field.
                szVBin = string.Empty;
            }
            return retValue;
        }

        /// <summary>
        /// Encodes one selected value as a complete message in buffer: magic byte, 4-byte length,
        /// then the tag and value from the other overload. For example, selector 2 with useVarInt
        /// false gives 1 magic byte, 4 length bytes, the varint tag and 4 value bytes; that sum is
        /// stored in used and also written into the length slot.
        /// </summary>
        public TdrError.ErrorType packTLV(long selector, ref byte[] buffer, int size, ref int used, bool useVarInt)
        {
            // size is the writable limit and may be smaller than the array but never larger; a
            // null or empty array is rejected before anything is written.
            if (null == buffer || 0 == buffer.GetLength(0) || size > buffer.GetLength(0))
            {
                return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
            }
            TdrWriteBuf destBuf = new TdrWriteBuf(ref buffer, size);
            TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;
            // The magic byte is the only place the integer encoding is recorded, and unpackTLV
            // relies on it: 0xAA means varint, 0x99 means fixed width.
            if (true == useVarInt)
            {
                ret = destBuf.writeUInt8(0xAA);
            }
            else
            {
                ret = destBuf.writeUInt8(0x99);
            }
            if (TdrError.ErrorType.TDR_NO_ERROR != ret)
            {
                TdrDebug.tdrTrace();
                return ret;
            }

            // tailpos remembers where the length goes; reserve(4) skips those bytes now so the
            // body can be written first and the total patched in afterwards.
            int tailpos = destBuf.getUsedSize();
            ret = destBuf.reserve(4);
            if (TdrError.ErrorType.TDR_NO_ERROR != ret)
            {
                TdrDebug.tdrTrace();
                return ret;
            }

            // The inner overload appends right after the reserved slot; if it fails, buffer may
            // already hold a partial message and used is left unchanged.
            ret = packTLV(selector, ref destBuf, useVarInt);
            if (TdrError.ErrorType.TDR_NO_ERROR != ret)
            {
                TdrDebug.tdrTrace();
                return ret;
            }

            // used is read after the body is written, so it counts the magic byte and the length
            // slot as well as the body.
            used = destBuf.getUsedSize();
            // Writes at the saved position, back-filling the reserved slot; the total goes in as a
            // signed 32-bit int, which is how unpackTLV reads it back.
            destBuf.writeInt32(used, tailpos);

            return ret;
        }

        //!
        //! \brief 将结构体按TLV编码方式输出
		//! 
		//! \param selector 联合体选择符号
		//! \param destBuf 目标buffer
        //! \return 错误码
        //!
        public TdrError.ErrorType packTLV(long selector, ref TdrWriteBuf destBuf, bool useVarInt)
        {
            // Writes exactly one tag followed by its value, and the selector doubles as the TLV
            // field id; a selector with no case writes nothing and returns TDR_NO_ERROR, leaving
            // an empty body.
            if (null == destBuf)
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_ARG_IS_NULL;
            }

            TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;
            switch (selector)
            {
                case 1:
                    {
                        // The bool is always one fixed byte whatever useVarInt says; only cases 2
                        // to 5 switch encoding.
                        uint ullTag = TdrTLV.makeTag(1, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_1_BYTE);
                        ret = destBuf.writeVarUInt32(ullTag);
                        if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                        {
                            TdrDebug.tdrTrace();
                            return ret;
                        }
                        ret = destBuf.writeInt8(chVBool);
                        if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                        {
                            TdrDebug.tdrTrace();
                            return ret;
                        }
                        break;
                    }
                case 2:
                    {
                        // useVarInt sets both the type id in the tag and the width of the value,
                        // so they always agree: a VARINT tag with a variable-length value, or a
                        // 4_BYTE tag with four fixed bytes.
                        if (true == useVarInt)
                        {
                            uint ullTag = TdrTLV.makeTag(2, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
                            ret = destBuf.writeVarUInt32(ullTag);
                            if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                            {
                                TdrDebug.tdrTrace();
                                return ret;
                            }
                            ret = destBuf.writeVarInt32(iVInt32);
                            if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                            {
                                TdrDebug.tdrTrace();
                                return ret;
                            }
                        }
                        else
                        {
                            uint ullTag = TdrTLV.makeTag(2, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
                            ret = destBuf.writeVarUInt32(ullTag);
                            if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                            {
                                TdrDebug.tdrTrace();
                                return ret;
                            }
                            ret = destBuf.writeInt32(iVInt32);
                            if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                            {
                                TdrDebug.tdrTrace();
                                return ret;
                            }
                        }
                        break;
                    }
                case 3:
                    {
                        if (true == useVarInt)
                        {
                            uint ullTag = TdrTLV.makeTag(3, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
                            ret = destBuf.writeVarUInt32(ullTag);
                            if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                            {
                                TdrDebug.tdrTrace();
                                return ret;
                            }
                            ret = destBuf.writeVarUInt32(dwVUInt32);
                            if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                            {
                                TdrDebug.tdrTrace();
                                return ret;
                            }
                        }
                        else
                        {
                            uint ullTag = TdrTLV.makeTag(3, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
                            ret = destBuf.writeVarUInt32(ullTag);
                            if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                            {
                                TdrDebug.tdrTrace();
                                return ret;
                            }
                            ret = destBuf.writeUInt32(dwVUInt32);
                            if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                            {
                                TdrDebug.tdrTrace();
                                return ret;
                            }
                        }
                        break;
                    }
                case 4:
                    {
                        if (true == useVarInt)
                        {
                            uint ullTag = TdrTLV.makeTag(4, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
                            ret = destBuf.writeVarUInt32(ullTag);
                            if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                            {
                                TdrDebug.tdrTrace();
                                return ret;
                            }
                            ret = destBuf.writeVarInt64(llVInt64);
                            if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                            {
                                TdrDebug.tdrTrace();
                                return ret;
                            }
                        }
                        else
                        {
                            // In fixed mode the 64-bit cases use the 8_BYTE type id, where cases 2
                            // and 3 use 4_BYTE.
                            uint ullTag = TdrTLV.makeTag(4, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_8_BYTE);
                            ret = destBuf.writeVarUInt32(ullTag);
                            if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                            {
                                TdrDebug.tdrTrace();
                                return ret;
                            }
                            ret = destBuf.writeInt64(llVInt64);
                            if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                            {
                                TdrDebug.tdrTrace();
                                return ret;
                            }
                        }
                        break;
                    }
                case 5:
                    {
                        if (true == useVarInt)
                        {
                            uint ullTag = TdrTLV.makeTag(5, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
                            ret = destBuf.writeVarUInt32(ullTag);
                            if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                            {
                                TdrDebug.tdrTrace();
                                return ret;
                            }
                            ret = destBuf.writeVarUInt64(ullVUInt64);
                            if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                            {
                                TdrDebug.tdrTrace();
                                return ret;
                            }
                        }
                        else
                        {
                            uint ullTag = TdrTLV.makeTag(5, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_8_BYTE);
                            ret = destBuf.writeVarUInt32(ullTag);
                            if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                            {
                                TdrDebug.tdrTrace();
                                return ret;
                            }
                            ret = destBuf.writeUInt64(ullVUInt64);
                            if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                            {
                                TdrDebug.tdrTrace();
                                return ret;
                            }
                        }
                        break;
                    }
                case 6:
                    {
                        // The float is always written as 4 fixed bytes under a 4_BYTE tag, even in
                        // varint mode.
                        uint ullTag = TdrTLV.makeTag(6, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
                        ret = destBuf.writeVarUInt32(ullTag);
                        if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                        {
                            TdrDebug.tdrTrace();
                            return ret;
                        }
                        ret = destBuf.writeFloat(fVFloat);
                        if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                        {
                            TdrDebug.tdrTrace();
                            return ret;
                        }
                        break;
                    }
                case 7:
                    {
                        // A null string is reported instead of being packed; calling construct, or
                        // assigning an empty string, avoids this.
                        if (null == szVStr)
                        {
                            TdrDebug.tdrTrace();
                            return TdrError.ErrorType.TDR_ERR_UNION_SELECTE_FIELD_IS_NULL;
                        }
                        uint ullTag = TdrTLV.makeTag(7, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
                        ret = destBuf.writeVarUInt32(ullTag);
                        if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                        {
                            TdrDebug.tdrTrace();
                            return ret;
                        }
                        // Same back-fill pattern as the outer header: reserve a 4-byte length,
                        // write the string, then store how many bytes writeCString actually
                        // produced.
                        int curPos = destBuf.getUsedSize();
                        ret = destBuf.reserve(4);
                        if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                        {
                            TdrDebug.tdrTrace();
                            return ret;
                        }
                        // 128 is the limit handed to writeCString and matches LENGTH_szVStr, which
                        // unpackTLV checks against; any error from writeCString is returned as is.
                        ret = destBuf.writeCString(ref szVStr, 128);
                        if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                        {
                            TdrDebug.tdrTrace();
                            return ret;
                        }
                        // Subtracting the reserved 4 bytes leaves only the string's bytes: if
                        // curPos was 10 and the used size is now 17, the stored length is 17 - 10
                        // - 4 = 3.
                        int length = destBuf.getUsedSize() - curPos - 4;
                        ret = destBuf.writeUInt32((uint)length, curPos);
                        if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                        {
                            TdrDebug.tdrTrace();
                            return ret;
                        }
                        break;
                    }
                case 8:
                    {
                        if (null == szVBin)
                        {
                            TdrDebug.tdrTrace();
                            return TdrError.ErrorType.TDR_ERR_UNION_SELECTE_FIELD_IS_NULL;
                        }
                        uint ullTag = TdrTLV.makeTag(8, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
                        ret = destBuf.writeVarUInt32(ullTag);
                        if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                        {
                            TdrDebug.tdrTrace();
                            return ret;
                        }
                        int curPos = destBuf.getUsedSize();
                        ret = destBuf.reserve(4);
                        if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                        {
                            TdrDebug.tdrTrace();
                            return ret;
                        }
                        // Same layout as case 7 with a 1024 limit; because szVBin shares storage
                        // with szVStr, the bytes come from whichever string was assigned last.
                        ret = destBuf.writeCString(ref szVBin, 1024);
                        if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                        {
                            TdrDebug.tdrTrace();
                            return ret;
                        }
                        int length = destBuf.getUsedSize() - curPos - 4;
                        ret = destBuf.writeUInt32((uint)length, curPos);
                        if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                        {
                            TdrDebug.tdrTrace();
                            return ret;
                        }
                        break;
                    }
            }

            return ret;
        }

        //!
        //! \brief 从TLV编码流中输入结构体信息
        //! 
        //! \param selector 联合体选择符号
        //! \param buffer 输入流
        //! \param size 输入流包含的字节数
        //! \param used 已使用的字节数
        //! \return 错误码
        //!
        public TdrError.ErrorType unpackTLV(ref long selector, ref byte[] buffer, int size, ref int used)
        {
            // Reads a message made by the buffer overload of packTLV. On success selector holds
            // the field id found and used the bytes consumed. If the body length comes out as zero
            // or less, nothing is decoded, selector keeps the value passed in, and success is
            // still returned.
            if (null == buffer || 0 == buffer.GetLength(0) || size > buffer.GetLength(0))
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
            }
            // Rejects input shorter than TLV_MSG_MIN_SIZE before any byte is read.
            if (size < TdrTLV.TLV_MSG_MIN_SIZE)
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
            }

            TdrReadBuf destBuf = new TdrReadBuf(ref buffer, size);
            TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;

            byte cMagic = 0;
            bool useVarInt = true;
            ret = destBuf.readUInt8(ref cMagic);
            if (TdrError.ErrorType.TDR_NO_ERROR != ret)
            {
                TdrDebug.tdrTrace();
                return ret;
            }

            // The magic byte sets the integer encoding for the whole body; any other value stops
            // decoding with TDR_ERR_BAD_TLV_MAGIC.
            if (0xAA == cMagic)
            {
                useVarInt = true;
            }
            else if (0x99 == cMagic)
            {
                useVarInt = false;
            }
            else
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_BAD_TLV_MAGIC;
            }

            // 取得TLV长度
            int tailLength = 0;
            // tailLength is the total that packTLV stored, header included; a value above size
            // means the message does not fit in the given bytes.
            destBuf.readInt32(ref tailLength);
            if (size < tailLength)
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
            }

            // Subtracting the header size leaves the body byte count, which the inner overload
            // must not overrun.
            int bodyLength = tailLength - TdrTLV.TLV_MSG_MIN_SIZE;
            if (bodyLength > 0)
            {
                ret = unpackTLV(ref selector, ref destBuf, bodyLength, useVarInt);
                if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                {
                    TdrDebug.tdrTrace();
                    return ret;
                }
            }
            // used counts the bytes actually read, which can be fewer than tailLength, because the
            // inner overload rejects only overruns.
            used = destBuf.getUsedSize();

            return ret;
        }

        //!
        //! \brief 从TLV编码流中输入结构体信息
        //! 
        //! \param srcBuf  输入流
		//! \param length 输入流包含的字节数
		//! \param useVarInt 缓冲区编码方式 true - vartint, false - fix len
        //! \return 错误码
        //!
        public TdrError.ErrorType unpackTLV(ref long selector, ref TdrReadBuf srcBuf, int length, bool useVarInt)
        {
            // Decodes a single tag and value into the matching field and sets selector to the
            // tag's field id. length bounds the bytes it may consume; zero returns at once with
            // selector and every field unchanged.
            if (null == srcBuf)
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
            }

            TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;
            if (0 == length)
            {
                return ret;
            }

            // usedsize marks where this field starts, so the bytes consumed, tag included, can be
            // compared with length after the switch.
            int usedsize = srcBuf.getUsedSize();
            uint reqTag = 0;
            ret = srcBuf.readVarUInt32(ref reqTag);
            if (TdrError.ErrorType.TDR_NO_ERROR != ret)
            {
                TdrDebug.tdrTrace();
                return ret;
            }

            // For known ids only the field id picks the case; the tag's type id is ignored there,
            // and the encoding comes from useVarInt instead.
            uint reqID = TdrTLV.getFieldId(reqTag);

            switch (reqID)
            {
                case 1:
                    ret = srcBuf.readInt8(ref chVBool);
                    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                    {
                        TdrDebug.tdrTrace();
                        return ret;
                    }
                    break;
                case 2:
                    if (true == useVarInt)
                    {
                        ret = srcBuf.readVarInt32(ref iVInt32);
                        if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                        {
                            TdrDebug.tdrTrace();
                            return ret;
                        }
                    }
                    else
                    {
                        ret = srcBuf.readInt32(ref iVInt32);
                        if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                        {
                            TdrDebug.tdrTrace();
                            return ret;
                        }
                    }
                    break;
                case 3:
                    if (true == useVarInt)
                    {
                        ret = srcBuf.readVarUInt32(ref dwVUInt32);
                        if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                        {
                            TdrDebug.tdrTrace();
                            return ret;
                        }
                    }
                    else
                    {
                        ret = srcBuf.readUInt32(ref dwVUInt32);
                        if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                        {
                            TdrDebug.tdrTrace();
                            return ret;
                        }
                    }
                    break;
                case 4:
                    if (true == useVarInt)
                    {
                        ret = srcBuf.readVarInt64(ref llVInt64);
                        if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                        {
                            TdrDebug.tdrTrace();
                            return ret;
                        }
                    }
                    else
                    {
                        ret = srcBuf.readInt64(ref llVInt64);
                        if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                        {
                            TdrDebug.tdrTrace();
                            return ret;
                        }
                    }
                    break;
                case 5:
                    if (true == useVarInt)
                    {
                        ret = srcBuf.readVarUInt64(ref ullVUInt64);
                        if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                        {
                            TdrDebug.tdrTrace();
                            return ret;
                        }
                    }
                    else
                    {
                        ret = srcBuf.readUInt64(ref ullVUInt64);
                        if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                        {
                            TdrDebug.tdrTrace();
                            return ret;
                        }
                    }
                    break;
                case 6:
                    ret = srcBuf.readFloat(ref fVFloat);
                    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                    {
                        TdrDebug.tdrTrace();
                        return ret;
                    }
                    break;
                case 7:
                    // The string is cleared before its length is read, so a failure later in this
                    // case leaves szVStr, and with it szVBin, empty rather than unchanged.
                    szVStr = string.Empty;
                    int strLeni = 0;
                    // The 4-byte length written by packTLV comes first; a length of 128 or more is
                    // rejected before any characters are read, so at most 127 are accepted.
                    ret = srcBuf.readInt32(ref strLeni);
                    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                    {
                        TdrDebug.tdrTrace();
                        return ret;
                    }
                    if (strLeni >= LENGTH_szVStr)
                    {
                        TdrDebug.tdrTrace();
                        return TdrError.ErrorType.TDR_ERR_STR_LEN_TOO_BIG;
                    }
                    ret = srcBuf.readCString(ref szVStr, strLeni);
                    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                    {
                        TdrDebug.tdrTrace();
                        return ret;
                    }
                    break;
                case 8:
                    szVBin = string.Empty;
                    int binLeni = 0;
                    ret = srcBuf.readInt32(ref binLeni);
                    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                    {
                        TdrDebug.tdrTrace();
                        return ret;
                    }
                    // The bound here is LENGTH_szVBin, so lengths up to 1023 pass.
                    if (binLeni >= LENGTH_szVBin)
                    {
                        TdrDebug.tdrTrace();
                        return TdrError.ErrorType.TDR_ERR_STR_LEN_TOO_BIG;
                    }
                    ret = srcBuf.readCString(ref szVBin, binLeni);
                    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                    {
                        TdrDebug.tdrTrace();
                        return ret;
                    }
                    break;
                default:
                    // For ids other than 1 to 8, the tag's type id tells skipUnknownFields what to
                    // step over, and the selector still comes back as that unknown id.
                    uint ptlvTypeID = TdrTLV.getTypeId(reqTag);
                    ret = TdrTLV.skipUnknownFields(ref srcBuf, (TdrTLV.TdrTLVTypeId)ptlvTypeID);
                    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                    {
                        TdrDebug.tdrTrace();
                        return ret;
                    }
                    break;
            }
            // Only overruns fail; a field that used fewer bytes than length is accepted, and any
            // remaining body bytes go unread.
            if (srcBuf.getUsedSize() > usedsize + length)
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_UNMATCHED_LENGTH;
            }
            // The selector changes only after a successful read, so on an error the caller keeps
            // the old selector, while a string field may already have been cleared.
            selector = (long)reqID;
            return ret;
        }

        //!
        //! \brief 可视化输出结构体内容
        //! 
        //! \param selector 联合体选择符号
        //! \param buffer 输出字符缓冲区
		//! \param indent 输出内容相对于行首的缩进空字符数
		//! \param separator 输出内容各元素间使用的分隔符, 默认为"\n"
        //! \return 错误码
        //!
        public TdrError.ErrorType visualize(long selector, ref string buffer, int indent, char separator)
        {
            // Runs the TdrVisualBuf overload and copies out its text even when that call fails, so
            // buffer can hold partial output next to an error code.
            TdrVisualBuf destBuf = new TdrVisualBuf();
            TdrError.ErrorType ret = visualize(selector, ref destBuf, indent, separator);
            buffer = destBuf.getVisualBuf();

            return ret;
        }

        //!
        //! \brief 可视化输出结构体内容
        //! 
        //! \param selector 联合体选择符号
        //! \param destBuf 输出buffer
		//! \param indent 输出内容相对于行首的缩进空字符数
		//! \param separator 输出内容各元素间使用的分隔符, 默认为"\n"
        //! \return 错误码
        //!
        public TdrError.ErrorType visualize(long selector, ref TdrVisualBuf destBuf, int indent, char separator)
        {
            // Prints one labelled entry for the selected field; a selector outside 1 to 8 prints
            // nothing and returns TDR_NO_ERROR.
            TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;

            tsf4g_csharp_interface currentObject = select(selector);
            if (null != currentObject)
            {
                return currentObject.visualize(ref destBuf, indent, separator);
            }
            if (1 == selector)
            {
                // The bool is shown as two hex digits, so chVBool = 1 prints as 0x01 and -1 prints
                // as 0xff.
                ret = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[chVBool]", "0x{0:x2}", chVBool);
                if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                {
                    TdrDebug.tdrTrace();
                    return ret;
                }
            }
            else if (2 == selector)
            {
                ret = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[iVInt32]", "{0:d}", iVInt32);
                if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                {
                    TdrDebug.tdrTrace();
                    return ret;
                }
            }
            else if (3 == selector)
            {
                ret = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[dwVUInt32]", "{0:d}", dwVUInt32);
                if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                {
                    TdrDebug.tdrTrace();
                    return ret;
                }
            }
            else if (4 == selector)
            {
                ret = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[llVInt64]", "{0:d}", llVInt64);
                if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                {
                    TdrDebug.tdrTrace();
                    return ret;
                }
            }
            else if (5 == selector)
            {
                ret = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[ullVUInt64]", "{0:d}", ullVUInt64);
                if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                {
                    TdrDebug.tdrTrace();
                    return ret;
                }
            }
            else if (6 == selector)
            {
                // {0:g} uses general float formatting, so 1.5f prints as 1.5.
                ret = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[fVFloat]", "{0:g}", fVFloat);
                if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                {
                    TdrDebug.tdrTrace();
                    return ret;
                }
            }
            else if (7 == selector)
            {
                // Null strings fail here just as in packTLV, so visualize and pack reject the same
                // states.
                if (null == szVStr)
                {
                    TdrDebug.tdrTrace();
                    return TdrError.ErrorType.TDR_ERR_UNION_SELECTE_FIELD_IS_NULL;
                }
                ret = TdrBufUtil.printString(ref destBuf, indent, separator, "[szVStr]", ref szVStr);
                if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                {
                    TdrDebug.tdrTrace();
                    return ret;
                }
            }
            else if (8 == selector)
            {
                if (null == szVBin)
                {
                    TdrDebug.tdrTrace();
                    return TdrError.ErrorType.TDR_ERR_UNION_SELECTE_FIELD_IS_NULL;
                }
                ret = TdrBufUtil.printString(ref destBuf, indent, separator, "[szVBin]", ref szVBin);
                if (TdrError.ErrorType.TDR_NO_ERROR != ret)
                {
                    TdrDebug.tdrTrace();
                    return ret;
                }
            }

            return ret;
        }

        //MACROS BEGIN
        public static readonly uint LENGTH_szVStr = 128;
        /// <summary>
        /// These are the bounds unpackTLV enforces; packTLV passes the same numbers as literals, so
        /// both places must change together.
        /// </summary>
        public static readonly uint LENGTH_szVBin = 1024;
        //MACROS END
        [System.Runtime.InteropServices.FieldOffset(8)]
        public sbyte chVBool;//类型：bool有效值: 类型：TINYINT，长度：1，数值范围：[-128,127]
        [System.Runtime.InteropServices.FieldOffset(8)]
        public System.Int32 iVInt32;//类型：INT32
        [System.Runtime.InteropServices.FieldOffset(8)]
        public System.UInt32 dwVUInt32;//类型：UINT32
        [System.Runtime.InteropServices.FieldOffset(8)]
        public System.Int64 llVInt64;//类型：INT64
        [System.Runtime.InteropServices.FieldOffset(8)]
        public System.UInt64 ullVUInt64;//类型：UINT64
        [System.Runtime.InteropServices.FieldOffset(8)]
        public System.Single fVFloat;//类型：FLOAT
        [System.Runtime.InteropServices.FieldOffset(0)]
        public string szVStr;//类型：STRING，长度：128
        [System.Runtime.InteropServices.FieldOffset(0)]
        public string szVBin;//类型：STRING，长度：1024
    }
}
