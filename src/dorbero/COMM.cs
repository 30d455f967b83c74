/*
 * Packs a fixed-capacity byte buffer and its used length (iLen) into a tag-length-value format and
 * reads it back. There are two capacities, 8192 and 32768 bytes, and the code is otherwise the
 * same. The byte-array packTLV writes a one-byte magic that selects varint or fixed four-byte
 * integers, reserves a four-byte total-size slot, lets the TdrWriteBuf overload write field 1
 * (iLen) and, when iLen is positive, field 2 (the bytes), then back-fills the size. The byte-array
 * unpackTLV reads that header, picks the same integer mode from the magic, and hands the body
 * length to the TdrReadBuf overload. That overload walks tags until the body is used up, setting
 * has-bits as fields arrive and skipping unknown ids.
 */
using System;
using tsf4g_tdr_csharp;

namespace dorbero {
	/// <summary>
	/// Holds up to 8192 bytes in szBuf, allocated by the constructor; iLen says how many leading
	/// bytes count and must lie in 0..8192 for packTLV and visualize to succeed.
	/// </summary>
	public class CsBuf8192 : tsf4g_csharp_interface , IPackable , IUnpackable {
		public CsBuf8192 () {
			szBuf = new sbyte[8192];
		}

		/// <summary>
		/// Does no work and always reports success; the constructor has already allocated szBuf.
		/// </summary>
		public TdrError.ErrorType construct () {
			return TdrError.ErrorType.TDR_NO_ERROR;
		}

		/// <summary>
		/// Top-level pack: size is the usable prefix of buffer and must not exceed its length. On
		/// success used is the whole message length, header included; a 1-byte magic plus 4-byte
		/// size slot and a 10-byte body give used = 15, and that same value is written into the
		/// size slot.
		/// </summary>
		public TdrError.ErrorType packTLV (ref byte[] buffer, int size, ref int used, bool useVarInt) {
		  if (null == buffer || 0 == buffer.GetLength(0) || size > buffer.GetLength(0)) {
		    TdrDebug.tdrTrace();
		    return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
		  }

		  TdrWriteBuf destBuf = new TdrWriteBuf(ref buffer, size);
		  TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;
		  // 170 marks varint encoding and 153 marks fixed four-byte encoding; unpackTLV reads this
		  // byte back to choose the same mode and rejects any other value.
		  if (useVarInt) {
		    ret = destBuf.writeUInt8((byte)170);
		  } else {
		    ret = destBuf.writeUInt8((byte)153);
		  }

		  if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
		    TdrDebug.tdrTrace();
		    return ret;
		  }

		  // Remembers where the size slot starts so it can be patched once the body has been
		  // written, since varint sizes are not known in advance.
		  int usedOffset = destBuf.getUsedSize();
		  ret = destBuf.reserve(4);
		  if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
		    TdrDebug.tdrTrace();
		    return ret;
		  }

