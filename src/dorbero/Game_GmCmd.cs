/*
 * Defines a client-to-server and a server-to-client command message for the tsf4g TDR tagged
 * binary format. Both carry a command string of under 128 bytes, written as a length-delimited
 * field 1, and the server-to-client message adds a nested stArgs structure as field 2. Each type
 * frames its body the same way: the buffer-level packTLV writes a mode marker, delegates to the
 * stream-level packTLV, and fills in the total length. The buffer-level unpackTLV checks that
 * header and passes the body size to a tag-driven loop that fills fields and sets presence bits.
 * visualize renders the fields as labelled text.
 */
namespace dorbero
{
	public class C2SGmCmd : tsf4g_tdr_csharp.tsf4g_csharp_interface, tsf4g_tdr_csharp.IPackable, tsf4g_tdr_csharp.IUnpackable
	{
		/// <summary>
		/// Capacity of szCmd; the codecs use the literal 128 directly, and unpacking refuses any
		/// stored string length of 128 or more.
		/// </summary>
		public static readonly uint LENGTH_szCmd = 128;
		public string szCmd;
		/// <summary>
		/// Bit 0 of has_bits_ marks szCmd as received.
		/// </summary>
		public void set_has_Cmd() { this.has_bits_[0] |= (uint)(1UL); }
		private void clear_has_Cmd() { this.has_bits_[0] &= unchecked((uint)(18446744073709551614UL)); }
		public bool has_Cmd() { return ((this.has_bits_[0] & 1) != 0); }


		private uint[] has_bits_ = new uint[1];

		public C2SGmCmd ()
		{
			// Starting from an empty string lets packTLV and visualize run before any command is
			// assigned.
			szCmd = string.Empty;
		}

		public tsf4g_tdr_csharp.TdrError.ErrorType construct() { return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR; }

		public tsf4g_tdr_csharp.TdrError.ErrorType packTLV(ref byte[] buffer, int size, ref int used, bool useVarInt)
		{
			if (buffer == null || (buffer.GetLength(0) == 0) || size > buffer.GetLength(0))
			{
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
			}
			
			tsf4g_tdr_csharp.TdrWriteBuf destBuf = new tsf4g_tdr_csharp.TdrWriteBuf(ref buffer, size);
			tsf4g_tdr_csharp.TdrError.ErrorType error = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;
			
			// The string field is encoded the same way in both modes, so the marker only records
			// which mode the sender chose.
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
			
			// The total size, not the body size, goes into the slot after the marker; the reader
			// subtracts the header size again.
			used = destBuf.getUsedSize();
			
			destBuf.writeInt32(used, past);
			
			return error;
		}

