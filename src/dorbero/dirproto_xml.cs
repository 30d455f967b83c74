/*
 * Holds size limits and a record of two online counts and a connect URL, which packs to and parses
 * from a tag-length-value form and renders as labelled text. The two integers are written as
 * varints or as fixed 4-byte values depending on the varint flag, which the standalone unpack
 * recovers from the magic byte. The URL is length-delimited text bounded by 64. Packing writes all
 * three fields every time, while unpacking sets a presence bit for each known field it meets and
 * skips other ids by wire type.
 */
using System;

namespace dorbero
{
     public class  MACROS_DIRPROTO
    {
        public const int MAX_DYN_APPATTR_LEN = 100;
        /// <summary>
        /// Same value as the literal 64 that the URL field uses for its write limit and its read
        /// bound.
        /// </summary>
        public const int MAX_CON_URL_LEN = 64;
    }
	

	public class GSBASE : tsf4g_tdr_csharp.tsf4g_csharp_interface, tsf4g_tdr_csharp.IPackable, tsf4g_tdr_csharp.IUnpackable {
		public Int32	iMaxOnline;
		public Int32	iCurrentOnline;
		public string szConnectUrl;
		/// <summary>
		/// Another copy of the URL limit; packTLV and unpackTLV use the literal 64 rather than this
		/// field.
		/// </summary>
		public static readonly uint LENGTH_szConnectUrl = 64;
		/// <summary>
		/// Bit 0 marks iMaxOnline, bit 1 iCurrentOnline and bit 2 szConnectUrl; unpacking sets each
		/// when its tag is read, and packing ignores them.
		/// </summary>
		private UInt32[] has_bits_ = new UInt32[1];
		public GSBASE()
		{
			// The URL starts as an empty string rather than null, so packing or printing a new
			// instance has a string to pass along.
			szConnectUrl = string.Empty;
		}
		public void set_has_MaxOnline() {
			has_bits_[0] |= (UInt32) ( 1 << 0);
		}
		private void clear_has_MaxOnline() {
			has_bits_[0] &=  (UInt32) ~ (1u << 0);
		}
		public bool has_MaxOnline() {
			return ((has_bits_[0] & (UInt32) ( 1 << 0)) != 0);
		}
		public void set_has_CurrentOnline() {
			has_bits_[0] |= (UInt32) ( 1 << 1);
		}
		private void clear_has_CurrentOnline() {
			has_bits_[0] &=  (UInt32) ~ (1u << 1);
		}
		public bool has_CurrentOnline() {
			return ((has_bits_[0] & (UInt32) ( 1 << 1)) != 0);
		}
		public void set_has_ConnectUrl() {
			has_bits_[0] |= (UInt32) ( 1 << 2);
		}
		private void clear_has_ConnectUrl() {
			has_bits_[0] &=  (UInt32) ~ (1u << 2);
		}
		public bool has_ConnectUrl() {
			return ((has_bits_[0] & (UInt32) ( 1 << 2)) != 0);
		}
		/// <summary>
		/// No required fields, so the final check in unpackTLV cannot fail.
		/// </summary>
		public int requiredFieldNum()
		{
			return 0;
		}
		public string getLastLostRequiredFields()
		{
			return "";
		}
		
		public tsf4g_tdr_csharp.TdrError.ErrorType construct()
		{
			return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;
		}
		
		/// <summary>
		/// Uses the same framing as the other records: a magic byte for the encoding, a length slot
		/// back-filled with the total bytes used (magic byte and slot included), then the tagged
		/// fields, with used returning that total. A null or empty array, or a size beyond its
		/// length, is rejected.
		/// </summary>
		public tsf4g_tdr_csharp.TdrError.ErrorType packTLV(ref byte[]buffer, int size, ref int used, bool useVarInt)
		{
			if((null == buffer) || (0 == buffer.GetLength(0)) || size > buffer.GetLength(0)) {
                                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
			}
			
			tsf4g_tdr_csharp.TdrWriteBuf destBuf = new tsf4g_tdr_csharp.TdrWriteBuf(ref buffer, size);
			tsf4g_tdr_csharp.TdrError.ErrorType ret = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;
			
			// 170 marks varint mode and 153 fixed-width; unpackTLV maps them back to the flag.
			if (useVarInt) {
				ret = destBuf.writeUInt8(170);
			}
			else{
				ret = destBuf.writeUInt8(153);
			}
			
        		if (ret != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
                		tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                		return ret;
        		}
			
			int writeTlvLenPos = destBuf.getUsedSize();

			ret = destBuf.reserve(tsf4g_tdr_csharp.TdrTLV.TDR_LENGTH_SIZE);

        		if (ret != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
                		tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                		return ret;
        		}

			ret = packTLV(ref destBuf, useVarInt);
        		if (ret != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
                		tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                		return ret;
        		}
        		// Example: a result of 25 bytes sets used to 25 and stores 25 in the slot after
        		// the magic byte.
        		used = destBuf.getUsedSize();

			destBuf.writeInt32(used, writeTlvLenPos);
        		return ret;
		}
		
