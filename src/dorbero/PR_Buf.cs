/*
 * Serializes two fixed-capacity signed-byte buffer records to and from a tagged TLV byte format,
 * and renders them as readable text. One record holds up to 128 bytes and the other up to 1024.
 * Each record keeps a count iLen and an array szBuf whose first iLen entries are meaningful. The
 * byte-array packTLV and unpackTLV entry points frame the message with a magic byte, which selects
 * varint or fixed 4-byte integers, and a total-length slot; they then call the TdrWriteBuf or
 * TdrReadBuf overloads that handle the fields. Unpacking records which fields it saw in a
 * per-instance bit mask, and the two classes differ only in their capacity.
 */
using System;

using tsf4g_tdr_csharp;

namespace dorbero
{
	/// <summary>
	/// Record with a count and a buffer of at most 128 signed bytes; field id 1 carries iLen and
	/// field id 2 carries the first iLen bytes of szBuf.
	/// </summary>
	public class CsBuf128 : tsf4g_tdr_csharp.tsf4g_csharp_interface, tsf4g_tdr_csharp.IPackable, tsf4g_tdr_csharp.IUnpackable
	{
		/// <summary>
		/// Number of valid entries in szBuf; packing and visualizing reject values below 0 or above
		/// 128, and unpacking overwrites it whenever field 1 appears.
		/// </summary>
		public Int32 iLen;
		/// <summary>
		/// Allocated at its full 128 entries by the constructor; unpacking overwrites only the
		/// first count entries, so later entries keep earlier contents.
		/// </summary>
		public SByte[] szBuf;		//Max array dimensions 128

		/// <summary>
		/// Presence mask filled while unpacking: bit 0x1 marks that field 1 (iLen) was read, bit
		/// 0x2 that field 2 (szBuf) was read; packing does not consult it.
		/// </summary>
		private UInt32[] has_bits_ = new UInt32[1];
		public void set_has_Len()
		{
			has_bits_[0] |= (UInt32)(0x00000001U);
		}

		private void clear_has_Len()
		{
			has_bits_[0] &= (UInt32)(~0x00000001U);
		}

		public bool has_Len()
		{
			return (has_bits_[0] & 0x00000001U) != 0 ? true : false;
		}

		public void set_has_Buf()
		{
			has_bits_[0] |= (UInt32)(0x00000002U);
		}

		private void clear_has_Buf()
		{
			has_bits_[0] &= (UInt32)(~0x00000002U);
		}

		public bool has_Buf()
		{
			return (has_bits_[0] & 0x00000002U) != 0 ? true : false;
		}

		/// <summary>
		/// Zero here, so the lost-required-field check at the end of unpackTLV never fails for this
		/// record.
		/// </summary>
		public int requiredFieldNum()
		{
			return 0;
		}

		public string getLastLostRequiredFields()
		{
			return "";
		}

		/// <summary>
		/// Allocates szBuf at full capacity so BlockCopy during unpacking can write up to 128
		/// entries without resizing.
		/// </summary>
		public CsBuf128()
		{
			szBuf = new SByte[128];
		}

        #region TDRAPI_FUNC_NAME(construct)
        public TdrError.ErrorType construct()
		{
			return TdrError.ErrorType.TDR_NO_ERROR;
		}
        #endregion //TDRAPI_FUNC_NAME(construct)

        #region TDRAPI_FUNC_NAME(packTLV)
        /// <summary>
        /// Packs a whole message into buffer and reports the bytes written in used; size is the
        /// usable prefix of buffer and may not exceed its length, and on a nonzero result used is
        /// left unchanged.
        /// </summary>
        public TdrError.ErrorType packTLV(ref byte[] buffer, int size, ref int used, bool useVarInt)
		{
			if(null == buffer || 0 == buffer.GetLength(0) || size > buffer.GetLength(0))
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
			}
			
			TdrWriteBuf hostWriteBuf = new TdrWriteBuf(ref buffer, size);
			TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;
			
