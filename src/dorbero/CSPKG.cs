/*
 * Serializes and parses a two-part record, a head and a body, in a tag-length-value form, and
 * renders it as indented text. Packing to a byte array writes a magic byte chosen by the varint
 * flag and reserves a length slot. It then writes field 1 (head) and field 2 (body), each as a
 * length-delimited nested record, and back-fills the total size. Unpacking reverses this: the
 * magic byte sets varint mode, and tagged fields are read until the declared span is used up. The
 * body's pack and visualize calls receive stHead.iCmd, and unpacking writes the body's returned
 * selector back into stHead.iCmd.
 */
using System;
namespace dorbero
{
	public class CsPkg : tsf4g_tdr_csharp.tsf4g_csharp_interface, tsf4g_tdr_csharp.IPackable, tsf4g_tdr_csharp.IUnpackable {
		public CsPkgHead stHead;
		public CsPkgBody stBody;
		/// <summary>
		/// Bit 0 records the head and bit 1 the body; unpacking sets bit 0 when field 1 is read,
		/// and packTLV writes both fields without consulting these bits.
		/// </summary>
		private UInt32[] has_bits_ = new UInt32[1];
		/// <summary>
		/// Both parts are allocated here, so pack, unpack and visualize can call into them straight
		/// away.
		/// </summary>
		public CsPkg()
		{
			stHead = new CsPkgHead();
			stBody = new CsPkgBody();
		}
		public void set_has_Head() {
			has_bits_[0] |= (UInt32) ( 1 << 0);
		}
		private void clear_has_Head() {
			// The shift is done on a uint before complementing, so the mask keeps every bit except
			// the one being cleared.
			has_bits_[0] &=  (UInt32) ~ (1u << 0);
		}
		public bool has_Head() {
			return ((has_bits_[0] & (UInt32) ( 1 << 0)) != 0);
		}
		public void set_has_Body() {
			has_bits_[0] |= (UInt32) ( 1 << 1);
		}
		private void clear_has_Body() {
			has_bits_[0] &=  (UInt32) ~ (1u << 1);
		}
		public bool has_Body() {
			return ((has_bits_[0] & (UInt32) ( 1 << 1)) != 0);
		}
		/// <summary>
		/// Zero required fields, and unpackTLV compares a counter that starts at 0 against this, so
		/// that final check does not fail for this type.
		/// </summary>
		public int requiredFieldNum()
		{
			return 0;
		}
		/// <summary>
		/// Always returns an empty string, as there are no required fields to report.
		/// </summary>
		public string getLastLostRequiredFields()
		{
			return "";
		}
		
		/// <summary>
		/// No setup beyond the constructor; it reports success unconditionally.
		/// </summary>
		public tsf4g_tdr_csharp.TdrError.ErrorType construct()
		{
			return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;
		}
		
		/// <summary>
		/// Packs a standalone message into a raw byte array: one magic byte, a length slot, then
		/// the tagged fields. On success, used is the total byte count including the magic byte and
		/// the slot, and that same total is written into the slot, which is what the byte-array
		/// unpackTLV reads back as iLen. A null or empty array, or a size larger than the array, is
		/// rejected before anything is written.
		/// </summary>
		public tsf4g_tdr_csharp.TdrError.ErrorType packTLV(ref byte[]buffer, int size, ref int used, bool useVarInt)
		{
			if((null == buffer) || (0 == buffer.GetLength(0)) || size > buffer.GetLength(0)) {
                                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
			}
			
			tsf4g_tdr_csharp.TdrWriteBuf destBuf = new tsf4g_tdr_csharp.TdrWriteBuf(ref buffer, size);
			tsf4g_tdr_csharp.TdrError.ErrorType ret = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;
			
			// The magic byte records the integer encoding so the reader can recover it: 170 for
			// varint mode and 153 for fixed-width, matching the check in unpackTLV.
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
			
			// Remember where the length slot starts; it can be filled only after all fields are
			// written and the final size is known.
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
        		// Example: if the fields end at byte 40 of the buffer, used becomes 40 and 40 is
        		// stored in the slot just after the magic byte.
        		used = destBuf.getUsedSize();

			destBuf.writeInt32(used, writeTlvLenPos);
        		return ret;
		}
		
