/*
 * Serializes a request carrying an integer version and a local name string into a tagged binary
 * layout, reads it back, and prints it as text. The byte-array packTLV writes a one-byte mode
 * marker (0xAA for variable-length integers, 0x99 for fixed four-byte ones) and reserves a
 * four-byte total length. It then lets the TdrWriteBuf overload emit each field as a tag plus a
 * value, and patches the total in at the end. unpackTLV mirrors this: it reads the marker to pick
 * the integer mode, reads the total, and hands the remaining byte count to the field loop, which
 * also sets the presence bits in has_bits_.
 */
using tsf4g_tdr_csharp;

namespace dorbero
{
    public class C2SCheckVaildReq : tsf4g_tdr_csharp.tsf4g_csharp_interface , tsf4g_tdr_csharp.IPackable , tsf4g_tdr_csharp.IUnpackable
	{
		/// <summary>
		/// The literal 32 used by packTLV as the writeCString cap and by unpackTLV as the length
		/// limit equals this value.
		/// </summary>
		public static readonly uint LENGTH_szLocalName = 32;
		public int iVersion;
		public string szLocalName;	/* 角色名 */


		/// <summary>
		/// Bit 0 of has_bits_ records that field 1 (iVersion) was read; packTLV writes iVersion
		/// whether or not this bit is set.
		/// </summary>
		public void set_has_Version()
		{
			has_bits_[0] |= 0x0000001;
		}
		void clear_has_Version()
		{
			// The uint cast keeps only the low 32 bits of the literal XOR 1, which is 0xFFFFFFFE,
			// so the AND clears bit 0 and leaves the other bits as they were.
			has_bits_[0] &= unchecked((uint)(0xfffffffffffffff ^ 0x0000001));
		}
		public bool has_Version()
		{
			return ( has_bits_[0] & 0x0000001) != 0 ;
		}
		/// <summary>
		/// Bit 1 (value 2) tracks field 2, szLocalName; clear_has_LocalName builds 0xFFFFFFFD the
		/// same way.
		/// </summary>
		public void set_has_LocalName()
		{
			has_bits_[0] |= 0x0000002;
		}
		void clear_has_LocalName()
		{
			has_bits_[0] &= unchecked((uint)(0xfffffffffffffff ^ 0x0000002));
		}
		public bool has_LocalName()
		{
			return ( has_bits_[0] & 0x0000002) != 0 ;
		}
		/// <summary>
		/// One 32-bit word holds the presence bits; this class uses bits 0 and 1.
		/// </summary>
		uint [] has_bits_ = new uint[1];

    	
        /// <summary>
        /// Because this is 0, the lost-required check at the end of the field loop compares 0 with
        /// 0 and passes, even when neither field was present.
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
    	/// szLocalName starts empty rather than null, so a new object already has a string to pack
    	/// and to print.
    	/// </summary>
    	public C2SCheckVaildReq()
		{
		    szLocalName = string.Empty;
		}
        
			public tsf4g_tdr_csharp.TdrError.ErrorType construct()
			{
				return TdrError.ErrorType.TDR_NO_ERROR;
			}
    	
    	
			public TdrError.ErrorType packTLV(ref byte[] buffer, int size, ref int used, bool useVarInt)
		    {
                // size is the writable limit; it may be smaller than the array but not larger.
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
						ret = destBuf.writeUInt8 (0xAA);
					} else {
						ret = destBuf.writeUInt8 (0x99);
					}
			
					if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
						TdrDebug.tdrTrace ();
						return ret;
					}
			
					// The position of the length slot is kept because the total is only known
					// after every field has been written.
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
			
					// used counts everything from the start of the buffer: the marker byte, the
					// four-byte slot and all field bytes. For example, 1 + 4 + 12 field bytes
					// gives 17, which is written into the slot and returned through used.
					used = destBuf.getUsedSize ();
					destBuf.writeInt32 (used, tlvLenPos);
					
