/*
 * Converts two small message types to and from a tag-length-value byte format, and renders them as
 * text. Each class has public numeric fields and a bit word that records which fields were seen
 * during decoding. It also has paired pack and unpack methods. The byte-array overload writes or
 * checks a header made of one magic byte and a four-byte total length, then passes a buffer
 * wrapper to the overload that encodes or decodes the fields. The magic byte chooses between
 * variable-length integers and fixed-width values, and the decoder reads it back to use the same
 * mode. Each value is tagged with a field id, so fields can arrive in any order and ids a class
 * does not know are skipped.
 */
using tsf4g_tdr_csharp;

namespace dorbero
{
    /// <summary>
    /// Carries two 64-bit unsigned values and two 32-bit signed values, encoded under field ids 1
    /// to 4 in declaration order.
    /// </summary>
    public class C2SMatchKeepReq : tsf4g_csharp_interface, IPackable, IUnpackable
    {
        /// <summary>
        /// Fields start at zero and every has-bit starts clear; construct adds no further setup.
        /// </summary>
        public C2SMatchKeepReq()
        {
        }


        /// <summary>
        /// Field id 1, written as an unsigned varint in varint mode or as 8 raw bytes in fixed
        /// mode.
        /// </summary>
        public ulong ullGameVersion;
        /// <summary>
        /// Field id 2, signed, written with writeVarInt32 in varint mode or as 4 bytes in fixed
        /// mode.
        /// </summary>
        public int iPlat;
        /// <summary>
        /// Field id 3, encoded the same way as iPlat.
        /// </summary>
        public int iILevel;
        /// <summary>
        /// Field id 4, encoded the same way as ullGameVersion.
        /// </summary>
        public ulong ullMatchSeq;
        /// <summary>
        /// Bit 0x1 of has_bits_ marks field 1 as present. packTLV never reads these bits, so all
        /// four values are written whatever they hold; only unpackTLV sets them.
        /// </summary>
        public void set_has_GameVersion() 
        { 
            has_bits_[0] |= 0x1;
        }
        private void clear_has_GameVersion() 
        { 
            has_bits_[0] &= ~0x1u;
        }
        /// <summary>
        /// True once a field 1 entry has been decoded or set_has_GameVersion was called; the value
        /// itself may still be zero.
        /// </summary>
        public bool has_GameVersion() 
        { 
            return ((has_bits_[0] & 0x1) != 0);
        }
        /// <summary>
        /// Plat uses bit 0x2, iLevel 0x4 and MatchSeq 0x8, so one uint holds all four flags; after
        /// decoding only fields 1 and 4, has_bits_[0] is 0x9.
        /// </summary>
        public void set_has_Plat() 
        { 
            has_bits_[0] |= 0x2;
        }
        private void clear_has_Plat() 
        { 
            has_bits_[0] &= ~0x2u;
        }
        public bool has_Plat() 
        { 
            return ((has_bits_[0] & 0x2) != 0);
        }
        public void set_has_iLevel() 
        { 
            has_bits_[0] |= 0x4;
        }
        private void clear_has_iLevel() 
        { 
            has_bits_[0] &= ~0x4u;
        }
        public bool has_iLevel() 
        { 
            return ((has_bits_[0] & 0x4) != 0);
        }
        public void set_has_MatchSeq() 
        { 
            has_bits_[0] |= 0x8;
        }
        private void clear_has_MatchSeq() 
        { 
            has_bits_[0] &= ~0x8u;
        }
        public bool has_MatchSeq() 
        { 
            return ((has_bits_[0] & 0x8) != 0);
        }
        /// <summary>
        /// No field is required. unpackTLV compares its count of decoded fields with this value,
        /// and with zero a body that holds only unknown ids still decodes.
        /// </summary>
        public int requiredFieldNum()
        {
            return 0;
        }
        /// <summary>
        /// Returns an empty string because requiredFieldNum reports no required fields, so no field
        /// can be missing.
        /// </summary>
        public string getLastLostRequiredFields()
        {
            return "";
        }

