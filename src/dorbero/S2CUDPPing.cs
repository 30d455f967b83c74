/*
 * Serializes and parses a message whose single field is the 32-bit signed iArg1, tagged as field
 * 1. The layout is a marker byte choosing variable-length or fixed-width integers, then a 4-byte
 * total length, then the body. The byte-array packTLV and unpackTLV handle the header and hand the
 * body to their buffer overloads. Parsing sets bit 0 of has_bits_ when field 1 is seen, and
 * visualize prints the value.
 */
using tsf4g_tdr_csharp;

namespace dorbero{
public class S2CUDPPing : tsf4g_csharp_interface, IPackable, IUnpackable
{
	public int iArg1 ;
	/// <summary>
	/// Bit 0 of has_bits_ marks that field 1 was present in parsed input.
	/// </summary>
	public void set_has_Arg1()
	{
		has_bits_[0] |= (uint)(1U<<0);
		
	}
	
	private void clear_has_Arg1()
	{
		has_bits_[0] &= (uint)(~(1U<<0));
	}
	
	public bool has_Arg1()
	{
		return (has_bits_[0] & (uint)(1U<<0)) != 0;
	}
	
	/// <summary>
	/// No field is required, so the check at the end of unpackTLV never fails, because num stays 0
	/// and 0 &lt; 0 is false.
	/// </summary>
	public int requiredFieldNum() {
		return 0;
	}
	
	public string getLastLostRequiredFields()
	{
		return "";
	}
	
	private uint[] has_bits_ = new uint[1];
	
	public S2CUDPPing () {
	
	}
	
	public TdrError.ErrorType construct() {
		return TdrError.ErrorType.TDR_NO_ERROR;
	}
	
	/// <summary>
	/// Writes marker 0xAA or 0x99, reserves the 4-byte length slot, writes the body, then stores
	/// the total byte count in the slot.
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
		
		// used includes the marker and the slot, and that same count is what the reader compares
		// with its buffer size.
		used = destBuf.getUsedSize();
		
		// 写入实际长度
		destBuf.writeInt32(used, positionFied );
		
		return iRet;
	}
		
	public TdrError.ErrorType packTLV(ref TdrWriteBuf destBuf, bool useVarInt) {
		TdrError.ErrorType iRet = TdrError.ErrorType.TDR_NO_ERROR;

		// Varint mode tags the field VARINT and writes it with writeVarInt32; fixed mode tags it
		// 4-byte and writes it at full 32-bit width.
		if ( useVarInt ) {
			// 变长TLV
			uint iTag = TdrTLV.makeTag(1, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT );
	        iRet = destBuf.writeVarUInt32(iTag); 
	        if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
				TdrDebug.tdrTrace();
				return iRet;
			}
			
	        iRet = destBuf.writeVarInt32(iArg1); 
	        if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
				TdrDebug.tdrTrace();
				return iRet;
			}
		}
		else {
			uint iTag = TdrTLV.makeTag(1, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE );
	        iRet = destBuf.writeVarUInt32(iTag); 
	        if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
				TdrDebug.tdrTrace();
				return iRet;
			}
			
	        iRet = destBuf.writeInt32(iArg1); 
	        if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
				TdrDebug.tdrTrace();
				return iRet;
			}
		}
		
		return iRet;
	}
	
	// 解包本身
	public TdrError.ErrorType unpackTLV(ref byte[] buffer, int size, ref int used ) {
		// Null, empty or undersized arrays are refused, and at least TdrTLV.TLV_MSG_MIN_SIZE bytes
		// are needed before the header is read.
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
		
		// The marker picks the integer decoding for the body; any other value fails with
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
		// The stored total must fit in size; subtracting TLV_MSG_MIN_SIZE gives the body length
		// handed to the inner reader.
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
		
		used = srcBuf.getUsedSize();
		
		return iRet;
	}
	
	// 解包本身
	public TdrError.ErrorType unpackTLV(ref TdrReadBuf srcBuf, int length, bool useVarInt )
	{
		// A body length of zero or less is refused; packTLV always writes field 1, so its own
		// output always has a body.
		if (null == srcBuf || length <= 0) {
            TdrDebug.tdrTrace();
			return TdrError.ErrorType.TDR_ERR_ARG_IS_NULL;
		}
		
		TdrError.ErrorType iRet = TdrError.ErrorType.TDR_NO_ERROR;
		
		uint tagName = 0;
		int num = 0;
		// Offset where the body starts; reading continues until length bytes beyond it have been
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
	    	uint iFieldId = TdrTLV.getFieldId(tagName);
	    	
	    	switch (iFieldId) 
	    	{
				case 1:{
				    
				    // If field 1 appears more than once, the later value overwrites the earlier
				    // one and the presence bit stays set.
				    if(!has_Arg1()) {
				        set_has_Arg1();
				    }

					if (useVarInt) {
						iRet = srcBuf.readVarInt32(ref iArg1);
						if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
							TdrDebug.tdrTrace();
							return iRet;
						}
					} else {
						iRet = srcBuf.readInt32(ref iArg1);
						if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
							TdrDebug.tdrTrace();
							return iRet;
						}
					}
					break;
				}
			
				// Fields with unknown numbers are skipped according to their wire type, so extra
				// fields do not stop parsing.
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
			// Reached when the last field read ends past the body's declared end.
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
	/// Copies the text to buffer even when printing failed, so partial output still reaches the
	/// caller.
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
		iRet = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[iArg1]", "{0:d}", iArg1);
		if ( TdrError.ErrorType.TDR_NO_ERROR != iRet ) {
			TdrDebug.tdrTrace();
			return iRet;
		}
		
		return iRet;
	}
}
}
