/*
 * Serializes a room list request of three integers (version, room id and count) into a tagged
 * binary layout, reads it back, and prints it as text. The byte-array packTLV writes a mode
 * marker, reserves a four-byte total, hands the three fields to the TdrWriteBuf overload and then
 * patches the total in. unpackTLV reads the marker to choose between variable-length and fixed
 * four-byte integers, checks the total against the input size and runs the field loop, which
 * records in has_bits_ each field it meets. Writer and reader rely on the same field ids, 1, 2 and
 * 3.
 */
using tsf4g_tdr_csharp;

namespace dorbero
{
    public class C2SRoomListReq : tsf4g_tdr_csharp.tsf4g_csharp_interface , tsf4g_tdr_csharp.IPackable , tsf4g_tdr_csharp.IUnpackable
	{
		/// <summary>
		/// Each integer travels under its own field id: iVersion is 1, iRoomID is 2 and iCount is
		/// 3.
		/// </summary>
		public int iVersion;
		public int iRoomID;
		public int iCount;	/* 人数 */

		/// <summary>
		/// Bits 0, 1 and 2 (values 1, 2 and 4) of has_bits_ mark iVersion, iRoomID and iCount as
		/// read; packTLV ignores them and writes all three fields.
		/// </summary>
		public void set_has_Version()
		{
			has_bits_[0] |= 0x0000001;
		}
		void clear_has_Version()
		{
			// The uint cast keeps the low 32 bits of the literal XOR 1, which is 0xFFFFFFFE,
			// clearing just bit 0; the masks for bits 1 and 2 come out as 0xFFFFFFFD and
			// 0xFFFFFFFB.
			has_bits_[0] &= unchecked((uint)(0xfffffffffffffff ^ 0x0000001));
		}
		public bool has_Version()
		{
			return ( has_bits_[0] & 0x0000001) != 0 ;
		}
		public void set_has_RoomID()
		{
			has_bits_[0] |= 0x0000002;
		}
		void clear_has_RoomID()
		{
			has_bits_[0] &= unchecked((uint)(0xfffffffffffffff ^ 0x0000002));
		}
		public bool has_RoomID()
		{
			return ( has_bits_[0] & 0x0000002) != 0 ;
		}
		public void set_has_Count()
		{
			has_bits_[0] |= 0x0000004;
		}
		void clear_has_Count()
		{
			has_bits_[0] &= unchecked((uint)(0xfffffffffffffff ^ 0x0000004));
		}
		public bool has_Count()
		{
			return ( has_bits_[0] & 0x0000004) != 0 ;
		}
		/// <summary>
		/// A single word is enough for the three presence bits.
		/// </summary>
		uint [] has_bits_ = new uint[1];

    	
        /// <summary>
        /// With 0 required fields, a message that omits fields still decodes; the missing ones keep
        /// whatever value the object already held, which is 0 for a new object.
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
    	/// Nothing needs setting up: the three ints start at 0, and there is no string or array
    	/// field.
    	/// </summary>
    	public C2SRoomListReq()
		{
		}
        
			public tsf4g_tdr_csharp.TdrError.ErrorType construct()
			{
				return TdrError.ErrorType.TDR_NO_ERROR;
			}
    	
    	
			/// <summary>
			/// Returns TDR_ERR_INVALID_BUFFER_PARAMETER for a null or empty array, or when size
			/// claims more room than the array has.
			/// </summary>
			public TdrError.ErrorType packTLV(ref byte[] buffer, int size, ref int used, bool useVarInt)
		    {
                if ((null == buffer) ||
					(0 == buffer.GetLength(0)) ||
					(size > buffer.GetLength(0)))
					{
						TdrDebug.tdrTrace();
						return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
					}
			
					TdrWriteBuf destBuf = new TdrWriteBuf(ref buffer,size);
					TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;
			
					//pack tag and value
					if (useVarInt) {
						// 0xAA marks variable-length integers and 0x99 marks fixed four-byte ones;
						// unpackTLV reads this byte first to pick the matching decoder.
						ret = destBuf.writeUInt8 (0xAA);
					} else {
						ret = destBuf.writeUInt8 (0x99);
					}
			
					if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
						TdrDebug.tdrTrace ();
						return ret;
					}
			
