/*
 * Packs and unpacks a join-room response holding two 64-bit ids and a host string, using the
 * tag-length-value helpers from tsf4g_tdr_csharp. Packing writes a one-byte mode marker, reserves
 * four bytes for the total length, lets the stream overload emit each field as a tag plus value,
 * and then fills in the length. Unpacking reads the marker to choose varint or fixed-width
 * integers, checks the declared length against the buffer, and passes the remaining span to the
 * stream overload. That overload loops over tags and sets a presence bit for each known field it
 * meets. The visualize pair renders the three fields as text for debugging.
 */
namespace dorbero
{
    using System;
    using tsf4g_tdr_csharp;


    /// <summary>
    /// Callers read and write the public fields directly, and has_bits_ records which fields an
    /// unpack has seen.
    /// </summary>
    public  class  S2CJoinRoomRsp : tsf4g_csharp_interface, IPackable, IUnpackable
    {

        //constructor
        public  S2CJoinRoomRsp()
        {
            // The host starts empty rather than null, so packing or visualizing a freshly built
            // instance still has a string to pass by ref.
            szHost = string.Empty;
        }


        /// <summary>
        /// Bit 0x1 of has_bits_[0] marks field 1 (ullRoomID). Unpack sets it, but packing writes
        /// the id whether or not it is set.
        /// </summary>
        public void set_has_RoomID()
        {
            has_bits_[0] |= 0x00000001;
        }

        private void clear_has_RoomID()
        {
            has_bits_[0] &= ~0x00000001u;
        }


        public bool has_RoomID()
        {
            return (has_bits_[0] & 0x00000001) != 0;
        }



        /// <summary>
        /// Bit 0x2 marks field 2 (ullUiD). All three flags share one word, so each field needs its
        /// own distinct mask.
        /// </summary>
        public void set_has_UiD()
        {
            has_bits_[0] |= 0x00000002;
        }

        private void clear_has_UiD()
        {
            has_bits_[0] &= ~0x00000002u;
        }


        public bool has_UiD()
        {
            return (has_bits_[0] & 0x00000002) != 0;
        }



        /// <summary>
        /// Bit 0x4 marks field 3 (szHost).
        /// </summary>
        public void set_has_Host()
        {
            has_bits_[0] |= 0x00000004;
        }

        private void clear_has_Host()
        {
            has_bits_[0] &= ~0x00000004u;
        }


        public bool has_Host()
        {
            return (has_bits_[0] & 0x00000004) != 0;
        }



        /// <summary>
        /// No field counts as required, so the lost-required-field check at the end of the stream
        /// unpack compares 0 with 0 and passes.
        /// </summary>
        public int requiredFieldNum()
        {
            int iRequiredFieldNum = 0;

            return iRequiredFieldNum;
        }



         public string getLastLostRequiredFields()
         {
             return "";
         }



        /// <summary>
        /// There is nothing to set up here; defaults come from the constructor and the field
        /// initializers.
        /// </summary>
        public  TdrError.ErrorType construct()
        {
            return TdrError.ErrorType.TDR_NO_ERROR;
        }



        ///<summary>
        /// Pack from struct instance to tdr buffer
        ///</summary>
        ///<param name = "buffer"> out: tdr buffer pointer, store the output data</param>
        ///<param name = "size">   in : tdr buffer size</param>
        ///<param name = "used">   out: tdr buffer used length</param>
        ///<returns>tdr error type</returns>
        public TdrError.ErrorType packTLV(ref byte[] buffer, int size, ref int used, bool useVarInt)
        {
            // A null or empty array, or a size larger than the array, is refused before any byte
            // is written. used is assigned only on success.
            if (null == buffer || buffer.GetLength(0) == 0 || size > buffer.GetLength(0))
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
            }

            TdrWriteBuf destBuf = new TdrWriteBuf(ref buffer, size);

            TdrError.ErrorType errCode = TdrError.ErrorType.TDR_NO_ERROR;

