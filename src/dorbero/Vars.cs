/*
 * Holds up to 256 Var records in a preallocated array, with iCount giving how many are in use, and
 * serializes them in the same framed TLV format as Var. Packing writes the count as field 1 and,
 * when it is positive, the first iCount records as field 2: a length-delimited block in which each
 * record carries its own 4-byte length before Var's packTLV output. Unpacking walks that block,
 * decoding into the existing array slots, and sets iCount from how many entries the block held.
 * Visualizing prints the count and then each record through Var.visualize.
 */
using System.Runtime.CompilerServices;

using tsf4g_tdr_csharp;

namespace dorbero
{
public class Vars:tsf4g_csharp_interface, IPackable, IUnpackable
{
	/// <summary>
	/// Presence flags: bit value 1 marks iCount and 2 marks astVars; only unpackTLV sets them.
	/// </summary>
	private uint[] has_bits_ = new uint[1];

	public int iCount;
	/// <summary>
	/// Fixed capacity of 256; entries at or beyond iCount stay allocated but are never packed or
	/// printed.
	/// </summary>
	public Var[] astVars;

	public void set_has_Count()
	{
		this.has_bits_[0] |=  1u;
	}

	private void clear_has_Count()
	{
		this.has_bits_[0] &=  ~1u;
	}

	public bool has_Count()
	{
		return (this.has_bits_[0] &  1u) != 0;
	}

	public void set_has_Vars()
	{
		this.has_bits_[0] |=  2u;
	}

	private void clear_has_Vars()
	{
		this.has_bits_[0] &=  ~2u;
	}

	public bool has_Vars()
	{
		return (this.has_bits_[0] &  2u) != 0;
	}

	public int requiredFieldNum()
	{
		return 0;
	}

	public string getLastLostRequiredFields()
	{
		return "";
	}

	/// <summary>
	/// Every slot gets a Var up front, so unpacking decodes into astVars[i] and packing calls it
	/// without allocating.
	/// </summary>
	public Vars()
	{
		this.astVars = new Var[256];
		for (int i = 0; i < 256; i++)
		{ 
			this.astVars[i] = new Var();
		}
	}

	public TdrError.ErrorType construct()
	{
		return TdrError.ErrorType.TDR_NO_ERROR;
	}

