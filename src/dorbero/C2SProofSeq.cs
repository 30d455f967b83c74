/*
 * Serializes one signed 32-bit sequence number to and from a tagged binary message using the tsf4g
 * TDR library, and renders it as text. The buffer-level packTLV writes a one-byte mode marker and
 * an empty length slot. It then hands the field to the stream-level packTLV and fills the slot
 * with the total size. The buffer-level unpackTLV reads that marker to choose varint or
 * fixed-width decoding, checks the length, and passes the body size to the tag-driven reader. A
 * one-word bitmask records which fields arrived while unpacking.
 */
namespace dorbero
{
	public class C2SProofSeq : tsf4g_tdr_csharp.tsf4g_csharp_interface, tsf4g_tdr_csharp.IPackable, tsf4g_tdr_csharp.IUnpackable
	{
		public int iSeq;
		/// <summary>
		/// Bit 0 of has_bits_ tracks iSeq; unpacking sets it, while packing writes iSeq whether or
		/// not it is set.
		/// </summary>
		public void set_has_Seq() { this.has_bits_[0] |= (uint)(1UL); }
		/// <summary>
		/// The 64-bit literal truncated to uint leaves every bit set except bit 0, so only the iSeq
		/// flag is cleared.
		/// </summary>
		private void clear_has_Seq() { this.has_bits_[0] &= unchecked((uint)(18446744073709551614UL)); }
		public bool has_Seq() { return ((this.has_bits_[0] & 1) != 0); }


		/// <summary>
		/// One uint has room for 32 presence flags; this message uses only bit 0.
		/// </summary>
		private uint[] has_bits_ = new uint[1];

		public C2SProofSeq ()
		{
		}

		public tsf4g_tdr_csharp.TdrError.ErrorType construct() { return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR; }