            // The first byte tells the reader how integers are encoded: 170 means varint and 153
            // means fixed width. unpackTLV(byte[]) accepts only these two values.
            if (useVarInt)
            {
                errCode = destBuf.writeUInt8(170);
            }
            else
            {
                errCode = destBuf.writeUInt8(153);
            }

            if (TdrError.ErrorType.TDR_NO_ERROR != errCode)
            {
                TdrDebug.tdrTrace();
                return errCode;
            }

            // Remembers where the four-byte total length goes, so it can be filled in once the
            // body size is known.
            Int32 saveUsedBuf = destBuf.getUsedSize();

            errCode = destBuf.reserve(4);
            if (TdrError.ErrorType.TDR_NO_ERROR != errCode)
            {
                TdrDebug.tdrTrace();
                return errCode;
            }

            // If packing a field fails, the method returns before the length is written, so the
            // buffer holds a partial message that should be treated as unusable.
            errCode = packTLV(ref destBuf, useVarInt);
            if (TdrError.ErrorType.TDR_NO_ERROR != errCode)
            {
                TdrDebug.tdrTrace();
                return errCode;
            }

            // used counts from the buffer's start: the marker byte, the four length bytes and the
            // body. For example, a 30-byte body gives 35, and that same count is stored as the
            // total length.
            used = destBuf.getUsedSize();

            destBuf.writeInt32(used, saveUsedBuf);

            return errCode;
        }