	/// <summary>
	/// Same framing as Var: a marker byte of 170 or 153 for varint or fixed mode, a 4-byte slot
	/// back-patched with the total bytes used, then the fields.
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
	/// The count is written before its range is checked, so a count below 0 or above 256 returns an
	/// error with the count's tag and value already in the buffer.
	/// </summary>
	public TdrError.ErrorType packTLV(ref TdrWriteBuf destBuf, bool useVarInt)
	{
		TdrError.ErrorType error = TdrError.ErrorType.TDR_NO_ERROR;

		if (useVarInt)
		{
			uint iCount_tag = TdrTLV.makeTag(1, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
			error = destBuf.writeVarUInt32(iCount_tag);
			if (TdrError.ErrorType.TDR_NO_ERROR != error)
			{
				TdrDebug.tdrTrace();
				return error;
			}
			error = destBuf.writeVarInt32(this.iCount);
			if (TdrError.ErrorType.TDR_NO_ERROR != error)
			{
				TdrDebug.tdrTrace();
				return error;
			}
		}
		else
		{
			uint iCount_tag = TdrTLV.makeTag(1, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
			error = destBuf.writeVarUInt32(iCount_tag);
			if (TdrError.ErrorType.TDR_NO_ERROR != error)
			{
				TdrDebug.tdrTrace();
				return error;
			}

			error = destBuf.writeInt32(this.iCount);
			if (TdrError.ErrorType.TDR_NO_ERROR != error)
			{
				TdrDebug.tdrTrace();
				return error;
			}
		}

		if (0 > this.iCount)
		{ 
			TdrDebug.tdrTrace();
			return TdrError.ErrorType.TDR_ERR_MINUS_REFER_VALUE;
		} 
		if (256 < this.iCount)
		{ 
			TdrDebug.tdrTrace();
			return TdrError.ErrorType.TDR_ERR_REFER_SURPASS_COUNT;
		} 
		// With a count of 0, field 2 is left out entirely.
		if (this.iCount > 0)
		{ 
			uint astVars_tag = TdrTLV.makeTag(2, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
			error = destBuf.writeVarUInt32(astVars_tag);
			if (TdrError.ErrorType.TDR_NO_ERROR != error)
			{
				TdrDebug.tdrTrace();
				return error;
			}
			// Outer slot for the byte length of the whole array block; each record below also gets
			// its own 4-byte slot.
			int astVars_lengthPos = destBuf.getUsedSize();
			error = destBuf.reserve(4);
			if (TdrError.ErrorType.TDR_NO_ERROR != error)
			{
				TdrDebug.tdrTrace();
				return error;
			}
			
			for(int i=0; i < this.iCount; i++)
			{
				int astVars_currLen = destBuf.getUsedSize();
				error = destBuf.reserve(4);
				if (TdrError.ErrorType.TDR_NO_ERROR != error)
				{
					TdrDebug.tdrTrace();
					return error;
				}
				error = this.astVars[i].packTLV(ref destBuf, useVarInt);
				if (TdrError.ErrorType.TDR_NO_ERROR != error)
				{
					TdrDebug.tdrTrace();
					return error;
				}
				// A record's length excludes its own 4-byte slot.
				int astVars_usedSize = destBuf.getUsedSize() - astVars_currLen - 4;
				error = destBuf.writeUInt32((uint)(astVars_usedSize), astVars_currLen);
				if (TdrError.ErrorType.TDR_NO_ERROR != error)
				{
					TdrDebug.tdrTrace();
					return error;
				}
			}
            // The outer length covers every record's slot and body: two records of 12 body bytes
            // each take (4 + 12) twice, so 32 is written here.
            int astVars_topLengthPos = destBuf.getUsedSize() - astVars_lengthPos - 4;
			error = destBuf.writeInt32(astVars_topLengthPos, astVars_lengthPos);

			if (TdrError.ErrorType.TDR_NO_ERROR != error)
			{
				TdrDebug.tdrTrace();
				return error;
			}
		} 
		return error;
	}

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
		// The stored length is the whole frame; it must fit within size, and the body length
		// passed on is that length minus TLV_MSG_MIN_SIZE.
		srcBuf.readInt32(ref lenth);

		if (size < lenth)
		{
			TdrDebug.tdrTrace();
			return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
		}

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
	/// Decodes fields until length bytes are consumed, refusing a non-positive length. Unknown
	/// field numbers are skipped by the wire type in their tag, and ending past the body's end
	/// returns TDR_ERR_UNMATCHED_LENGTH.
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
			
			switch(fieldId)
			{
			case 1:
				if( !this.has_Count())
				{
					this.set_has_Count();
				}
			
				if (useVarInt)
				{
					error = srcBuf.readVarInt32(ref this.iCount);
					if (TdrError.ErrorType.TDR_NO_ERROR != error)
					{
						TdrDebug.tdrTrace();
						return error;
					}
				}
				else
				{
					error = srcBuf.readInt32(ref this.iCount);
					if (TdrError.ErrorType.TDR_NO_ERROR != error)
					{
						TdrDebug.tdrTrace();
						return error;
					}			
				}
				break;
				
			case 2:
				if( !this.has_Vars())
				{
					this.set_has_Vars();
				}
			
				// Total byte length of the array block; a zero-length block is rejected with
				// TDR_ERR_NULL_ARRAY.
				int astVars_lengtg = 0;
				error = srcBuf.readInt32(ref astVars_lengtg);
				if (TdrError.ErrorType.TDR_NO_ERROR != error)
				{
					TdrDebug.tdrTrace();
					return error;
				}

				if (astVars_lengtg == 0)
				{
					TdrDebug.tdrTrace();
					return TdrError.ErrorType.TDR_ERR_NULL_ARRAY;
				}
				// Records are read into slots 0, 1, 2 and on, each preceded by its 4-byte length;
				// an entry with length 0 leaves its slot as it was. The loop stops after slot 255
				// at the latest.
				int begin_pos = srcBuf.getUsedSize();
				for (int i=0; i < 256; i++)
				{
					int curCount = 0;
					error = srcBuf.readInt32(ref curCount);
					if (TdrError.ErrorType.TDR_NO_ERROR != error)
					{
						TdrDebug.tdrTrace();
						return error;
					}
					if (curCount > 0)
					{
						// Decoding into the existing Var keeps any presence bits already set on
						// it.
						error = this.astVars[i].unpackTLV(ref srcBuf, curCount, useVarInt);
						if (TdrError.ErrorType.TDR_NO_ERROR != error)
						{
							TdrDebug.tdrTrace();
							return error;
						}
					}
					// Passing the block's end is an error; reaching it exactly sets iCount to the
					// number of entries read, overriding any count from field 1. A 32-byte block
					// of two 16-byte entries ends after i = 1, giving iCount = 2.
					if ( srcBuf.getUsedSize() > (begin_pos + astVars_lengtg) )
					{
						TdrDebug.tdrTrace();
						return TdrError.ErrorType.TDR_ERR_UNMATCHED_LENGTH;
					}
					if ( srcBuf.getUsedSize() == (begin_pos + astVars_lengtg) )
					{
						this.iCount = i + 1;
						break;
					}
				}
				break;
				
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
	/// Prints iCount and only then refuses a count outside 0 to 256. Each of the first iCount
	/// non-null records gets an indexed header and is printed one indent level deeper, or at the
	/// same indent when indent is negative.
	/// </summary>
	public TdrError.ErrorType visualize(ref TdrVisualBuf destBuf, int indent, char separator)
	{
		TdrError.ErrorType error = TdrError.ErrorType.TDR_NO_ERROR;

		error = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[iCount]", "{0:d}", this.iCount );
		if (TdrError.ErrorType.TDR_NO_ERROR != error)
		{
			TdrDebug.tdrTrace();
			return error;
		}
		if (0 > this.iCount)
		{ 
			TdrDebug.tdrTrace();
			return TdrError.ErrorType.TDR_ERR_MINUS_REFER_VALUE;
		}
		if (256 < this.iCount)
		{ 
			TdrDebug.tdrTrace();
			return TdrError.ErrorType.TDR_ERR_REFER_SURPASS_COUNT;
		}
		for(int i=0; i < this.iCount; i++)
		{
			if (this.astVars[i] != null)
			{
				error = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[astVars]", i, true);
				if (TdrError.ErrorType.TDR_NO_ERROR != error)
				{
					TdrDebug.tdrTrace();
					return error;
				}
				if (0 > indent)
				{
					error = this.astVars[i].visualize(ref destBuf, indent, separator);
				}
				else
				{
					error = this.astVars[i].visualize(ref destBuf, indent + 1, separator);
				}
				if (TdrError.ErrorType.TDR_NO_ERROR != error)
				{
					TdrDebug.tdrTrace();
					return error;
				}
			}
		}

		return error;
	}


}
}