			if(useVarInt)
			{
				// 0xAA announces varint encoding of integer fields; unpackTLV reads this byte back
				// to choose the decoder.
				ret = hostWriteBuf.writeUInt8(0xaa);
			}
			else
			{
				ret = hostWriteBuf.writeUInt8(0x99);
			}
			
			if (ret != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return ret;
			}

			// The slot reserved here is filled last, once the total size is known, because the
			// body's length cannot be known before it is packed.
			int hostMagicPos = hostWriteBuf.getUsedSize();
			ret = hostWriteBuf.reserve(TdrTLV.TLV_MSG_LENGTH_SIZE);
			if (ret != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return ret;
			}
			
			ret = this.packTLV(ref hostWriteBuf, useVarInt);
			if(ret != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return ret;
			}
			
			// used counts from the start of buffer, so the stored total includes the magic byte
			// and the length slot itself; unpackTLV compares this total against its own size
			// argument.
			used = hostWriteBuf.getUsedSize();
			hostWriteBuf.writeInt32(used, hostMagicPos);
			return ret;
		}

        /// <summary>
        /// Writes the record's fields after the framing header. Field 1 is always written, with its
        /// encoding chosen by useVarInt; field 2 is written only when iLen is positive, so a
        /// zero-length buffer produces just the count.
        /// </summary>
        public TdrError.ErrorType packTLV(ref TdrWriteBuf destBuf, bool useVarInt)
		{
			TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;
			if(useVarInt)
			{
				UInt32 hostTag = TdrTLV.makeTag(1, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
				ret = destBuf.writeVarUInt32(hostTag);
				if(ret != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return ret;
				}

				ret = destBuf.writeVarInt32(iLen);
				if (ret != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return ret;
				}
			}
			else
			{
				UInt32 hostTag = TdrTLV.makeTag(1, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
				ret = destBuf.writeVarUInt32(hostTag);
				if(ret!=TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return ret;
				}
				
				ret = destBuf.writeInt32(iLen);
				if (ret != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return ret;
				}
			}

			// iLen has already been written by the time these range checks run, so a rejected
			// value leaves the field-1 tag and value in destBuf.
			if (iLen < 0)
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_MINUS_REFER_VALUE;
			}

			if (iLen > 128)
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_REFER_SURPASS_COUNT;
			}

			if(iLen > 0)
			{
				UInt32 hostTag = TdrTLV.makeTag(2, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
				ret = destBuf.writeVarUInt32(hostTag);
				if(ret != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return ret;
				}
				// Remember where the 32-bit byte count goes, reserve the slot, write the payload,
				// then patch the count in place.
				int hostLengthPos = destBuf.getUsedSize();
				ret = destBuf.reserve(TdrTLV.TLV_FIELD_LENGTH_SIZE);
				if (ret != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return ret;
				}
				if(iLen>0)
				{
					int __i_hostobjects = iLen;
					byte[] bufTmpBytes = new byte[__i_hostobjects];
					// BlockCopy copies raw bytes, so each sbyte keeps its bit pattern; -1 in szBuf
					// becomes 0xFF in bufTmpBytes.
					System.Buffer.BlockCopy(szBuf, 0, bufTmpBytes, 0, __i_hostobjects);
					TdrBufUtil.covertBytesOrder(bufTmpBytes, 1);
					ret = destBuf.writeBytes(ref bufTmpBytes, __i_hostobjects);
					if (ret != TdrError.ErrorType.TDR_NO_ERROR)
					{
						TdrDebug.tdrTrace();
						return ret;
					}
				}
				// Bytes written after the reserved slot; for example, with iLen 10 the used size
				// ends at hostLengthPos plus the slot size plus 10, so hostNumberOfBytes is 10.
				int hostNumberOfBytes = destBuf.getUsedSize() - hostLengthPos - TdrTLV.TLV_FIELD_LENGTH_SIZE;
				ret = destBuf.writeInt32(hostNumberOfBytes, hostLengthPos);
				if (ret != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return ret;
				}
			}
			return ret;
		}
        #endregion //TDRAPI_FUNC_NAME(packTLV)

        #region TDRAPI_FUNC_NAME(unpackTLV)
        /// <summary>
        /// Decodes a complete message from the first size bytes of buffer and reports in used how
        /// many bytes were consumed; the magic byte fixes the integer encoding for all fields, and
        /// any value other than 0xAA or 0x99 is rejected before the body is touched.
        /// </summary>
        public TdrError.ErrorType unpackTLV(ref byte[] buffer, int size, ref int used)
		{
			if(null == buffer || 0 == buffer.GetLength(0) || size > buffer.GetLength(0))
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
			}

			if(size < TdrTLV.TLV_MSG_MIN_SIZE)
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
			}
			
