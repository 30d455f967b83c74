

/*
 * Holds one room record and converts it to and from a tag-length-value byte form of the
 * tsf4g_tdr_csharp library, plus a text dump. Packing starts at the buffer-level packTLV. It
 * writes a one-byte magic that selects variable-length or fixed-width integers, reserves a
 * four-byte total length, has the field-level packTLV emit all ten fields in id order, and then
 * backfills the length. Unpacking mirrors this: the buffer-level unpackTLV checks the magic and
 * length and hands the remaining span to the field-level unpackTLV, which reads tagged fields in
 * any order and marks each one it sees in has_bits_. The visualize pair renders every field as
 * text into a TdrVisualBuf.
 */
namespace dorbero
{
    /// <summary>
    /// Public fields carry the values. Packing reads them directly and writes all ten regardless of
    /// the presence flags. Unpacking assigns only the fields present in the input and leaves the
    /// others as they were, so reusing an instance for a second unpack can mix old and new values.
    /// </summary>
    public class RoomInfo : global::tsf4g_tdr_csharp.tsf4g_csharp_interface, global::tsf4g_tdr_csharp.IPackable, global::tsf4g_tdr_csharp.IUnpackable
     {
        /// <summary>
        /// Maximum size passed to writeCString for szName when packing; the field-level unpackTLV
        /// enforces the matching bound with the literal 32, rejecting a stored length of 32 or
        /// more.
        /// </summary>
        public static readonly uint LENGTH_szName = (uint)(32);
        /// <summary>
        /// Maximum size passed to writeCString for szHost when packing; unpacking enforces the same
        /// limit with the literal 128.
        /// </summary>
        public static readonly uint LENGTH_szHost = (uint)(128);
        /// <summary>
        /// Field id 1 on the wire: eight fixed bytes in 0x99 mode, a variable-length unsigned
        /// integer in 0xAA mode. The same scheme applies to ullOwnerID (3), ullCreateTime (4) and
        /// ullLastPing (9).
        /// </summary>
        public ulong ullRoomID;
        /// <summary>
        /// Field id 2, written length-delimited in both modes: a four-byte byte count followed by
        /// the C-string bytes.
        /// </summary>
        public string szName;
        public ulong ullOwnerID;
        public ulong ullCreateTime;
        /// <summary>
        /// Field id 5. Like iStatus (6), iMaxPlayer (7) and iCurPlayer (8), it takes four fixed
        /// bytes in 0x99 mode and a variable-length signed integer in 0xAA mode.
        /// </summary>
        public int iLevelID;
        public int iStatus;
        public int iMaxPlayer;
        public int iCurPlayer;
        public ulong ullLastPing;
        /// <summary>
        /// Field id 10, length-delimited like szName but bounded by LENGTH_szHost.
        /// </summary>
        public string szHost;
        /// <summary>
        /// Presence flags, one bit per field in a single word: field id n uses bit n-1, so RoomID
        /// is 0x1 and Host (id 10) is 0x200. Inside this class only unpackTLV sets them and nothing
        /// shown resets them, so a flag stays set once any unpack has seen that field.
        /// </summary>
        private uint[] has_bits_= new uint[1];
        public void set_has_RoomID ()
        {
            // OR keeps every other field's flag unchanged; calling it twice has the same effect as
            // once.
            has_bits_[0] |= (uint)(0x00000001);
        }
        private void clear_has_RoomID ()
        {
            // The mask has every bit set except bit 0; the cast to uint keeps its low 32 bits, so
            // only the RoomID flag is cleared.
            has_bits_[0] = (uint)(has_bits_[0] & 0xFFFFFFFFFFFFFFFE);
        }
        public bool has_RoomID () 
        {
            // Tests bit 0 only. A true result means an unpack read field 1 or set_has_RoomID was
            // called, not that ullRoomID is non-zero.
            return (has_bits_[0] & (0x00000001)) != 0;
        }
        public void set_has_Name ()
        {
            has_bits_[0] |= (uint)(0x00000002);
        }
        private void clear_has_Name ()
        {
            has_bits_[0] = (uint)(has_bits_[0] & 0xFFFFFFFFFFFFFFFD);
        }
        public bool has_Name () 
        {
            return (has_bits_[0] & (0x00000002)) != 0;
        }
        public void set_has_OwnerID ()
        {
            has_bits_[0] |= (uint)(0x00000004);
        }
        private void clear_has_OwnerID ()
        {
            has_bits_[0] = (uint)(has_bits_[0] & 0xFFFFFFFFFFFFFFFB);
        }
        public bool has_OwnerID () 
        {
            return (has_bits_[0] & (0x00000004)) != 0;
        }
        public void set_has_CreateTime ()
        {
            has_bits_[0] |= (uint)(0x00000008);
        }
        private void clear_has_CreateTime ()
        {
            has_bits_[0] = (uint)(has_bits_[0] & 0xFFFFFFFFFFFFFFF7);
        }
        public bool has_CreateTime () 
        {
            return (has_bits_[0] & (0x00000008)) != 0;
        }
        public void set_has_LevelID ()
        {
            has_bits_[0] |= (uint)(0x00000010);
        }
        private void clear_has_LevelID ()
        {
            has_bits_[0] = (uint)(has_bits_[0] & 0xFFFFFFFFFFFFFFEF);
        }
        public bool has_LevelID () 
        {
            return (has_bits_[0] & (0x00000010)) != 0;
        }
        public void set_has_Status ()
        {
            has_bits_[0] |= (uint)(0x00000020);
        }
        private void clear_has_Status ()
        {
            has_bits_[0] = (uint)(has_bits_[0] & 0xFFFFFFFFFFFFFFDF);
        }
        public bool has_Status () 
        {
            return (has_bits_[0] & (0x00000020)) != 0;
        }
        public void set_has_MaxPlayer ()
        {
            has_bits_[0] |= (uint)(0x00000040);
        }
        private void clear_has_MaxPlayer ()
        {
            has_bits_[0] = (uint)(has_bits_[0] & 0xFFFFFFFFFFFFFFBF);
        }
        public bool has_MaxPlayer () 
        {
            return (has_bits_[0] & (0x00000040)) != 0;
        }
        public void set_has_CurPlayer ()
        {
            has_bits_[0] |= (uint)(0x00000080);
        }
        private void clear_has_CurPlayer ()
        {
            has_bits_[0] = (uint)(has_bits_[0] & 0xFFFFFFFFFFFFFF7F);
        }
        public bool has_CurPlayer () 
        {
            return (has_bits_[0] & (0x00000080)) != 0;
        }
        public void set_has_LastPing ()
        {
            has_bits_[0] |= (uint)(0x00000100);
        }
        private void clear_has_LastPing ()
        {
            has_bits_[0] = (uint)(has_bits_[0] & 0xFFFFFFFFFFFFFEFF);
        }
        public bool has_LastPing () 
        {
            return (has_bits_[0] & (0x00000100)) != 0;
        }
        public void set_has_Host ()
        {
            has_bits_[0] |= (uint)(0x00000200);
        }
        private void clear_has_Host ()
        {
            // The mask clears bit 9, the Host flag; each clear_has_ method follows this pattern
            // with its own bit.
            has_bits_[0] = (uint)(has_bits_[0] & 0xFFFFFFFFFFFFFDFF);
        }
        public bool has_Host () 
        {
            return (has_bits_[0] & (0x00000200)) != 0;
        }
        public RoomInfo ()
        {
            // Both strings start empty rather than null, so a new instance can be packed or
            // visualized without assigning them first. The numeric fields start at zero and all
            // presence flags start clear.
            szName = string.Empty;
            szHost = string.Empty;
        }
        /// <summary>
        /// Performs no initialization and always reports success; the constructor already sets the
        /// defaults.
        /// </summary>
        public global::tsf4g_tdr_csharp.TdrError.ErrorType construct ()
        {
            return global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;
        }
        /// <summary>
        /// Serializes the record into buffer, limited to size bytes, and on success sets used to
        /// the total byte count, including the magic byte and the length slot. A null or empty
        /// buffer, or a size larger than the array, is rejected before anything is written. On any
        /// later failure used is left unchanged and the buffer may hold a partial write.
        /// </summary>
        public global::tsf4g_tdr_csharp.TdrError.ErrorType packTLV (ref byte[] buffer, int size, ref int used, bool useVarInt)
        {
            if (null == buffer || (uint)0 == buffer.GetLength(0) || size >  buffer.GetLength(0))
            {
                // tdrTrace records the failure point before returning; every error path in this
                // file does the same.
                global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
            }

            global::tsf4g_tdr_csharp.TdrWriteBuf destBuf = new global::tsf4g_tdr_csharp.TdrWriteBuf (ref buffer, size);
            global::tsf4g_tdr_csharp.TdrError.ErrorType ret = global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;
            // The first byte records the integer encoding so unpackTLV reads the fields back the
            // same way: 0xAA for variable-length integers, 0x99 for fixed-width ones.
            if(useVarInt)
            {
                ret = destBuf.writeUInt8((byte)(0xAA));
            }
            else
            {
                ret = destBuf.writeUInt8((byte)(0x99));
            }
            if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
                global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return ret;
            }

