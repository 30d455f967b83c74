/*
 * Holds a length-prefixed buffer of up to 65536 signed bytes and converts it to and from a tagged
 * TLV wire format and a readable text dump. Packing writes a magic byte that picks varint or
 * fixed-width integers and reserves a four-byte total-length slot. It then writes field 1 (iLen)
 * and, only when iLen is positive, field 2 (the first iLen bytes of szBuf) with its own
 * back-filled length, and finally fills the total slot. Unpacking reads the magic byte and total
 * length, then consumes tags until the declared span ends, routing id 1 to iLen, id 2 to szBuf and
 * skipping other ids. has_bits_ tracks which fields arrived, and pack and visualize both refuse an
 * iLen outside 0..65536.
 */
namespace dorbero {
	public class CsBuf65536 : tsf4g_tdr_csharp.tsf4g_csharp_interface,
					tsf4g_tdr_csharp.IPackable,
					tsf4g_tdr_csharp.IUnpackable {
		/// <summary>
		/// Number of meaningful bytes at the front of szBuf; pack and visualize accept 0 to 65536,
		/// and 0 means field 2 is left out of the output.
		/// </summary>
		public int iLen;
		/// <summary>
		/// Allocated once by the constructor; unpacking replaces only its leading bytes, so
		/// anything past the received count is left as it was.
		/// </summary>
		public sbyte[] szBuf;

		 /// <summary>
		 /// Bit 0 of has_bits_ is the presence flag for field 1, set by unpackTLV when a field-1
		 /// tag is read.
		 /// </summary>
		 public void set_has_Len() {
			has_bits_[ 0 ] = has_bits_[ 0 ] | ((System.UInt32)0x1);
		}
		 /// <summary>
		 /// The 64-bit mask has bit 0 clear and is truncated to 32 bits, which needs unchecked
		 /// because the constant exceeds UInt32. Bits 0x3 become 0x2.
		 /// </summary>
		 private void clear_has_Len() {
			has_bits_[ 0 ] = unchecked((System.UInt32)(has_bits_[ 0 ] & 
				0xfffffffffffffffeL));
		}
		 public System.Boolean has_Len() {
			return 0 != (has_bits_[ 0 ] & ((System.UInt32)0x1));
		}
		 public void set_has_Buf() {
			has_bits_[ 0 ] = has_bits_[ 0 ] | ((System.UInt32)0x2);
		}
		 /// <summary>
		 /// Same pattern with bit 1 cleared: bits 0x3 become 0x1.
		 /// </summary>
		 private void clear_has_Buf() {
			has_bits_[ 0 ] = unchecked((System.UInt32)(has_bits_[ 0 ] & 
				0xfffffffffffffffdL));
		}
		 public System.Boolean has_Buf() {
			return 0 != (has_bits_[ 0 ] & ((System.UInt32)0x2));
		}
	
		private System.UInt32[] has_bits_ = new System.UInt32[1];

		/// <summary>
		/// The whole 65536-byte array exists from construction, so unpacking copies into it without
		/// reallocating; iLen starts at 0.
		/// </summary>
		public CsBuf65536() {

			szBuf = new sbyte[65536];
		}

		/// <summary>
		/// No field is required, so unpackTLV's final required-field test compares against zero.
		/// </summary>
		public int requiredFieldNum() {
			
			return 0;
		}

		public System.String getLastLostRequiredFields() {
			
			return "";
		}

		public tsf4g_tdr_csharp.TdrError.ErrorType construct() {
			return (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError
							.ErrorType.TDR_NO_ERROR;
		}

		/// <summary>
		/// Packs into a raw array; size is the writable limit and may not exceed the array length,
		/// and used receives the full byte count including the header.
		/// </summary>
		public tsf4g_tdr_csharp.TdrError.ErrorType packTLV(ref System.Byte[] buffer,
						int size, ref int used, System.Boolean useVarInt) {

			if (buffer == null || buffer.GetLength(0) == 0
							|| size > buffer.GetLength(0)) {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
			}

			tsf4g_tdr_csharp.TdrWriteBuf destBuf = new tsf4g_tdr_csharp.TdrWriteBuf(ref buffer,
							size);

			tsf4g_tdr_csharp.TdrError.ErrorType tdr_ret = (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;

			// The magic byte selects the integer encoding that unpackTLV will use for the whole
			// body.
			if (useVarInt) {
				tdr_ret = destBuf.writeUInt8(
								(System.Byte)tsf4g_tdr_csharp.TdrTLV.TDR_TLV_MAGIC_VARINT);
			} else {
				tdr_ret = destBuf
								.writeUInt8(
												(System.Byte)tsf4g_tdr_csharp.TdrTLV.TDR_TLV_MAGIC);
			}
			if (tdr_ret != (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return tdr_ret;
			}

			// Start of the four-byte slot for the total length, filled in after the body is
			// written.
			int preUsedSize = destBuf.getUsedSize();

			tdr_ret = destBuf.reserve(sizeof(System.Int32));
			if (tdr_ret != (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return tdr_ret;
			}

			tdr_ret = packTLV(ref destBuf, useVarInt);
			if (tdr_ret != (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return tdr_ret;
			}

			// Total from the start of the buffer: a 12-byte body gives 1 magic byte + 4 length
			// bytes + 12 = 17.
			used = destBuf.getUsedSize();

			// Writes the total into the reserved slot; unpackTLV requires it to be no larger than
			// the size it receives.
			destBuf.writeInt32(used, preUsedSize);
			return tdr_ret;
		}

		/// <summary>
		/// Emits the fields alone into a positioned writer, without magic byte or total length; the
		/// array overload calls this between reserving and filling the length slot.
		/// </summary>
		public tsf4g_tdr_csharp.TdrError.ErrorType packTLV(ref tsf4g_tdr_csharp.TdrWriteBuf destBuf,
						System.Boolean useVarInt) {
			tsf4g_tdr_csharp.TdrError.ErrorType tdr_ret = (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;

			// The type id in field 1's tag matches whichever encoding follows it, varint or fixed
			// four bytes.
			if (useVarInt) {
				System.UInt32 preLen = tsf4g_tdr_csharp.TdrTLV.makeTag(1,
								(tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId) tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);

				tdr_ret = destBuf.writeVarUInt32(preLen);
				if (tdr_ret != (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace();
					return tdr_ret;
				}

				tdr_ret = destBuf.writeVarInt32(this.iLen);
				if (tdr_ret != (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace();
					return tdr_ret;
				}
			} else {
				System.UInt32 preLen = tsf4g_tdr_csharp.TdrTLV.makeTag(1,
								(tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId) tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);

				tdr_ret = destBuf.writeVarUInt32(preLen);
				if (tdr_ret != (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace();
					return tdr_ret;
				}

				tdr_ret = destBuf.writeInt32(this.iLen);
				if (tdr_ret != (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace();
					return tdr_ret;
				}
			}

			// Checked after field 1 is already written; a bad count ends packing before any buffer
			// bytes go out.
			if (this.iLen < 0) {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_MINUS_REFER_VALUE;
			}
			if (this.iLen > 65536) {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_REFER_SURPASS_COUNT;
			}
			// For iLen 0 field 2 is omitted, and the reader in turn treats a zero field-2 count as
			// an error.
			if (this.iLen > 0) {
				System.UInt32 preLen = tsf4g_tdr_csharp.TdrTLV.makeTag(2,
								(tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId) tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);

				tdr_ret = destBuf.writeVarUInt32(preLen);
				if (tdr_ret != (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace();
					return tdr_ret;
				}

				// Field 2 has its own four-byte length slot directly after its tag, starting at
				// preSize.
				int preSize = destBuf.getUsedSize();

				tdr_ret = destBuf.reserve(sizeof(System.Int32));
				if (tdr_ret != (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace();
					return tdr_ret;
				}
				int iRefer = this.iLen;
				if (iRefer > 0) {
					// The raw byte copy keeps negative sbyte values intact as their
					// two's-complement bytes.
					System.Byte[] tmpBytes = new System.Byte[iRefer];

					System.Buffer.BlockCopy(
									szBuf,
									0,
									tmpBytes,
									0,
									iRefer);

					// Called with element size 1, mirroring the same call in unpackTLV before
					// bytes are stored.
					tsf4g_tdr_csharp.TdrBufUtil.covertBytesOrder(tmpBytes, 1);

					tdr_ret = destBuf.writeBytes(ref tmpBytes, iRefer);
					if (tdr_ret != (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
						tsf4g_tdr_csharp.TdrDebug.tdrTrace();
						return tdr_ret;
					}
				}
				// Bytes written after the slot: with iLen 5, used grows from preSize to preSize+4
				// to preSize+9, so the stored length is 9 - 4 = 5.
				int usedSize = destBuf.getUsedSize() - preSize
								- sizeof(System.Int32);
				tdr_ret = destBuf.writeInt32(usedSize, preSize);
				if (tdr_ret != (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace();
					return tdr_ret;
				}
			}
			return tdr_ret;
		}

		/// <summary>
		/// Decodes from a raw array; size counts the valid bytes, must reach TLV_MSG_MIN_SIZE and
		/// fit in the array, and used reports how far reading got.
		/// </summary>
		public tsf4g_tdr_csharp.TdrError.ErrorType unpackTLV(ref System.Byte[] buffer,
						int size, ref int used) {
			if (buffer == null || buffer.GetLength(0) == 0
							|| size > buffer.GetLength(0)) {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
			}

			if (size < tsf4g_tdr_csharp.TdrTLV.TLV_MSG_MIN_SIZE) {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
			}

			tsf4g_tdr_csharp.TdrReadBuf srcBuf = new tsf4g_tdr_csharp.TdrReadBuf(ref buffer,
							size);

			tsf4g_tdr_csharp.TdrError.ErrorType tdr_ret = (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;

			System.Byte magic = 0;
			System.Boolean useVarint = true;

			tdr_ret = srcBuf.readUInt8(ref magic);
			if (tdr_ret != (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return tdr_ret;
			}

			// Only the two known magic values are accepted; anything else fails before any field
			// is read.
			if (((System.Byte)tsf4g_tdr_csharp.TdrTLV.TDR_TLV_MAGIC_VARINT) == magic) {
				useVarint = true;
			} else if (((System.Byte)tsf4g_tdr_csharp.TdrTLV.TDR_TLV_MAGIC) == magic) {
				useVarint = false;
			} else {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_BAD_TLV_MAGIC;
			}

			int pkgLen = 0;
			// The stored total includes the header and must fit within size; subtracting
			// TLV_MSG_MIN_SIZE gives the span handed to the field loop.
			srcBuf.readInt32(ref pkgLen);
			if (size < pkgLen) {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
			}
			tdr_ret = unpackTLV(ref srcBuf, pkgLen
							- tsf4g_tdr_csharp.TdrTLV.TLV_MSG_MIN_SIZE, useVarint);

			if (tdr_ret != (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return tdr_ret;
			}

			used = srcBuf.getUsedSize();

			return tdr_ret;
		}

		/// <summary>
		/// Reads fields from a positioned reader until length bytes are consumed; useVarInt has to
		/// match the preceding magic byte, and a length of zero or less is refused.
		/// </summary>
		public tsf4g_tdr_csharp.TdrError.ErrorType unpackTLV(
						ref tsf4g_tdr_csharp.TdrReadBuf srcBuf, int length,
						System.Boolean useVarInt) {
			if (srcBuf == null  || length <= 0) {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_ARG_IS_NULL;
			}

			tsf4g_tdr_csharp.TdrError.ErrorType tdr_ret = (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;

			System.UInt32 fieldTag = 0;
			System.UInt32 fieldId = 0;

			int lostRequiredField = 0;

			int start_used = srcBuf.getUsedSize();
			// Fields may come in any order; a repeated id replaces the value read before it.
			while (srcBuf.getUsedSize() < start_used + length) {
				tdr_ret = srcBuf.readVarUInt32(ref fieldTag);
				if (tdr_ret != (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace();
					return tdr_ret;
				}
				fieldId = tsf4g_tdr_csharp.TdrTLV.getFieldId(fieldTag);
				switch (fieldId) {
				case 1:
				{
					// The magic byte's encoding decides how field 1 is read, not the tag's type
					// id.
					if (!has_Len())
						set_has_Len();
					if (useVarInt) {
						tdr_ret = srcBuf.readVarInt32(ref this.iLen);
						if (tdr_ret != (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
							tsf4g_tdr_csharp.TdrDebug.tdrTrace();
							return tdr_ret;
						}
					} else {
						tdr_ret = srcBuf.readInt32(ref this.iLen);
						if (tdr_ret != (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
							tsf4g_tdr_csharp.TdrDebug.tdrTrace();
							return tdr_ret;
						}
					}
					break;
				}
				case 2:
				{
					if (!has_Buf())
						set_has_Buf();
					int iRefer = 0;
					// Four-byte count written by packTLV's back-fill step.
					tdr_ret = srcBuf.readInt32(ref iRefer);
					if (tdr_ret != (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
						tsf4g_tdr_csharp.TdrDebug.tdrTrace();
						return tdr_ret;
					}

					// Zero is refused because the packer omits field 2 rather than writing an
					// empty one.
					if (iRefer == 0) {
						tsf4g_tdr_csharp.TdrDebug.tdrTrace();
						return (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_NULL_ARRAY;
					}
					if (iRefer < 0) {
						tsf4g_tdr_csharp.TdrDebug.tdrTrace();
						return (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_MINUS_REFER_VALUE;
					}
					// Bounded by the declared maximum and the array length before allocating, so
					// the copy below stays inside szBuf.
					if (iRefer > 65536 || iRefer > this.szBuf.Length) {
						tsf4g_tdr_csharp.TdrDebug.tdrTrace();
						return (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_REFER_SURPASS_COUNT;
					}
					int usedSize = srcBuf.getUsedSize();
					int readCount = iRefer;

					System.Byte[] tmpBytes = new System.Byte[readCount];

					tdr_ret = srcBuf.readBytes(ref tmpBytes, readCount);
					if (tdr_ret != (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
						tsf4g_tdr_csharp.TdrDebug.tdrTrace();
						return tdr_ret;
					}

					tsf4g_tdr_csharp.TdrBufUtil.covertBytesOrder(tmpBytes, 1);

					// Fills the front of szBuf only; iLen is set independently by field 1.
					System.Buffer.BlockCopy(
									tmpBytes,
									0,
									this.szBuf,
									0,
									readCount);
									 

					break;
				}

				default:
				{
					// Unrecognised ids are skipped by the wire type in their tag, so extra fields
					// do not stop decoding.
					uint fieldTypeId = tsf4g_tdr_csharp.TdrTLV.getTypeId(fieldTag);
					tdr_ret = tsf4g_tdr_csharp.TdrTLV
							.skipUnknownFields(
									ref srcBuf,
									(tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId) fieldTypeId);
					if (tdr_ret != (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
						tsf4g_tdr_csharp.TdrDebug.tdrTrace();
						return tdr_ret;
					}

					break;
				}
				}
			}

			// Reading past the end of the declared span is reported as a length mismatch.
			if (srcBuf.getUsedSize() > start_used + length) {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_UNMATCHED_LENGTH;
			}

			// With requiredFieldNum at 0 and lostRequiredField at 0, this test does not fail for
			// this type.
			if (lostRequiredField < requiredFieldNum()) {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_LOST_REQUIRED_FIELD;
			}

			return tdr_ret;
		}

		/// <summary>
		/// Renders into a new TdrVisualBuf and returns its text through buffer whether or not
		/// rendering succeeded.
		/// </summary>
		public tsf4g_tdr_csharp.TdrError.ErrorType visualize(ref System.String buffer, int indent,
						char separator) {
			tsf4g_tdr_csharp.TdrVisualBuf destBuf = new tsf4g_tdr_csharp.TdrVisualBuf();
			tsf4g_tdr_csharp.TdrError.ErrorType tdr_ret = visualize(ref destBuf, indent,
							separator);

			buffer = destBuf.getVisualBuf();

			return tdr_ret;
		}

		/// <summary>
		/// Output order is iLen, the array header, each of the first iLen bytes in hex, then the
		/// separator.
		/// </summary>
		public tsf4g_tdr_csharp.TdrError.ErrorType visualize(
						ref tsf4g_tdr_csharp.TdrVisualBuf destBuf, int indent, char separator) {

			tsf4g_tdr_csharp.TdrError.ErrorType tdr_ret = (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;

			tdr_ret = tsf4g_tdr_csharp.TdrBufUtil.printVariable(ref destBuf, indent,
							separator, "[iLen]", "{0:d}", this.iLen);
			if (tdr_ret != (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return tdr_ret;
			}

			// An out-of-range count ends output after the iLen line, keeping the loop below inside
			// szBuf.
			if (0 > this.iLen) {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_MINUS_REFER_VALUE;
			}
			if (65536 < this.iLen) {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_REFER_SURPASS_COUNT;
			}

			tdr_ret = tsf4g_tdr_csharp.TdrBufUtil.printArray(ref destBuf, indent,
							separator, "[szBuf]", this.iLen);
			if (tdr_ret != (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return tdr_ret;
			}
				

			// x2 on an sbyte prints its two's-complement byte, so -128 shows as 0x80 and 127 as
			// 0x7f.
			for (int i = 0; i < this.iLen; i++) {
					tdr_ret = destBuf.sprintf(
								"0x{0:x2}", this.szBuf[i]);
				
				if (tdr_ret != (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace();
					return tdr_ret;
				}
			}

			// Closes the byte list begun by printArray.
			tdr_ret = destBuf.sprintf("{0}", separator);
			if (tdr_ret != (tsf4g_tdr_csharp.TdrError.ErrorType) tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				return tdr_ret;
			}


			return tdr_ret;
		}

	
	}
}
