/*
 * Serializes and parses a message holding a user id, a last-login value and a name bounded by
 * LENGTH_szName, in a tag-length-value layout that uses either variable-length or fixed-width
 * integers. The byte-array packTLV writes a one-byte marker and a 4-byte total length around the
 * field body, which the TdrWriteBuf overload produces. The byte-array unpackTLV reads that header
 * back and passes the body length to the TdrReadBuf overload. That overload fills the fields and
 * sets a presence bit in has_bits_ for each field it sees. visualize renders the three fields as
 * text.
 */
using tsf4g_tdr_csharp;

namespace dorbero{
public class S2CInitRsp : tsf4g_csharp_interface, IPackable, IUnpackable
{
	public ulong ullUid ;
	public ulong ullLastLogin ;
	public string szName ;
	/// <summary>
	/// Upper bound passed to writeCString when packing; unpacking refuses a stored name length of
	/// 32 or more.
	/// </summary>
	public static readonly uint LENGTH_szName = 32 ;
	/// <summary>
	/// Bit 0 of has_bits_ marks that field 1 (ullUid) was present; bits 1 and 2 do the same for
	/// ullLastLogin and szName.
	/// </summary>
	public void set_has_Uid()
	{
		has_bits_[0] |= (uint)(1U<<0);
		
	}
	
	private void clear_has_Uid()
	{
		has_bits_[0] &= (uint)(~(1U<<0));
	}
	
	public bool has_Uid()
	{
		return (has_bits_[0] & (uint)(1U<<0)) != 0;
	}
	
	public void set_has_LastLogin()
	{
		has_bits_[0] |= (uint)(1U<<1);
		
	}
	
	private void clear_has_LastLogin()
	{
		has_bits_[0] &= (uint)(~(1U<<1));
	}
	
	public bool has_LastLogin()
	{
		return (has_bits_[0] & (uint)(1U<<1)) != 0;
	}
	
	public void set_has_Name()
	{
		has_bits_[0] |= (uint)(1U<<2);
		
	}
	
	private void clear_has_Name()
	{
		has_bits_[0] &= (uint)(~(1U<<2));
	}
	
	public bool has_Name()
	{
		return (has_bits_[0] & (uint)(1U<<2)) != 0;
	}
	/// <summary>
	/// No field is required, so the required-field check at the end of unpackTLV cannot fail,
	/// because num starts at 0 and 0 &lt; 0 is false.
	/// </summary>
	public int requiredFieldNum() {
		return 0;
	}
	
	public string getLastLostRequiredFields()
	{
		return "";
	}
	
	/// <summary>
	/// One 32-bit word holds all three presence bits; packTLV writes every field whatever these
	/// bits say.
	/// </summary>
	private uint[] has_bits_ = new uint[1];
	
	/// <summary>
	/// Starts szName as empty rather than null, so a freshly built object already has a name value
	/// to pack or visualize.
	/// </summary>
	public S2CInitRsp () {
		szName = string.Empty;
	
	}
	
	public TdrError.ErrorType construct() {
		return TdrError.ErrorType.TDR_NO_ERROR;
	}
	
	/// <summary>
	/// Writes a whole message: marker 0xAA for variable-length integers or 0x99 for fixed-width
	/// ones, then a 4-byte length slot, then the body. Null, empty or too-small arrays are refused
	/// before anything is written.
	/// </summary>
	public TdrError.ErrorType packTLV(ref byte[] buffer, int size, ref int used, bool useVarInt) {
		if (null == buffer || buffer.GetLength(0) == 0 || size > buffer.GetLength(0)) {
            TdrDebug.tdrTrace();
            return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
        }
		
		TdrWriteBuf destBuf = new TdrWriteBuf(ref buffer, size);
		TdrError.ErrorType iRet = TdrError.ErrorType.TDR_NO_ERROR;
		
		if ( useVarInt ) {
			iRet = destBuf.writeUInt8( 0xAA );
		}
		else {
			iRet = destBuf.writeUInt8( 0x99 );
		}
		
		if ( TdrError.ErrorType.TDR_NO_ERROR != iRet ) {
            TdrDebug.tdrTrace();
			return iRet;
		}
		
		// Offset just after the marker byte, where the total length is stored once the body size
		// is known.
		int positionFied  = destBuf.getUsedSize();
		
		// 留出Length的空间
		iRet = destBuf.reserve(4);
		if ( TdrError.ErrorType.TDR_NO_ERROR != iRet ){
            TdrDebug.tdrTrace();
			return iRet;			
		}
		
		iRet = packTLV( ref destBuf, useVarInt );
		if ( TdrError.ErrorType.TDR_NO_ERROR != iRet ) {
            TdrDebug.tdrTrace();
			return iRet;		
		}
		
		// used counts every byte written, marker and slot included; for example 1 + 4 + a 20-byte
		// body gives 25, and that same 25 is stored in the slot for the reader to check against
		// its buffer size.
		used = destBuf.getUsedSize();
		
		// 写入实际长度
		destBuf.writeInt32(used, positionFied );
		
		return iRet;
	}
		
