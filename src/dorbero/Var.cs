/*
 * Serializes one record of an id, a type number and a variant value to and from a tagged TLV byte
 * format, and renders it as text. The byte-array packTLV and unpackTLV handle a one-byte mode
 * marker and a 4-byte total length, then pass a TdrWriteBuf or TdrReadBuf to the buffer overloads,
 * which encode or decode the tagged fields. The type number is handed to the Any value when
 * packing and visualizing, and unpacking a non-empty value replaces it with the number the Any
 * reports. Presence bits record which fields were read while unpacking.
 */
using System.Runtime.CompilerServices;

using tsf4g_tdr_csharp;

namespace dorbero
{
public class Var:tsf4g_csharp_interface, IPackable, IUnpackable
    {
	/// <summary>
	/// Presence flags in one word: bit value 1 marks iId, 2 marks iType and 4 marks stVal. Only
	/// unpackTLV sets the first two, and packing writes every field whatever these bits hold.
	/// </summary>
	private uint[] has_bits_ = new uint[1];

	public int iId;
	public int iType;
	/// <summary>
	/// Variant payload whose layout is selected by iType; the constructor allocates it so packing
	/// and visualizing can call into it directly.
	/// </summary>
	public Any stVal;

	public void set_has_Id()
	{
		this.has_bits_[0] |=  1u;
	}

	private void clear_has_Id()
	{
		this.has_bits_[0] &=  ~1u;
	}

	public bool has_Id()
	{
		return (this.has_bits_[0] &  1u) != 0;
	}

	public void set_has_Type()
	{
		this.has_bits_[0] |=  2u;
	}

	private void clear_has_Type()
	{
		this.has_bits_[0] &=  ~2u;
	}

	public bool has_Type()
	{
		return (this.has_bits_[0] &  2u) != 0;
	}

	public void set_has_Val()
	{
		this.has_bits_[0] |=  4u;
	}

	private void clear_has_Val()
	{
		this.has_bits_[0] &=  ~4u;
	}

	public bool has_Val()
	{
		return (this.has_bits_[0] &  4u) != 0;
	}

	/// <summary>
	/// Zero required fields, and iRequiredCount stays 0, so the required-field check at the end of
	/// unpackTLV cannot fail for this type.
	/// </summary>
	public int requiredFieldNum()
	{
		return 0;
	}

	public string getLastLostRequiredFields()
	{
		return "";
	}

	public Var()
	{
		this.stVal = new Any();
	}

	public TdrError.ErrorType construct()
	{
		return TdrError.ErrorType.TDR_NO_ERROR;
	}

	/// <summary>
	/// Writes a complete frame: a marker byte (170 for varint mode, 153 for fixed 4-byte integers),
	/// a 4-byte length slot, then the fields. The slot is back-patched with the total bytes used,
	/// marker and slot included; for example 20 bytes of fields give used = 1 + 4 + 20 = 25.
	/// </summary>
	public TdrError.ErrorType packTLV(ref byte[] buffer, int size, ref int used, bool useVarInt)
	{
		TdrError.ErrorType error = TdrError.ErrorType.TDR_NO_ERROR;
		if(buffer == null || buffer.GetLength(0) == 0 || size > buffer.GetLength(0))
		{
			TdrDebug.tdrTrace();
			return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
		}

		TdrWriteBuf destBuf = new TdrWriteBuf(ref buffer, size);
		
		if (useVarInt)
		{
			error = destBuf.writeUInt8((byte)170);
		}
		else
		{
			error = destBuf.writeUInt8((byte)153);
		}
		if (TdrError.ErrorType.TDR_NO_ERROR != error)
		{
			TdrDebug.tdrTrace();
			return error;
		}

		// Remember where the length slot starts; the 4 reserved bytes are overwritten once the
		// body has been written and its size is known.
		int currLen = destBuf.getUsedSize();
		error = destBuf.reserve(4);
		if (TdrError.ErrorType.TDR_NO_ERROR != error)
		{
			TdrDebug.tdrTrace();
			return error;
		}

		error = this.packTLV(ref destBuf, useVarInt);

		if (TdrError.ErrorType.TDR_NO_ERROR != error)
		{
			TdrDebug.tdrTrace();
			return error;
		}

		used = destBuf.getUsedSize();
		destBuf.writeInt32(used, currLen);

		return error;
	}

