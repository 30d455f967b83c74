/*
 * Converts one unsigned 64-bit value, ullMatchSeq, to and from a tagged TLV byte format, and
 * prints it as text. The byte-array packTLV writes a one-byte magic that chooses varint or
 * fixed-width encoding and reserves a four-byte length slot. It then calls the TdrWriteBuf
 * overload to write field 1 and fills the slot with the total byte count. The byte-array unpackTLV
 * reads the magic and the length, then hands the remaining span to the TdrReadBuf overload. That
 * overload loops over tags, stores field 1, marks it present in has_bits_ and skips any other
 * field id.
 */
using System;
using tsf4g_tdr_csharp;

namespace dorbero
{
public  class C2SMatchReadyReq : tsf4g_csharp_interface, IPackable, IUnpackable
{
    /// <summary>
    /// Presence flags, one bit per field: bit 0 records that ullMatchSeq was set by a caller or
    /// seen while unpacking. packTLV does not consult it, so the value is written whether or not
    /// the bit is set.
    /// </summary>
    private  UInt32[] has_bits_ = new UInt32[1];

    /// <summary>
    /// Carried as field id 1: a varint in varint mode, otherwise 8 fixed bytes.
    /// </summary>
    public UInt64 ullMatchSeq;

    public void set_has_MatchSeq() { has_bits_[0] |= (1U << 0); }
    private void clear_has_MatchSeq() { has_bits_[0] &= ~(1U << 0); }
    public bool has_MatchSeq() { return (has_bits_[0] & (1U << 0)) != 0; }


    /// <summary>
    /// Returns 0, so the lost-required-field check at the end of the field loop passes for every
    /// message of this type.
    /// </summary>
    public int requiredFieldNum()
    {
        int iRequireFieldNum = 0;

        return iRequireFieldNum;
    }

    public string getLastLostRequiredFields()
    {
        return "";
    }

    public C2SMatchReadyReq()
    {
    }

    /// <summary>
    /// Returns no error and changes no state, so fields keep their C# defaults until assigned or
    /// unpacked.
    /// </summary>
    public TdrError.ErrorType construct()
    {
        TdrError.ErrorType iRet = TdrError.ErrorType.TDR_NO_ERROR;



        return iRet;
    }

    
    /// <summary>
    /// Rejects a null or empty buffer, or a size larger than the array, before writing anything.
    /// Output layout is magic byte, four-byte length, then the field. Example in fixed mode with a
    /// tag of t bytes: 1 + 4 + t + 8 bytes in total, and that total goes into both used and the
    /// length slot.
    /// </summary>
    public TdrError.ErrorType packTLV(ref byte[] buffer, int size, ref int used, bool useVarInt)
    {
        if (null == buffer || 0 == buffer.GetLength(0) || size > buffer.GetLength(0))
        {
            TdrDebug.tdrTrace();
            return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
        }

        TdrWriteBuf tlvBuf = new TdrWriteBuf(ref buffer, size);
        TdrError.ErrorType iRet = TdrError.ErrorType.TDR_NO_ERROR;

        // 0xAA marks varint encoding and 0x99 marks fixed width, and unpackTLV maps the same two
        // bytes back to useVarInt.
        if (useVarInt)
        {
            iRet = tlvBuf.writeUInt8 ((byte)0xAA);
        }
        else
        {
            iRet = tlvBuf.writeUInt8 ((byte)0x99);
        }

        if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
        {
            TdrDebug.tdrTrace();
            return iRet;
        }

        // lenPos remembers where the length belongs. reserve steps over those four bytes so the
        // field lands after them, because the total is known only after the field has been
        // written.
        int lenPos = tlvBuf.getUsedSize ();
        iRet = tlvBuf.reserve (sizeof (System.Int32));
        if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
        {
            TdrDebug.tdrTrace();
            return iRet;
        }

        iRet = packTLV(ref tlvBuf, useVarInt);
        if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
        {
            TdrDebug.tdrTrace();
            return iRet;
        }

        // getUsedSize counts from the magic byte on, so the stored length covers the header as
        // well as the field.
        used = tlvBuf.getUsedSize ();
        tlvBuf.writeInt32(used, lenPos);
        return iRet;
    }

    /// <summary>
    /// Writes only tag/value pairs with no header, so a caller that owns the header can embed it.
    /// The tag's type id follows the encoding: VARINT for varint mode, 8_BYTE otherwise.
    /// </summary>
    public TdrError.ErrorType packTLV(ref TdrWriteBuf destBuf, bool useVarInt)
    {
        TdrError.ErrorType iRet = TdrError.ErrorType.TDR_NO_ERROR;

        /* write element ullMatchSeq */
        if (useVarInt)
        {
            UInt32 tag = TdrTLV.makeTag
                    (1,
                    TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);

            iRet = destBuf.writeVarUInt32(tag);
            if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return iRet;
            }

            iRet = destBuf.writeVarUInt64(ullMatchSeq);
            if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return iRet;
            }
        }
        else
        {
            UInt32 tag = TdrTLV.makeTag
                    (1,
                    TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_8_BYTE);

            iRet = destBuf.writeVarUInt32(tag);
            if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return iRet;
            }