		  ret = packTLV(ref destBuf, useVarInt);
		  if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
		    TdrDebug.tdrTrace();
		    return ret;
		  }

		  // The stored total counts everything from the magic byte on, not just the body.
		  used = destBuf.getUsedSize();
		  destBuf.writeInt32(used, usedOffset);

		  return ret;
		}
		/// <summary>
		/// Writes the body at destBuf's current position. Field 1 is always written, so a packed
		/// body is never empty; field 2 is written only when iLen is positive, so iLen = 0 yields a
		/// body holding field 1 alone.
		/// </summary>
		public TdrError.ErrorType packTLV (ref TdrWriteBuf destBuf, bool useVarInt) {
		  TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;

		  if (useVarInt) {
		    UInt32 fieldTag = TdrTLV.makeTag(1, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT );
		    ret = destBuf.writeVarUInt32(fieldTag);
		    if (TdrError.ErrorType.TDR_NO_ERROR != ret) 
		    { 
		      TdrDebug.tdrTrace();
		      return ret; 
		    } 
		    ret = destBuf.writeVarInt32(this.iLen);
		    if (TdrError.ErrorType.TDR_NO_ERROR != ret) 
		    { 
		      TdrDebug.tdrTrace();
		      return ret; 
		    } 
		  } else {
		    UInt32 fieldTag = TdrTLV.makeTag(1, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE );
		    ret = destBuf.writeVarUInt32(fieldTag);
		    if (TdrError.ErrorType.TDR_NO_ERROR != ret) 
		    { 
		      TdrDebug.tdrTrace();
		      return ret; 
		    } 
		    ret = destBuf.writeInt32(this.iLen);
		    if (TdrError.ErrorType.TDR_NO_ERROR != ret) 
		    { 
		      TdrDebug.tdrTrace();
		      return ret; 
		    } 
		  }
		  // These range checks run after iLen has been written, so destBuf already holds field 1
		  // when either error is returned.
		  if (this.iLen < 0) {
		    TdrDebug.tdrTrace();
		    return TdrError.ErrorType.TDR_ERR_MINUS_REFER_VALUE;
		  }

		  // 8192 matches the szBuf allocation, which keeps the BlockCopy below inside the array.
		  if (this.iLen > 8192) {
		    TdrDebug.tdrTrace();
		    return TdrError.ErrorType.TDR_ERR_REFER_SURPASS_COUNT;
		  }

		  if (this.iLen > 0) {
		    UInt32 fieldTag = TdrTLV.makeTag(2, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
		    ret = destBuf.writeVarUInt32(fieldTag);
		    if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
		      TdrDebug.tdrTrace();
		      return ret;
		    }
		  
		    // The field-2 length is a fixed four-byte int even in varint mode; the inner unpackTLV
		    // reads it with readInt32 to match.
		    int lenFieldOffset = destBuf.getUsedSize();
		    ret = destBuf.reserve(4);
		    if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
		      TdrDebug.tdrTrace();
		      return ret;
		    }
		  
		    int tmpSize;
		    
		  
		    if (this.iLen > 0) {
		              int tmpLength = (int)(this.iLen);
		      // BlockCopy copies raw bytes, so an sbyte of -1 lands in the byte copy as 255; only
		      // the first iLen bytes of szBuf are sent.
		      byte[] tmpUInt8 = new byte[tmpLength];
		      System.Buffer.BlockCopy(this.szBuf, 0, tmpUInt8, 0, tmpLength);
		      
		      TdrBufUtil.covertBytesOrder(tmpUInt8, 1);
		      ret = destBuf.writeBytes(ref tmpUInt8, tmpLength);
		      if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
		        TdrDebug.tdrTrace();
		        return ret;
		      }
		    }

		    // Back-fills the length as the bytes written after the slot: with iLen = 3, three data
		    // bytes follow it, so tmpSize = 3.
		    tmpSize = destBuf.getUsedSize() - (lenFieldOffset) - 4;
		    ret = destBuf.writeInt32(tmpSize, lenFieldOffset);
		    if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
		      TdrDebug.tdrTrace();
		      return ret;
		    }
		  }

		  return ret;
		}

		/// <summary>
		/// Top-level unpack: expects the header written by the byte-array packTLV at the start of
		/// buffer and, on success, sets used to the read position reached.
		/// </summary>
		public TdrError.ErrorType unpackTLV (ref byte[] buffer, int size, ref int used) {
		  if (null == buffer || 0 == buffer.GetLength(0) || size > buffer.GetLength(0)) {
		    TdrDebug.tdrTrace();
		    return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
		  }  

		  // Guarantees room for the header before the magic byte and size are read.
		  if (size < TdrTLV.TLV_MSG_MIN_SIZE) {
		    TdrDebug.tdrTrace();
		    return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
		  }

		  TdrReadBuf srcBuf = new TdrReadBuf(ref buffer, size);
		  TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;

		  byte magicType = 0;
		  bool useVarInt = true;


		  ret = srcBuf.readUInt8(ref magicType);
		  if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
		    TdrDebug.tdrTrace();
		    return ret;
		  }

		  if (170 == magicType) {
		    useVarInt = true;
		  } else if (153 == magicType){
		        useVarInt = false;
		  } else {
		        TdrDebug.tdrTrace();
		        return TdrError.ErrorType.TDR_ERR_BAD_TLV_MAGIC;
		  }

		  Int32 dataSize = 0;
		  srcBuf.readInt32(ref dataSize);

		  // A stored total larger than size is refused, so the body walk stays within the caller's
		  // stated length.
		  if (size < dataSize) {
		    TdrDebug.tdrTrace();
		     return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
		  }

		  // The stored total includes the header, so TLV_MSG_MIN_SIZE is taken off to give the
		  // body length the inner loop must consume.
		  ret = unpackTLV(ref srcBuf, (dataSize - TdrTLV.TLV_MSG_MIN_SIZE), useVarInt);
		  if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
		          TdrDebug.tdrTrace();
		          return ret;
		  }
		  used = (int)srcBuf.getUsedSize();
		  return ret;
		}

		/// <summary>
		/// Reads fields from srcBuf's current position until length bytes are consumed. A length of
		/// zero or less returns TDR_ERR_ARG_IS_NULL, the same code as a null srcBuf. Fields may
		/// arrive in any order or repeat, and a repeated field overwrites the earlier value.
		/// </summary>
		public TdrError.ErrorType unpackTLV (ref TdrReadBuf srcBuf, Int32 length, bool useVarInt) {
		  if (null == srcBuf || length <= 0) {
		    TdrDebug.tdrTrace();
		    return TdrError.ErrorType.TDR_ERR_ARG_IS_NULL;
		  }

		  TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;
		  UInt32 fieldTag = 0;
		  UInt32 fieldId = 0;
		  int lostRequiredFieldNum = 0;

		  // Start position; the loop ends at canbeRead + length, so a body embedded mid-buffer is
		  // measured from where it begins.
		  int canbeRead = srcBuf.getUsedSize();

		  while (srcBuf.getUsedSize() < (canbeRead + length)) {
		    ret = srcBuf.readVarUInt32(ref fieldTag);
		    if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
		      TdrDebug.tdrTrace();
		      return ret;
		    }

		    fieldId = TdrTLV.getFieldId(fieldTag);

		    // Ids match the tags packTLV writes: 1 carries iLen, 2 carries the bytes.
		    switch (fieldId) {
		      case 1: {
		        if (!this.has_Len()) {
		          this.set_has_Len();
		        }
		        // The mode comes from the magic byte, so iLen only decodes correctly when read in
		        // the mode it was packed with.
		        if (useVarInt) {
		          ret = srcBuf.readVarInt32(ref this.iLen);
		          if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
		            TdrDebug.tdrTrace();
		            return ret;
		          }

		        } else {
		          ret = srcBuf.readInt32(ref this.iLen);
		          if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
		            TdrDebug.tdrTrace();
		            return ret;
		          }
		        }
		        break;
		      }
		      case 2: {

		        if (!this.has_Buf()) {
		          this.set_has_Buf();
		        }

		        Int32 length11 = 0;
		        ret = srcBuf.readInt32(ref length11);
		        if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
		          TdrDebug.tdrTrace();
		          return ret;
		        }

		        // A zero length is an error, which agrees with packTLV never writing field 2 for
		        // iLen = 0.
		        if (length11 == 0) { 
		          TdrDebug.tdrTrace();
		          return TdrError.ErrorType.TDR_ERR_NULL_ARRAY;
		        }

		        // Out-of-range lengths are refused before allocating, so at most 8192 bytes reach
		        // szBuf.
		        if (length11 < 0 || length11 > 8192) {
		          TdrDebug.tdrTrace();
		          return TdrError.ErrorType.TDR_ERR_REFER_SURPASS_COUNT;
		        }

		        srcBuf.getUsedSize();
		        int tmpLength = (int)length11;

		        {
		                  byte[] szBufArray = new byte[tmpLength];
		                  ret = srcBuf.readBytes(ref szBufArray, tmpLength) ;
		                  if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
		                    TdrDebug.tdrTrace();
		                    return ret;
		                  }
		          
		                  TdrBufUtil.covertBytesOrder(szBufArray, 1);
		         
		          // Overwrites only the first tmpLength bytes of szBuf; later bytes keep their
		          // earlier contents, and iLen comes from field 1, not from this length.
		          System.Buffer.BlockCopy(szBufArray, 0, this.szBuf, 0, tmpLength);
		        }
		
		        break;
		      }
		      default: {
		        //handle unknown field
		        UInt32 wiredType = TdrTLV.getTypeId(fieldTag);
		        // Unknown ids are skipped by the wire type in their tag, so extra fields do not
		        // stop decoding.
		        ret = TdrTLV.skipUnknownFields(ref srcBuf, (TdrTLV.TdrTLVTypeId)wiredType);
		        if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
		          TdrDebug.tdrTrace();
		          return ret;
		        }
		        break;
		      }
		    }
		  }


		  // The loop checks the position only before each tag, so a last field running past the
		  // body end is caught here.
		  if (srcBuf.getUsedSize() > (canbeRead + length)) {
		    TdrDebug.tdrTrace();
		    return TdrError.ErrorType.TDR_ERR_UNMATCHED_LENGTH;
		  }

		  // requiredFieldNum returns 0 and lostRequiredFieldNum stays 0, so this check never fails
		  // for this type.
		  if (lostRequiredFieldNum < this.requiredFieldNum()) {
		    TdrDebug.tdrTrace();
		    return TdrError.ErrorType.TDR_ERR_LOST_REQUIRED_FIELD;
		  }

		  return ret;
		}

		/// <summary>
		/// Hands back the text gathered so far even when the inner call returns an error.
		/// </summary>
		public TdrError.ErrorType visualize(ref string buffer, int indent, char separator) {
		  TdrVisualBuf destBuf = new TdrVisualBuf();
		  TdrError.ErrorType ret = visualize(ref destBuf, indent, separator);
		  buffer = destBuf.getVisualBuf();

		  return ret;
		}

		/// <summary>
		/// Writes the iLen line; only when iLen is in range does it add an array line with count
		/// iLen, each of the first iLen bytes as two-digit hex, and a trailing separator. Negative
		/// sbytes print as their two's-complement byte, so -1 shows as 0xff.
		/// </summary>
		public TdrError.ErrorType visualize(ref TdrVisualBuf destBuf, int indent, char separator) {
		  TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;

		  ret = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[iLen]", "{0:d}",this.iLen );
		  if (TdrError.ErrorType.TDR_NO_ERROR != ret) { 
		    TdrDebug.tdrTrace();
		    return ret; 
		  }

		   

		  if (this.iLen < 0) {
		    TdrDebug.tdrTrace();
		    return TdrError.ErrorType.TDR_ERR_MINUS_REFER_VALUE;
		  }

		  if (this.iLen > 8192) {
		    TdrDebug.tdrTrace();
		    return TdrError.ErrorType.TDR_ERR_REFER_SURPASS_COUNT;
		  }

		  
		  ret = TdrBufUtil.printArray(ref destBuf,indent,separator,"[szBuf]",this.iLen);
		  if (TdrError.ErrorType.TDR_NO_ERROR != ret) { 
		    TdrDebug.tdrTrace();
		    return ret; 
		  }
		  for (int i = 0; i < this.iLen; i++) { 

		    ret = destBuf.sprintf("0x{0:x2}",this.szBuf[i]);
		    if (TdrError.ErrorType.TDR_NO_ERROR != ret) { 
		      TdrDebug.tdrTrace();
		      return ret; 
		    } 
		  } 

		  ret = destBuf.sprintf("{0}", separator);
		  if (TdrError.ErrorType.TDR_NO_ERROR != ret) { 
		    TdrDebug.tdrTrace();
		    return ret; 
		  } 
		  return ret; 
		}



			
		public Int32  iLen;	
		public sbyte[] szBuf;	
		/// <summary>
		/// Presence bits set by unpackTLV: 0x1 once field 1 is read, 0x2 once field 2 is read;
		/// packTLV does not consult them.
		/// </summary>
		private UInt32[] has_bits_ = new UInt32[1];
		public void set_has_Len(){ this.has_bits_[0] |= (UInt32)0x1; }
		private void clear_has_Len(){ this.has_bits_[0] &= ~(UInt32)0x1; }
		public bool has_Len(){ return (this.has_bits_[0] & (UInt32)0x1) != 0; }
		public void set_has_Buf(){ this.has_bits_[0] |= (UInt32)0x2; }
		private void clear_has_Buf(){ this.has_bits_[0] &= ~(UInt32)0x2; }
		public bool has_Buf(){ return (this.has_bits_[0] & (UInt32)0x2) != 0; }

		/// <summary>
		/// This type declares no required fields, so the count is zero.
		/// </summary>
		public int requiredFieldNum() {
		  int count = 0;

		  return count;
		}

		public string getLastLostRequiredFields(){
		  return "";
		}
	}

	/// <summary>
	/// Same layout and wire format as CsBuf8192, but szBuf holds 32768 bytes and iLen must lie in
	/// 0..32768.
	/// </summary>
	public class CsBuf32768 : tsf4g_csharp_interface , IPackable , IUnpackable {
		public CsBuf32768 () {
			szBuf = new sbyte[32768];
		}

		public TdrError.ErrorType construct () {
			return TdrError.ErrorType.TDR_NO_ERROR;
		}

		/// <summary>
		/// Top-level pack for the larger buffer: with iLen = 0 only field 1 follows the five header
		/// bytes, so used is 5 plus that field's tag and value.
		/// </summary>
		public TdrError.ErrorType packTLV (ref byte[] buffer, int size, ref int used, bool useVarInt) {
		  if (null == buffer || 0 == buffer.GetLength(0) || size > buffer.GetLength(0)) {
		    TdrDebug.tdrTrace();
		    return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
		  }

		  TdrWriteBuf destBuf = new TdrWriteBuf(ref buffer, size);
		  TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;
		  if (useVarInt) {
		    ret = destBuf.writeUInt8((byte)170);
		  } else {
		    ret = destBuf.writeUInt8((byte)153);
		  }

		  if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
		    TdrDebug.tdrTrace();
		    return ret;
		  }

		  // Offset of the size slot, patched after the body is written.
		  int usedOffset = destBuf.getUsedSize();
		  ret = destBuf.reserve(4);
		  if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
		    TdrDebug.tdrTrace();
		    return ret;
		  }

		  ret = packTLV(ref destBuf, useVarInt);
		  if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
		    TdrDebug.tdrTrace();
		    return ret;
		  }

		  used = destBuf.getUsedSize();
		  destBuf.writeInt32(used, usedOffset);

		  return ret;
		}
		/// <summary>
		/// As in the smaller class, field 2 is left out when iLen is 0.
		/// </summary>
		public TdrError.ErrorType packTLV (ref TdrWriteBuf destBuf, bool useVarInt) {
		  TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;

		  if (useVarInt) {
		    UInt32 fieldTag = TdrTLV.makeTag(1, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT );
		    ret = destBuf.writeVarUInt32(fieldTag);
		    if (TdrError.ErrorType.TDR_NO_ERROR != ret) 
		    { 
		      TdrDebug.tdrTrace();
		      return ret; 
		    } 
		    ret = destBuf.writeVarInt32(this.iLen);
		    if (TdrError.ErrorType.TDR_NO_ERROR != ret) 
		    { 
		      TdrDebug.tdrTrace();
		      return ret; 
		    } 
		  } else {
		    UInt32 fieldTag = TdrTLV.makeTag(1, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE );
		    ret = destBuf.writeVarUInt32(fieldTag);
		    if (TdrError.ErrorType.TDR_NO_ERROR != ret) 
		    { 
		      TdrDebug.tdrTrace();
		      return ret; 
		    } 
		    ret = destBuf.writeInt32(this.iLen);
		    if (TdrError.ErrorType.TDR_NO_ERROR != ret) 
		    { 
		      TdrDebug.tdrTrace();
		      return ret; 
		    } 
		  }
		  if (this.iLen < 0) {
		    TdrDebug.tdrTrace();
		    return TdrError.ErrorType.TDR_ERR_MINUS_REFER_VALUE;
		  }

		  // 32768 matches the szBuf allocation, which keeps the BlockCopy below inside the array.
		  if (this.iLen > 32768) {
		    TdrDebug.tdrTrace();
		    return TdrError.ErrorType.TDR_ERR_REFER_SURPASS_COUNT;
		  }

		  if (this.iLen > 0) {
		    UInt32 fieldTag = TdrTLV.makeTag(2, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
		    ret = destBuf.writeVarUInt32(fieldTag);
		    if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
		      TdrDebug.tdrTrace();
		      return ret;
		    }
		  
		    // Fixed four-byte length slot for field 2, independent of useVarInt.
		    int lenFieldOffset = destBuf.getUsedSize();
		    ret = destBuf.reserve(4);
		    if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
		      TdrDebug.tdrTrace();
		      return ret;
		    }
		  
		    int tmpSize;
		    

		    if (this.iLen > 0) {
		              int tmpLength = (int)(this.iLen);
		      byte[] tmpUInt8 = new byte[tmpLength];
		      System.Buffer.BlockCopy(this.szBuf, 0, tmpUInt8, 0, tmpLength);
		      
		      TdrBufUtil.covertBytesOrder(tmpUInt8, 1);
		      ret = destBuf.writeBytes(ref tmpUInt8, tmpLength);
		      if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
		        TdrDebug.tdrTrace();
		        return ret;
		      }
		    }

		    // With iLen = 32768 all of szBuf follows the slot, so tmpSize = 32768, the largest
		    // length this field carries.
		    tmpSize = destBuf.getUsedSize() - (lenFieldOffset) - 4;
		    ret = destBuf.writeInt32(tmpSize, lenFieldOffset);
		    if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
		      TdrDebug.tdrTrace();
		      return ret;
		    }
		  }

		  return ret;
		}

		/// <summary>
		/// Top-level unpack; reads the magic byte and stored total, then parses the body and sets
		/// used to the position reached.
		/// </summary>
		public TdrError.ErrorType unpackTLV (ref byte[] buffer, int size, ref int used) {
		  if (null == buffer || 0 == buffer.GetLength(0) || size > buffer.GetLength(0)) {
		    TdrDebug.tdrTrace();
		    return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
		  }  

		  if (size < TdrTLV.TLV_MSG_MIN_SIZE) {
		    TdrDebug.tdrTrace();
		    return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
		  }

		  TdrReadBuf srcBuf = new TdrReadBuf(ref buffer, size);
		  TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;

		  byte magicType = 0;
		  bool useVarInt = true;


		  ret = srcBuf.readUInt8(ref magicType);
		  if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
		    TdrDebug.tdrTrace();
		    return ret;
		  }

		  if (170 == magicType) {
		    useVarInt = true;
		  } else if (153 == magicType){
		        useVarInt = false;
		  } else {
		        TdrDebug.tdrTrace();
		        return TdrError.ErrorType.TDR_ERR_BAD_TLV_MAGIC;
		  }

		  Int32 dataSize = 0;
		  srcBuf.readInt32(ref dataSize);

		  if (size < dataSize) {
		    TdrDebug.tdrTrace();
		     return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
		  }

		  // Subtracts the header size from the stored total to get the body length.
		  ret = unpackTLV(ref srcBuf, (dataSize - TdrTLV.TLV_MSG_MIN_SIZE), useVarInt);
		  if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
		          TdrDebug.tdrTrace();
		          return ret;
		  }
		  used = (int)srcBuf.getUsedSize();
		  return ret;
		}

		/// <summary>
		/// Same field walk as the smaller class; a length of zero or less is refused before any
		/// read.
		/// </summary>
		public TdrError.ErrorType unpackTLV (ref TdrReadBuf srcBuf, Int32 length, bool useVarInt) {
		  if (null == srcBuf || length <= 0) {
		    TdrDebug.tdrTrace();
		    return TdrError.ErrorType.TDR_ERR_ARG_IS_NULL;
		  }

		  TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;
		  UInt32 fieldTag = 0;
		  UInt32 fieldId = 0;
		  int lostRequiredFieldNum = 0;

		  int canbeRead = srcBuf.getUsedSize();

		  while (srcBuf.getUsedSize() < (canbeRead + length)) {
		    ret = srcBuf.readVarUInt32(ref fieldTag);
		    if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
		      TdrDebug.tdrTrace();
		      return ret;
		    }

		    fieldId = TdrTLV.getFieldId(fieldTag);

		    switch (fieldId) {
		      case 1: {
		        if (!this.has_Len()) {
		          this.set_has_Len();
		        }
		        if (useVarInt) {
		          ret = srcBuf.readVarInt32(ref this.iLen);
		          if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
		            TdrDebug.tdrTrace();
		            return ret;
		          }

		        } else {
		          ret = srcBuf.readInt32(ref this.iLen);
		          if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
		            TdrDebug.tdrTrace();
		            return ret;
		          }
		        }
		        break;
		      }
		      case 2: {

		        if (!this.has_Buf()) {
		          this.set_has_Buf();
		        }

		        Int32 length11 = 0;
		        ret = srcBuf.readInt32(ref length11);
		        if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
		          TdrDebug.tdrTrace();
		          return ret;
		        }

		        if (length11 == 0) { 
		          TdrDebug.tdrTrace();
		          return TdrError.ErrorType.TDR_ERR_NULL_ARRAY;
		        }

		        // Caps the copy at 32768 bytes, the size of szBuf.
		        if (length11 < 0 || length11 > 32768) {
		          TdrDebug.tdrTrace();
		          return TdrError.ErrorType.TDR_ERR_REFER_SURPASS_COUNT;
		        }

		        srcBuf.getUsedSize();
		        int tmpLength = (int)length11;

		        {
		                  byte[] szBufArray = new byte[tmpLength];
		                  ret = srcBuf.readBytes(ref szBufArray, tmpLength) ;
		                  if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
		                    TdrDebug.tdrTrace();
		                    return ret;
		                  }
		          
		                  TdrBufUtil.covertBytesOrder(szBufArray, 1);
		         
		          // Only the first tmpLength bytes of szBuf change, and iLen is not updated from
		          // this length.
		          System.Buffer.BlockCopy(szBufArray, 0, this.szBuf, 0, tmpLength);
		        }
		
		        break;
		      }
		      default: {
		        //handle unknown field
		        UInt32 wiredType = TdrTLV.getTypeId(fieldTag);
		        // Skips ids other than 1 and 2 by their wire type.
		        ret = TdrTLV.skipUnknownFields(ref srcBuf, (TdrTLV.TdrTLVTypeId)wiredType);
		        if (TdrError.ErrorType.TDR_NO_ERROR != ret) {
		          TdrDebug.tdrTrace();
		          return ret;
		        }
		        break;
		      }
		    }
		  }


		  // Reports a field that ran past the body end.
		  if (srcBuf.getUsedSize() > (canbeRead + length)) {
		    TdrDebug.tdrTrace();
		    return TdrError.ErrorType.TDR_ERR_UNMATCHED_LENGTH;
		  }

		  if (lostRequiredFieldNum < this.requiredFieldNum()) {
		    TdrDebug.tdrTrace();
		    return TdrError.ErrorType.TDR_ERR_LOST_REQUIRED_FIELD;
		  }

		  return ret;
		}

		public TdrError.ErrorType visualize(ref string buffer, int indent, char separator) {
		  TdrVisualBuf destBuf = new TdrVisualBuf();
		  TdrError.ErrorType ret = visualize(ref destBuf, indent, separator);
		  buffer = destBuf.getVisualBuf();

		  return ret;
		}

		/// <summary>
		/// Prints iLen, then, when it is in range, the first iLen bytes as hex followed by the
		/// separator.
		/// </summary>
		public TdrError.ErrorType visualize(ref TdrVisualBuf destBuf, int indent, char separator) {
		  TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;

		  ret = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[iLen]", "{0:d}",this.iLen );
		  if (TdrError.ErrorType.TDR_NO_ERROR != ret) { 
		    TdrDebug.tdrTrace();
		    return ret; 
		  }

		   

		  if (this.iLen < 0) {
		    TdrDebug.tdrTrace();
		    return TdrError.ErrorType.TDR_ERR_MINUS_REFER_VALUE;
		  }

		  if (this.iLen > 32768) {
		    TdrDebug.tdrTrace();
		    return TdrError.ErrorType.TDR_ERR_REFER_SURPASS_COUNT;
		  }

		  
		  ret = TdrBufUtil.printArray(ref destBuf,indent,separator,"[szBuf]",this.iLen);
		  if (TdrError.ErrorType.TDR_NO_ERROR != ret) { 
		    TdrDebug.tdrTrace();
		    return ret; 
		  }
		  for (int i = 0; i < this.iLen; i++) { 

		    ret = destBuf.sprintf("0x{0:x2}",this.szBuf[i]);
		    if (TdrError.ErrorType.TDR_NO_ERROR != ret) { 
		      TdrDebug.tdrTrace();
		      return ret; 
		    } 
		  } 

		  ret = destBuf.sprintf("{0}", separator);
		  if (TdrError.ErrorType.TDR_NO_ERROR != ret) { 
		    TdrDebug.tdrTrace();
		    return ret; 
		  } 
		  return ret; 
		}



			
		public Int32  iLen;	
		public sbyte[] szBuf;	
		/// <summary>
		/// Bit 0x1 marks field 1 read and 0x2 marks field 2 read by unpackTLV.
		/// </summary>
		private UInt32[] has_bits_ = new UInt32[1];
		public void set_has_Len(){ this.has_bits_[0] |= (UInt32)0x1; }
		private void clear_has_Len(){ this.has_bits_[0] &= ~(UInt32)0x1; }
		public bool has_Len(){ return (this.has_bits_[0] & (UInt32)0x1) != 0; }
		public void set_has_Buf(){ this.has_bits_[0] |= (UInt32)0x2; }
		private void clear_has_Buf(){ this.has_bits_[0] &= ~(UInt32)0x2; }
		public bool has_Buf(){ return (this.has_bits_[0] & (UInt32)0x2) != 0; }

		public int requiredFieldNum() {
		  int count = 0;

		  return count;
		}

		public string getLastLostRequiredFields(){
		  return "";
		}
	}
}