	/// <summary>
	/// Writes only the body: for each field a varint tag built from field number and wire type,
	/// then the value, always in the order 1, 2, 3.
	/// </summary>
	public TdrError.ErrorType packTLV(ref TdrWriteBuf destBuf, bool useVarInt) {
		TdrError.ErrorType iRet = TdrError.ErrorType.TDR_NO_ERROR;

		// With varints, the 64-bit id takes only as many bytes as its value needs; otherwise it is
		// tagged as 8-byte and written at full width. The tag itself is a varint in both modes.
		if ( useVarInt ) {
			// 变长TLV
			uint iTag = TdrTLV.makeTag(1, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT );
	        iRet = destBuf.writeVarUInt32(iTag); 
	        if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
				TdrDebug.tdrTrace();
				return iRet;
			}
			
	        iRet = destBuf.writeVarUInt64(ullUid); 
	        if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
				TdrDebug.tdrTrace();
				return iRet;
			}
		}
		else {
			uint iTag = TdrTLV.makeTag(1, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_8_BYTE );
	        iRet = destBuf.writeVarUInt32(iTag); 
	        if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
				TdrDebug.tdrTrace();
				return iRet;
			}
			
	        iRet = destBuf.writeUInt64(ullUid); 
	        if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
				TdrDebug.tdrTrace();
				return iRet;
			}
		}

		// Field 2 uses the same two encodings as field 1.
		if ( useVarInt ) {
			// 变长TLV
			uint iTag = TdrTLV.makeTag(2, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT );
	        iRet = destBuf.writeVarUInt32(iTag); 
	        if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
				TdrDebug.tdrTrace();
				return iRet;
			}
			
	        iRet = destBuf.writeVarUInt64(ullLastLogin); 
	        if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
				TdrDebug.tdrTrace();
				return iRet;
			}
		}
		else {
			uint iTag = TdrTLV.makeTag(2, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_8_BYTE );
	        iRet = destBuf.writeVarUInt32(iTag); 
	        if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
				TdrDebug.tdrTrace();
				return iRet;
			}
			
	        iRet = destBuf.writeUInt64(ullLastLogin); 
	        if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
				TdrDebug.tdrTrace();
				return iRet;
			}
		}
		// The name is length-delimited, and its length is only known after the string is written,
		// so a 4-byte slot is reserved first and filled in afterwards.
		uint iTag3 = TdrTLV.makeTag(3, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED );
        iRet = destBuf.writeVarUInt32(iTag3);  //Tag3
        if ( TdrError.ErrorType.TDR_NO_ERROR != iRet ) {
			TdrDebug.tdrTrace();
			return iRet;
		}		

		int name_pos3 = destBuf.getUsedSize();
		iRet = destBuf.reserve(4);
		if ( TdrError.ErrorType.TDR_NO_ERROR != iRet ) {
			TdrDebug.tdrTrace();
			return iRet;
		}
		// Any error from writeCString stops packing and is returned unchanged.
		iRet = destBuf.writeCString(ref szName,(int)LENGTH_szName );
		if ( TdrError.ErrorType.TDR_NO_ERROR != iRet ) {
			TdrDebug.tdrTrace();
			return iRet;
		}
		// Bytes written by the string alone; for example, a slot at offset 30 and a used size of
		// 37 give 37 - 30 - 4 = 3.
		int name_len3 = destBuf.getUsedSize() - name_pos3 - 4;

		iRet = destBuf.writeUInt32((uint)name_len3, name_pos3);
		if ( TdrError.ErrorType.TDR_NO_ERROR != iRet ) {
			TdrDebug.tdrTrace();
			return iRet;
		}
		return iRet;
	}
	
	// 解包本身
	public TdrError.ErrorType unpackTLV(ref byte[] buffer, int size, ref int used ) {
		// Parses output of the byte-array packTLV: the buffer checks come first, then the header,
		// then the body.
		if (null == buffer || buffer.GetLength(0) == 0 || size > buffer.GetLength(0)) {
            TdrDebug.tdrTrace();
            return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
        }
		
		//至少要能读出TLV的长度
		if ( size < TdrTLV.TLV_MSG_MIN_SIZE ) {
            TdrDebug.tdrTrace();
			return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
		}
		
		TdrReadBuf srcBuf = new TdrReadBuf(ref buffer, size);
		TdrError.ErrorType iRet = TdrError.ErrorType.TDR_NO_ERROR;
		
		byte iMagic = 0;
		
		bool useVarInt = false;
		
		//读取magic
		iRet = srcBuf.readUInt8( ref iMagic);
		if ( TdrError.ErrorType.TDR_NO_ERROR != iRet ) {
            TdrDebug.tdrTrace();
			return iRet;
		}
		
		// The marker decides how integer fields are decoded; any other byte fails with
		// BAD_TLV_MAGIC.
		if (0xAA == iMagic) {
			useVarInt = true;
		}
		else if ( 0x99 == iMagic) {
			useVarInt = false;
		}
		else {
            TdrDebug.tdrTrace();
			return TdrError.ErrorType.TDR_ERR_BAD_TLV_MAGIC;
		}
		
		
		int positionLength = 0;
		// packTLV stores the total size including the header, so that total must fit in size; the
		// body length passed on is the total minus TdrTLV.TLV_MSG_MIN_SIZE.
		srcBuf.readInt32( ref positionLength );
		if ( size < positionLength ) {
            TdrDebug.tdrTrace();
			return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
		}
		
		//解码message体
		iRet = unpackTLV(ref srcBuf, positionLength - TdrTLV.TLV_MSG_MIN_SIZE, useVarInt);
		if ( TdrError.ErrorType.TDR_NO_ERROR != iRet ) 
        {
            TdrDebug.tdrTrace();
			return iRet;
		}
		
		// Bytes consumed, counted from the start of the buffer.
		used = srcBuf.getUsedSize();
		
		return iRet;
	}
	
	// 解包本身
	public TdrError.ErrorType unpackTLV(ref TdrReadBuf srcBuf, int length, bool useVarInt )
	{
		// A non-positive body length is refused, so a body with no fields cannot be parsed;
		// packTLV always writes all three fields, so its own output passes.
		if (null == srcBuf || length <= 0) {
            TdrDebug.tdrTrace();
			return TdrError.ErrorType.TDR_ERR_ARG_IS_NULL;
		}
		
		TdrError.ErrorType iRet = TdrError.ErrorType.TDR_NO_ERROR;
		
		uint tagName = 0;
		uint iFieldId = 0;
		int num = 0;
		// Offset where the body starts; the loop runs until length bytes past it have been
		// consumed.
		int usedSize = srcBuf.getUsedSize();

		//反复读取TLV，直到读取的长度达到Length为止
	    while( srcBuf.getUsedSize() < usedSize + length ) 
	    {
	    	// 读取tag名称id
	    	iRet = srcBuf.readVarUInt32(ref tagName);
	    	if ( TdrError.ErrorType.TDR_NO_ERROR !=  iRet ) {
				TdrDebug.tdrTrace();
				return iRet;
			}
	    	// For known fields only the field number matters; how the value is read comes from
	    	// useVarInt, not from the tag.
	    	iFieldId = TdrTLV.getFieldId(tagName);
	    	
	    	switch (iFieldId) 
	    	{
				case 1:{
				    
				    // A repeated field is read again and overwrites the earlier value, and its
				    // presence bit stays set.
				    if(!has_Uid()) {
				        set_has_Uid();
				    }

					if (useVarInt) {
						iRet = srcBuf.readVarUInt64(ref ullUid);
						if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
							TdrDebug.tdrTrace();
							return iRet;
						}
					} else {
						iRet = srcBuf.readUInt64(ref ullUid);
						if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
							TdrDebug.tdrTrace();
							return iRet;
						}
					}
					break;
				}
				case 2:{
				    
				    if(!has_LastLogin()) {
				        set_has_LastLogin();
				    }

					if (useVarInt) {
						iRet = srcBuf.readVarUInt64(ref ullLastLogin);
						if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
							TdrDebug.tdrTrace();
							return iRet;
						}
					} else {
						iRet = srcBuf.readUInt64(ref ullLastLogin);
						if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
							TdrDebug.tdrTrace();
							return iRet;
						}
					}
					break;
				}
				case 3:{
				    
				    if(!has_Name()) {
				        set_has_Name();
				    }

					int name_len3 = 0;

					// The name's 4-byte length follows the tag, matching the slot packTLV fills
					// in.
					iRet = srcBuf.readInt32(ref name_len3);
					if ( TdrError.ErrorType.TDR_NO_ERROR != iRet ) {
						TdrDebug.tdrTrace();
						return iRet;
					}

					// The length is checked before any string bytes are read: 31 passes and 32
					// fails.
					if ( name_len3 >= LENGTH_szName ) {
						TdrDebug.tdrTrace();
						return TdrError.ErrorType.TDR_ERR_STR_LEN_TOO_BIG;
					}
					iRet = srcBuf.readCString(ref szName, name_len3 );
					if ( TdrError.ErrorType.TDR_NO_ERROR != iRet ) {
						TdrDebug.tdrTrace();
						return iRet;
					}
					break;
				}
			
				default:{
					// 没有命中域定义
					uint typeId = TdrTLV.getTypeId( tagName );
					iRet = TdrTLV.skipUnknownFields(ref srcBuf, (TdrTLV.TdrTLVTypeId)typeId );
					if ( TdrError.ErrorType.TDR_NO_ERROR != iRet ) {
						TdrDebug.tdrTrace();
						return iRet;
					}
					break;
				}
			}
		}
		// 读取的长度大于Length，名明TLV内部字段长度有错误，报错
		if ( srcBuf.getUsedSize() > usedSize + length ) {
			// Reached when the last field read ends past the declared body end; for example, a
			// 10-byte body whose final value ends at byte 12.
			TdrDebug.tdrTrace();
			return TdrError.ErrorType.TDR_ERR_UNMATCHED_LENGTH;
		}
		
		// 判断必须字段，版本向前兼容支持
		if ( num < requiredFieldNum() ) {
			TdrDebug.tdrTrace();
			return TdrError.ErrorType.TDR_ERR_LOST_REQUIRED_FIELD;
		}
		return iRet;
	}
	
	
	/// <summary>
	/// Builds the text in a fresh TdrVisualBuf and copies it to buffer even after a print error, so
	/// the caller gets whatever was written before the failure.
	/// </summary>
	public TdrError.ErrorType visualize( ref string buffer, int indent, char separator)
	{
		TdrVisualBuf visualBuf = new TdrVisualBuf();
		TdrError.ErrorType iRet = visualize(ref visualBuf, indent, separator);
        buffer = visualBuf.getVisualBuf();
        return iRet;
	}
			
	public TdrError.ErrorType visualize( ref TdrVisualBuf destBuf, int indent, char separator)
	{
		TdrError.ErrorType iRet = TdrError.ErrorType.TDR_NO_ERROR;
		// The 64-bit values print in decimal through {0:d}, and printing stops at the first error.
		iRet = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[ullUid]", "{0:d}", ullUid);
		if ( TdrError.ErrorType.TDR_NO_ERROR != iRet ) {
			TdrDebug.tdrTrace();
			return iRet;
		}
		iRet = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[ullLastLogin]", "{0:d}", ullLastLogin);
		if ( TdrError.ErrorType.TDR_NO_ERROR != iRet ) {
			TdrDebug.tdrTrace();
			return iRet;
		}
		
		iRet = TdrBufUtil.printString(ref destBuf, indent, separator, "[szName]", ref szName);
		if ( TdrError.ErrorType.TDR_NO_ERROR != iRet ) {
			TdrDebug.tdrTrace();
			return iRet;
		}
		
		return iRet;
	}
}
}