	/// <summary>
	/// Writes iId as tag 1, iType as tag 2 and stVal as tag 3, in that order. Each tag carries the
	/// field number and a wire type (varint or 4-byte for the integers, per useVarInt), which lets
	/// a reader skip fields it does not know.
	/// </summary>
	public TdrError.ErrorType packTLV(ref TdrWriteBuf destBuf, bool useVarInt)
	{
		TdrError.ErrorType error = TdrError.ErrorType.TDR_NO_ERROR;

		if (useVarInt)
		{
			uint iId_tag = TdrTLV.makeTag(1, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
			error = destBuf.writeVarUInt32(iId_tag);
			if (TdrError.ErrorType.TDR_NO_ERROR != error)
			{
				TdrDebug.tdrTrace();
				return error;
			}
			error = destBuf.writeVarInt32(this.iId);
			if (TdrError.ErrorType.TDR_NO_ERROR != error)
			{
				TdrDebug.tdrTrace();
				return error;
			}
		}
		else
		{
			uint iId_tag = TdrTLV.makeTag(1, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
			error = destBuf.writeVarUInt32(iId_tag);
			if (TdrError.ErrorType.TDR_NO_ERROR != error)
			{
				TdrDebug.tdrTrace();
				return error;
			}

			error = destBuf.writeInt32(this.iId);
			if (TdrError.ErrorType.TDR_NO_ERROR != error)
			{
				TdrDebug.tdrTrace();
				return error;
			}
		}

		if (useVarInt)
		{
			uint iType_tag = TdrTLV.makeTag(2, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
			error = destBuf.writeVarUInt32(iType_tag);
			if (TdrError.ErrorType.TDR_NO_ERROR != error)
			{
				TdrDebug.tdrTrace();
				return error;
			}
			error = destBuf.writeVarInt32(this.iType);
			if (TdrError.ErrorType.TDR_NO_ERROR != error)
			{
				TdrDebug.tdrTrace();
				return error;
			}
		}
		else
		{
			uint iType_tag = TdrTLV.makeTag(2, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
			error = destBuf.writeVarUInt32(iType_tag);
			if (TdrError.ErrorType.TDR_NO_ERROR != error)
			{
				TdrDebug.tdrTrace();
				return error;
			}

			error = destBuf.writeInt32(this.iType);
			if (TdrError.ErrorType.TDR_NO_ERROR != error)
			{
				TdrDebug.tdrTrace();
				return error;
			}
		}

		// The value is length-delimited: a 4-byte slot follows the tag and is filled with the
		// value's byte count after Any has written itself.
		uint stVal_tag = TdrTLV.makeTag(3, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
		error = destBuf.writeVarUInt32(stVal_tag);
		if (TdrError.ErrorType.TDR_NO_ERROR != error)
		{
			TdrDebug.tdrTrace();
			return error;
		}

		int stVal_currLen = destBuf.getUsedSize();
		error = destBuf.reserve(4);
		if (TdrError.ErrorType.TDR_NO_ERROR != error)
		{
			TdrDebug.tdrTrace();
			return error;
		}

		// iType is passed as the selector so Any writes the member matching the type number.
		error = this.stVal.packTLV((long)this.iType, ref destBuf, useVarInt);

		if (TdrError.ErrorType.TDR_NO_ERROR != error)
		{
			TdrDebug.tdrTrace();
			return error;
		}

		// Count only the value's bytes, not the slot: if the slot starts at 10 and the buffer
		// stands at 20 after packing, the length is 20 - 10 - 4 = 6.
		int stVal_usedSize = destBuf.getUsedSize() - stVal_currLen - 4;
		error = destBuf.writeUInt32((uint)stVal_usedSize, stVal_currLen);

		if (TdrError.ErrorType.TDR_NO_ERROR != error)
		{
			TdrDebug.tdrTrace();
			return error;
		}

		return error;
	}

	/// <summary>
	/// Reads a frame produced by the byte-array packTLV: checks the buffer, reads the marker to
	/// choose varint or fixed-width decoding (any other byte is rejected), reads the total length
	/// and decodes the body. used receives the bytes consumed.
	/// </summary>
	public TdrError.ErrorType unpackTLV(ref byte[] buffer, int size, ref int used)
	{
		if(buffer == null || buffer.GetLength(0) == 0 || size > buffer.GetLength(0))
		{
			TdrDebug.tdrTrace();
			return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
		}
		if(size < TdrTLV.TLV_MSG_MIN_SIZE)
		{
			TdrDebug.tdrTrace();
			return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
		}
		
		TdrReadBuf srcBuf = new TdrReadBuf(ref buffer, size);
		TdrError.ErrorType error = TdrError.ErrorType.TDR_NO_ERROR;
		byte magic = 0;
		bool useVarInt = true;
		error = srcBuf.readUInt8(ref magic);
		if (TdrError.ErrorType.TDR_NO_ERROR != error)
		{
			TdrDebug.tdrTrace();
			return error;
		}
		
		if (170 == magic)
		{
			useVarInt = true;
		}
		else if (153 == magic)
		{
			useVarInt = false;
		}
		else
		{
			TdrDebug.tdrTrace();
			return TdrError.ErrorType.TDR_ERR_BAD_TLV_MAGIC;
		}

		int lenth = 0;
		srcBuf.readInt32(ref lenth);

		if (size < lenth)
		{
			TdrDebug.tdrTrace();
			return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
		}

		// The stored length counts the whole frame, so the frame overhead TLV_MSG_MIN_SIZE is
		// subtracted to get the body length for the field decoder.
		error = this.unpackTLV(ref srcBuf, lenth - TdrTLV.TLV_MSG_MIN_SIZE, useVarInt);
		
		if (TdrError.ErrorType.TDR_NO_ERROR != error)
		{
			TdrDebug.tdrTrace();
			return error;
		}

		used = srcBuf.getUsedSize();

		return error;
	}

	/// <summary>
	/// Decodes tagged fields until length bytes past the starting position are consumed; fields may
	/// come in any order and a repeated field overwrites the earlier value. A non-positive length
	/// is refused with TDR_ERR_ARG_IS_NULL.
	/// </summary>
	public TdrError.ErrorType unpackTLV(ref TdrReadBuf srcBuf, int length, bool useVarInt)
	{
		if (null == srcBuf || length <= 0)
		{
			TdrDebug.tdrTrace();
			return TdrError.ErrorType.TDR_ERR_ARG_IS_NULL;
		}

		TdrError.ErrorType error = TdrError.ErrorType.TDR_NO_ERROR;
		uint tag = 0;
		uint fieldId = 0;
		int iRequiredCount	= 0;
		int iCurUsedSize = srcBuf.getUsedSize();

		while (srcBuf.getUsedSize() < (iCurUsedSize + length ))
		{
            error = srcBuf.readVarUInt32(ref tag);
			if (TdrError.ErrorType.TDR_NO_ERROR != error)
			{
				TdrDebug.tdrTrace();
				return error;
			}

			fieldId = TdrTLV.getFieldId(tag);
			
			// The tag's field number picks the member; iId and iType are decoded by the message's
			// mode rather than by the tag's wire type.
			switch(fieldId)
			{
			case 1:
				if( !this.has_Id())
				{
					this.set_has_Id();
				}
			
				if (useVarInt)
				{
					error = srcBuf.readVarInt32(ref this.iId);
					if (TdrError.ErrorType.TDR_NO_ERROR != error)
					{
						TdrDebug.tdrTrace();
						return error;
					}
				}
				else
				{
					error = srcBuf.readInt32(ref this.iId);
					if (TdrError.ErrorType.TDR_NO_ERROR != error)
					{
						TdrDebug.tdrTrace();
						return error;
					}			
				}
				break;
				
			case 2:
				if( !this.has_Type())
				{
					this.set_has_Type();
				}
			
				if (useVarInt)
				{
					error = srcBuf.readVarInt32(ref this.iType);
					if (TdrError.ErrorType.TDR_NO_ERROR != error)
					{
						TdrDebug.tdrTrace();
						return error;
					}
				}
				else
				{
					error = srcBuf.readInt32(ref this.iType);
					if (TdrError.ErrorType.TDR_NO_ERROR != error)
					{
						TdrDebug.tdrTrace();
						return error;
					}			
				}
				break;
				
			// The value's 4-byte length prefix is read as a plain integer in both modes. A zero
			// length leaves stVal and iType as they were; otherwise Any decodes the value and
			// reports its type number, which replaces iType.
			case 3:
				int stVal_effectSize = 0;
				error = srcBuf.readInt32(ref stVal_effectSize);
				if (TdrError.ErrorType.TDR_NO_ERROR != error)
				{
					TdrDebug.tdrTrace();
					return error;
				}
				 
				if (stVal_effectSize > 0) 
				{ 
					long iType_referValue = 0; 
					error = this.stVal.unpackTLV(ref iType_referValue, ref srcBuf, stVal_effectSize, useVarInt);
					if (TdrError.ErrorType.TDR_NO_ERROR != error)
					{
						TdrDebug.tdrTrace();
						return error;
					}
				 
					this.iType = ((int)iType_referValue); 
				} 
				 
				break;
				
				// Unknown field numbers are skipped using the wire type carried in the tag.
				default:
				uint typeId = TdrTLV.getTypeId(tag);
				error = TdrTLV.skipUnknownFields(ref srcBuf, (TdrTLV.TdrTLVTypeId)typeId);
				if (TdrError.ErrorType.TDR_NO_ERROR != error)
				{
					TdrDebug.tdrTrace();
					return error;
				}
				break;
			}
		}
		// Ending past the body's end means a field overran the stated length.
		if (srcBuf.getUsedSize() > (iCurUsedSize + length))
		{
			TdrDebug.tdrTrace();
			return TdrError.ErrorType.TDR_ERR_UNMATCHED_LENGTH;
		}
		
		if (iRequiredCount < requiredFieldNum())
		{
			TdrDebug.tdrTrace();
			return TdrError.ErrorType.TDR_ERR_LOST_REQUIRED_FIELD;
		}

		return error;
	}	

	public TdrError.ErrorType visualize(ref string buffer, int indent, char separator)
	{
		TdrVisualBuf visualBuf = new TdrVisualBuf();
		
		TdrError.ErrorType error = this.visualize(ref visualBuf, indent, separator);
		
		buffer = visualBuf.getVisualBuf();
		
		return error;
	}

	/// <summary>
	/// Prints iId and iType, then a header for stVal followed by the value rendered with iType as
	/// selector. A negative indent is passed on unchanged; otherwise the value is indented one
	/// level deeper than this record.
	/// </summary>
	public TdrError.ErrorType visualize(ref TdrVisualBuf destBuf, int indent, char separator)
	{
		TdrError.ErrorType error = TdrError.ErrorType.TDR_NO_ERROR;

		error = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[iId]", "{0:d}", this.iId );
		if (TdrError.ErrorType.TDR_NO_ERROR != error)
		{
			TdrDebug.tdrTrace();
			return error;
		}
		error = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[iType]", "{0:d}", this.iType );
		if (TdrError.ErrorType.TDR_NO_ERROR != error)
		{
			TdrDebug.tdrTrace();
			return error;
		}

		error = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[stVal]", true);
		if (TdrError.ErrorType.TDR_NO_ERROR != error)
		{
			TdrDebug.tdrTrace();
			return error;
		}
		long iType_referValue = this.iType;
		if (0 > indent)
		{
			error = this.stVal.visualize(iType_referValue, ref destBuf, indent, separator);
		}
		else
		{
			error = this.stVal.visualize(iType_referValue, ref destBuf, indent + 1, separator);
		}
		
		if (TdrError.ErrorType.TDR_NO_ERROR != error)
		{
			TdrDebug.tdrTrace();
			return error;
		}


		return error;
	}


}
}
