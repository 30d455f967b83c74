/*
 * Converts a header of six signed 32-bit integers (version, sequence, command and three length
 * values) to and from a tagged TLV byte format, and prints them as text. The byte-array packTLV
 * writes a magic byte that selects varint or fixed-width encoding, reserves a four-byte length
 * slot, and calls the TdrWriteBuf overload to emit fields 1 to 6 in order. It then fills the slot
 * with the total. The byte-array unpackTLV checks the magic and the length, then the TdrReadBuf
 * overload dispatches each tag by field id and sets the matching bit in has_bits_.
 */
using System;
using tsf4g_tdr_csharp;

namespace dorbero
{
public  class CsPkgHead : tsf4g_csharp_interface, IPackable, IUnpackable
{
    /// <summary>
    /// Presence flags in one word: bits 0 through 5 belong to iVersion, iSeq, iCmd, iLen, iHeadl
    /// and iBodyl. Unpacking sets a bit when its field is read. packTLV ignores the flags and
    /// writes all six fields.
    /// </summary>
    private  UInt32[] has_bits_ = new UInt32[1];

    /// <summary>
    /// Wire field ids follow declaration order: iVersion is 1, iSeq 2, iCmd 3, iLen 4, iHeadl 5 and
    /// iBodyl 6. Each is a varint in varint mode, otherwise 4 fixed bytes.
    /// </summary>
    public Int32 iVersion;
    public Int32 iSeq;
    public Int32 iCmd;
    public Int32 iLen;
    public Int32 iHeadl;
    public Int32 iBodyl;

    /// <summary>
    /// Each setter ORs in its own bit and leaves the other flags untouched, so calls can come in
    /// any order and repeating one has no further effect.
    /// </summary>
    public void set_has_version() { has_bits_[0] |= (1U << 0); }
    private void clear_has_version() { has_bits_[0] &= ~(1U << 0); }
    public bool has_version() { return (has_bits_[0] & (1U << 0)) != 0; }


    public void set_has_seq() { has_bits_[0] |= (1U << 1); }
    private void clear_has_seq() { has_bits_[0] &= ~(1U << 1); }
    public bool has_seq() { return (has_bits_[0] & (1U << 1)) != 0; }


    public void set_has_cmd() { has_bits_[0] |= (1U << 2); }
    private void clear_has_cmd() { has_bits_[0] &= ~(1U << 2); }
    public bool has_cmd() { return (has_bits_[0] & (1U << 2)) != 0; }


    public void set_has_len() { has_bits_[0] |= (1U << 3); }
    private void clear_has_len() { has_bits_[0] &= ~(1U << 3); }
    public bool has_len() { return (has_bits_[0] & (1U << 3)) != 0; }


    public void set_has_headl() { has_bits_[0] |= (1U << 4); }
    private void clear_has_headl() { has_bits_[0] &= ~(1U << 4); }
    public bool has_headl() { return (has_bits_[0] & (1U << 4)) != 0; }


    public void set_has_bodyl() { has_bits_[0] |= (1U << 5); }
    private void clear_has_bodyl() { has_bits_[0] &= ~(1U << 5); }
    public bool has_bodyl() { return (has_bits_[0] & (1U << 5)) != 0; }


    /// <summary>
    /// Returns 0, so the lost-required-field check after the field loop passes for every header.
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

    public CsPkgHead()
    {
    }

    /// <summary>
    /// Returns no error and changes no state, so the six fields stay at 0 until assigned or
    /// unpacked.
    /// </summary>
    public TdrError.ErrorType construct()
    {
        TdrError.ErrorType iRet = TdrError.ErrorType.TDR_NO_ERROR;



        return iRet;
    }

    
    /// <summary>
    /// Rejects a null or empty buffer, or a size beyond the array length, before writing. Example
    /// in fixed mode with every tag taking t bytes: 1 magic + 4 length + 6 × (t + 4) bytes, and
    /// that total is returned in used and stored in the length slot.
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

        // 0xAA selects varint encoding and 0x99 selects fixed width, and unpackTLV maps these same
        // two bytes back to useVarInt.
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

        // The length slot is reserved before the fields are written because the total is known
        // only afterwards, and writeInt32 then writes it at lenPos.
        int lenPos = tlvBuf.getUsedSize ();
        iRet = tlvBuf.reserve (sizeof (System.Int32));
        if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
        {
            TdrDebug.tdrTrace();
            return iRet;
        }