        /// <summary>
        /// One word of presence flags. unpackTLV only sets bits and never clears them, so decoding
        /// into a reused object keeps flags, and the values of absent fields, from earlier decodes.
        /// </summary>
        private uint[] has_bits_ = new uint [ 1 ];
        /// <summary>
        /// Performs no setup and always reports success.
        /// </summary>
        public TdrError.ErrorType construct()
        {
            return TdrError.ErrorType.TDR_NO_ERROR;
        }
        /// <summary>
        /// Writes a complete message into buffer: the magic byte, a 4-byte total length, then the
        /// fields. It rejects a null or empty array, or a size larger than the array. On success
        /// used receives the total bytes written; on any failure used is left unchanged.
        /// </summary>
        public TdrError.ErrorType packTLV(ref byte[] buffer, int size, ref int used, bool useVarInt)
        {
            if (buffer == null || buffer.GetLength(0) == 0 || size > buffer.GetLength(0))
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
            }
            TdrWriteBuf destBuf = new TdrWriteBuf(ref buffer,size);
            TdrError.ErrorType errType = TdrError.ErrorType.TDR_NO_ERROR;

            // 170 marks varint mode and 153 fixed-width mode; unpackTLV accepts only these two
            // values.
            if (useVarInt)
            {
                errType = destBuf.writeUInt8((byte)170);
            }
            else
            {
                errType = destBuf.writeUInt8((byte)153);
            }
            if (errType != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return errType;
            }
            // Remembers where the length goes and reserves its 4 bytes first, because the total is
            // known only after the fields are written.
            int lenPos = destBuf.getUsedSize();
            errType = destBuf.reserve(4);
            if (errType != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return errType;
            }
            errType = packTLV(ref destBuf, useVarInt);
            if (errType != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return errType;
            }
            // The total counts everything from the magic byte on, header included. Example: in
            // fixed mode the values take 8+4+4+8 = 24 bytes, so if the four tags take t bytes in
            // all, used and the stored length are 1+4+24+t.
            used = destBuf.getUsedSize();
            // Back-fills the slot reserved at lenPos with that total.
            destBuf.writeInt32(used, lenPos);