		/// <summary>
		/// Fails with TDR_ERR_INVALID_BUFFER_PARAMETER for a null or empty array or a size larger
		/// than the array; on success used is the total bytes written, header included.
		/// </summary>
		public tsf4g_tdr_csharp.TdrError.ErrorType packTLV(ref byte[] buffer, int size, ref int used, bool useVarInt)
		{
			if (buffer == null || (buffer.GetLength(0) == 0) || size > buffer.GetLength(0))
			{
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
			}
			
			tsf4g_tdr_csharp.TdrWriteBuf destBuf = new tsf4g_tdr_csharp.TdrWriteBuf(ref buffer, size);
			tsf4g_tdr_csharp.TdrError.ErrorType error = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;
			
			// Marker 170 tells a reader to expect varint integers and 153 fixed-width ones;
			// unpackTLV rejects any other first byte.
			if (useVarInt)
			{
				error = destBuf.writeUInt8(170);
			}
			else
			{
				error = destBuf.writeUInt8(153);
			}
			
			if (error != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
			{
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return error;
			}

			// Offset just after the marker byte, where the total length is written once the body
			// is complete.
			int past = destBuf.getUsedSize();
			error = destBuf.reserve((int)(tsf4g_tdr_csharp.PackSize.INT32_SIZE));
			if (error != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
			{
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return error;
			}
			
			error = this.packTLV(ref destBuf, useVarInt);
			if (error != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
			{
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return error;
			}
			
			// The stored length counts the whole message, marker and slot included, which is why
			// unpackTLV subtracts TLV_MSG_MIN_SIZE before decoding the body.
			used = destBuf.getUsedSize();
			
			destBuf.writeInt32(used, past);
			
			return error;
		}

		/// <summary>
		/// Writes field 1 as a tag followed by its value, with no outer header, so an enclosing
		/// message can supply its own framing.
		/// </summary>
		public tsf4g_tdr_csharp.TdrError.ErrorType packTLV(ref tsf4g_tdr_csharp.TdrWriteBuf destBuf, bool useVarInt)
		{
			tsf4g_tdr_csharp.TdrError.ErrorType error = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;

			// Only the tag's type id and the value writer change with the mode; the tag itself is
			// always a varint.
			if (useVarInt)
			{
				uint tag = tsf4g_tdr_csharp.TdrTLV.makeTag(1, tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
				error = destBuf.writeVarUInt32(tag);
				if (error != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
				{
					tsf4g_tdr_csharp.TdrDebug.tdrTrace();
					return error;
				}
				
				error = destBuf.writeVarInt32(iSeq);
				if (error != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
				{
					tsf4g_tdr_csharp.TdrDebug.tdrTrace();
					return error;
				}
			}
			else
			{
				uint tag = tsf4g_tdr_csharp.TdrTLV.makeTag(1, tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
				error = destBuf.writeVarUInt32(tag);
				if (error != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
				{
					tsf4g_tdr_csharp.TdrDebug.tdrTrace();
					return error;
				}
				
				error = destBuf.writeInt32(iSeq);
				if (error != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
				{
					tsf4g_tdr_csharp.TdrDebug.tdrTrace();
					return error;
				}
			}

			return error;
		}


		public tsf4g_tdr_csharp.TdrError.ErrorType unpackTLV(ref byte[] buffer, int size, ref int used)
		{
			
			if (buffer == null || (buffer.GetLength(0) == 0) || size > buffer.GetLength(0))
			{
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
			}
			
			// Buffers too small for the marker byte and length slot are refused before anything is
			// read.
			if (size < tsf4g_tdr_csharp.TdrTLV.TLV_MSG_MIN_SIZE)
			{
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
			}
			
			tsf4g_tdr_csharp.TdrReadBuf srcBuf = new tsf4g_tdr_csharp.TdrReadBuf(ref buffer, size);
			tsf4g_tdr_csharp.TdrError.ErrorType error = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;

			byte magic = 0;
			bool useVarInt = true;
			
			error = srcBuf.readUInt8(ref magic);
			if (error != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
			{
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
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
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_BAD_TLV_MAGIC;
			}

			int msgLength = 0;
			srcBuf.readInt32(ref msgLength);
			// A declared length larger than size is refused, so the body loop is never told to
			// read beyond the given bytes.
			if (size < msgLength)
			{
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
			}
			
			
			// If msgLength were 12 and TLV_MSG_MIN_SIZE 5, the body reader would consume 7 bytes
			// of tagged fields.
			error = this.unpackTLV(ref srcBuf, (int)(msgLength - tsf4g_tdr_csharp.TdrTLV.TLV_MSG_MIN_SIZE), useVarInt);
			if (error != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
			{
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return error;
			}
			
			used = srcBuf.getUsedSize();
			
			return error;
		}

		public tsf4g_tdr_csharp.TdrError.ErrorType unpackTLV(ref tsf4g_tdr_csharp.TdrReadBuf srcBuf, int length, bool useVarInt)
		{
			// A zero or negative body length returns TDR_ERR_ARG_IS_NULL, so a message with an
			// empty body does not unpack.
			if (srcBuf == null || length <=0)
			{
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_ARG_IS_NULL;
			}
			
			tsf4g_tdr_csharp.TdrError.ErrorType error = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;
			
			uint tag = 0;
			uint fieldId = 0;
			int flag = 0;
			
			int memberUsed = srcBuf.getUsedSize();
			// Reads tag-value pairs until the read position reaches exactly length bytes past
			// where it started.
			while (srcBuf.getUsedSize() < memberUsed + length)
			{
				error = srcBuf.readVarUInt32(ref tag);
				if (error != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
				{
					tsf4g_tdr_csharp.TdrDebug.tdrTrace();
					return error;
				}
				
				fieldId = tsf4g_tdr_csharp.TdrTLV.getFieldId(tag);
				switch (fieldId)
				{
				// A repeated field 1 overwrites iSeq, so the last occurrence wins.
				case 1:
					{
						
						if (!has_Seq())
						{
							set_has_Seq();
						}
						if (useVarInt)
						{
							
							error = srcBuf.readVarInt32(ref iSeq);
							if (error != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
							{
								tsf4g_tdr_csharp.TdrDebug.tdrTrace();
								return error;
							}
						}
						else
						{
							
							error = srcBuf.readInt32(ref iSeq);
							if (error != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
							{
								tsf4g_tdr_csharp.TdrDebug.tdrTrace();
								return error;
							}
						}
					}
					break;
				// Unknown field ids are skipped according to the wire type in their tag, so
				// messages with extra fields still decode.
				default:
					tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId typeId = (tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId)(tsf4g_tdr_csharp.TdrTLV.getTypeId(tag));
					error = tsf4g_tdr_csharp.TdrTLV.skipUnknownFields(ref srcBuf, typeId);
					if (error != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
					{
						tsf4g_tdr_csharp.TdrDebug.tdrTrace();
						return error;
					}
					break;
				}
			}
			
			// A field whose value ends past the declared body length means the framing does not
			// match the data.
			if (srcBuf.getUsedSize() > memberUsed + length)
			{
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_UNMATCHED_LENGTH;
			}
			
			if (flag < requiredFieldNum())
			{
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_LOST_REQUIRED_FIELD;
			}
			
			return error;
		}
		
		/// <summary>
		/// Formats into a fresh TdrVisualBuf and hands the text back through buffer even when
		/// formatting reports an error.
		/// </summary>
		public tsf4g_tdr_csharp.TdrError.ErrorType visualize(ref string buffer, int indent, char separator)
		{
			tsf4g_tdr_csharp.TdrVisualBuf destBuf = new tsf4g_tdr_csharp.TdrVisualBuf();
			tsf4g_tdr_csharp.TdrError.ErrorType error = visualize(ref destBuf, indent, separator);
			buffer = destBuf.getVisualBuf();
			return error;
		}
		
		public tsf4g_tdr_csharp.TdrError.ErrorType visualize(ref tsf4g_tdr_csharp.TdrVisualBuf destBuf, int indent, char separator)
		{
			tsf4g_tdr_csharp.TdrError.ErrorType error = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;
			
			error = tsf4g_tdr_csharp.TdrBufUtil.printVariable(ref destBuf, indent, separator, "[iSeq]", "{0:d}", iSeq);
			if (error != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
			{
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return error;
			}
			
			return error;
		}
		
		
		public int requiredFieldNum()
		{
			return 0;
		}

		public string getLastLostRequiredFields() { return ""; }
		
	}
}