        // Any failure while writing a field stops the method before used and the length slot are
        // set.
        iRet = packTLV(ref tlvBuf, useVarInt);
        if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
        {
            TdrDebug.tdrTrace();
            return iRet;
        }

        // used counts from the magic byte, so the stored length includes the five header bytes as
        // well as the fields.
        used = tlvBuf.getUsedSize ();
        tlvBuf.writeInt32(used, lenPos);
        return iRet;
    }

    /// <summary>
    /// Writes the six tag/value pairs in field-id order with no header, so the caller supplies the
    /// magic and length. Each tag pairs the field id with VARINT or 4_BYTE, matching how its value
    /// is then written.
    /// </summary>
    public TdrError.ErrorType packTLV(ref TdrWriteBuf destBuf, bool useVarInt)
    {
        TdrError.ErrorType iRet = TdrError.ErrorType.TDR_NO_ERROR;

        /* write element iVersion */
        if (useVarInt)
        {
            // Tag for field 1 in varint mode; every tag itself is always written as a varint,
            // whichever mode is in use.
            UInt32 tag = TdrTLV.makeTag
                    (1,
                    TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);

            iRet = destBuf.writeVarUInt32(tag);
            if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return iRet;
            }

            iRet = destBuf.writeVarInt32(iVersion);
            if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return iRet;
            }
        }
        else
        {
            // Fixed mode gives iVersion a 4_BYTE tag and writes it with writeInt32, so each field
            // value takes exactly four bytes.
            UInt32 tag = TdrTLV.makeTag
                    (1,
                    TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);

            iRet = destBuf.writeVarUInt32(tag);
            if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return iRet;
            }

            iRet = destBuf.writeInt32(iVersion);
            if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return iRet;
            }
        }

        /* write element iSeq */
        if (useVarInt)
        {
            // Field 2, iSeq, follows the same tag-then-value pattern, and a failed write returns
            // that error at once.
            UInt32 tag = TdrTLV.makeTag
                    (2,
                    TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);

            iRet = destBuf.writeVarUInt32(tag);
            if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return iRet;
            }

            iRet = destBuf.writeVarInt32(iSeq);
            if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return iRet;
            }
        }
        else
        {
            UInt32 tag = TdrTLV.makeTag
                    (2,
                    TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);

            iRet = destBuf.writeVarUInt32(tag);
            if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return iRet;
            }

            iRet = destBuf.writeInt32(iSeq);
            if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return iRet;
            }
        }

        /* write element iCmd */
        if (useVarInt)
        {
            // Field 3 carries iCmd.
            UInt32 tag = TdrTLV.makeTag
                    (3,
                    TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);

            iRet = destBuf.writeVarUInt32(tag);
            if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return iRet;
            }

            iRet = destBuf.writeVarInt32(iCmd);
            if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return iRet;
            }
        }
        else
        {
            UInt32 tag = TdrTLV.makeTag
                    (3,
                    TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);

            iRet = destBuf.writeVarUInt32(tag);
            if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return iRet;
            }

            iRet = destBuf.writeInt32(iCmd);
            if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return iRet;
            }
        }

        /* write element iLen */
        if (useVarInt)
        {
            // Field 4 carries iLen, a field of this header and distinct from the TLV length slot
            // that packTLV fills.
            UInt32 tag = TdrTLV.makeTag
                    (4,
                    TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);

            iRet = destBuf.writeVarUInt32(tag);
            if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return iRet;
            }

            iRet = destBuf.writeVarInt32(iLen);
            if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return iRet;
            }
        }
        else
        {
            UInt32 tag = TdrTLV.makeTag
                    (4,
                    TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);

            iRet = destBuf.writeVarUInt32(tag);
            if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return iRet;
            }

            iRet = destBuf.writeInt32(iLen);
            if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return iRet;
            }
        }

        /* write element iHeadl */
        if (useVarInt)
        {
            // Field 5 carries iHeadl.
            UInt32 tag = TdrTLV.makeTag
                    (5,
                    TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);

            iRet = destBuf.writeVarUInt32(tag);
            if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return iRet;
            }

            iRet = destBuf.writeVarInt32(iHeadl);
            if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return iRet;
            }
        }
        else
        {
            UInt32 tag = TdrTLV.makeTag
                    (5,
                    TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);

            iRet = destBuf.writeVarUInt32(tag);
            if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return iRet;
            }

            iRet = destBuf.writeInt32(iHeadl);
            if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return iRet;
            }
        }

        /* write element iBodyl */
        if (useVarInt)
        {
            // Field 6 carries iBodyl, the last field; after it destBuf's used size includes the
            // whole header.
            UInt32 tag = TdrTLV.makeTag
                    (6,
                    TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);

            iRet = destBuf.writeVarUInt32(tag);
            if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return iRet;
            }

            iRet = destBuf.writeVarInt32(iBodyl);
            if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return iRet;
            }
        }
        else
        {
            UInt32 tag = TdrTLV.makeTag
                    (6,
                    TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);

            iRet = destBuf.writeVarUInt32(tag);
            if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return iRet;
            }

            iRet = destBuf.writeInt32(iBodyl);
            if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return iRet;
            }
        }

        return iRet;
    }

    /// <summary>
    /// Checks the buffer, then requires at least TLV_MSG_MIN_SIZE bytes before reading the magic
    /// byte and the four-byte length.
    /// </summary>
    public TdrError.ErrorType unpackTLV(ref byte[] buffer, int size, ref int used)
    {
        if (null == buffer || 0 == buffer.GetLength(0) || size > buffer.GetLength(0))
        {
            TdrDebug.tdrTrace();
            return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
        }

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

        // The magic fixes the decoding mode for every field in the message. A byte other than 0xAA
        // or 0x99 ends decoding with TDR_ERR_BAD_TLV_MAGIC.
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

        // The stored length is the size of the whole message, so a value larger than size means
        // the supplied bytes end before the message does.
        if (size < iMessageHeadLength)
        {
            TdrDebug.tdrTrace();
            return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
        }

        // TLV_MSG_MIN_SIZE is taken off the stored total to give the span that the field loop may
        // consume.
        iRet = unpackTLV (ref tlvBuf, iMessageHeadLength - TdrTLV.TLV_MSG_MIN_SIZE, useVarInt);
        if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
        {
            TdrDebug.tdrTrace();
            return iRet;
        }

        // used is the count of bytes consumed from the start of buffer, header included.
        used = tlvBuf.getUsedSize ();
        return iRet;
    }

    /// <summary>
    /// Reads tags until length bytes beyond the starting read position are consumed. A length of
    /// zero or less returns TDR_ERR_ARG_IS_NULL. Fields may arrive in any order, and fields that
    /// are absent keep their current values.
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
        UInt32 fieldId = 0;
        int iRequireFieldNum = 0;
        int startUsedSize = srcBuf.getUsedSize();

        // The loop ends as soon as the read position reaches or passes the end of the span, and
        // the check after the loop catches an overshoot.
        while (srcBuf.getUsedSize() < startUsedSize + length)
        {
            iRet = srcBuf.readVarUInt32(ref tag);
            if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return iRet;
            }

            // Only the field id picks the target member. The value width then follows useVarInt
            // rather than the tag's type id.
            fieldId = TdrTLV.getFieldId(tag);
            switch (fieldId)
            {
            // Marks iVersion present and reads it. A repeated field 1 overwrites the earlier value
            // while the flag stays set.
            case 1:
                {
                if (!has_version())
                {
                    set_has_version();
                }

                // Varint mode uses readVarInt32 and fixed mode uses readInt32, mirroring the
                // writers in packTLV. Cases 2 to 6 repeat this for their own field.
                if (useVarInt)
                {
                    iRet = srcBuf.readVarInt32(ref iVersion);
                    if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
                    {
                        TdrDebug.tdrTrace();
                        return iRet;
                    }
                }
                else
                {
                    iRet = srcBuf.readInt32(ref iVersion);
                    if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
                    {
                        TdrDebug.tdrTrace();
                        return iRet;
                    }
                }
            
                break;
                }
            // Field 2 fills iSeq and sets bit 1.
            case 2:
                {
                if (!has_seq())
                {
                    set_has_seq();
                }

                if (useVarInt)
                {
                    iRet = srcBuf.readVarInt32(ref iSeq);
                    if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
                    {
                        TdrDebug.tdrTrace();
                        return iRet;
                    }
                }
                else
                {
                    iRet = srcBuf.readInt32(ref iSeq);
                    if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
                    {
                        TdrDebug.tdrTrace();
                        return iRet;
                    }
                }
            
                break;
                }
            // Field 3 fills iCmd and sets bit 2.
            case 3:
                {
                if (!has_cmd())
                {
                    set_has_cmd();
                }

                if (useVarInt)
                {
                    iRet = srcBuf.readVarInt32(ref iCmd);
                    if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
                    {
                        TdrDebug.tdrTrace();
                        return iRet;
                    }
                }
                else
                {
                    iRet = srcBuf.readInt32(ref iCmd);
                    if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
                    {
                        TdrDebug.tdrTrace();
                        return iRet;
                    }
                }
            
                break;
                }
            // Field 4 fills iLen and sets bit 3.
            case 4:
                {
                if (!has_len())
                {
                    set_has_len();
                }

                if (useVarInt)
                {
                    iRet = srcBuf.readVarInt32(ref iLen);
                    if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
                    {
                        TdrDebug.tdrTrace();
                        return iRet;
                    }
                }
                else
                {
                    iRet = srcBuf.readInt32(ref iLen);
                    if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
                    {
                        TdrDebug.tdrTrace();
                        return iRet;
                    }
                }
            
                break;
                }
            // Field 5 fills iHeadl and sets bit 4.
            case 5:
                {
                if (!has_headl())
                {
                    set_has_headl();
                }

                if (useVarInt)
                {
                    iRet = srcBuf.readVarInt32(ref iHeadl);
                    if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
                    {
                        TdrDebug.tdrTrace();
                        return iRet;
                    }
                }
                else
                {
                    iRet = srcBuf.readInt32(ref iHeadl);
                    if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
                    {
                        TdrDebug.tdrTrace();
                        return iRet;
                    }
                }
            
                break;
                }
            // Field 6 fills iBodyl and sets bit 5.
            case 6:
                {
                if (!has_bodyl())
                {
                    set_has_bodyl();
                }

                if (useVarInt)
                {
                    iRet = srcBuf.readVarInt32(ref iBodyl);
                    if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
                    {
                        TdrDebug.tdrTrace();
                        return iRet;
                    }
                }
                else
                {
                    iRet = srcBuf.readInt32(ref iBodyl);
                    if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
                    {
                        TdrDebug.tdrTrace();
                        return iRet;
                    }
                }
            
                break;
                }
            // Any other field id is skipped by the width that its tag's type id declares, so a
            // header carrying extra fields still decodes into the six known ones.
            default:
                {
                UInt32 typeVal = TdrTLV.getTypeId(tag);

                iRet = TdrTLV.skipUnknownFields(ref srcBuf, (TdrTLV.TdrTLVTypeId)typeVal);
                if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return iRet;
                }

                break;
                }
            }
        }

        // A final field that runs past the declared span leaves the read position beyond its end,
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
    /// Fills a new TdrVisualBuf, and buffer receives the text gathered so far even when an error
    /// code is returned.
    /// </summary>
    public TdrError.ErrorType visualize(ref String buffer, int indent, char separator)
    {
        TdrVisualBuf destBuf = new TdrVisualBuf();

        TdrError.ErrorType iRet = visualize(ref destBuf, indent, separator);

        buffer = destBuf.getVisualBuf();

        return iRet;
    }

    /// <summary>
    /// Prints the six fields in field-id order as decimal values, each labelled with its bracketed
    /// member name. The method stops at the first print that fails.
    /// </summary>
    public TdrError.ErrorType visualize(ref TdrVisualBuf destBuf,
            int indent,
            char separator)
    {
        TdrError.ErrorType iRet = TdrError.ErrorType.TDR_NO_ERROR;

        iRet = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[iVersion]", "{0:d}", iVersion);
        if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
        {
            TdrDebug.tdrTrace();
            return iRet;
        }

        iRet = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[iSeq]", "{0:d}", iSeq);
        if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
        {
            TdrDebug.tdrTrace();
            return iRet;
        }

        iRet = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[iCmd]", "{0:d}", iCmd);
        if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
        {
            TdrDebug.tdrTrace();
            return iRet;
        }

        iRet = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[iLen]", "{0:d}", iLen);
        if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
        {
            TdrDebug.tdrTrace();
            return iRet;
        }

        iRet = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[iHeadl]", "{0:d}", iHeadl);
        if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
        {
            TdrDebug.tdrTrace();
            return iRet;
        }

        // iBodyl is printed last, and if it succeeds the method returns TDR_NO_ERROR.
        iRet = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[iBodyl]", "{0:d}", iBodyl);
        if (iRet != TdrError.ErrorType.TDR_NO_ERROR)
        {
            TdrDebug.tdrTrace();
            return iRet;
        }

        return iRet;
    }
}
}