		/// <summary>
		/// Writes the fields into an existing write buffer with no magic byte or outer length,
		/// which is how this record is nested inside a parent. Each field is a varint tag (field id
		/// plus length-delimited type), a reserved length slot, the nested payload, and then the
		/// back-filled slot. The head is always written before the body, and any failure returns at
		/// once, leaving the buffer partly written.
		/// </summary>
		public tsf4g_tdr_csharp.TdrError.ErrorType packTLV(ref tsf4g_tdr_csharp.TdrWriteBuf destBuf, bool useVarInt)
		{	
			tsf4g_tdr_csharp.TdrError.ErrorType ret = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;
			UInt32	tag;

			{
                          tag = tsf4g_tdr_csharp.TdrTLV.makeTag(1, tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
                          ret = destBuf.writeVarUInt32(tag);
                          if (ret != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                          {
                            tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                            return ret;
                          }
          int orgLenPos = destBuf.getUsedSize();
          ret = destBuf.reserve(tsf4g_tdr_csharp.TdrTLV.TDR_LENGTH_SIZE);
          if (ret != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)  {
            tsf4g_tdr_csharp.TdrDebug.tdrTrace();
            return ret;
          }
          ret = stHead.packTLV(ref destBuf, useVarInt);
          if (ret != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return ret;
          }
          // The payload length counts only bytes after the slot: with the slot at 10 and a used
          // size of 30, this is 30 - 10 - TDR_LENGTH_SIZE.
          int subLen = destBuf.getUsedSize() - orgLenPos -tsf4g_tdr_csharp.TdrTLV.TDR_LENGTH_SIZE;
          ret = destBuf.writeUInt32((UInt32)subLen, orgLenPos);
          if (ret != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return ret;
          }
        }

			{
                          tag = tsf4g_tdr_csharp.TdrTLV.makeTag(2, tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
                          ret = destBuf.writeVarUInt32(tag);
                          if (ret != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) 
                          {
                            tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                            return ret;
                          }
          int orgLenPos = destBuf.getUsedSize();
          ret = destBuf.reserve(tsf4g_tdr_csharp.TdrTLV.TDR_LENGTH_SIZE);
          if (ret != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)  {
            tsf4g_tdr_csharp.TdrDebug.tdrTrace();
            return ret;
          }
          // stHead.iCmd, widened to long, is passed as the body's first argument; unpacking writes
          // the matching value back into iCmd.
          ret = stBody.packTLV((long)(stHead.iCmd), ref destBuf, useVarInt);
          if (ret != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return ret;
          }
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
		/// Parses a standalone message produced by the byte-array packTLV. Size must be at least
		/// TLV_MSG_MIN_SIZE, the first byte must be one of the two magic values, and the stored
		/// total must not exceed size. The fields are then parsed from iLen - TLV_MSG_MIN_SIZE
		/// bytes, and used reports how far the reader advanced.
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
        		// The magic byte, not a caller flag, decides varint mode for every nested field.
        		if (magic == 170) {
                		magicMatch = true;
			} else if (magic == 153) {
                		magicMatch = false;
        		} else {
                		tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                		return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_BAD_TLV_MAGIC;
        		}

			// iLen is the total that packTLV stored, including the magic byte and the slot;
			// TLV_MSG_MIN_SIZE is subtracted below to get the span handed to the field parser.
			Int32 iLen = 0;
			srcBuf.readInt32(ref iLen);

        		// Example: a stored total of 80 in a 64-byte input is rejected here instead of
        		// being used as the parse span.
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
		/// Reads tagged fields until exactly length bytes past the starting position are consumed.
		/// Field 1 fills stHead and field 2 fills stBody. Any other id is skipped using the wire
		/// type in its tag, so parsing continues past it. A length of zero or less is rejected with
		/// TDR_ERR_ARG_IS_NULL.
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

			// Positions are absolute in the reader, so the end is tlvOrgPos + length; for example,
			// start 5 and length 20 stops at 25.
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
        				// Presence is recorded as soon as the tag is seen, even when the nested
        				// length turns out to be zero.
        				if (!has_Head()) {
               					set_has_Head();
				}
        			Int32 iLen1 = 0;
        			ret = srcBuf.readInt32(ref iLen1);
                        	if (ret != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
                                	tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                                	return ret;
				}
                       		// A zero or negative nested length skips the call and leaves stHead as
                       		// it was.
                       		if (iLen1 > 0) {
                               		ret = stHead.unpackTLV(ref srcBuf, iLen1, useVarInt);
                               		if (ret != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
                                        	tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                                        	return ret;
                               		}
				}

                      		  	break;
		
                  		case 2:
					Int32 iLen2 = 0;
        			ret = srcBuf.readInt32(ref iLen2);
                        	if (ret != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
                                	tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                                	return ret;
				}
                       		if (iLen2 > 0) {
					// The body reports its selector through selectElem2, and that value is written
					// into stHead.iCmd.
					long selectElem2 = 0;
                               		ret = stBody.unpackTLV(ref selectElem2, ref srcBuf, iLen2, useVarInt);
                               		if (ret != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
                                        	tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                                        	return ret;
                               		}
						stHead.iCmd = (int)selectElem2;
				}

                      		  	break;

                  		default:
                      			// The type id in the tag tells the skipper how to step over a
                      			// field it cannot decode.
                      			uint typeId = tsf4g_tdr_csharp.TdrTLV.getTypeId(tag);
       
                       			ret = tsf4g_tdr_csharp.TdrTLV.skipUnknownFields(ref srcBuf, (tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId)typeId);
                       			if (ret != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
                               			tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                               			return ret;
                       			}
                      			break;
                		}
        		}

			// Ending past the span means a nested field ran beyond the length the caller gave.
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
		/// Renders into a fresh visual buffer and returns its text even when rendering stopped part
		/// way with an error.
		/// </summary>
		public tsf4g_tdr_csharp.TdrError.ErrorType visualize(ref string buffer, int indent, char separator)
		{
			tsf4g_tdr_csharp.TdrVisualBuf destBuf = new tsf4g_tdr_csharp.TdrVisualBuf();
			tsf4g_tdr_csharp.TdrError.ErrorType ret =	visualize(ref destBuf, indent, separator);
	
			buffer = destBuf.getVisualBuf();
			return ret;
		}
		
		/// <summary>
		/// Prints a label line for each part, followed by that part's own fields. A negative indent
		/// is passed to children unchanged, while a non-negative one grows by one per level; for
		/// example, indent 0 prints the labels at 0 and the head's fields at 1.
		/// </summary>
		public tsf4g_tdr_csharp.TdrError.ErrorType visualize(ref tsf4g_tdr_csharp.TdrVisualBuf destBuf, int indent, char separator)
		{
			tsf4g_tdr_csharp.TdrError.ErrorType ret = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;
			ret = tsf4g_tdr_csharp.TdrBufUtil.printVariable(ref destBuf, indent, separator, "[stHead]", true);
	 		if (ret !=  tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
    			{ 
            			tsf4g_tdr_csharp.TdrDebug.tdrTrace();
            			return ret;
    			}
			if(0 > indent) {
    				ret = stHead.visualize(ref destBuf, indent, separator);
 			} else {
    				ret = stHead.visualize(ref destBuf, (indent+1), separator);
 			}
			if (ret !=  tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
    			{ 
            			tsf4g_tdr_csharp.TdrDebug.tdrTrace();
            			return ret;
    			}
			ret = tsf4g_tdr_csharp.TdrBufUtil.printVariable(ref destBuf, indent, separator, "[stBody]", true);
	 		if (ret !=  tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
    			{ 
            			tsf4g_tdr_csharp.TdrDebug.tdrTrace();
            			return ret;
    			}

			// The body's rendering receives the head's iCmd, the same value packTLV passes when
			// writing the body.
			long rpmPickResult = stHead.iCmd;
			if(0 > indent) {
    				ret = stBody.visualize(rpmPickResult, ref destBuf, indent, separator);
 			} else {
    				ret = stBody.visualize(rpmPickResult, ref destBuf, (indent+1), separator);
 			}
			if (ret !=  tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
    			{ 
            			tsf4g_tdr_csharp.TdrDebug.tdrTrace();
            			return ret;
    			}
            return ret;
      }
	}
}
