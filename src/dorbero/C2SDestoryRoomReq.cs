namespace dorbero
{
    using System;
    using tsf4g_tdr_csharp;


    /// <summary>
    /// Request to close a room, holding only the room ID in the same magic byte, length and
    /// tag/value format.
    /// </summary>
    public  class  C2SDestoryRoomReq : tsf4g_csharp_interface, IPackable, IUnpackable
    {

        //constructor
        public  C2SDestoryRoomReq()
        {
        }


        public void set_has_RoomID()
        {
            // Bit 0 marks ullRoomID as present; no other bits are used.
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
        /// Nothing is required, so this is always 0.
        /// </summary>
        public int requiredFieldNum()
        {
            int iRequiredFieldNum = 0;

            return iRequiredFieldNum;
        }



         /// <summary>
         /// Always empty, since no field is required.
         /// </summary>
         public string getLastLostRequiredFields()
         {
             return "";
         }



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
            // Rejects a null or empty array, or a size larger than the array.
            if (null == buffer || buffer.GetLength(0) == 0 || size > buffer.GetLength(0))
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
            }

            TdrWriteBuf destBuf = new TdrWriteBuf(ref buffer, size);

            TdrError.ErrorType errCode = TdrError.ErrorType.TDR_NO_ERROR;

            // 170 marks varint encoding and 153 fixed 8-byte encoding. The reader must get the
            // same byte to pick its decoder.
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

            // Offset of the total-length slot, filled in only after the body is written.
            Int32 saveUsedBuf = destBuf.getUsedSize();

            errCode = destBuf.reserve(4);
            if (TdrError.ErrorType.TDR_NO_ERROR != errCode)
            {
                TdrDebug.tdrTrace();
                return errCode;
            }

            errCode = packTLV(ref destBuf, useVarInt);
            if (TdrError.ErrorType.TDR_NO_ERROR != errCode)
            {
                TdrDebug.tdrTrace();
                return errCode;
            }

            // Includes the 5 header bytes. A fixed-mode body is a 1-byte tag plus 8 bytes,
            // assuming a single-byte tag, so used would be 14.
            used = destBuf.getUsedSize();

            // Back-fills the reserved slot with the full message size.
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
            TdrError.ErrorType errCode = TdrError.ErrorType.TDR_NO_ERROR;

            // The room ID is written whether or not has_RoomID is set.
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
            if (null == buffer || buffer.GetLength(0) == 0 || size > buffer.GetLength(0))
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
            }

            // Too short to hold the magic byte and length header.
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

            // Any leading byte other than 170 or 153 ends the unpack with a bad-magic error.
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
            // The read result is not checked; only the size comparison below limits totalLength.
            srcBuf.readInt32(ref totalLength);

            if (size < totalLength)
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
            }

            // Body length is the total minus the header size.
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
            // An empty body is rejected, so a message with no fields cannot be unpacked.
            if (null == srcBuf || length <= 0)
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_ARG_IS_NULL;
            }

            TdrError.ErrorType errCode = TdrError.ErrorType.TDR_NO_ERROR;
            UInt32 tag = 0;
            UInt32 fieldId = 0;
            Int32 iParsedRequiredFieldNum = 0;
            int saveUsedBufForFieldStart = srcBuf.getUsedSize();

            // A repeated field 1 overwrites the earlier value; fields may come in any order.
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

                    default:
                        // Other field ids are skipped using their tag's type id, so fields added
                        // later by senders are tolerated.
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

            // Reading stopped past the declared body end, so the message lengths disagree.
            if (srcBuf.getUsedSize() > (saveUsedBufForFieldStart + length))
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_UNMATCHED_LENGTH;
            }
                
            // requiredFieldNum is 0 here, so this check never fails.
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

            errCode = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[ullRoomID]", "{0:d}", ullRoomID);
            if (TdrError.ErrorType.TDR_NO_ERROR != errCode)
            {
                TdrDebug.tdrTrace();
                return errCode;
            }


            return errCode;
        }



                                #region 成员变量
        public UInt64 ullRoomID;
        #endregion

                /// <summary>
                /// One presence word; only bit 0 is used.
                /// </summary>
                private UInt32[] has_bits_ = new UInt32[1];
    } // end of class
} // end of namespace