					return ret;
            }
			
			/// <summary>
			/// Writes only the fields, in id order, into a TdrWriteBuf the caller has already
			/// positioned. Each tag from makeTag joins the field id with a wire type that the
			/// reader splits again with getFieldId and getTypeId.
			/// </summary>
			public TdrError.ErrorType packTLV(ref TdrWriteBuf destBuf, bool useVarInt)
			{
					TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;
					uint tag;
					// In varint mode iVersion is written with a variable length, otherwise as a
					// fixed four bytes; the type id in the tag matches the chosen encoding.
					if (useVarInt) {
						tag = TdrTLV.makeTag (1, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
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
						tag = TdrTLV.makeTag (1, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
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
					// The name is length-delimited in both modes: a tag, a four-byte byte count,
					// then the string.
					tag = TdrTLV.makeTag (2, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
					ret = destBuf.writeVarUInt32 (tag);
					if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
						TdrDebug.tdrTrace ();
						return ret;
					}
					// oldUsedSize marks the start of the count slot. After writeCString, the
					// difference minus the four slot bytes is the string's byte count; for
					// example, 30 - 20 - 4 = 6, which is written back at the slot.
					int oldUsedSize = destBuf.getUsedSize ();
					ret = destBuf.reserve (sizeof(uint));
					if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
						TdrDebug.tdrTrace ();
						return ret;
					}
			
			
					ret = destBuf.writeCString(ref szLocalName, 32);
					if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
						TdrDebug.tdrTrace ();
						return ret;
					}
					int tagSize = destBuf.getUsedSize()-oldUsedSize-sizeof(uint);
					ret = destBuf.writeUInt32((uint)tagSize, oldUsedSize);
					if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
						TdrDebug.tdrTrace ();
						return ret;
					}
					
					return ret;
            }
			

		    public TdrError.ErrorType unpackTLV(ref byte[] buffer, int size, ref int used)
			    {
			        if ((buffer == null) ||
						(buffer.GetLength(0) == 0) ||
						(size > buffer.GetLength(0)))
				    {
				        TdrDebug.tdrTrace();
						return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
				    }
				
				    // Input shorter than the minimum header cannot hold the marker and the total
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
				
				    // The marker byte selects the integer encoding for the whole message; any
				    // other value fails before a field is read.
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
				
				    // The declared total may not exceed the bytes supplied. A message whose total
				    // is smaller than size is read up to its own length, and used reports how far
				    // the read went.
				    if (size < tlvLen)
				    {
				        TdrDebug.tdrTrace();
						return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
				    }
				    
				    // The body length is the total minus the header already consumed. If the total
				    // equals TLV_MSG_MIN_SIZE, the body length is 0 and the inner unpackTLV
				    // returns TDR_ERR_ARG_IS_NULL.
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
		    /// Reads tag/value pairs until length bytes past the starting position have been
		    /// consumed. Fields may come in any order; a repeated field overwrites the earlier
		    /// value while its presence bit stays set.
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
				        			if(!has_LocalName())
									{
										set_has_LocalName();
									}
									int szLocalName_size_item = 0 ;
				        			ret = srcBuf.readInt32 (ref szLocalName_size_item);
				        		if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
				        			TdrDebug.tdrTrace ();
				        			return ret;
				        		}
				        		// A declared length of 32 or more is refused before any string
				        		// bytes are read, so 31 is the largest length accepted.
				        		if (szLocalName_size_item >= 32) {
				        			TdrDebug.tdrTrace ();
				        			return TdrError.ErrorType.TDR_ERR_STR_LEN_TOO_BIG;
				        		}
								ret = srcBuf.readCString(ref this.szLocalName, szLocalName_size_item);
				        		if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
				        			TdrDebug.tdrTrace ();
				        			return ret;
				        		}
				        		break;
				            // Any id other than 1 or 2 is skipped using the wire type from its
				            // tag, so extra fields do not stop the read.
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
				
				    // The loop stops once the position reaches the end, but a final field can run
				    // past it. For example, a length of 10 with a last field ending at 12 gives
				    // this error.
				    if (srcBuf.getUsedSize() > oldUsedSize + length)
				    {
				    	TdrDebug.tdrTrace();
						return TdrError.ErrorType.TDR_ERR_UNMATCHED_LENGTH;
				    }
				
				    if (hostReadSize < requiredFieldNum())
				    {
				    	TdrDebug.tdrTrace();
						return TdrError.ErrorType.TDR_ERR_LOST_REQUIRED_FIELD;
				    }
				    return ret;
            }
			/// <summary>
			/// Fills a fresh TdrVisualBuf and copies its text into buffer even when a print step
			/// failed, so the caller gets whatever was written before the error.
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
			/// Prints iVersion as a decimal and then szLocalName, each labelled and laid out with
			/// indent and separator; it stops at the first print that fails.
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
			
					ret = TdrBufUtil.printString (ref destBuf, indent, separator,
							"[szLocalName]", ref szLocalName);
					if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
						TdrDebug.tdrTrace ();
						return ret;
					}
					return ret;
            }
    }
}