			TdrReadBuf hostReadBuf = new TdrReadBuf(ref buffer, size);
			TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;

			byte Magic = 0;
			bool useVarInt = true;
			
			ret = hostReadBuf.readUInt8(ref Magic);
			if(ret!=TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return ret;
			}
			
			if (0xAA == Magic)
			{
				useVarInt = true;
			}
			else if (0x99 == Magic)
			{
				useVarInt = false;
			}
			else
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_BAD_TLV_MAGIC;
			}
			
			int expectTotalLength = 0;
			hostReadBuf.readInt32(ref expectTotalLength);
			
			// A declared total larger than size means the message does not fit in the supplied
			// bytes.
			if (size < expectTotalLength)
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
			}
			
			// Body length is the declared total minus TLV_MSG_MIN_SIZE; the inner overload rejects
			// a result of zero or less.
			ret = this.unpackTLV(ref hostReadBuf, expectTotalLength - TdrTLV.TLV_MSG_MIN_SIZE, useVarInt);
			if (ret != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return ret;
			}

			used = hostReadBuf.getUsedSize();
			return ret;
		}
		
		/// <summary>
		/// Reads tagged fields until length bytes past the starting position have been consumed.
		/// Each tag yields a field id: ids 1 and 2 fill iLen and szBuf, and any other id is skipped
		/// according to the tag's type id so that data with extra fields can still be read. Fields
		/// may arrive in any order, and a repeated field overwrites the earlier value.
		/// </summary>
		public TdrError.ErrorType unpackTLV(ref TdrReadBuf srcBuf, int length, bool useVarInt)
		{
			if (null == srcBuf || 0 >= length)
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_ARG_IS_NULL;
			}
			
			TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;

			UInt32 meta = 0;
			UInt32 fieldId = 0;
			int lostedRequired = 0;
			int begPos = srcBuf.getUsedSize();

			while (srcBuf.getUsedSize() < (begPos + length))
			{
				ret = srcBuf.readVarUInt32(ref meta);
				if (ret != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return ret;
				}
				fieldId = TdrTLV.getFieldId(meta);
				switch(fieldId)
				{
					case 1:
						if(!this.has_Len())
							this.set_has_Len();
						// The encoding comes from the magic byte passed down as useVarInt, not
						// from the type id in the tag.
						if(useVarInt)
						{
							ret = srcBuf.readVarInt32(ref iLen);
							if(ret != TdrError.ErrorType.TDR_NO_ERROR)
							{
								TdrDebug.tdrTrace();
								return ret;
							}
						}
						else
						{
							ret = srcBuf.readInt32(ref iLen);
							if(ret != TdrError.ErrorType.TDR_NO_ERROR)
							{
								TdrDebug.tdrTrace();
								return ret;
							}
						}
						break;
					case 2:
						if(!this.has_Buf())
							this.set_has_Buf();
						Int32 hostCountOfszBuf = 0;
						// This 32-bit count is the value packTLV patched into the field's length
						// slot.
						ret = srcBuf.readInt32(ref hostCountOfszBuf);
						if (ret != TdrError.ErrorType.TDR_NO_ERROR)
						{
							TdrDebug.tdrTrace();
							return ret;
						}
						// packTLV omits field 2 when iLen is 0, so a zero count here is treated as
						// invalid data rather than an empty buffer.
						if(hostCountOfszBuf == 0)
						{
							TdrDebug.tdrTrace();
							return TdrError.ErrorType.TDR_ERR_NULL_ARRAY;
						}
						if(hostCountOfszBuf < 0)
						{
							TdrDebug.tdrTrace();
							return TdrError.ErrorType.TDR_ERR_MINUS_REFER_VALUE;
						}
						if(hostCountOfszBuf > 128)
						{
							TdrDebug.tdrTrace();
							return TdrError.ErrorType.TDR_ERR_REFER_SURPASS_COUNT;
						}
						int hostSrcUsedBegPos = srcBuf.getUsedSize();
						int __i_hostobjects = hostCountOfszBuf;
						byte[] bufTmpBytes = new byte[__i_hostobjects];
						ret = srcBuf.readBytes(ref bufTmpBytes, __i_hostobjects);
						if (ret != TdrError.ErrorType.TDR_NO_ERROR)
						{
							TdrDebug.tdrTrace();
							return ret;
						}
						TdrBufUtil.covertBytesOrder(bufTmpBytes, 1);
						// Only the first count entries of szBuf are replaced, and iLen is taken
						// from field 1, not from this count.
						System.Buffer.BlockCopy(bufTmpBytes, 0, szBuf, 0, __i_hostobjects);
						break;
						
					default:
						{
							UInt32 type_id = TdrTLV.getTypeId(meta);
							ret = TdrTLV.skipUnknownFields(ref srcBuf, (TdrTLV.TdrTLVTypeId)type_id);
							if (ret != 0)
							{
								TdrDebug.tdrTrace();
								return ret;
							}
						}
						break;
				}
			}
		
			// A field that ran past the body's end leaves the position beyond begPos + length; for
			// example, a length of 8 with the last field ending at byte 9 gives this error.
			if (srcBuf.getUsedSize() > begPos + length)
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_UNMATCHED_LENGTH;
			}
			if (lostedRequired < requiredFieldNum())
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_LOST_REQUIRED_FIELD;
			}
			return ret;
		}
        #endregion //TDRAPI_FUNC_NAME(unpackTLV)

        #region TDRAPI_FUNC_NAME(visualize)
        /// <summary>
        /// Renders the record into a fresh TdrVisualBuf and returns its text even when rendering
        /// stops on an error, so buffer may hold partial output.
        /// </summary>
        public TdrError.ErrorType visualize(ref string buffer, int indent, char separator)
		{
			TdrVisualBuf visualBuf = new TdrVisualBuf();
			TdrError.ErrorType ret = this.visualize(ref visualBuf, indent, separator);
			buffer = visualBuf.getVisualBuf();
			return ret;
		}

        public TdrError.ErrorType visualize(ref TdrVisualBuf destBuf, int indent, char separator)
		{
			TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;
			ret = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[iLen]", "{0:d}", iLen);
			if(ret != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return ret;
			}
			// The range check comes after iLen is printed, so an out-of-range count still appears
			// in the text before the error is returned.
			if(0 > iLen)
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_MINUS_REFER_VALUE;
			}
			if(128 < iLen)
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_REFER_SURPASS_COUNT;
			}
			ret = TdrBufUtil.printArray(ref destBuf, indent, separator, "[szBuf]", iLen);
			if(ret != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return ret;
			}
			for(int i1 = 0; i1 < iLen; i1++)
			{
				// Each entry prints as two lowercase hex digits of its sbyte value, so 127 gives
				// 0x7f and -1 gives 0xff.
				ret = destBuf.sprintf("0x{0:x2}", szBuf[i1]);
				if(ret != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return ret;
				}
			}
			ret = destBuf.sprintf("{0}",separator);
			if(ret != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return ret;
			}

			return ret;
		}
        #endregion //TDRAPI_FUNC_NAME(visualize)
    }

	/// <summary>
	/// Same layout and wire format as CsBuf128 with a capacity of 1024; field ids 1 and 2 carry
	/// iLen and szBuf.
	/// </summary>
	public class CsBuf1024 : tsf4g_tdr_csharp.tsf4g_csharp_interface, tsf4g_tdr_csharp.IPackable, tsf4g_tdr_csharp.IUnpackable
	{
		/// <summary>
		/// Valid entry count, accepted in the range 0 to 1024 by packing and visualizing.
		/// </summary>
		public Int32 iLen;
		public SByte[] szBuf;		//Max array dimensions 1024

		/// <summary>
		/// Bit 0x1 is set when field 1 is unpacked, bit 0x2 when field 2 is.
		/// </summary>
		private UInt32[] has_bits_ = new UInt32[1];
		public void set_has_Len()
		{
			has_bits_[0] |= (UInt32)(0x00000001U);
		}

		private void clear_has_Len()
		{
			has_bits_[0] &= (UInt32)(~0x00000001U);
		}

		public bool has_Len()
		{
			return (has_bits_[0] & 0x00000001U) != 0 ? true : false;
		}

		public void set_has_Buf()
		{
			has_bits_[0] |= (UInt32)(0x00000002U);
		}

		private void clear_has_Buf()
		{
			has_bits_[0] &= (UInt32)(~0x00000002U);
		}

		public bool has_Buf()
		{
			return (has_bits_[0] & 0x00000002U) != 0 ? true : false;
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
		/// The full 1024-entry allocation lets unpacking copy any accepted count straight into
		/// szBuf.
		/// </summary>
		public CsBuf1024()
		{
			szBuf = new SByte[1024];
		}

        #region TDRAPI_FUNC_NAME(construct)
        public TdrError.ErrorType construct()
		{
			return TdrError.ErrorType.TDR_NO_ERROR;
		}
        #endregion //TDRAPI_FUNC_NAME(construct)

        #region TDRAPI_FUNC_NAME(packTLV)
        /// <summary>
        /// Writes the magic byte, a reserved total-length slot and the body, then patches the slot
        /// with the bytes used from the start of buffer.
        /// </summary>
        public TdrError.ErrorType packTLV(ref byte[] buffer, int size, ref int used, bool useVarInt)
		{
			if(null == buffer || 0 == buffer.GetLength(0) || size > buffer.GetLength(0))
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
			}
			
			TdrWriteBuf hostWriteBuf = new TdrWriteBuf(ref buffer, size);
			TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;
			
			if(useVarInt)
			{
				ret = hostWriteBuf.writeUInt8(0xaa);
			}
			else
			{
				ret = hostWriteBuf.writeUInt8(0x99);
			}
			
			if (ret != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return ret;
			}

			int hostMagicPos = hostWriteBuf.getUsedSize();
			ret = hostWriteBuf.reserve(TdrTLV.TLV_MSG_LENGTH_SIZE);
			if (ret != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return ret;
			}
			
			ret = this.packTLV(ref hostWriteBuf, useVarInt);
			if(ret != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return ret;
			}
			
			used = hostWriteBuf.getUsedSize();
			hostWriteBuf.writeInt32(used, hostMagicPos);
			return ret;
		}

        public TdrError.ErrorType packTLV(ref TdrWriteBuf destBuf, bool useVarInt)
		{
			TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;
			if(useVarInt)
			{
				UInt32 hostTag = TdrTLV.makeTag(1, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
				ret = destBuf.writeVarUInt32(hostTag);
				if(ret != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return ret;
				}

				ret = destBuf.writeVarInt32(iLen);
				if (ret != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return ret;
				}
			}
			else
			{
				UInt32 hostTag = TdrTLV.makeTag(1, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
				ret = destBuf.writeVarUInt32(hostTag);
				if(ret!=TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return ret;
				}
				
				ret = destBuf.writeInt32(iLen);
				if (ret != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return ret;
				}
			}

			if (iLen < 0)
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_MINUS_REFER_VALUE;
			}

			// Counts above the 1024-entry capacity are rejected before any payload bytes are
			// written.
			if (iLen > 1024)
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_REFER_SURPASS_COUNT;
			}

			if(iLen > 0)
			{
				UInt32 hostTag = TdrTLV.makeTag(2, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
				ret = destBuf.writeVarUInt32(hostTag);
				if(ret != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return ret;
				}
				int hostLengthPos = destBuf.getUsedSize();
				ret = destBuf.reserve(TdrTLV.TLV_FIELD_LENGTH_SIZE);
				if (ret != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return ret;
				}
				if(iLen>0)
				{
					int __i_hostobjects = iLen;
					byte[] bufTmpBytes = new byte[__i_hostobjects];
					System.Buffer.BlockCopy(szBuf, 0, bufTmpBytes, 0, __i_hostobjects);
					TdrBufUtil.covertBytesOrder(bufTmpBytes, 1);
					ret = destBuf.writeBytes(ref bufTmpBytes, __i_hostobjects);
					if (ret != TdrError.ErrorType.TDR_NO_ERROR)
					{
						TdrDebug.tdrTrace();
						return ret;
					}
				}
				// Payload size measured after the reserved slot; it equals iLen when writeBytes
				// succeeds, for example 1024 for a full buffer.
				int hostNumberOfBytes = destBuf.getUsedSize() - hostLengthPos - TdrTLV.TLV_FIELD_LENGTH_SIZE;
				ret = destBuf.writeInt32(hostNumberOfBytes, hostLengthPos);
				if (ret != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return ret;
				}
			}
			return ret;
		}
        #endregion //TDRAPI_FUNC_NAME(packTLV)

        #region TDRAPI_FUNC_NAME(unpackTLV)
        public TdrError.ErrorType unpackTLV(ref byte[] buffer, int size, ref int used)
		{
			if(null == buffer || 0 == buffer.GetLength(0) || size > buffer.GetLength(0))
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
			}

			if(size < TdrTLV.TLV_MSG_MIN_SIZE)
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
			}
			
			TdrReadBuf hostReadBuf = new TdrReadBuf(ref buffer, size);
			TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;

			byte Magic = 0;
			bool useVarInt = true;
			
			ret = hostReadBuf.readUInt8(ref Magic);
			if(ret!=TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return ret;
			}
			
			if (0xAA == Magic)
			{
				useVarInt = true;
			}
			else if (0x99 == Magic)
			{
				useVarInt = false;
			}
			else
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_BAD_TLV_MAGIC;
			}
			
			int expectTotalLength = 0;
			hostReadBuf.readInt32(ref expectTotalLength);
			
			if (size < expectTotalLength)
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
			}
			
			// For a message whose declared total equals TLV_MSG_MIN_SIZE, the body length is zero
			// and the inner call returns TDR_ERR_ARG_IS_NULL.
			ret = this.unpackTLV(ref hostReadBuf, expectTotalLength - TdrTLV.TLV_MSG_MIN_SIZE, useVarInt);
			if (ret != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return ret;
			}

			used = hostReadBuf.getUsedSize();
			return ret;
		}
		
		public TdrError.ErrorType unpackTLV(ref TdrReadBuf srcBuf, int length, bool useVarInt)
		{
			if (null == srcBuf || 0 >= length)
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_ARG_IS_NULL;
			}
			
			TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;

			UInt32 meta = 0;
			UInt32 fieldId = 0;
			int lostedRequired = 0;
			int begPos = srcBuf.getUsedSize();

			// The loop condition checks the position only between fields, so a field can run past
			// the body end; the check after the loop catches that.
			while (srcBuf.getUsedSize() < (begPos + length))
			{
				ret = srcBuf.readVarUInt32(ref meta);
				if (ret != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return ret;
				}
				fieldId = TdrTLV.getFieldId(meta);
				switch(fieldId)
				{
					case 1:
						if(!this.has_Len())
							this.set_has_Len();
						if(useVarInt)
						{
							ret = srcBuf.readVarInt32(ref iLen);
							if(ret != TdrError.ErrorType.TDR_NO_ERROR)
							{
								TdrDebug.tdrTrace();
								return ret;
							}
						}
						else
						{
							ret = srcBuf.readInt32(ref iLen);
							if(ret != TdrError.ErrorType.TDR_NO_ERROR)
							{
								TdrDebug.tdrTrace();
								return ret;
							}
						}
						break;
					case 2:
						if(!this.has_Buf())
							this.set_has_Buf();
						Int32 hostCountOfszBuf = 0;
						ret = srcBuf.readInt32(ref hostCountOfszBuf);
						if (ret != TdrError.ErrorType.TDR_NO_ERROR)
						{
							TdrDebug.tdrTrace();
							return ret;
						}
						if(hostCountOfszBuf == 0)
						{
							TdrDebug.tdrTrace();
							return TdrError.ErrorType.TDR_ERR_NULL_ARRAY;
						}
						if(hostCountOfszBuf < 0)
						{
							TdrDebug.tdrTrace();
							return TdrError.ErrorType.TDR_ERR_MINUS_REFER_VALUE;
						}
						// Counts up to 1024 are accepted, matching the capacity allocated in the
						// constructor.
						if(hostCountOfszBuf > 1024)
						{
							TdrDebug.tdrTrace();
							return TdrError.ErrorType.TDR_ERR_REFER_SURPASS_COUNT;
						}
						int hostSrcUsedBegPos = srcBuf.getUsedSize();
						int __i_hostobjects = hostCountOfszBuf;
						byte[] bufTmpBytes = new byte[__i_hostobjects];
						ret = srcBuf.readBytes(ref bufTmpBytes, __i_hostobjects);
						if (ret != TdrError.ErrorType.TDR_NO_ERROR)
						{
							TdrDebug.tdrTrace();
							return ret;
						}
						TdrBufUtil.covertBytesOrder(bufTmpBytes, 1);
						System.Buffer.BlockCopy(bufTmpBytes, 0, szBuf, 0, __i_hostobjects);
						break;
						
					default:
						{
							UInt32 type_id = TdrTLV.getTypeId(meta);
							// Unknown ids are skipped using the type id encoded in the tag, so
							// reading continues at the next tag.
							ret = TdrTLV.skipUnknownFields(ref srcBuf, (TdrTLV.TdrTLVTypeId)type_id);
							if (ret != 0)
							{
								TdrDebug.tdrTrace();
								return ret;
							}
						}
						break;
				}
			}
		
			if (srcBuf.getUsedSize() > begPos + length)
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_UNMATCHED_LENGTH;
			}
			if (lostedRequired < requiredFieldNum())
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_LOST_REQUIRED_FIELD;
			}
			return ret;
		}
        #endregion //TDRAPI_FUNC_NAME(unpackTLV)

        #region TDRAPI_FUNC_NAME(visualize)
        public TdrError.ErrorType visualize(ref string buffer, int indent, char separator)
		{
			TdrVisualBuf visualBuf = new TdrVisualBuf();
			TdrError.ErrorType ret = this.visualize(ref visualBuf, indent, separator);
			buffer = visualBuf.getVisualBuf();
			return ret;
		}

        public TdrError.ErrorType visualize(ref TdrVisualBuf destBuf, int indent, char separator)
		{
			TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;
			ret = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[iLen]", "{0:d}", iLen);
			if(ret != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return ret;
			}
			if(0 > iLen)
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_MINUS_REFER_VALUE;
			}
			if(1024 < iLen)
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_REFER_SURPASS_COUNT;
			}
			ret = TdrBufUtil.printArray(ref destBuf, indent, separator, "[szBuf]", iLen);
			if(ret != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return ret;
			}
			for(int i1 = 0; i1 < iLen; i1++)
			{
				// Bytes are appended back to back after the header printed by printArray, then one
				// separator ends the list.
				ret = destBuf.sprintf("0x{0:x2}", szBuf[i1]);
				if(ret != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return ret;
				}
			}
			ret = destBuf.sprintf("{0}",separator);
			if(ret != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return ret;
			}

			return ret;
		}
        #endregion //TDRAPI_FUNC_NAME(visualize)
    }

}