            iRet = destBuf.writeUInt64(ullMatchSeq);
            if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return iRet;
            }
        }

        return iRet;
    }

    public TdrError.ErrorType unpackTLV(ref byte[] buffer, int size, ref int used)
    {
        if (null == buffer || 0 == buffer.GetLength(0) || size > buffer.GetLength(0))
        {
            TdrDebug.tdrTrace();
            return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
        }

        // Ensures that at least TLV_MSG_MIN_SIZE bytes are present before the magic and length are
        // read.
        if (size < TdrTLV.TLV_MSG_MIN_SIZE)
        {
            TdrDebug.tdrTrace();
            return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
        }

        TdrReadBuf tlvBuf = new TdrReadBuf(ref buffer, size);
        TdrError.ErrorType iRet = TdrError.ErrorType.TDR_NO_ERROR;

        byte bMagic = 0;
        bool useVarInt = true;

        iRet = tlvBuf.readUInt8(ref bMagic);
        if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
        {
            TdrDebug.tdrTrace();
            return iRet;
        }

        // Any first byte other than the two magics written by packTLV ends decoding with
        // TDR_ERR_BAD_TLV_MAGIC.
        if (0xAA == bMagic)
        {
            useVarInt = true;
        }
        else if (0x99 == bMagic)
        {
            useVarInt = false;
        }
        else
        {
            TdrDebug.tdrTrace();
            return TdrError.ErrorType.TDR_ERR_BAD_TLV_MAGIC;
        }

        Int32 iMessageHeadLength = 0;
        iRet = tlvBuf.readInt32 (ref iMessageHeadLength);

        // The stored length is the size of the whole message, so a value above size means the
        // bytes given stop short of the message's end.
        if (size < iMessageHeadLength)
        {
            TdrDebug.tdrTrace();
            return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
        }

        // TLV_MSG_MIN_SIZE is subtracted from the stored total to get the span that the field loop
        // may consume.
        iRet = unpackTLV (ref tlvBuf, iMessageHeadLength - TdrTLV.TLV_MSG_MIN_SIZE, useVarInt);
        if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
        {
            TdrDebug.tdrTrace();
            return iRet;
        }

        // used reports the bytes consumed from the start of buffer, header included.
        used = tlvBuf.getUsedSize ();
        return iRet;
    }

    /// <summary>
    /// Reads tags until length bytes past the starting read position have been consumed. A length
    /// of zero or less returns TDR_ERR_ARG_IS_NULL without reading.
    /// </summary>
    public TdrError.ErrorType unpackTLV(ref TdrReadBuf srcBuf,
                int length,
                bool useVarInt)
    {
        if (null == srcBuf || length <= 0)
        {
            TdrDebug.tdrTrace();
            return TdrError.ErrorType.TDR_ERR_ARG_IS_NULL;
        }

        TdrError.ErrorType iRet = TdrError.ErrorType.TDR_NO_ERROR;

        UInt32 tag = 0;
        int iRequireFieldNum = 0;
        int startUsedSize = srcBuf.getUsedSize();

        while (srcBuf.getUsedSize() < startUsedSize + length)
        {
            iRet = srcBuf.readVarUInt32(ref tag);
            if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return iRet;
            }

            // The value width follows the message-wide useVarInt flag, not the tag's type id. A
            // repeated field 1 overwrites the earlier value.
            if (TdrTLV.getFieldId(tag) == 1U)
            {
                if (!has_MatchSeq())
                {
                    set_has_MatchSeq();
                }

                if (useVarInt)
                {
                    iRet = srcBuf.readVarUInt64(ref ullMatchSeq);
                    if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
                    {
                        TdrDebug.tdrTrace();
                        return iRet;
                    }
                }
                else
                {
                    iRet = srcBuf.readUInt64(ref ullMatchSeq);
                    if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
                    {
                        TdrDebug.tdrTrace();
                        return iRet;
                    }
                }
            }
            else
            {
                // Other field ids are skipped by the width that their tag's type id declares, so
                // messages carrying extra fields still decode.
                UInt32 typeVal = TdrTLV.getTypeId(tag);

                iRet = TdrTLV.skipUnknownFields(ref srcBuf, (TdrTLV.TdrTLVTypeId)typeVal);
                if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return iRet;
                }

                continue;
            }
        }

        // A last field that runs past the declared span leaves the read position beyond its end,
        // and that case is reported as TDR_ERR_UNMATCHED_LENGTH.
        if (srcBuf.getUsedSize() > startUsedSize + length)
        {
            TdrDebug.tdrTrace();
            return TdrError.ErrorType.TDR_ERR_UNMATCHED_LENGTH;
        }

        // 缺失必选元素
        if (iRequireFieldNum < requiredFieldNum())
        {
            TdrDebug.tdrTrace();
            return TdrError.ErrorType.TDR_ERR_LOST_REQUIRED_FIELD;
        }

        return iRet;
    }

    /// <summary>
    /// Builds into a new TdrVisualBuf, and buffer receives the text gathered so far even when an
    /// error code is returned.
    /// </summary>
    public TdrError.ErrorType visualize(ref String buffer, int indent, char separator)
    {
        TdrVisualBuf destBuf = new TdrVisualBuf();

        TdrError.ErrorType iRet = visualize(ref destBuf, indent, separator);

        buffer = destBuf.getVisualBuf();

        return iRet;
    }

    public TdrError.ErrorType visualize(ref TdrVisualBuf destBuf,
            int indent,
            char separator)
    {
        TdrError.ErrorType iRet = TdrError.ErrorType.TDR_NO_ERROR;

        // Prints ullMatchSeq in decimal under the label [ullMatchSeq], with the given indent and
        // separator.
        iRet = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[ullMatchSeq]", "{0:d}", ullMatchSeq);
        if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
        {
            TdrDebug.tdrTrace();
            return iRet;
        }

        return iRet;
    }
}
}