		/// <summary>
		/// Writes the three fields in id order into a caller's buffer with no magic byte or outer
		/// length, so the record can be nested. For the integers, the flag chooses both the type id
		/// in the tag and the value encoding, so a reader that skips the field by type id steps
		/// over the right bytes. The URL is always length-delimited.
		/// </summary>
		public tsf4g_tdr_csharp.TdrError.ErrorType packTLV(ref tsf4g_tdr_csharp.TdrWriteBuf destBuf, bool useVarInt)
		{	
			tsf4g_tdr_csharp.TdrError.ErrorType ret = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;
			UInt32	tag;
			{
				if (useVarInt) {
					// Varint mode: a tag with the VARINT type, then the value in variable-length
					// form.
					tag = tsf4g_tdr_csharp.TdrTLV.makeTag(1, tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
					ret = destBuf.writeVarUInt32(tag);
        				if (ret != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
					{ 
            					tsf4g_tdr_csharp.TdrDebug.tdrTrace();
            					return ret;
					}
				ret = destBuf.writeVarInt32(iMaxOnline);
				if (ret != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace();
					return ret;
				}
				}
				else{
					// Fixed mode: a tag with the 4_BYTE type, then exactly four bytes whatever the
					// value.
					tag = tsf4g_tdr_csharp.TdrTLV.makeTag(1, tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
					ret = destBuf.writeVarUInt32(tag);
					if (ret != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
						tsf4g_tdr_csharp.TdrDebug.tdrTrace();
						return ret;
					}

					ret = destBuf.writeInt32(iMaxOnline);
					if (ret != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
						tsf4g_tdr_csharp.TdrDebug.tdrTrace();
						return ret;
					}
				}

			}

			{
				if (useVarInt) {
					tag = tsf4g_tdr_csharp.TdrTLV.makeTag(2, tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
					ret = destBuf.writeVarUInt32(tag);
        				if (ret != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
					{ 
            					tsf4g_tdr_csharp.TdrDebug.tdrTrace();
            					return ret;
					}
				ret = destBuf.writeVarInt32(iCurrentOnline);
				if (ret != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace();
					return ret;
				}
				}
				else{
					tag = tsf4g_tdr_csharp.TdrTLV.makeTag(2, tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
					ret = destBuf.writeVarUInt32(tag);
					if (ret != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
						tsf4g_tdr_csharp.TdrDebug.tdrTrace();
						return ret;
					}

					ret = destBuf.writeInt32(iCurrentOnline);
					if (ret != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
						tsf4g_tdr_csharp.TdrDebug.tdrTrace();
						return ret;
					}
				}

			}

			{
                          tag = tsf4g_tdr_csharp.TdrTLV.makeTag(3, tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
                          ret = destBuf.writeVarUInt32(tag);
                          if (ret != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                          {
                            tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                            return ret;
                          }
          // Slot for the string's byte length, back-filled once writeCString has run.
          int orgLenPos = destBuf.getUsedSize();
          ret = destBuf.reserve(tsf4g_tdr_csharp.TdrTLV.TDR_LENGTH_SIZE);
          if (ret != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)  {
            tsf4g_tdr_csharp.TdrDebug.tdrTrace();
            return ret;
          }
          // writeCString is given the 64 limit; the reader rejects any stored length of 64 or
          // more.
          ret = destBuf.writeCString(ref szConnectUrl, 64);
                if (ret != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
                  tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                  return ret;
                }
          // Example: with the slot at 12 and a used size of 30 afterwards, this gives 30 - 12 -
          // TDR_LENGTH_SIZE bytes of string data.
          int subLen = destBuf.getUsedSize() - orgLenPos -tsf4g_tdr_csharp.TdrTLV.TDR_LENGTH_SIZE;
          ret = destBuf.writeUInt32((UInt32)subLen, orgLenPos);
          if (ret != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return ret;
          }
        }



          return ret;
        }
		
		/// <summary>
		/// Checks the array and size, and requires at least TLV_MSG_MIN_SIZE bytes. It reads the
		/// magic byte to pick varint or fixed decoding and rejects a stored total larger than size.
		/// The fields are then parsed from iLen - TLV_MSG_MIN_SIZE bytes, and used reports the
		/// reader's final position.
		/// </summary>
		public tsf4g_tdr_csharp.TdrError.ErrorType unpackTLV(ref byte[]buffer, int size, ref int used)
		{
        		if((null == buffer) || (0 == buffer.GetLength(0)) || size > buffer.GetLength(0)) {
                		tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                		return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
        		}

			if (size < tsf4g_tdr_csharp.TdrTLV.TLV_MSG_MIN_SIZE) {
                		tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                		return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
        		}

			tsf4g_tdr_csharp.TdrReadBuf srcBuf = new tsf4g_tdr_csharp.TdrReadBuf(ref buffer, size);
			tsf4g_tdr_csharp.TdrError.ErrorType ret = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;

        		byte magic = 0;
        		bool magicMatch = true;

        		ret = srcBuf.readUInt8(ref magic);
        		if (ret != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
                		tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                		return ret;
        		}
        		if (magic == 170) {
                		magicMatch = true;
			} else if (magic == 153) {
                		magicMatch = false;
        		} else {
                		tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                		return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_BAD_TLV_MAGIC;
        		}

			Int32 iLen = 0;
			srcBuf.readInt32(ref iLen);

        		// Example: a stored total of 120 with a size of 100 fails here with
        		// TDR_ERR_SHORT_BUF_FOR_READ.
        		if (size < iLen) {
                		tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                		return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
        		}

			ret = unpackTLV(ref srcBuf, (iLen - tsf4g_tdr_csharp.TdrTLV.TLV_MSG_MIN_SIZE), magicMatch);
        		if (ret != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
                		tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                		return ret;
        		}

        		used = srcBuf.getUsedSize();

			return ret;
		}
		
		/// <summary>
		/// Reads tags until length bytes from the start are consumed, routing ids 1 to 3 into the
		/// fields and skipping all others by wire type. A length of zero or less is rejected up
		/// front.
		/// </summary>
		public tsf4g_tdr_csharp.TdrError.ErrorType unpackTLV(ref tsf4g_tdr_csharp.TdrReadBuf srcBuf, int length, bool useVarInt)
		{
        		if ((null == srcBuf) || (0 >= length)) {
                		tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                		return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_ARG_IS_NULL;
        		}

			tsf4g_tdr_csharp.TdrError.ErrorType ret = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;
        		uint	tag = 0;
        		uint fieldId;
			int	fieldNum = 0;

			int tlvOrgPos = srcBuf.getUsedSize();

			while (srcBuf.getUsedSize() < (tlvOrgPos + length)) {
                		ret = srcBuf.readVarUInt32(ref tag);
                		if (ret != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
                        		tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                        		return ret;
                		}
					fieldId = tsf4g_tdr_csharp.TdrTLV.getFieldId(tag);

                		switch (fieldId) {
		
                  		case 1:
                        	if (!has_MaxOnline()) {
								set_has_MaxOnline();
			 		}
					// Decoding follows the flag taken from the magic byte, not the type id in the
					// tag, so writer and reader must use the same mode.
					if (useVarInt) {
						ret = srcBuf.readVarInt32(ref iMaxOnline);
                        			if (ret != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
                                			tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                                			return ret;
						}
					}
                        		else{
						ret = srcBuf.readInt32(ref iMaxOnline);
						if (ret != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
							tsf4g_tdr_csharp.TdrDebug.tdrTrace();
							return ret;

						}
					}

                      		  	break;
		
                  		case 2:
                        	if (!has_CurrentOnline()) {
								set_has_CurrentOnline();
			 		}
					if (useVarInt) {
						ret = srcBuf.readVarInt32(ref iCurrentOnline);
                        			if (ret != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
                                			tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                                			return ret;
						}
					}
                        		else{
						ret = srcBuf.readInt32(ref iCurrentOnline);
						if (ret != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
							tsf4g_tdr_csharp.TdrDebug.tdrTrace();
							return ret;

						}
					}

                      		  	break;

                  		case 3:
                        	if (!has_ConnectUrl()) {
								set_has_ConnectUrl();
			 		}
                    			Int32 iLen3 = 0;
			    		ret = srcBuf.readInt32(ref iLen3);
					if (ret != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
							tsf4g_tdr_csharp.TdrDebug.tdrTrace();
							return ret;
					}
			    		// Example: a stored length of 63 goes on to readCString, while 64 or more
			    		// fails with TDR_ERR_STR_LEN_TOO_BIG before the string bytes are read.
			    		if (iLen3 >= 64) {
							tsf4g_tdr_csharp.TdrDebug.tdrTrace();
							return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_STR_LEN_TOO_BIG;
			    		}
			    		// iLen3 is the count that packTLV back-filled into the slot for this
			    		// string.
			    		ret = srcBuf.readCString(ref szConnectUrl, iLen3);
						if (ret != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
							tsf4g_tdr_csharp.TdrDebug.tdrTrace();
							return ret;
						}

					    break;

                  		default:
                      			// Unknown ids are skipped by their wire type so the loop can go on
                      			// at the next tag.
                      			uint typeId = tsf4g_tdr_csharp.TdrTLV.getTypeId(tag);
       
                       			ret = tsf4g_tdr_csharp.TdrTLV.skipUnknownFields(ref srcBuf, (tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId)typeId);
                       			if (ret != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
                               			tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                               			return ret;
                       			}
                      			break;
                		}
        		}

			// Ending past the span means a field ran beyond the length the caller gave.
			if (srcBuf.getUsedSize() > (tlvOrgPos + length)){
                		tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                		return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_UNMATCHED_LENGTH;
			}
			// fieldNum stays 0 and requiredFieldNum returns 0, so this branch is not taken for
			// this type.
			if (fieldNum < requiredFieldNum())
			{
                		tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                		return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_LOST_REQUIRED_FIELD;
			}
			return ret;
		}
		
		/// <summary>
		/// Renders into a new visual buffer and returns its text even if a later line failed.
		/// </summary>
		public tsf4g_tdr_csharp.TdrError.ErrorType visualize(ref string buffer, int indent, char separator)
		{
			tsf4g_tdr_csharp.TdrVisualBuf destBuf = new tsf4g_tdr_csharp.TdrVisualBuf();
			tsf4g_tdr_csharp.TdrError.ErrorType ret =	visualize(ref destBuf, indent, separator);
	
			buffer = destBuf.getVisualBuf();
			return ret;
		}
		
		/// <summary>
		/// Prints the two counts as decimal integers and then the URL, all at the given indent; the
		/// first failure stops output and is returned.
		/// </summary>
		public tsf4g_tdr_csharp.TdrError.ErrorType visualize(ref tsf4g_tdr_csharp.TdrVisualBuf destBuf, int indent, char separator)
		{
			tsf4g_tdr_csharp.TdrError.ErrorType ret = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;
			ret = tsf4g_tdr_csharp.TdrBufUtil.printVariable(ref destBuf, indent, separator, "[iMaxOnline]", "{0:d}", iMaxOnline);
                        if (ret !=  tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
                        {
                                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                                return ret;
                        }
			ret = tsf4g_tdr_csharp.TdrBufUtil.printVariable(ref destBuf, indent, separator, "[iCurrentOnline]", "{0:d}", iCurrentOnline);
                        if (ret !=  tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
                        {
                                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                                return ret;
                        }
	 		ret =  tsf4g_tdr_csharp.TdrBufUtil.printString(ref destBuf, indent, separator, "[szConnectUrl]", ref szConnectUrl);
	 		if (ret !=  tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
    			{ 
            			tsf4g_tdr_csharp.TdrDebug.tdrTrace();
            			return ret;
    			}

            		return ret;
      }
	}
}