        ///<summary>
        /// Pack from struct instance to tdr buffer
        ///</summary>
        ///<param name = "destBuf"> out: tdr buffer destBufer, store the tdr buffer</param>
        ///<returns> error type </returns>
        public TdrError.ErrorType packTLV(ref TdrWriteBuf destBuf, bool useVarInt)
        {
            // Fields are written in id order 1, 2, 3, each as a varint tag followed by its value.
            // All three are emitted no matter what the has flags say.
            TdrError.ErrorType errCode = TdrError.ErrorType.TDR_NO_ERROR;

            // In varint mode the tag carries the VARINT type and the id uses only as many bytes as
            // its value needs. Otherwise the tag carries 8_BYTE and the id takes a full eight
            // bytes.
            if (useVarInt)
            {
                UInt32 TDR_TLV_Tag_ullRoomID = TdrTLV.makeTag(1, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
                errCode = destBuf.writeVarUInt32(TDR_TLV_Tag_ullRoomID);
                if (TdrError.ErrorType.TDR_NO_ERROR != errCode)
                {
                    TdrDebug.tdrTrace();
                    return errCode;
                }
 
                errCode = destBuf.writeVarUInt64(ullRoomID);
                if (TdrError.ErrorType.TDR_NO_ERROR != errCode)
                {
                    TdrDebug.tdrTrace();
                    return errCode;
                }
            }
            else
            {
                UInt32 TDR_TLV_Tag_ullRoomID = TdrTLV.makeTag(1, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_8_BYTE);
                errCode = destBuf.writeVarUInt32(TDR_TLV_Tag_ullRoomID);
                if (TdrError.ErrorType.TDR_NO_ERROR != errCode)
                {
                    TdrDebug.tdrTrace();
                    return errCode;
                }
 
                errCode = destBuf.writeUInt64(ullRoomID);
                if (TdrError.ErrorType.TDR_NO_ERROR != errCode)
                {
                    TdrDebug.tdrTrace();
                    return errCode;
                }
            }

            // ullUiD uses the same two encodings as ullRoomID, chosen by the same flag.
            if (useVarInt)
            {
                UInt32 TDR_TLV_Tag_ullUiD = TdrTLV.makeTag(2, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
                errCode = destBuf.writeVarUInt32(TDR_TLV_Tag_ullUiD);
                if (TdrError.ErrorType.TDR_NO_ERROR != errCode)
                {
                    TdrDebug.tdrTrace();
                    return errCode;
                }
 
                errCode = destBuf.writeVarUInt64(ullUiD);
                if (TdrError.ErrorType.TDR_NO_ERROR != errCode)
                {
                    TdrDebug.tdrTrace();
                    return errCode;
                }
            }
            else
            {
                UInt32 TDR_TLV_Tag_ullUiD = TdrTLV.makeTag(2, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_8_BYTE);
                errCode = destBuf.writeVarUInt32(TDR_TLV_Tag_ullUiD);
                if (TdrError.ErrorType.TDR_NO_ERROR != errCode)
                {
                    TdrDebug.tdrTrace();
                    return errCode;
                }
 
                errCode = destBuf.writeUInt64(ullUiD);
                if (TdrError.ErrorType.TDR_NO_ERROR != errCode)
                {
                    TdrDebug.tdrTrace();
                    return errCode;
                }
            }

            // The host is length-delimited in both modes. Its length prefix is a plain four-byte
            // slot rather than a varint, which matches the readInt32 on the unpack side.
            UInt32 TDR_TLV_Tag_szHost = TdrTLV.makeTag(3, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
            errCode = destBuf.writeVarUInt32(TDR_TLV_Tag_szHost);
            if (TdrError.ErrorType.TDR_NO_ERROR != errCode)
            {
                TdrDebug.tdrTrace();
                return errCode;
            }

            // The string length is filled in afterwards: reserve four bytes, write the string,
            // then measure what was written.
            Int32 usedSaveszHost = destBuf.getUsedSize();
            errCode = destBuf.reserve(4);
            if (TdrError.ErrorType.TDR_NO_ERROR != errCode)
            {
                TdrDebug.tdrTrace();
                return errCode;
            }

            // The 128 passed here is the same bound as LENGTH_szHost, which the reader checks.
            errCode = destBuf.writeCString(ref szHost, 128);
            if (TdrError.ErrorType.TDR_NO_ERROR != errCode)
            {
                TdrDebug.tdrTrace();
                return errCode;
            }

            // Subtracting the slot's own four bytes leaves only the string bytes. For example, a
            // slot at offset 20 and a used size of 30 after the write give 30 - 20 - 4 = 6.
            int stringFieldLen = destBuf.getUsedSize() - usedSaveszHost - 4;
            errCode = destBuf.writeUInt32((UInt32)stringFieldLen, usedSaveszHost);
            if (TdrError.ErrorType.TDR_NO_ERROR != errCode)
            {
                TdrDebug.tdrTrace();
                return errCode;
            }

            return errCode;
        }



        ///<summary>
        ///Unpack tdr buffer to struct instance
        ///</summary>
        ///<param name = "buffer">  in: tdr buffer pointer, store the buffer which need to unpack</param>
        ///<param name = "size">    in: tdr buffer size</param>
        ///<param name = "used">    out : tdr buffer used length</param>
        ///<returns>tdr error type</returns>
        public TdrError.ErrorType unpackTLV(ref byte[] buffer, int size, ref int used)
        {
            // These are the same argument checks as packing, plus a buffer shorter than
            // TLV_MSG_MIN_SIZE is refused before any read.
            if (null == buffer || buffer.GetLength(0) == 0 || size > buffer.GetLength(0))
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
            TdrError.ErrorType errCode = TdrError.ErrorType.TDR_NO_ERROR;

            byte magicValue = 0;
            bool useVarInt;

            errCode = srcBuf.readUInt8(ref magicValue);
            if (TdrError.ErrorType.TDR_NO_ERROR != errCode)
            {
                TdrDebug.tdrTrace();
                return errCode;
            }

            // A first byte that is neither marker fails here, before any field is touched.
            if (170 == magicValue)
            {
                useVarInt = true;
            }
            else if (153 == magicValue)
            {
                useVarInt = false;
            }
            else
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_BAD_TLV_MAGIC;
            }

            Int32 totalLength = 0;
            srcBuf.readInt32(ref totalLength);

            // The declared total must not exceed size, but it may be smaller. Bytes past it are
            // left unread, and used reports only what was consumed.
            if (size < totalLength)
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
            }

            // The header is not part of the body, so TLV_MSG_MIN_SIZE is subtracted from the
            // declared total to get the span the field loop may consume. A total that covers only
            // the header gives length 0, which the stream overload refuses.
            errCode = unpackTLV(ref srcBuf, totalLength - TdrTLV.TLV_MSG_MIN_SIZE, useVarInt);
            if (TdrError.ErrorType.TDR_NO_ERROR != errCode)
            {
                TdrDebug.tdrTrace();
                return errCode;
            }

            used = srcBuf.getUsedSize();

            return errCode;
        }



        ///<summary>
        ///Unpack from Tdr Buffer to struct instance with Tdr version meta info initialized in the srcBuf parameter
        ///</summary>
        ///<param name = "srcBuf"> in: Tdr stream buffer instance which is bonded to a Tdr buffer </param>
        ///<returns>tdr error type</returns>
        public TdrError.ErrorType unpackTLV(ref TdrReadBuf srcBuf, int length, bool useVarInt)
        {
            // A non-positive length is refused with the same error as a null buffer, so a message
            // with no body does not unpack.
            if (null == srcBuf || length <= 0)
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_ARG_IS_NULL;
            }

            TdrError.ErrorType errCode = TdrError.ErrorType.TDR_NO_ERROR;
            UInt32 tag = 0;
            UInt32 fieldId = 0;
            Int32 iParsedRequiredFieldNum = 0;
            // The end bound is measured from where the reader stands now, not from the buffer's
            // start.
            int saveUsedBufForFieldStart = srcBuf.getUsedSize();

            // Each pass reads one varint tag and dispatches on its field id. Fields may arrive in
            // any order, and a repeated id overwrites the earlier value.
            while (srcBuf.getUsedSize() < (saveUsedBufForFieldStart + length))
            {
                errCode = srcBuf.readVarUInt32(ref tag);
                if (TdrError.ErrorType.TDR_NO_ERROR != errCode)
                {
                    TdrDebug.tdrTrace();
                    return errCode;
                }

                fieldId = TdrTLV.getFieldId(tag);
                switch (fieldId)
                {
                    case 1:
                        if (!has_RoomID())
                        {
                            set_has_RoomID();
                        }

                        // The encoding comes from the message's marker byte, not from the type id
                        // inside the tag.
                        if (useVarInt)
                        {
                            errCode = srcBuf.readVarUInt64(ref ullRoomID);
                            if (TdrError.ErrorType.TDR_NO_ERROR != errCode)
                            {
                                TdrDebug.tdrTrace();
                                return errCode;
                            }
                        }
                        else
                        {
                            errCode = srcBuf.readUInt64(ref ullRoomID);
                            if (TdrError.ErrorType.TDR_NO_ERROR != errCode)
                            {
                                TdrDebug.tdrTrace();
                                return errCode;
                            }
                        }
                        break;

                    case 2:
                        if (!has_UiD())
                        {
                            set_has_UiD();
                        }

                        if (useVarInt)
                        {
                            errCode = srcBuf.readVarUInt64(ref ullUiD);
                            if (TdrError.ErrorType.TDR_NO_ERROR != errCode)
                            {
                                TdrDebug.tdrTrace();
                                return errCode;
                            }
                        }
                        else
                        {
                            errCode = srcBuf.readUInt64(ref ullUiD);
                            if (TdrError.ErrorType.TDR_NO_ERROR != errCode)
                            {
                                TdrDebug.tdrTrace();
                                return errCode;
                            }
                        }
                        break;

                    case 3:
                        if (!has_Host())
                        {
                            set_has_Host();
                        }

                        // On the wire the host is a four-byte length followed by that many bytes,
                        // which are handed to readCString.
                        Int32 szHostStrLen = 0;
                        errCode = srcBuf.readInt32(ref szHostStrLen);
                        if (TdrError.ErrorType.TDR_NO_ERROR != errCode)
                        {
                            TdrDebug.tdrTrace();
                            return errCode;
                        }

                        // Lengths of LENGTH_szHost (128) or more are refused: 127 passes, while
                        // 128 fails with TDR_ERR_STR_LEN_TOO_BIG.
                        if (szHostStrLen >= LENGTH_szHost)
                        {
                            TdrDebug.tdrTrace();
                            return TdrError.ErrorType.TDR_ERR_STR_LEN_TOO_BIG;
                        }

                        errCode = srcBuf.readCString(ref szHost, szHostStrLen);
                        if (TdrError.ErrorType.TDR_NO_ERROR != errCode)
                        {
                            TdrDebug.tdrTrace();
                            return errCode;
                        }
                        break;

                    // An unknown id is skipped using the type id carried in its tag, so a message
                    // with extra fields still unpacks. Only a failed skip aborts.
                    default:
                        UInt32 typeId = TdrTLV.getTypeId(tag);
                        errCode = TdrTLV.skipUnknownFields(ref srcBuf, (TdrTLV.TdrTLVTypeId)typeId);
                        if (TdrError.ErrorType.TDR_NO_ERROR != errCode)
                        {
                            TdrDebug.tdrTrace();
                            return errCode;
                        }
                        break;
                }
            }

            // The loop stops once the end is reached or passed. Passing it means a field ran
            // across the declared end, and that is reported as TDR_ERR_UNMATCHED_LENGTH.
            if (srcBuf.getUsedSize() > (saveUsedBufForFieldStart + length))
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_UNMATCHED_LENGTH;
            }
                