            return errType;
        }
        /// <summary>
        /// Appends each field as a varint tag from makeTag (field id plus type id) followed by its
        /// value, in id order 1 to 4. It stops at the first write error, and bytes already appended
        /// stay in the buffer. It writes no header; the byte-array overload adds that.
        /// </summary>
        public TdrError.ErrorType packTLV(ref TdrWriteBuf destBuf, bool useVarInt)
        {
            TdrError.ErrorType errType = TdrError.ErrorType.TDR_NO_ERROR;

            // Varint mode tags every field TDR_TYPE_ID_VARINT. Fixed mode tags the 64-bit fields
            // TDR_TYPE_ID_8_BYTE and the 32-bit ones TDR_TYPE_ID_4_BYTE, so each tag matches the
            // width actually written and a decoder that does not know the id can skip it.
            if (useVarInt)
            {
                uint tagVal = TdrTLV.makeTag(1,TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
                errType = destBuf.writeVarUInt32(tagVal);
                if (errType != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return errType;
                }
                errType = destBuf.writeVarUInt64(ullGameVersion);
                if (errType != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return errType;
                }
            }
            else
            {
                uint tagVal = TdrTLV.makeTag(1,TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_8_BYTE);
                errType = destBuf.writeVarUInt32(tagVal);
                if (errType != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return errType;
                }
                errType = destBuf.writeUInt64(ullGameVersion);
                if (errType != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return errType;
                }
            }

            if (useVarInt)
            {
                uint tagVal = TdrTLV.makeTag(2,TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
                errType = destBuf.writeVarUInt32(tagVal);
                if (errType != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return errType;
                }
                // iPlat is signed, so it goes through writeVarInt32 rather than the unsigned
                // writer used for tags and the 64-bit fields.
                errType = destBuf.writeVarInt32(iPlat);
                if (errType != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return errType;
                }
            }
            else
            {
                uint tagVal = TdrTLV.makeTag(2,TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
                errType = destBuf.writeVarUInt32(tagVal);
                if (errType != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return errType;
                }
                errType = destBuf.writeInt32(iPlat);
                if (errType != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return errType;
                }
            }

            if (useVarInt)
            {
                uint tagVal = TdrTLV.makeTag(3,TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
                errType = destBuf.writeVarUInt32(tagVal);
                if (errType != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return errType;
                }
                errType = destBuf.writeVarInt32(iILevel);
                if (errType != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return errType;
                }
            }
            else
            {
                uint tagVal = TdrTLV.makeTag(3,TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
                errType = destBuf.writeVarUInt32(tagVal);
                if (errType != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return errType;
                }
                errType = destBuf.writeInt32(iILevel);
                if (errType != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return errType;
                }
            }

            if (useVarInt)
            {
                uint tagVal = TdrTLV.makeTag(4,TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
                errType = destBuf.writeVarUInt32(tagVal);
                if (errType != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return errType;
                }
                errType = destBuf.writeVarUInt64(ullMatchSeq);
                if (errType != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return errType;
                }
            }
            else
            {
                uint tagVal = TdrTLV.makeTag(4,TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_8_BYTE);
                errType = destBuf.writeVarUInt32(tagVal);
                if (errType != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return errType;
                }
                errType = destBuf.writeUInt64(ullMatchSeq);
                if (errType != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return errType;
                }
            }

            return errType;         
        }
        /// <summary>
        /// Decodes a message in the layout written by the byte-array packTLV. It checks, in this
        /// order: the buffer arguments, that size reaches TLV_MSG_MIN_SIZE, the magic byte, and
        /// that the stored length fits within size. Only then does it decode fields, and it sets
        /// used only on success.
        /// </summary>
        public TdrError.ErrorType unpackTLV(ref byte[] buffer, int size, ref int used)
        {
            if (buffer == null || buffer.GetLength(0) == 0 || size > buffer.GetLength(0))
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;;
            }

            if (size < TdrTLV.TLV_MSG_MIN_SIZE)
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
            }
            TdrReadBuf srcBuf = new TdrReadBuf(ref buffer,size);
            TdrError.ErrorType errType = TdrError.ErrorType.TDR_NO_ERROR;

            byte magic = 0;
            // The initial value never decides anything: the magic check below either assigns
            // useVarInt or returns TDR_ERR_BAD_TLV_MAGIC.
            bool useVarInt = true;

            errType = srcBuf.readUInt8(ref magic);
            if (errType != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return errType;
            }
            if (170 == magic)
            {
                useVarInt = true;
            }
            else if (153 == magic)
            {
                useVarInt = false;
            }
            else
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_BAD_TLV_MAGIC;
            }

            int iLength = 0;
            // iLength is the total message size that packTLV recorded, magic and length bytes
            // included.
            srcBuf.readInt32(ref iLength);

            // Rejects a message that claims more bytes than size provides. A buffer longer than
            // the message is accepted, and its trailing bytes are left unread.
            if (size < iLength)
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
            }

            // Subtracting TLV_MSG_MIN_SIZE from the stored total gives the number of field bytes
            // the loop may consume. A stored length at or below that constant gives zero or less,
            // which the field decoder rejects with TDR_ERR_ARG_IS_NULL.
            errType = unpackTLV(ref srcBuf, iLength-TdrTLV.TLV_MSG_MIN_SIZE, useVarInt);
            if (errType != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return errType;
            }

            // This is the read position after the fields, so it counts the magic and length bytes
            // as well as the field bytes.
            used = srcBuf.getUsedSize();

            return errType;
        }
        /// <summary>
        /// Reads tag/value pairs until the read position reaches beginPos + length. Each known id
        /// sets its has-bit and reads its value in the mode the caller passes, not by the type id
        /// in the tag. Other ids are skipped using that type id. A repeated id overwrites the
        /// earlier value. The first read error ends decoding, and fields already stored stay in
        /// place.
        /// </summary>
        public TdrError.ErrorType unpackTLV(ref TdrReadBuf srcBuf, int length, bool useVarInt)
        { 
            // A null buffer and a non-positive length return the same TDR_ERR_ARG_IS_NULL, so an
            // empty body is reported as that error.
            if (srcBuf == null || length <= 0)
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_ARG_IS_NULL;
            }
            TdrError.ErrorType errType = TdrError.ErrorType.TDR_NO_ERROR;
            uint uiTagVal = 0;
            uint uiFieldId = 0;
            int iGotFieldNum = 0;
            int beginPos = srcBuf.getUsedSize();

            // Position is tested only before each tag, so a value that runs past the end of the
            // body is caught after the loop, not here.
            while (srcBuf.getUsedSize() < (beginPos +length))
            {
                errType = srcBuf.readVarUInt32(ref uiTagVal);
                if (errType != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return errType;
                }
                // getFieldId extracts the id from a tag built by makeTag; the type id in the same
                // tag is used only in the default branch.
                uiFieldId = TdrTLV.getFieldId(uiTagVal);
                switch (uiFieldId){
                    
                    case  1 :
                    {
                        // The bit is set before the value is read, so field 1 counts as present
                        // even if the read that follows fails.
                        if (!has_GameVersion())
                        {
                            set_has_GameVersion();
                        }
                        if (useVarInt)
                        {
                            errType = srcBuf.readVarUInt64(ref ullGameVersion);
                            if (errType != TdrError.ErrorType.TDR_NO_ERROR)
                            {
                                TdrDebug.tdrTrace();
                                return errType;
                            }
                        }
                        else
                        {
                            errType = srcBuf.readUInt64(ref ullGameVersion);
                            if (errType != TdrError.ErrorType.TDR_NO_ERROR)
                            {
                                TdrDebug.tdrTrace();
                                return errType;
                            }
                        }

                        break;
                    } 	
                    case  2 :
                    {
                        if (!has_Plat())
                        {
                            set_has_Plat();
                        }
                        if (useVarInt)
                        {
                            // A varint-mode sender wrote this value with writeVarInt32, so the
                            // matching signed reader is used; fixed mode reads 4 bytes.
                            errType = srcBuf.readVarInt32(ref iPlat);
                            if (errType != TdrError.ErrorType.TDR_NO_ERROR)
                            {
                                TdrDebug.tdrTrace();
                                return errType;
                            }
                        }
                        else
                        {
                            errType = srcBuf.readInt32(ref iPlat);
                            if (errType != TdrError.ErrorType.TDR_NO_ERROR)
                            {
                                TdrDebug.tdrTrace();
                                return errType;
                            }
                        }

                        break;
                    } 	
                    case  3 :
                    {
                        if (!has_iLevel())
                        {
                            set_has_iLevel();
                        }
                        if (useVarInt)
                        {
                            errType = srcBuf.readVarInt32(ref iILevel);
                            if (errType != TdrError.ErrorType.TDR_NO_ERROR)
                            {
                                TdrDebug.tdrTrace();
                                return errType;
                            }
                        }
                        else
                        {
                            errType = srcBuf.readInt32(ref iILevel);
                            if (errType != TdrError.ErrorType.TDR_NO_ERROR)
                            {
                                TdrDebug.tdrTrace();
                                return errType;
                            }
                        }

                        break;
                    } 	
                    case  4 :
                    {
                        if (!has_MatchSeq())
                        {
                            set_has_MatchSeq();
                        }
                        if (useVarInt)
                        {
                            // Same pattern as field 1: varint mode uses the unsigned 64-bit varint
                            // reader, and fixed mode reads 8 bytes.
                            errType = srcBuf.readVarUInt64(ref ullMatchSeq);
                            if (errType != TdrError.ErrorType.TDR_NO_ERROR)
                            {
                                TdrDebug.tdrTrace();
                                return errType;
                            }
                        }
                        else
                        {
                            errType = srcBuf.readUInt64(ref ullMatchSeq);
                            if (errType != TdrError.ErrorType.TDR_NO_ERROR)
                            {
                                TdrDebug.tdrTrace();
                                return errType;
                            }
                        }

                        break;
                    } 	
                    // Ids this class does not define are skipped by the width their type id gives,
                    // so extra fields in a message do not stop the known ones from decoding.
                    default :
                        uint uiTypeId = TdrTLV.getTypeId(uiTagVal);
                        errType = TdrTLV.skipUnknownFields(ref srcBuf, (TdrTLV.TdrTLVTypeId)uiTypeId);
                        if (errType != TdrError.ErrorType.TDR_NO_ERROR)
                        {
                            TdrDebug.tdrTrace();
                            return errType;
                        }
                        break;
                }
            }

            // Catches a last value that overran the declared body. Example: with length 10, a read
            // that ends at beginPos+12 returns TDR_ERR_UNMATCHED_LENGTH, even though the fields
            // have already been stored.
            if (srcBuf.getUsedSize() > (beginPos+length))
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_UNMATCHED_LENGTH;
            }
            // iGotFieldNum stays 0 and requiredFieldNum returns 0, so this comparison does not
            // fail for this class.
            if (iGotFieldNum < requiredFieldNum()){
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_LOST_REQUIRED_FIELD;
            }
            return errType;
        }
        /// <summary>
        /// Renders into a new TdrVisualBuf and copies its text into buffer. buffer is assigned even
        /// when an error code is returned.
        /// </summary>
        public TdrError.ErrorType visualize(ref string buffer, int indent, char separator)
        {
            TdrVisualBuf destBuf = new TdrVisualBuf();
            TdrError.ErrorType eTyep = visualize(ref destBuf,indent,separator);
            buffer = destBuf.getVisualBuf();
            return eTyep;
        }
        /// <summary>
        /// Prints each field with its bracketed name in declaration order, using the decimal format
        /// {0:d} for every value. indent and separator go straight to printVariable, and the first
        /// failing print ends the output.
        /// </summary>
        public TdrError.ErrorType visualize(ref TdrVisualBuf destBuf, int indent, char separator)
        {
            TdrError.ErrorType errType = TdrError.ErrorType.TDR_NO_ERROR;

            errType = TdrBufUtil.printVariable(ref destBuf, indent,separator,"[ullGameVersion]", "{0:d}", ullGameVersion);
            if (errType != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return errType;
            }

            errType = TdrBufUtil.printVariable(ref destBuf, indent,separator,"[iPlat]", "{0:d}", iPlat);
            if (errType != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return errType;
            }

            errType = TdrBufUtil.printVariable(ref destBuf, indent,separator,"[iILevel]", "{0:d}", iILevel);
            if (errType != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return errType;
            }

            errType = TdrBufUtil.printVariable(ref destBuf, indent,separator,"[ullMatchSeq]", "{0:d}", ullMatchSeq);
            if (errType != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return errType;
            }

            return errType;
        }
    } // C2SMatchKeepReq
	/// <summary>
	/// Carries a single 64-bit unsigned value under field id 1. It uses the same header, modes and
	/// presence scheme as C2SMatchKeepReq.
	/// </summary>
	public class C2SMatchCancelReq : tsf4g_csharp_interface, IPackable, IUnpackable
	{
		public C2SMatchCancelReq()
        {
        }


        /// <summary>
        /// Field id 1, written as an unsigned varint in varint mode or as 8 raw bytes in fixed
        /// mode.
        /// </summary>
        public ulong ullMatchSeq;
        /// <summary>
        /// Here MatchSeq owns bit 0x1, not 0x8 as in C2SMatchKeepReq, because each class numbers
        /// its own flags.
        /// </summary>
        public void set_has_MatchSeq() 
        { 
            has_bits_[0] |= 0x1;
        }
        private void clear_has_MatchSeq() 
        { 
            has_bits_[0] &= ~0x1u;
        }
        public bool has_MatchSeq() 
        { 
            return ((has_bits_[0] & 0x1) != 0);
        }
        /// <summary>
        /// Zero required fields, so decoding succeeds without field 1; in that case ullMatchSeq
        /// keeps whatever it held before and has_MatchSeq stays as it was.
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
        /// Presence word; like the other class's, it is only ever set by unpackTLV and never
        /// cleared there.
        /// </summary>
        private uint[] has_bits_ = new uint [ 1 ];
        public TdrError.ErrorType construct()
        {
            return TdrError.ErrorType.TDR_NO_ERROR;
        }
        /// <summary>
        /// Same framing as C2SMatchKeepReq. Example: in fixed mode this writes 1 magic byte, 4
        /// length bytes, the tag and 8 value bytes, so used is 13 plus the tag size.
        /// </summary>
        public TdrError.ErrorType packTLV(ref byte[] buffer, int size, ref int used, bool useVarInt)
        {
            if (buffer == null || buffer.GetLength(0) == 0 || size > buffer.GetLength(0))
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
            }
            TdrWriteBuf destBuf = new TdrWriteBuf(ref buffer,size);
            TdrError.ErrorType errType = TdrError.ErrorType.TDR_NO_ERROR;

            if (useVarInt)
            {
                errType = destBuf.writeUInt8((byte)170);
            }
            else
            {
                errType = destBuf.writeUInt8((byte)153);
            }
            if (errType != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return errType;
            }
            // The length slot is reserved before the field is written and filled in afterwards
            // with the final total.
            int lenPos = destBuf.getUsedSize();
            errType = destBuf.reserve(4);
            if (errType != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return errType;
            }
            errType = packTLV(ref destBuf, useVarInt);
            if (errType != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return errType;
            }
            used = destBuf.getUsedSize();
            destBuf.writeInt32(used, lenPos);

            return errType;
        }
        /// <summary>
        /// Writes only field 1. It ignores has_MatchSeq and always emits the value, zero included.
        /// </summary>
        public TdrError.ErrorType packTLV(ref TdrWriteBuf destBuf, bool useVarInt)
        {
            TdrError.ErrorType errType = TdrError.ErrorType.TDR_NO_ERROR;

            if (useVarInt)
            {
                uint tagVal = TdrTLV.makeTag(1,TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
                errType = destBuf.writeVarUInt32(tagVal);
                if (errType != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return errType;
                }
                errType = destBuf.writeVarUInt64(ullMatchSeq);
                if (errType != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return errType;
                }
            }
            else
            {
                // Fixed mode tags the value TDR_TYPE_ID_8_BYTE to match the 8 bytes writeUInt64
                // appends.
                uint tagVal = TdrTLV.makeTag(1,TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_8_BYTE);
                errType = destBuf.writeVarUInt32(tagVal);
                if (errType != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return errType;
                }
                errType = destBuf.writeUInt64(ullMatchSeq);
                if (errType != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return errType;
                }
            }

            return errType;         
        }
        /// <summary>
        /// Runs the same header checks as C2SMatchKeepReq.unpackTLV, in the same order, before
        /// decoding the single field.
        /// </summary>
        public TdrError.ErrorType unpackTLV(ref byte[] buffer, int size, ref int used)
        {
            if (buffer == null || buffer.GetLength(0) == 0 || size > buffer.GetLength(0))
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;;
            }

            if (size < TdrTLV.TLV_MSG_MIN_SIZE)
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
            }
            TdrReadBuf srcBuf = new TdrReadBuf(ref buffer,size);
            TdrError.ErrorType errType = TdrError.ErrorType.TDR_NO_ERROR;

            byte magic = 0;
            bool useVarInt = true;

            errType = srcBuf.readUInt8(ref magic);
            if (errType != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return errType;
            }
            // Only 170 (varint) and 153 (fixed) are accepted; any other first byte ends decoding
            // with TDR_ERR_BAD_TLV_MAGIC.
            if (170 == magic)
            {
                useVarInt = true;
            }
            else if (153 == magic)
            {
                useVarInt = false;
            }
            else
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_BAD_TLV_MAGIC;
            }

            int iLength = 0;
            srcBuf.readInt32(ref iLength);

            // A stored length larger than size is rejected before any field is read.
            if (size < iLength)
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
            }

            // The body length is the stored total minus TLV_MSG_MIN_SIZE; a total at or below that
            // constant fails in the field decoder.
            errType = unpackTLV(ref srcBuf, iLength-TdrTLV.TLV_MSG_MIN_SIZE, useVarInt);
            if (errType != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return errType;
            }

            used = srcBuf.getUsedSize();

            return errType;
        }
        /// <summary>
        /// Reads tags until beginPos + length. Id 1 fills ullMatchSeq, every other id is skipped by
        /// its type id, and a repeated id 1 keeps the last value read.
        /// </summary>
        public TdrError.ErrorType unpackTLV(ref TdrReadBuf srcBuf, int length, bool useVarInt)
        { 
            if (srcBuf == null || length <= 0)
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_ARG_IS_NULL;
            }
            TdrError.ErrorType errType = TdrError.ErrorType.TDR_NO_ERROR;
            uint uiTagVal = 0;
            uint uiFieldId = 0;
            int iGotFieldNum = 0;
            int beginPos = srcBuf.getUsedSize();

            while (srcBuf.getUsedSize() < (beginPos +length))
            {
                errType = srcBuf.readVarUInt32(ref uiTagVal);
                if (errType != TdrError.ErrorType.TDR_NO_ERROR)
                {
                    TdrDebug.tdrTrace();
                    return errType;
                }
                uiFieldId = TdrTLV.getFieldId(uiTagVal);
                switch (uiFieldId){
                    
                    case  1 :
                    {
                        // Marks field 1 present before reading, so a failed read still leaves the
                        // bit set.
                        if (!has_MatchSeq())
                        {
                            set_has_MatchSeq();
                        }
                        if (useVarInt)
                        {
                            errType = srcBuf.readVarUInt64(ref ullMatchSeq);
                            if (errType != TdrError.ErrorType.TDR_NO_ERROR)
                            {
                                TdrDebug.tdrTrace();
                                return errType;
                            }
                        }
                        else
                        {
                            errType = srcBuf.readUInt64(ref ullMatchSeq);
                            if (errType != TdrError.ErrorType.TDR_NO_ERROR)
                            {
                                TdrDebug.tdrTrace();
                                return errType;
                            }
                        }

                        break;
                    } 	
                    // Unknown ids, including ids that C2SMatchKeepReq uses for its other fields,
                    // are skipped without changing this object.
                    default :
                        uint uiTypeId = TdrTLV.getTypeId(uiTagVal);
                        errType = TdrTLV.skipUnknownFields(ref srcBuf, (TdrTLV.TdrTLVTypeId)uiTypeId);
                        if (errType != TdrError.ErrorType.TDR_NO_ERROR)
                        {
                            TdrDebug.tdrTrace();
                            return errType;
                        }
                        break;
                }
            }

            // Rejects a body whose last value ended past beginPos + length, after its value has
            // already been stored.
            if (srcBuf.getUsedSize() > (beginPos+length))
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_UNMATCHED_LENGTH;
            }
            // With requiredFieldNum returning 0 and iGotFieldNum left at 0, this check does not
            // fail.
            if (iGotFieldNum < requiredFieldNum()){
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_LOST_REQUIRED_FIELD;
            }
            return errType;
        }
        /// <summary>
        /// Wraps the buffer-based overload and returns its error code together with whatever text
        /// it produced.
        /// </summary>
        public TdrError.ErrorType visualize(ref string buffer, int indent, char separator)
        {
            TdrVisualBuf destBuf = new TdrVisualBuf();
            TdrError.ErrorType eTyep = visualize(ref destBuf,indent,separator);
            buffer = destBuf.getVisualBuf();
            return eTyep;
        }
        /// <summary>
        /// Prints the single field with its bracketed name in decimal, returning the print's error
        /// code.
        /// </summary>
        public TdrError.ErrorType visualize(ref TdrVisualBuf destBuf, int indent, char separator)
        {
            TdrError.ErrorType errType = TdrError.ErrorType.TDR_NO_ERROR;

            errType = TdrBufUtil.printVariable(ref destBuf, indent,separator,"[ullMatchSeq]", "{0:d}", ullMatchSeq);
            if (errType != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return errType;
            }

            return errType;
        }
	} // C2SMatchCancelReq
} // end namespace dorbero