		/// <summary>
		/// Writes field 1 as tag, length slot, then string bytes; useVarInt has no effect on this
		/// message's own field.
		/// </summary>
		public tsf4g_tdr_csharp.TdrError.ErrorType packTLV(ref tsf4g_tdr_csharp.TdrWriteBuf destBuf, bool useVarInt)
		{
			tsf4g_tdr_csharp.TdrError.ErrorType error = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;

			uint tag = tsf4g_tdr_csharp.TdrTLV.makeTag(1, tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
			error = destBuf.writeVarUInt32(tag);
			if (error != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
			{
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return error;
			}

			// The slot offset is kept so the string's encoded size can be written back once it is
			// known.
			int past = destBuf.getUsedSize();
			error = destBuf.reserve((int)(tsf4g_tdr_csharp.PackSize.INT32_SIZE));
			if (error != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
			{
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return error;
			}
			
			error = destBuf.writeCString(ref szCmd, 128);
			if (error != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
			{
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return error;
			}

			// The body size excludes the slot itself: with past at 10, a 4-byte slot and the used
			// size reaching 24, the slot receives 10.
			int size = destBuf.getUsedSize() - past - (int)(tsf4g_tdr_csharp.PackSize.INT32_SIZE);
			// Stored unsigned here, while unpackTLV reads the same four-byte prefix back with
			// readInt32.
			error = destBuf.writeUInt32((uint)(size), past);
			if (error != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
			{
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return error;
			}
			

			return error;
		}


		/// <summary>
		/// Same header checks as the other buffer-level readers; used receives the number of bytes
		/// consumed, header included.
		/// </summary>
		public tsf4g_tdr_csharp.TdrError.ErrorType unpackTLV(ref byte[] buffer, int size, ref int used)
		{
			
			if (buffer == null || (buffer.GetLength(0) == 0) || size > buffer.GetLength(0))
			{
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
			}
			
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
			// msgLength includes the header, so it is compared with the whole buffer size before
			// the header size is subtracted.
			srcBuf.readInt32(ref msgLength);
			if (size < msgLength)
			{
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
			}
			
			
			error = this.unpackTLV(ref srcBuf, (int)(msgLength - tsf4g_tdr_csharp.TdrTLV.TLV_MSG_MIN_SIZE), useVarInt);
			if (error != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
			{
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return error;
			}
			
			used = srcBuf.getUsedSize();
			
			return error;
		}

		/// <summary>
		/// A field that is absent from the data leaves szCmd at its previous value, so reusing an
		/// instance keeps the old command.
		/// </summary>
		public tsf4g_tdr_csharp.TdrError.ErrorType unpackTLV(ref tsf4g_tdr_csharp.TdrReadBuf srcBuf, int length, bool useVarInt)
		{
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
				case 1:
					{
						
						if (!has_Cmd())
						{
							set_has_Cmd();
						}

						// The length prefix is fixed-width in both modes, matching the slot
						// written by packTLV.
						int iCount = 0;
						
						error = srcBuf.readInt32(ref iCount);
						if (error != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
						{
							tsf4g_tdr_csharp.TdrDebug.tdrTrace();
							return error;
						}
						// A stored count of 127 passes, while 128 or more fails with
						// TDR_ERR_STR_LEN_TOO_BIG before any string bytes are read.
						if (iCount >= 128)
						{
							tsf4g_tdr_csharp.TdrDebug.tdrTrace();
							return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_STR_LEN_TOO_BIG;
						}
						
						// A repeated field 1 replaces szCmd, so the last occurrence wins.
						error = srcBuf.readCString(ref szCmd, iCount);
						if (error != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
						{
							tsf4g_tdr_csharp.TdrDebug.tdrTrace();
							return error;
						}
					}
					break;
				// Unknown ids are skipped by wire type so newer senders with extra fields stay
				// readable.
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
			
			// Reports a field that ran past the body boundary given by the caller.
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
		/// Formats into a fresh TdrVisualBuf and returns its text through buffer, even after an
		/// error.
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
			
			error = tsf4g_tdr_csharp.TdrBufUtil.printString(ref destBuf, indent, separator, "[szCmd]", ref szCmd);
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

	/// <summary>
	/// Same command string as field 1, plus a nested stArgs as field 2, each framed by its own
	/// length slot.
	/// </summary>
	public class S2CGmCmd : tsf4g_tdr_csharp.tsf4g_csharp_interface, tsf4g_tdr_csharp.IPackable, tsf4g_tdr_csharp.IUnpackable
	{
		public static readonly uint LENGTH_szCmd = 128;
		public string szCmd;
		public Args stArgs;
		public void set_has_Cmd() { this.has_bits_[0] |= (uint)(1UL); }
		private void clear_has_Cmd() { this.has_bits_[0] &= unchecked((uint)(18446744073709551614UL)); }
		public bool has_Cmd() { return ((this.has_bits_[0] & 1) != 0); }
		/// <summary>
		/// Bit 1 (value 2) of the shared has_bits_ word marks stArgs as received.
		/// </summary>
		public void set_has_Args() { this.has_bits_[0] |= (uint)(2UL); }
		/// <summary>
		/// Truncated to uint, this literal clears only bit 1 and leaves the szCmd flag intact.
		/// </summary>
		private void clear_has_Args() { this.has_bits_[0] &= unchecked((uint)(18446744073709551613UL)); }
		public bool has_Args() { return ((this.has_bits_[0] & 2) != 0); }


		private uint[] has_bits_ = new uint[1];

		public S2CGmCmd ()
		{
			szCmd = string.Empty;
			// stArgs exists from construction, so packTLV and visualize call into it without a
			// null check and unpacking fills this same instance.
			stArgs = new Args();
		}

		public tsf4g_tdr_csharp.TdrError.ErrorType construct() { return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR; }

		public tsf4g_tdr_csharp.TdrError.ErrorType packTLV(ref byte[] buffer, int size, ref int used, bool useVarInt)
		{
			if (buffer == null || (buffer.GetLength(0) == 0) || size > buffer.GetLength(0))
			{
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
			}
			
			tsf4g_tdr_csharp.TdrWriteBuf destBuf = new tsf4g_tdr_csharp.TdrWriteBuf(ref buffer, size);
			tsf4g_tdr_csharp.TdrError.ErrorType error = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;
			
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
			
			used = destBuf.getUsedSize();
			
			destBuf.writeInt32(used, past);
			
			return error;
		}

		/// <summary>
		/// Fields go out in order 1 then 2, each as tag, length slot and body; the reader
		/// dispatches on the tag, so order on the wire does not matter to it.
		/// </summary>
		public tsf4g_tdr_csharp.TdrError.ErrorType packTLV(ref tsf4g_tdr_csharp.TdrWriteBuf destBuf, bool useVarInt)
		{
			tsf4g_tdr_csharp.TdrError.ErrorType error = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;

			uint tag = tsf4g_tdr_csharp.TdrTLV.makeTag(1, tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
			error = destBuf.writeVarUInt32(tag);
			if (error != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
			{
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return error;
			}

			int past = destBuf.getUsedSize();
			error = destBuf.reserve((int)(tsf4g_tdr_csharp.PackSize.INT32_SIZE));
			if (error != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
			{
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return error;
			}
			
			error = destBuf.writeCString(ref szCmd, 128);
			if (error != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
			{
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return error;
			}

			int size = destBuf.getUsedSize() - past - (int)(tsf4g_tdr_csharp.PackSize.INT32_SIZE);
			error = destBuf.writeUInt32((uint)(size), past);
			if (error != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
			{
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return error;
			}
			

			tag = tsf4g_tdr_csharp.TdrTLV.makeTag(2, tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
			error = destBuf.writeVarUInt32(tag);
			if (error != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
			{
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return error;
			}

			// A second slot is needed because the nested structure's size is unknown until it has
			// been written.
			int past2 = destBuf.getUsedSize();
			error = destBuf.reserve((int)(tsf4g_tdr_csharp.PackSize.INT32_SIZE));
			if (error != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
			{
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return error;
			}
			
			// stArgs writes into the same buffer right after its slot, in the caller's mode, so
			// its integer encoding follows the outer marker byte.
			error = stArgs.packTLV(ref destBuf, useVarInt);
			if (error != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
			{
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return error;
			}

			// Computed like size but from past2, so it covers only the bytes stArgs produced.
			int size2 = destBuf.getUsedSize() - past2 - (int)(tsf4g_tdr_csharp.PackSize.INT32_SIZE);
			error = destBuf.writeUInt32((uint)(size2), past2);
			if (error != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
			{
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return error;
			}
			

			return error;
		}


		/// <summary>
		/// Same header checks and marker handling as the other buffer-level readers.
		/// </summary>
		public tsf4g_tdr_csharp.TdrError.ErrorType unpackTLV(ref byte[] buffer, int size, ref int used)
		{
			
			if (buffer == null || (buffer.GetLength(0) == 0) || size > buffer.GetLength(0))
			{
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
			}
			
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
			if (size < msgLength)
			{
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
			}
			
			
			error = this.unpackTLV(ref srcBuf, (int)(msgLength - tsf4g_tdr_csharp.TdrTLV.TLV_MSG_MIN_SIZE), useVarInt);
			if (error != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
			{
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return error;
			}
			
			used = srcBuf.getUsedSize();
			
			return error;
		}

		/// <summary>
		/// Fields missing from the data keep their previous values in this instance, including
		/// stArgs contents.
		/// </summary>
		public tsf4g_tdr_csharp.TdrError.ErrorType unpackTLV(ref tsf4g_tdr_csharp.TdrReadBuf srcBuf, int length, bool useVarInt)
		{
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
				case 1:
					{
						
						if (!has_Cmd())
						{
							set_has_Cmd();
						}

						int iCount = 0;
						
						error = srcBuf.readInt32(ref iCount);
						if (error != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
						{
							tsf4g_tdr_csharp.TdrDebug.tdrTrace();
							return error;
						}
						if (iCount >= 128)
						{
							tsf4g_tdr_csharp.TdrDebug.tdrTrace();
							return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_STR_LEN_TOO_BIG;
						}
						
						error = srcBuf.readCString(ref szCmd, iCount);
						if (error != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
						{
							tsf4g_tdr_csharp.TdrDebug.tdrTrace();
							return error;
						}
					}
					break;
				case 2:
					{
						
						if (!has_Args())
						{
							set_has_Args();
						}

						// This prefix is the nested body length and bounds how many bytes stArgs
						// may read.
						int iCount = 0;
						
						error = srcBuf.readInt32(ref iCount);
						if (error != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
						{
							tsf4g_tdr_csharp.TdrDebug.tdrTrace();
							return error;
						}
						// A zero or negative length skips the nested decode and leaves stArgs as
						// it was, though has_Args is already set.
						if (iCount > 0)
						{
							// The nested reader advances the shared read buffer, so the outer loop
							// resumes at the next tag after it.
							error = stArgs.unpackTLV(ref srcBuf, iCount, useVarInt);
							if (error != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
							{
								tsf4g_tdr_csharp.TdrDebug.tdrTrace();
								return error;
							}
						}
					}
					break;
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
			
			// Catches a nested or string field that ran past the outer body boundary.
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
			
			error = tsf4g_tdr_csharp.TdrBufUtil.printString(ref destBuf, indent, separator, "[szCmd]", ref szCmd);
			if (error != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
			{
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return error;
			}
			
			// Prints the [stArgs] label on its own, then the nested fields beneath it.
			error = tsf4g_tdr_csharp.TdrBufUtil.printVariable(ref destBuf, indent, separator, "[stArgs]", true);
			if (error != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
			{
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return error;
			}
			// A negative indent is passed to stArgs unchanged; otherwise the nested fields are one
			// level deeper than the parent.
			if (0 > indent)
			{
				error = stArgs.visualize(ref destBuf, indent, separator);
			}
			else
			{
				error = stArgs.visualize(ref destBuf, indent + 1, separator);
			}
			if (error != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
			{
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return error;
			}
			
			return error;
		}
		
		
		/// <summary>
		/// No field is required, so the required-field check at the end of unpackTLV never rejects
		/// a message.
		/// </summary>
		public int requiredFieldNum()
		{
			return 0;
		}

		public string getLastLostRequiredFields() { return ""; }
		
	}
}