            if (iParsedRequiredFieldNum < requiredFieldNum())
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_LOST_REQUIRED_FIELD;
            }

            return errCode;
        }



        ///<summary>
        /// Debug struct instance
        ///</summary>
        ///<param name = "buffer">    out: visual buffer pointer, store the print out string</param>
        ///<param name = "indent">    in: indent blanks, it is used for multi-indent </param>
        ///<returns>tdr error type</returns>
        public TdrError.ErrorType visualize(ref string buffer, int indent, Char separator)
        {
            // The text is copied out even when a field fails to print, so the caller gets whatever
            // was rendered before the error.
            TdrVisualBuf destBuf = new TdrVisualBuf();
            TdrError.ErrorType errCode = visualize(ref destBuf, indent, separator);
            buffer = destBuf.getVisualBuf();

            return errCode;
        }



        ///<summary>
        /// Debug struct instance
        ///</summary>
        ///<param name = "destBuf"> out: tdr buffer destBufer, store the tdr buffer</param>
        ///<param name = "indent">: in: indent blanks, it is used do multi-indent </param>
        ///<returns>tdr error type</returns>
        public TdrError.ErrorType visualize(ref TdrVisualBuf destBuf, int indent, Char separator)
        {
            TdrError.ErrorType errCode = TdrError.ErrorType.TDR_NO_ERROR;

            // Fields print in declaration order, each labelled with its name, with the ids in
            // decimal.
            errCode = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[ullRoomID]", "{0:d}", ullRoomID);
            if (TdrError.ErrorType.TDR_NO_ERROR != errCode)
            {
                TdrDebug.tdrTrace();
                return errCode;
            }

            errCode = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[ullUiD]", "{0:d}", ullUiD);
            if (TdrError.ErrorType.TDR_NO_ERROR != errCode)
            {
                TdrDebug.tdrTrace();
                return errCode;
            }

            errCode = TdrBufUtil.printString(ref destBuf, indent, separator, "[szHost]", ref szHost);
            if (TdrError.ErrorType.TDR_NO_ERROR != errCode)
            {
                TdrDebug.tdrTrace();
                return errCode;
            }


            return errCode;
        }

        // 成员变量
        public static readonly UInt32 LENGTH_szHost = 128;
        /// <summary>
        /// On the wire, ullRoomID is field id 1 and ullUiD is field id 2.
        /// </summary>
        public UInt64 ullRoomID;
        public UInt64 ullUiD;
        /// <summary>
        /// Field id 3 on the wire. The constructor sets it to empty and unpack replaces it.
        /// </summary>
        public string szHost;
        
        /// <summary>
        /// A single word of presence flags, one bit per field, set by unpack and never cleared by
        /// it.
        /// </summary>
        private UInt32[] has_bits_ = new UInt32[1];
    } // end of class
} // end of namespace