					// The total is unknown until the fields are written, so four bytes are held
					// open here and filled at the end.
					int tlvLenPos = destBuf.getUsedSize ();
					ret = destBuf.reserve (sizeof(int));
					if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
						TdrDebug.tdrTrace ();
						return ret;
					}
			
					ret = packTLV (ref destBuf, useVarInt);
					if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
						TdrDebug.tdrTrace ();
						return ret;
					}
			
					// Worked example in fixed mode: a 1-byte marker, a 4-byte length, then three
					// fields of a tag plus 4 bytes each. With one-byte tags that is 1 + 4 + 3 × 5
					// = 20, which is stored at tlvLenPos and returned in used.
					used = destBuf.getUsedSize ();
					destBuf.writeInt32 (used, tlvLenPos);
					
					return ret;
            }
			
			/// <summary>
			/// Emits fields 1, 2 and 3 in that order with no header; every field takes its encoding
			/// from the same useVarInt, so one message never mixes varint and fixed integers.
			/// </summary>
			public TdrError.ErrorType packTLV(ref TdrWriteBuf destBuf, bool useVarInt)
			{
					TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;
			
					// A varint keeps small values short, while the fixed form takes four bytes;
					// the tag's type id is set to match the encoding actually written.
					if (useVarInt) {
						uint tag = TdrTLV.makeTag (1, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
						ret = destBuf.writeVarUInt32 (tag);
						if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
							TdrDebug.tdrTrace ();
							return ret;
						}
						ret = destBuf.writeVarInt32 (iVersion);
						if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
							TdrDebug.tdrTrace ();
							return ret;
						}
					} else {
						uint tag = TdrTLV.makeTag (1, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
						ret = destBuf.writeVarUInt32 (tag);
						if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
							TdrDebug.tdrTrace ();
							return ret;
						}
						ret = destBuf.writeInt32 (iVersion);
						if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
							TdrDebug.tdrTrace ();
							return ret;
						}
					}
			
					if (useVarInt) {
						uint tag = TdrTLV.makeTag (2, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
						ret = destBuf.writeVarUInt32 (tag);
						if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
							TdrDebug.tdrTrace ();
							return ret;
						}
						ret = destBuf.writeVarInt32 (iRoomID);
						if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
							TdrDebug.tdrTrace ();
							return ret;
						}
					} else {
						uint tag = TdrTLV.makeTag (2, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
						ret = destBuf.writeVarUInt32 (tag);
						if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
							TdrDebug.tdrTrace ();
							return ret;
						}
						ret = destBuf.writeInt32 (iRoomID);
						if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
							TdrDebug.tdrTrace ();
							return ret;
						}
					}
			
					if (useVarInt) {
						uint tag = TdrTLV.makeTag (3, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
						ret = destBuf.writeVarUInt32 (tag);
						if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
							TdrDebug.tdrTrace ();
							return ret;
						}
						ret = destBuf.writeVarInt32 (iCount);
						if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
							TdrDebug.tdrTrace ();
							return ret;
						}
					} else {
						uint tag = TdrTLV.makeTag (3, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
						ret = destBuf.writeVarUInt32 (tag);
						if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
							TdrDebug.tdrTrace ();
							return ret;
						}
						ret = destBuf.writeInt32 (iCount);
						if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
							TdrDebug.tdrTrace ();
							return ret;
						}
					}
			
					return ret;
            }
			

		    /// <summary>
		    /// Validates the array, reads the header and then decodes the fields; used is assigned
		    /// only when every step succeeds.
		    /// </summary>
		    public TdrError.ErrorType unpackTLV(ref byte[] buffer, int size, ref int used)
			    {
			        if ((buffer == null) ||
						(buffer.GetLength(0) == 0) ||
						(size > buffer.GetLength(0)))
				    {
				        TdrDebug.tdrTrace();
						return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
				    }
				
				    // Below TLV_MSG_MIN_SIZE there is no room for the marker byte and the total
				    // length.
				    if (size < TdrTLV.TLV_MSG_MIN_SIZE)
				    {
				        TdrDebug.tdrTrace();
						return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
				    }
				
				    TdrReadBuf srcBuf = new TdrReadBuf(ref buffer,size);
				    TdrError.ErrorType  ret = TdrError.ErrorType.TDR_NO_ERROR;
				    byte tlvMagic = 0;
				    bool  useVarInt = true;
				
				    ret = srcBuf.readUInt8(ref tlvMagic);
				    if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
				    	TdrDebug.tdrTrace();
						return ret;
					}
				
				    // An unknown marker stops the read with TDR_ERR_BAD_TLV_MAGIC before the
				    // length is looked at.
				    if (0xAA == tlvMagic)
				    {
				        useVarInt = true;
				    }
				    else if (0x99 == tlvMagic)
				    {
				        useVarInt = false;
				    }
				    else{
				    	TdrDebug.tdrTrace();
				    	return TdrError.ErrorType.TDR_ERR_BAD_TLV_MAGIC;
				    }
				
				    int tlvLen = 0;
				    srcBuf.readInt32(ref tlvLen);
				
				    // Rejects a total larger than the supplied size, for example a header claiming
				    // 20 bytes in a 15-byte read.
				    if (size < tlvLen)
				    {
				        TdrDebug.tdrTrace();
						return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
				    }
				    
				    // TLV_MSG_MIN_SIZE is subtracted because the total also counts the marker and
				    // length bytes, which are already behind the read position.
				    ret = unpackTLV(ref srcBuf, tlvLen - TdrTLV.TLV_MSG_MIN_SIZE, useVarInt);
				    if (TdrError.ErrorType.TDR_NO_ERROR != ret)
				    {
				    	TdrDebug.tdrTrace();
						return ret;
				    }
				    used = srcBuf.getUsedSize();
            		return ret;
            }
            

		    /// <summary>
		    /// Reads fields until the position is length bytes past where it started. A length of 0
		    /// or less is refused with TDR_ERR_ARG_IS_NULL, so a body with no fields cannot be read
		    /// here.
		    /// </summary>
		    public TdrError.ErrorType unpackTLV(ref TdrReadBuf srcBuf, int length, bool useVarInt)
			    {
			        if (null == srcBuf || 0 >= length)
				    {
				        TdrDebug.tdrTrace();
						return TdrError.ErrorType.TDR_ERR_ARG_IS_NULL;
				    }
				
				    TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;
				    uint tag = 0;
				    uint fieldId = 0;
				    int hostReadSize = 0;
				    int oldUsedSize = srcBuf.getUsedSize();
				
				    // Fields are matched by id, not by position, so their order on the wire does
				    // not matter; a field that appears twice leaves the later value.
				    while (srcBuf.getUsedSize() < oldUsedSize + length)
				    {
				        ret = srcBuf.readVarUInt32(ref tag);
				        if (TdrError.ErrorType.TDR_NO_ERROR != ret)
				        {
				            TdrDebug.tdrTrace();
				            return ret;
				        }
				
				        fieldId = TdrTLV.getFieldId(tag);
				
				        switch (fieldId)
				        {
				            case 1:
				        			if(!has_Version())
									{
										set_has_Version();
									}
				        			// The encoding comes from useVarInt, set by the marker, not
				        			// from the tag's type id, so each integer is read the way the
				        			// whole message was packed.
				        			if (useVarInt) {
										ret = srcBuf.readVarInt32 (ref this.iVersion);
										if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
											TdrDebug.tdrTrace ();
											return ret;
										}
				        		} else {
										ret = srcBuf.readInt32 (ref this.iVersion);
										if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
											TdrDebug.tdrTrace ();
											return ret;
										}
				        		}
				        		break;
				            case 2:
				        			if(!has_RoomID())
									{
										set_has_RoomID();
									}
				        			if (useVarInt) {
										ret = srcBuf.readVarInt32 (ref this.iRoomID);
										if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
											TdrDebug.tdrTrace ();
											return ret;
										}
				        		} else {
										ret = srcBuf.readInt32 (ref this.iRoomID);
										if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
											TdrDebug.tdrTrace ();
											return ret;
										}
				        		}
				        		break;
				            case 3:
				        			if(!has_Count())
									{
										set_has_Count();
									}
				        			if (useVarInt) {
										ret = srcBuf.readVarInt32 (ref this.iCount);
										if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
											TdrDebug.tdrTrace ();
											return ret;
										}
				        		} else {
										ret = srcBuf.readInt32 (ref this.iCount);
										if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
											TdrDebug.tdrTrace ();
											return ret;
										}
				        		}
				        		break;
				            // Ids other than 1 to 3 are passed over by the size their type id
				            // implies, and the known fields read so far stay as decoded.
				            default:
				                uint typeId = TdrTLV.getTypeId(tag);
				                ret = TdrTLV.skipUnknownFields(ref srcBuf, (TdrTLV.TdrTLVTypeId)typeId);
				                if (TdrError.ErrorType.TDR_NO_ERROR != ret)
				                {
				                    TdrDebug.tdrTrace();
				                    return ret;
				                }
				                break;
				        }
				    }
				
				    // Catches a last field that ends beyond the body, since the loop condition
				    // only stops once the position reaches or passes the end.
				    if (srcBuf.getUsedSize() > oldUsedSize + length)
				    {
				    	TdrDebug.tdrTrace();
						return TdrError.ErrorType.TDR_ERR_UNMATCHED_LENGTH;
				    }
				
				    // hostReadSize stays 0 and requiredFieldNum returns 0, so for this message the
				    // comparison is 0 < 0 and returns no error.
				    if (hostReadSize < requiredFieldNum())
				    {
				    	TdrDebug.tdrTrace();
						return TdrError.ErrorType.TDR_ERR_LOST_REQUIRED_FIELD;
				    }
				    return ret;
            }
			/// <summary>
			/// Builds the dump in a new TdrVisualBuf and hands its text back through buffer
			/// whatever ret is.
			/// </summary>
			public TdrError.ErrorType visualize(ref string buffer, int indent, char separator)
			{
					TdrVisualBuf destBuf = new TdrVisualBuf();
					TdrError.ErrorType ret = this.visualize(ref destBuf, indent,
							separator);
					buffer = destBuf.getVisualBuf();
					return ret;
            }
			
			/// <summary>
			/// Prints the three integers in field-id order as decimals under their bracketed names;
			/// the first print error ends the dump and is returned.
			/// </summary>
			public TdrError.ErrorType visualize(ref TdrVisualBuf destBuf, int indent, char separator)
			{
					TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;
			
					ret = TdrBufUtil.printVariable (ref destBuf, indent, separator,
							"[iVersion]", "{0:d}", iVersion);
					if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
						TdrDebug.tdrTrace ();
						return ret;
					}
			
					ret = TdrBufUtil.printVariable (ref destBuf, indent, separator,
							"[iRoomID]", "{0:d}", iRoomID);
					if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
						TdrDebug.tdrTrace ();
						return ret;
					}
			
					ret = TdrBufUtil.printVariable (ref destBuf, indent, separator,
							"[iCount]", "{0:d}", iCount);
					if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
						TdrDebug.tdrTrace ();
						return ret;
					}
					return ret;
            }
    }
}