            // Remembers where the four-byte total length goes. The total is not known until all
            // fields are written, so the slot is reserved now and filled in afterwards.
            int usedSizePosition = destBuf.getUsedSize();
            // reserve claims four bytes for the length; a buffer too small for them fails here,
            // before any field is written.
            ret = destBuf.reserve(4);
            if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
                global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return ret;
            }
            
            // Writes the ten tagged fields after the magic byte and length slot into the same
            // destBuf, so its used size keeps growing from the header.
            ret = packTLV (ref destBuf, useVarInt);
            if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
                global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return ret;
            }

            // Everything written into destBuf, header included, becomes both the reported size and
            // the stored length. For example, a 60-byte body after a one-byte magic and a
            // four-byte slot gives 65.
            used = destBuf.getUsedSize();

            // Backfills the reserved slot at usedSizePosition with the total; unpackTLV later
            // compares this value against the size it is given.
            destBuf.writeInt32 ((int)used, usedSizePosition);
            return ret;
        }
        
        /// <summary>
        /// Writes every field in id order 1 to 10, each as a varint tag built by makeTag from the
        /// field id and a wire type, followed by the value. Presence flags are not consulted, so
        /// all fields are always emitted, including zeros and empty strings. The first failing
        /// write ends the method with that error and leaves earlier fields in destBuf.
        /// </summary>
        public global::tsf4g_tdr_csharp.TdrError.ErrorType packTLV (ref global::tsf4g_tdr_csharp.TdrWriteBuf destBuf, bool useVarInt) 
        {
            global::tsf4g_tdr_csharp.TdrError.ErrorType ret = global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;
            
            uint tag = 0;
            // In varint mode the tag carries TDR_TYPE_ID_VARINT and the value goes through
            // writeVarUInt64. Otherwise the tag carries TDR_TYPE_ID_8_BYTE and the value takes
            // eight fixed bytes. The tag's type id tells a reader how to skip the field if it does
            // not know id 1.
            if(useVarInt)
            {
                tag = global::tsf4g_tdr_csharp.TdrTLV.makeTag((uint)(1), global::tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
                ret = destBuf.writeVarUInt32 (tag);
                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
                {
                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                    return ret;
                }


                ret = destBuf.writeVarUInt64 (ullRoomID);
                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                {
                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                    return ret;
                }
            }
            else
            {
                tag = global::tsf4g_tdr_csharp.TdrTLV.makeTag((uint)(1), global::tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_8_BYTE);
                ret = destBuf.writeVarUInt32 (tag);
                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
                {
                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                    return ret;
                }


                ret = destBuf.writeUInt64 (ullRoomID);
                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                {
                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                    return ret;
                }
            }

            // Strings use the same length-delimited form in both modes, so there is no useVarInt
            // branch here.
            tag = global::tsf4g_tdr_csharp.TdrTLV.makeTag((uint)(2), global::tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
            ret = destBuf.writeVarUInt32 (tag);
            if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
            {
                global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return ret;
            }
            
            // Position of the four-byte length slot for szName, which cannot be filled until the
            // string's encoded size is known.
            int szNamePostion = destBuf.getUsedSize();
            ret = destBuf.reserve (4);
            if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
            {
                global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return ret;
            }
            // LENGTH_szName is the cap handed to writeCString; a failure it reports ends packing
            // here.
            ret = destBuf.writeCString (ref szName, (uint)LENGTH_szName);
            if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
            {
                global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return ret;
            }

            // The encoded string size excludes the four-byte slot itself. If the slot starts at 20
            // and the used size is 28 after the string, the stored length is 28 - 20 - 4 = 4.
            int szNameEndLength = destBuf.getUsedSize() - szNamePostion - 4;
            // Positioned write into the reserved slot; the field-level unpackTLV reads this value
            // back with readInt32 before calling readCString.
            ret = destBuf.writeUInt32 ((uint)szNameEndLength, (int)szNamePostion);
            if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
            {
                global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return ret;
            }
                        
            // ullOwnerID follows the same varint-or-eight-byte choice as field 1, with id 3 in the
            // tag.
            if(useVarInt)
            {
                tag = global::tsf4g_tdr_csharp.TdrTLV.makeTag((uint)(3), global::tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
                ret = destBuf.writeVarUInt32 (tag);
                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
                {
                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                    return ret;
                }


                ret = destBuf.writeVarUInt64 (ullOwnerID);
                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                {
                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                    return ret;
                }
            }
            else
            {
                tag = global::tsf4g_tdr_csharp.TdrTLV.makeTag((uint)(3), global::tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_8_BYTE);
                ret = destBuf.writeVarUInt32 (tag);
                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
                {
                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                    return ret;
                }


                ret = destBuf.writeUInt64 (ullOwnerID);
                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                {
                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                    return ret;
                }
            }
                        
            // ullCreateTime, id 4, again uses the 64-bit pattern.
            if(useVarInt)
            {
                tag = global::tsf4g_tdr_csharp.TdrTLV.makeTag((uint)(4), global::tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
                ret = destBuf.writeVarUInt32 (tag);
                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
                {
                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                    return ret;
                }


                ret = destBuf.writeVarUInt64 (ullCreateTime);
                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                {
                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                    return ret;
                }
            }
            else
            {
                tag = global::tsf4g_tdr_csharp.TdrTLV.makeTag((uint)(4), global::tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_8_BYTE);
                ret = destBuf.writeVarUInt32 (tag);
                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
                {
                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                    return ret;
                }


                ret = destBuf.writeUInt64 (ullCreateTime);
                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                {
                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                    return ret;
                }
            }
                        
            // Signed 32-bit fields use writeVarInt32 with a VARINT tag in varint mode, or four
            // fixed bytes with a 4_BYTE tag otherwise. Fields 6 to 8 repeat this pattern.
            if(useVarInt)
            {
                tag = global::tsf4g_tdr_csharp.TdrTLV.makeTag((uint)(5), global::tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
                ret = destBuf.writeVarUInt32 (tag);
                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
                {
                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                    return ret;
                }


                ret = destBuf.writeVarInt32 (iLevelID);
                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                {
                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                    return ret;
                }
            }
            else
            {
                tag = global::tsf4g_tdr_csharp.TdrTLV.makeTag((uint)(5), global::tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
                ret = destBuf.writeVarUInt32 (tag);
                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
                {
                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                    return ret;
                }


                ret = destBuf.writeInt32 (iLevelID);
                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                {
                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                    return ret;
                }
            }
                        
            if(useVarInt)
            {
                tag = global::tsf4g_tdr_csharp.TdrTLV.makeTag((uint)(6), global::tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
                ret = destBuf.writeVarUInt32 (tag);
                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
                {
                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                    return ret;
                }


                ret = destBuf.writeVarInt32 (iStatus);
                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                {
                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                    return ret;
                }
            }
            else
            {
                tag = global::tsf4g_tdr_csharp.TdrTLV.makeTag((uint)(6), global::tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
                ret = destBuf.writeVarUInt32 (tag);
                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
                {
                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                    return ret;
                }


                ret = destBuf.writeInt32 (iStatus);
                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                {
                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                    return ret;
                }
            }
                        
            if(useVarInt)
            {
                tag = global::tsf4g_tdr_csharp.TdrTLV.makeTag((uint)(7), global::tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
                ret = destBuf.writeVarUInt32 (tag);
                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
                {
                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                    return ret;
                }


                ret = destBuf.writeVarInt32 (iMaxPlayer);
                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                {
                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                    return ret;
                }
            }
            else
            {
                tag = global::tsf4g_tdr_csharp.TdrTLV.makeTag((uint)(7), global::tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
                ret = destBuf.writeVarUInt32 (tag);
                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
                {
                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                    return ret;
                }


                ret = destBuf.writeInt32 (iMaxPlayer);
                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                {
                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                    return ret;
                }
            }
                        
            if(useVarInt)
            {
                tag = global::tsf4g_tdr_csharp.TdrTLV.makeTag((uint)(8), global::tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
                ret = destBuf.writeVarUInt32 (tag);
                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
                {
                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                    return ret;
                }


                ret = destBuf.writeVarInt32 (iCurPlayer);
                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                {
                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                    return ret;
                }
            }
            else
            {
                tag = global::tsf4g_tdr_csharp.TdrTLV.makeTag((uint)(8), global::tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
                ret = destBuf.writeVarUInt32 (tag);
                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
                {
                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                    return ret;
                }


                ret = destBuf.writeInt32 (iCurPlayer);
                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                {
                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                    return ret;
                }
            }
                        
            // ullLastPing is the last 64-bit field and uses the same two encodings as ullRoomID.
            if(useVarInt)
            {
                tag = global::tsf4g_tdr_csharp.TdrTLV.makeTag((uint)(9), global::tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
                ret = destBuf.writeVarUInt32 (tag);
                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
                {
                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                    return ret;
                }


                ret = destBuf.writeVarUInt64 (ullLastPing);
                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                {
                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                    return ret;
                }
            }
            else
            {
                tag = global::tsf4g_tdr_csharp.TdrTLV.makeTag((uint)(9), global::tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_8_BYTE);
                ret = destBuf.writeVarUInt32 (tag);
                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
                {
                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                    return ret;
                }


                ret = destBuf.writeUInt64 (ullLastPing);
                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                {
                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                    return ret;
                }
            }
                        
            // szHost is written exactly like szName, with its own slot position and the larger
            // LENGTH_szHost cap.
            tag = global::tsf4g_tdr_csharp.TdrTLV.makeTag((uint)(10), global::tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
            ret = destBuf.writeVarUInt32 (tag);
            if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
            {
                global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return ret;
            }
            
            int szHostPostion = destBuf.getUsedSize();
            ret = destBuf.reserve (4);
            if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
            {
                global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return ret;
            }
            ret = destBuf.writeCString (ref szHost, (uint)LENGTH_szHost);
            if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
            {
                global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return ret;
            }

            // Same slot arithmetic as for szName: bytes after the slot, not counting the slot.
            int szHostEndLength = destBuf.getUsedSize() - szHostPostion - 4;
            ret = destBuf.writeUInt32 ((uint)szHostEndLength, (int)szHostPostion);
            if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
            {
                global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return ret;
            }
            
            // ret is TDR_NO_ERROR here because every failing step has already returned.
            return ret;
        }
        /// <summary>
        /// Reads one record produced by the buffer-level packTLV from the first size bytes of
        /// buffer, and sets used to the number of bytes consumed. The magic byte, not a caller
        /// argument, decides whether integers are read as varints or as fixed-width values.
        /// </summary>
        public global::tsf4g_tdr_csharp.TdrError.ErrorType unpackTLV (ref byte[] buffer, int size, ref int used)
        {
            if (null == buffer || (uint)0 == buffer.GetLength(0) || size >  buffer.GetLength(0))
            {
                global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
            }

            // A size below TLV_MSG_MIN_SIZE is rejected before any byte is read.
            if (size < global::tsf4g_tdr_csharp.TdrTLV.TLV_MSG_MIN_SIZE)
            {
                global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
            }
                        
            global::tsf4g_tdr_csharp.TdrReadBuf srcBuf = new global::tsf4g_tdr_csharp.TdrReadBuf (ref buffer, size);
            global::tsf4g_tdr_csharp.TdrError.ErrorType ret = global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;
            byte tag = 0;
            // Overwritten below from the magic byte; any byte other than 0xAA or 0x99 ends the
            // call with TDR_ERR_BAD_TLV_MAGIC.
            bool useVarInt = true;
            ret = srcBuf.readUInt8 ( ref tag );
            if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
            {
                global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return ret;
            }
            
            if (0xAA == tag)
            { 
                useVarInt = true;
            }
            else if (0x99 == tag)
            {
                useVarInt = false;
            }
            else
            {
                global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_BAD_TLV_MAGIC;
            }

            // tlv_length is the total written by packTLV, header included.
            int tlv_length = 0;
            srcBuf.readInt32 (ref tlv_length);
            // A stored length larger than the given size means the record is cut short; for
            // example, tlv_length 65 with size 40 returns TDR_ERR_SHORT_BUF_FOR_READ. A stored
            // length smaller than size is accepted, and bytes after the record are left unread.
            if (size < tlv_length)
            {
                global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
            }

            // Subtracting TLV_MSG_MIN_SIZE from the stored total gives the byte span the field
            // loop may consume after the header.
            ret = unpackTLV (ref srcBuf, tlv_length - global::tsf4g_tdr_csharp.TdrTLV.TLV_MSG_MIN_SIZE, useVarInt);
            if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
            {
                global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return ret;
            }
            // used reflects where the field loop stopped, counted from the start of srcBuf.
            used = srcBuf.getUsedSize();
            return ret;
        }
        /// <summary>
        /// Reads tagged fields until length bytes past the current read position have been
        /// consumed, storing each recognized field and setting its presence flag. A null srcBuf or
        /// a length of zero or less returns TDR_ERR_ARG_IS_NULL, so a record with no field bytes is
        /// rejected rather than read as empty. Fields may arrive in any order, and a repeated id
        /// overwrites the earlier value.
        /// </summary>
        public global::tsf4g_tdr_csharp.TdrError.ErrorType unpackTLV (ref global::tsf4g_tdr_csharp.TdrReadBuf srcBuf, int length, bool useVarInt) 
        {
            if (null == srcBuf || length <= 0)
            {
                global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_ARG_IS_NULL;
            }

            global::tsf4g_tdr_csharp.TdrError.ErrorType ret = global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;
            uint num = 0;
            uint iFieldId = 0;
            int needMinNum = 0;
            // Start offset of the field data; the loop bound srcLength + length is an absolute
            // position within srcBuf.
            int srcLength = (int)srcBuf.getUsedSize();
            // The bound is checked only between fields, so a field that runs past the end is
            // caught after the loop, not mid-read.
            while((srcBuf.getUsedSize() < srcLength + length))
            {
                // Each field starts with a varint tag carrying the field id and wire type, in both
                // integer modes.
                ret = srcBuf.readVarUInt32 (ref num);
                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                {
                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                    return ret;
                }
                // Only the field id selects the case. For known ids the wire type bits in num are
                // not checked, and the value is read in the form chosen by useVarInt.
                iFieldId = tsf4g_tdr_csharp.TdrTLV.getFieldId(num);
                switch (iFieldId)
                {
                    case 1:
                        {
                           // The flag is set before the read, so a failed read still leaves
                           // has_RoomID true; every case uses this order.
                           if (!has_RoomID()) 
                            {
                                set_has_RoomID ();
                            }

                            if(useVarInt)
                            {
                                ret = srcBuf.readVarUInt64 (ref ullRoomID);
                                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                                {
                                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                                    return ret;
                                }
                            }
                            else
                            {
                                ret = srcBuf.readUInt64 (ref ullRoomID);
                                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                                {
                                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                                    return ret;
                                }
                            }
                        }
                        break;
                    case 2:
                        {
                           if (!has_Name()) 
                            {
                                set_has_Name ();
                            }
                            int szNameLen = 0;

                            // Length prefix from packTLV's backfill, read as four fixed bytes in
                            // both modes.
                            ret = srcBuf.readInt32 (ref szNameLen);
                            if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                            {
                                global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                                return ret;
                            }
                            // The bound matches LENGTH_szName: a stored length of 31 passes, and
                            // 32 or more fails with TDR_ERR_STR_LEN_TOO_BIG before any string
                            // bytes are read.
                            if(szNameLen >= 32)
                            {
                                global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                                return global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_STR_LEN_TOO_BIG;
                            }
                            // Reads szNameLen bytes into szName, replacing its previous value.
                            ret = srcBuf.readCString (ref szName, szNameLen);
                            if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                            {
                                global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                                return ret;
                            }
                        }
                        break;
                    case 3:
                        {
                           if (!has_OwnerID()) 
                            {
                                set_has_OwnerID ();
                            }

                            // Same varint-or-fixed choice as ullRoomID, here for field 3.
                            if(useVarInt)
                            {
                                ret = srcBuf.readVarUInt64 (ref ullOwnerID);
                                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                                {
                                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                                    return ret;
                                }
                            }
                            else
                            {
                                ret = srcBuf.readUInt64 (ref ullOwnerID);
                                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                                {
                                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                                    return ret;
                                }
                            }
                        }
                        break;
                    case 4:
                        {
                           if (!has_CreateTime()) 
                            {
                                set_has_CreateTime ();
                            }

                            // Field 4 is read like the other 64-bit fields.
                            if(useVarInt)
                            {
                                ret = srcBuf.readVarUInt64 (ref ullCreateTime);
                                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                                {
                                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                                    return ret;
                                }
                            }
                            else
                            {
                                ret = srcBuf.readUInt64 (ref ullCreateTime);
                                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                                {
                                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                                    return ret;
                                }
                            }
                        }
                        break;
                    case 5:
                        {
                           if (!has_LevelID()) 
                            {
                                set_has_LevelID ();
                            }

                            // Signed fields use readVarInt32 in varint mode and readInt32
                            // otherwise, matching how packTLV wrote them; cases 6 to 8 do the
                            // same.
                            if(useVarInt)
                            {
                                ret = srcBuf.readVarInt32 (ref iLevelID);
                                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                                {
                                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                                    return ret;
                                }
                            }
                            else
                            {
                                ret = srcBuf.readInt32 (ref iLevelID);
                                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                                {
                                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                                    return ret;
                                }
                            }
                        }
                        break;
                    case 6:
                        {
                           if (!has_Status()) 
                            {
                                set_has_Status ();
                            }

                            if(useVarInt)
                            {
                                ret = srcBuf.readVarInt32 (ref iStatus);
                                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                                {
                                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                                    return ret;
                                }
                            }
                            else
                            {
                                ret = srcBuf.readInt32 (ref iStatus);
                                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                                {
                                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                                    return ret;
                                }
                            }
                        }
                        break;
                    case 7:
                        {
                           if (!has_MaxPlayer()) 
                            {
                                set_has_MaxPlayer ();
                            }

                            if(useVarInt)
                            {
                                ret = srcBuf.readVarInt32 (ref iMaxPlayer);
                                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                                {
                                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                                    return ret;
                                }
                            }
                            else
                            {
                                ret = srcBuf.readInt32 (ref iMaxPlayer);
                                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                                {
                                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                                    return ret;
                                }
                            }
                        }
                        break;
                    case 8:
                        {
                           if (!has_CurPlayer()) 
                            {
                                set_has_CurPlayer ();
                            }

                            if(useVarInt)
                            {
                                ret = srcBuf.readVarInt32 (ref iCurPlayer);
                                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                                {
                                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                                    return ret;
                                }
                            }
                            else
                            {
                                ret = srcBuf.readInt32 (ref iCurPlayer);
                                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                                {
                                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                                    return ret;
                                }
                            }
                        }
                        break;
                    case 9:
                        {
                           if (!has_LastPing()) 
                            {
                                set_has_LastPing ();
                            }

                            // Field 9 is the last 64-bit field and mirrors case 1.
                            if(useVarInt)
                            {
                                ret = srcBuf.readVarUInt64 (ref ullLastPing);
                                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                                {
                                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                                    return ret;
                                }
                            }
                            else
                            {
                                ret = srcBuf.readUInt64 (ref ullLastPing);
                                if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                                {
                                    global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                                    return ret;
                                }
                            }
                        }
                        break;
                    case 10:
                        {
                           if (!has_Host()) 
                            {
                                set_has_Host ();
                            }
                            int szHostLen = 0;

                            // Four-byte length prefix, read the same way as for szName.
                            ret = srcBuf.readInt32 (ref szHostLen);
                            if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                            {
                                global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                                return ret;
                            }
                            // Same check as for szName, against the 128-byte host limit: 127
                            // passes, 128 fails.
                            if(szHostLen >= 128)
                            {
                                global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                                return global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_STR_LEN_TOO_BIG;
                            }
                            ret = srcBuf.readCString (ref szHost, szHostLen);
                            if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                            {
                                global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                                return ret;
                            }
                        }
                        break;
                    default:
                            // Unknown ids are not errors. The wire type in the tag tells
                            // skipUnknownFields how many bytes to pass over, so records carrying
                            // extra fields still unpack.
                            uint iTypeId = tsf4g_tdr_csharp.TdrTLV.getTypeId(num);
                            ret = tsf4g_tdr_csharp.TdrTLV.skipUnknownFields(ref srcBuf, (global::tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId)iTypeId);
                            if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
                            {
                                global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                                return ret;
                            }
                        break;
                }
            }

            // Reached when the last field's bytes ended beyond the declared span, for example a
            // span ending at 65 with the read position at 68.
            if(srcBuf.getUsedSize() > srcLength + length)
            {
                global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_UNMATCHED_LENGTH;
            }

            // requiredFieldNum returns 0 and needMinNum stays 0 here, so 0 < 0 is false and this
            // check does not fail for this type.
            if (needMinNum < requiredFieldNum()) 
            {
                global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_LOST_REQUIRED_FIELD;
            }

            return ret;
        }
        
        /// <summary>
        /// Builds a fresh TdrVisualBuf, fills it through the buffer overload and copies its text
        /// into buffer. The text is copied even when ret reports an error, so buffer then holds the
        /// fields printed before the failure.
        /// </summary>
        public global::tsf4g_tdr_csharp.TdrError.ErrorType visualize (ref string buffer, int indent, char separator) 
        {
            global::tsf4g_tdr_csharp.TdrVisualBuf stringVisualBuffer = new global::tsf4g_tdr_csharp.TdrVisualBuf();
            global::tsf4g_tdr_csharp.TdrError.ErrorType ret = visualize (ref stringVisualBuffer, indent, separator);
            buffer = stringVisualBuffer.getVisualBuf();
            return ret;
        }

        /// <summary>
        /// Appends one entry per field in declaration order, each labelled with the field name in
        /// brackets, passing indent and separator to TdrBufUtil. Numbers use the {0:d} format and
        /// strings go through printString. Presence flags are ignored, so fields never set print
        /// their current values. The first failing print stops the method.
        /// </summary>
        public global::tsf4g_tdr_csharp.TdrError.ErrorType visualize (ref global::tsf4g_tdr_csharp.TdrVisualBuf destBuf, int indent, char separator) 
        {
            global::tsf4g_tdr_csharp.TdrError.ErrorType ret = global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;
            
            ret = global::tsf4g_tdr_csharp.TdrBufUtil.printVariable(ref destBuf, (int)indent, (char)separator, "[ullRoomID]", "{0:d}", ullRoomID);
            if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
            {
                global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return ret;
            }
                        
            ret = global::tsf4g_tdr_csharp.TdrBufUtil.printString(ref destBuf, (int)indent, (char)separator, "[szName]", ref szName);
            if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
            {
                global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return ret;
            }
                        
            ret = global::tsf4g_tdr_csharp.TdrBufUtil.printVariable(ref destBuf, (int)indent, (char)separator, "[ullOwnerID]", "{0:d}", ullOwnerID);
            if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
            {
                global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return ret;
            }
                        
            ret = global::tsf4g_tdr_csharp.TdrBufUtil.printVariable(ref destBuf, (int)indent, (char)separator, "[ullCreateTime]", "{0:d}", ullCreateTime);
            if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
            {
                global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return ret;
            }
                        
            ret = global::tsf4g_tdr_csharp.TdrBufUtil.printVariable(ref destBuf, (int)indent, (char)separator, "[iLevelID]", "{0:d}", iLevelID);
            if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
            {
                global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return ret;
            }
                        
            ret = global::tsf4g_tdr_csharp.TdrBufUtil.printVariable(ref destBuf, (int)indent, (char)separator, "[iStatus]", "{0:d}", iStatus);
            if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
            {
                global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return ret;
            }
                        
            ret = global::tsf4g_tdr_csharp.TdrBufUtil.printVariable(ref destBuf, (int)indent, (char)separator, "[iMaxPlayer]", "{0:d}", iMaxPlayer);
            if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
            {
                global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return ret;
            }
                        
            ret = global::tsf4g_tdr_csharp.TdrBufUtil.printVariable(ref destBuf, (int)indent, (char)separator, "[iCurPlayer]", "{0:d}", iCurPlayer);
            if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
            {
                global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return ret;
            }
                        
            ret = global::tsf4g_tdr_csharp.TdrBufUtil.printVariable(ref destBuf, (int)indent, (char)separator, "[ullLastPing]", "{0:d}", ullLastPing);
            if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
            {
                global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return ret;
            }
                        
            ret = global::tsf4g_tdr_csharp.TdrBufUtil.printString(ref destBuf, (int)indent, (char)separator, "[szHost]", ref szHost);
            if (ret != global::tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
            {
                global::tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return ret;
            }
                        
            return ret;
        }                            
        /// <summary>
        /// No field of this type counts as required; this is the value the unpack check compares
        /// against.
        /// </summary>
        public int requiredFieldNum () 
        {
            return 0;
        }
        /// <summary>
        /// Always empty, consistent with there being no required fields to report.
        /// </summary>
        public string getLastLostRequiredFields ()
        {
            return "";
        }
    }
}
