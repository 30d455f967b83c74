/*
 * Encodes a match-result message into a tag-length-value byte layout, decodes it back, and renders
 * it as text. It has four fields: a sequence value, an owner value, a count, and a fixed 14-slot
 * array whose first iUserCnt entries are meaningful. The byte-array packTLV writes a header byte
 * and a reserved total, then the buffer-level packTLV appends fields 1–3 and, when the count is
 * positive, a length-prefixed array field 4. Decoding reads the header to choose varint or
 * fixed-width mode, then loops over tags, setting has_bits_ flags and skipping unknown ids. The
 * count ties packing, decoding and printing together, because each loop over UserInfo is bounded
 * by it or by the array's 14 slots.
 */
using System;
using tsf4g_tdr_csharp;

namespace dorbero
{
	public class S2CMatchResultNtf : tsf4g_csharp_interface, IPackable, IUnpackable
	{
		/// <summary>
		/// Bits 0–3 flag fields 1–4 as seen during decoding; packing does not consult them.
		/// </summary>
		private uint[] has_bits_ = new uint[1];

		public UInt64 ullMatchSeq;

		public UInt64 ullOwnerUID;

		/// <summary>
		/// Number of leading UserInfo entries to pack or print; both packTLV and visualize require
		/// it to lie between 0 and 14.
		/// </summary>
		public int iUserCnt;

		/// <summary>
		/// Fixed capacity of 14 slots, allocated in the constructor; decoding writes into these
		/// slots and does not replace the array.
		/// </summary>
		public UInt64[] UserInfo;

		public void set_has_MatchSeq()
		{
			this.has_bits_[0] |= 1u;
		}

		private void clear_has_MatchSeq()
		{
			this.has_bits_[0] = (uint)(this.has_bits_[0] & 18446744073709551614uL);
		}

		public bool has_MatchSeq()
		{
			return (this.has_bits_[0] & 1u) != 0u;
		}

		public void set_has_OwnerUID()
		{
			this.has_bits_[0] |= 2u;
		}

		private void clear_has_OwnerUID()
		{
			// The constant is 2^64 − 3, with every bit set except bit 1, so the AND clears only
			// the OwnerUID flag; the UserCnt and UserInfo masks work the same way for bits 2 and
			// 3.
			this.has_bits_[0] = (uint)(this.has_bits_[0] & 18446744073709551613uL);
		}

		public bool has_OwnerUID()
		{
			return (this.has_bits_[0] & 2u) != 0u;
		}

		public void set_has_UserCnt()
		{
			this.has_bits_[0] |= 4u;
		}

		private void clear_has_UserCnt()
		{
			this.has_bits_[0] = (uint)(this.has_bits_[0] & 18446744073709551611uL);
		}

		public bool has_UserCnt()
		{
			return (this.has_bits_[0] & 4u) != 0u;
		}

		public void set_has_UserInfo()
		{
			this.has_bits_[0] |= 8u;
		}

		private void clear_has_UserInfo()
		{
			this.has_bits_[0] = (uint)(this.has_bits_[0] & 18446744073709551607uL);
		}

		public bool has_UserInfo()
		{
			return (this.has_bits_[0] & 8u) != 0u;
		}

		public S2CMatchResultNtf()
		{
			// Allocating the array up front lets both decoding branches write into UserInfo by
			// index or with BlockCopy.
			this.UserInfo = new UInt64[14];
		}

		public int requiredFieldNum()
		{
			return 0;
		}

		public string getLastLostRequiredFields()
		{
			return "";
		}

		public TdrError.ErrorType construct()
		{
			return TdrError.ErrorType.TDR_NO_ERROR;
		}

		/// <summary>
		/// Uses the same framing as the single-field message: header byte, four-byte total
		/// back-filled at offset 1, then the fields written by the buffer-level overload.
		/// </summary>
		public TdrError.ErrorType packTLV(ref byte[] buffer, int size, ref int used, bool useVarInt)
		{
			if (buffer == null || buffer.GetLength(0) == 0 || size > buffer.GetLength(0))
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
			}
			TdrWriteBuf tdrWriteBuf = new TdrWriteBuf(ref buffer, size);
			TdrError.ErrorType errorType = TdrError.ErrorType.TDR_NO_ERROR;
			if (useVarInt)
			{
				errorType = tdrWriteBuf.writeUInt8(170);
			}
			else
			{
				errorType = tdrWriteBuf.writeUInt8(153);
			}
			if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return errorType;
			}
			int usedSize = tdrWriteBuf.getUsedSize();
			errorType = tdrWriteBuf.reserve(4);
			if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return errorType;
			}
			errorType = this.packTLV(ref tdrWriteBuf, useVarInt);
			if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return errorType;
			}
			// used covers the header, the length slot and all fields, and the same value is stored
			// as the message's total size.
			used = tdrWriteBuf.getUsedSize();
			tdrWriteBuf.writeInt32(used, usedSize);
			return errorType;
		}

		public TdrError.ErrorType packTLV(ref TdrWriteBuf destBuf, bool useVarInt)
		{
			TdrError.ErrorType errorType = TdrError.ErrorType.TDR_NO_ERROR;
			if (useVarInt)
			{
				UInt32 tag = TdrTLV.makeTag(1u, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
				errorType = destBuf.writeVarUInt32(tag);
				if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return errorType;
				}
				errorType = destBuf.writeVarUInt64(this.ullMatchSeq);
				if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return errorType;
				}
			}
			else
			{
				UInt32 tag2 = TdrTLV.makeTag(1u, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_8_BYTE);
				errorType = destBuf.writeVarUInt32(tag2);
				if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return errorType;
				}
				errorType = destBuf.writeUInt64(this.ullMatchSeq);
				if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return errorType;
				}
			}
			if (useVarInt)
			{
				UInt32 tag3 = TdrTLV.makeTag(2u, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
				errorType = destBuf.writeVarUInt32(tag3);
				if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return errorType;
				}
				errorType = destBuf.writeVarUInt64(this.ullOwnerUID);
				if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return errorType;
				}
			}
			else
			{
				UInt32 tag4 = TdrTLV.makeTag(2u, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_8_BYTE);
				errorType = destBuf.writeVarUInt32(tag4);
				if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return errorType;
				}
				errorType = destBuf.writeUInt64(this.ullOwnerUID);
				if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return errorType;
				}
			}
			// In fixed-width mode the count is a 32-bit field, so it uses the four-byte type id,
			// not the eight-byte one used for fields 1 and 2.
			if (useVarInt)
			{
				UInt32 tag5 = TdrTLV.makeTag(3u, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
				errorType = destBuf.writeVarUInt32(tag5);
				if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return errorType;
				}
				errorType = destBuf.writeVarInt32(this.iUserCnt);
				if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return errorType;
				}
			}
			else
			{
				UInt32 tag6 = TdrTLV.makeTag(3u, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
				errorType = destBuf.writeVarUInt32(tag6);
				if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return errorType;
				}
				errorType = destBuf.writeInt32(this.iUserCnt);
				if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return errorType;
				}
			}
			// These limits keep the element loops within UserInfo's 14 slots; a count of 0 passes
			// and writes no field 4 at all.
			if (this.iUserCnt < 0)
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_MINUS_REFER_VALUE;
			}
			if (this.iUserCnt > 14)
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_REFER_SURPASS_COUNT;
			}
			if (useVarInt)
			{
				// With no entries, field 4 is omitted, so a decoder sees only fields 1–3 and
				// leaves UserInfo as it was.
				if (this.iUserCnt > 0)
				{
					UInt32 tag7 = TdrTLV.makeTag(4u, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
					errorType = destBuf.writeVarUInt32(tag7);
					if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
					{
						TdrDebug.tdrTrace();
						return errorType;
					}
					// Reserves a four-byte length slot, writes the elements, then back-fills the
					// slot with the element byte count, which excludes the slot itself.
					int usedSize = destBuf.getUsedSize();
					errorType = destBuf.reserve(4);
					if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
					{
						TdrDebug.tdrTrace();
						return errorType;
					}
					int fieldLength = 0;
					for (int i = 0; i < this.iUserCnt; i++)
					{
						errorType = destBuf.writeVarUInt64(this.UserInfo[i]);
						if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
						{
							TdrDebug.tdrTrace();
							return errorType;
						}
					}
					fieldLength = destBuf.getUsedSize() - usedSize - 4;
					errorType = destBuf.writeInt32(fieldLength, usedSize);
					if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
					{
						TdrDebug.tdrTrace();
						return errorType;
					}
				}
			}
			else if (this.iUserCnt > 0)
			{
				UInt32 tag8 = TdrTLV.makeTag(4u, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
				errorType = destBuf.writeVarUInt32(tag8);
				if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return errorType;
				}
				int usedSize = destBuf.getUsedSize();
				errorType = destBuf.reserve(4);
				if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return errorType;
				}
				if (this.iUserCnt > 0)
				{
					// The raw bytes of the first iUserCnt values are copied, eight per value, so
					// three entries give 24 bytes; covertBytesOrder runs over them with unit 8,
					// and the decoder applies the same call after readBytes.
					int byteCount = this.iUserCnt * 8;
					byte[] bytes = new byte[byteCount];
					Buffer.BlockCopy(this.UserInfo, 0, bytes, 0, byteCount);
					TdrBufUtil.covertBytesOrder(bytes, 8);
					errorType = destBuf.writeBytes(ref bytes, byteCount);
					if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
					{
						TdrDebug.tdrTrace();
						return errorType;
					}
				}
				// fieldLength subtracts the four-byte slot, so in fixed-width mode it equals
				// iUserCnt × 8.
				int fieldLength = destBuf.getUsedSize() - usedSize - 4;
				errorType = destBuf.writeInt32(fieldLength, usedSize);
				if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return errorType;
				}
			}
			return errorType;
		}

		public TdrError.ErrorType unpackTLV(ref byte[] buffer, int size, ref int used)
		{
			if (buffer == null || buffer.GetLength(0) == 0 || size > buffer.GetLength(0))
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
			}
			if (size < TdrTLV.TLV_MSG_MIN_SIZE)
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
			}
			TdrReadBuf tdrReadBuf = new TdrReadBuf(ref buffer, size);
			TdrError.ErrorType errorType = TdrError.ErrorType.TDR_NO_ERROR;
			byte magic = 0;
			bool useVarInt = true;
			errorType = tdrReadBuf.readUInt8(ref magic);
			if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return errorType;
			}
			if (magic == TdrTLV.TDR_TLV_MAGIC_VARINT)
			{
				useVarInt = true;
			}
			else
			{
				if (magic != TdrTLV.TDR_TLV_MAGIC)
				{
					TdrDebug.tdrTrace();
					return TdrError.ErrorType.TDR_ERR_BAD_TLV_MAGIC;
				}
				useVarInt = false;
			}
			int totalSize = 0;
			tdrReadBuf.readInt32(ref totalSize);
			// The stored total must fit within the supplied size; after the header, the remaining
			// body length bounds the tag loop.
			if (size < totalSize)
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
			}
			errorType = this.unpackTLV(ref tdrReadBuf, totalSize - TdrTLV.TLV_MSG_MIN_SIZE, useVarInt);
			if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return errorType;
			}
			used = tdrReadBuf.getUsedSize();
			return errorType;
		}

		public TdrError.ErrorType unpackTLV(ref TdrReadBuf srcBuf, int length, bool useVarInt)
		{
			// A zero or negative body length returns an error before any tag is read.
			if (srcBuf == null || length <= 0)
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_ARG_IS_NULL;
			}
			TdrError.ErrorType errorType = TdrError.ErrorType.TDR_NO_ERROR;
			UInt32 tag = 0u;
			UInt32 fieldId = 0u;
			int requiredCount = 0;
			int usedSize = srcBuf.getUsedSize();
			while (srcBuf.getUsedSize() < usedSize + length)
			{
				errorType = srcBuf.readVarUInt32(ref tag);
				if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return errorType;
				}
				fieldId = TdrTLV.getFieldId(tag);
				// Each known id overwrites its field and sets its flag; a repeated id keeps the
				// last value, and other ids fall through to the skip path.
				switch (fieldId)
				{
				case 1u:
					if (!this.has_MatchSeq())
					{
						this.set_has_MatchSeq();
					}
					if (useVarInt)
					{
						errorType = srcBuf.readVarUInt64(ref this.ullMatchSeq);
						if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
						{
							TdrDebug.tdrTrace();
							return errorType;
						}
					}
					else
					{
						errorType = srcBuf.readUInt64(ref this.ullMatchSeq);
						if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
						{
							TdrDebug.tdrTrace();
							return errorType;
						}
					}
					break;
				case 2u:
					if (!this.has_OwnerUID())
					{
						this.set_has_OwnerUID();
					}
					if (useVarInt)
					{
						errorType = srcBuf.readVarUInt64(ref this.ullOwnerUID);
						if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
						{
							TdrDebug.tdrTrace();
							return errorType;
						}
					}
					else
					{
						errorType = srcBuf.readUInt64(ref this.ullOwnerUID);
						if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
						{
							TdrDebug.tdrTrace();
							return errorType;
						}
					}
					break;
				case 3u:
					if (!this.has_UserCnt())
					{
						this.set_has_UserCnt();
					}
					// The count's width follows the header mode, not the tag's type id.
					if (useVarInt)
					{
						errorType = srcBuf.readVarInt32(ref this.iUserCnt);
						if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
						{
							TdrDebug.tdrTrace();
							return errorType;
						}
					}
					else
					{
						errorType = srcBuf.readInt32(ref this.iUserCnt);
						if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
						{
							TdrDebug.tdrTrace();
							return errorType;
						}
					}
					break;
				case 4u:
					if (!this.has_UserInfo())
					{
						this.set_has_UserInfo();
					}
					{
						int fieldLength = 0;
						// The length prefix is read as a plain Int32 in both modes, matching the
						// four-byte slot the packer back-fills.
						errorType = srcBuf.readInt32(ref fieldLength);
						if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
						{
							TdrDebug.tdrTrace();
							return errorType;
						}
						// A zero-length array field returns an error; the packer writes field 4
						// only when the count is positive.
						if (fieldLength == 0)
						{
							TdrDebug.tdrTrace();
							return TdrError.ErrorType.TDR_ERR_NULL_ARRAY;
						}
						int usedSize2 = srcBuf.getUsedSize();
						if (useVarInt)
						{
							// Varint elements carry no size of their own, so reading continues
							// until the position reaches the field's end, and iUserCnt is set to
							// the number read; for example, ending exactly after the third value
							// gives 3. Running past the end is rejected, and no more than 14
							// values are read.
							for (int i = 0; i < 14; i++)
							{
								errorType = srcBuf.readVarUInt64(ref this.UserInfo[i]);
								if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
								{
									TdrDebug.tdrTrace();
									return errorType;
								}
								if (srcBuf.getUsedSize() > usedSize2 + fieldLength)
								{
									TdrDebug.tdrTrace();
									return TdrError.ErrorType.TDR_ERR_UNMATCHED_LENGTH;
								}
								if (srcBuf.getUsedSize() == usedSize2 + fieldLength)
								{
									this.iUserCnt = i + 1;
									break;
								}
							}
						}
						else
						{
							// In fixed-width mode the length must be a non-negative multiple of 8
							// no larger than 14 × 8 = 112; for example, 24 bytes fill UserInfo[0]
							// to UserInfo[2].
							if (fieldLength < 0)
							{
								TdrDebug.tdrTrace();
								return TdrError.ErrorType.TDR_ERR_MINUS_REFER_VALUE;
							}
							if (fieldLength > this.UserInfo.Length * 8)
							{
								TdrDebug.tdrTrace();
								return TdrError.ErrorType.TDR_ERR_REFER_SURPASS_COUNT;
							}
							if (fieldLength % 8 != 0)
							{
								TdrDebug.tdrTrace();
								return TdrError.ErrorType.TDR_ERR_UNMATCHED_LENGTH;
							}
							byte[] bytes = new byte[fieldLength];
							errorType = srcBuf.readBytes(ref bytes, fieldLength);
							if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
							{
								TdrDebug.tdrTrace();
								return errorType;
							}
							TdrBufUtil.covertBytesOrder(bytes, 8);
							// Only the first fieldLength bytes of UserInfo are replaced, and later
							// slots keep their previous values.
							Buffer.BlockCopy(bytes, 0, this.UserInfo, 0, fieldLength);
						}
					}
					break;
				default:
				{
					TdrTLV.TdrTLVTypeId typeId = (TdrTLV.TdrTLVTypeId)TdrTLV.getTypeId(tag);
					errorType = TdrTLV.skipUnknownFields(ref srcBuf, typeId);
					if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
					{
						TdrDebug.tdrTrace();
						return errorType;
					}
					break;
				}
				}
			}
			// If the last field ends past the body span, the stated length disagrees with the
			// content.
			if (srcBuf.getUsedSize() > usedSize + length)
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_UNMATCHED_LENGTH;
			}
			if (requiredCount < this.requiredFieldNum())
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_LOST_REQUIRED_FIELD;
			}
			return errorType;
		}

		public TdrError.ErrorType visualize(ref string buffer, int indent, char separator)
		{
			TdrVisualBuf tdrVisualBuf = new TdrVisualBuf();
			TdrError.ErrorType result = this.visualize(ref tdrVisualBuf, indent, separator);
			buffer = tdrVisualBuf.getVisualBuf();
			return result;
		}

		public TdrError.ErrorType visualize(ref TdrVisualBuf destBuf, int indent, char separator)
		{
			TdrError.ErrorType errorType = TdrError.ErrorType.TDR_NO_ERROR;
			errorType = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[ullMatchSeq]", "{0:d}", new object[]
			{
				this.ullMatchSeq
			});
			if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return errorType;
			}
			errorType = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[ullOwnerUID]", "{0:d}", new object[]
			{
				this.ullOwnerUID
			});
			if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return errorType;
			}
			errorType = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[iUserCnt]", "{0:d}", new object[]
			{
				this.iUserCnt
			});
			if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return errorType;
			}
			// The count is checked again here because decoding may have set it from received data;
			// this bound keeps the print loop inside the array.
			if (this.iUserCnt < 0)
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_MINUS_REFER_VALUE;
			}
			if (this.iUserCnt > 14)
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_REFER_SURPASS_COUNT;
			}
			// Prints the array label with the count, then each of the first iUserCnt values, and
			// ends with the separator.
			errorType = TdrBufUtil.printArray(ref destBuf, indent, separator, "[UserInfo]", this.iUserCnt);
			if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return errorType;
			}
			for (int i = 0; i < this.iUserCnt; i++)
			{
				errorType = destBuf.sprintf("{0:d}", new object[]
				{
					this.UserInfo[i]
				});
				if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return errorType;
				}
			}
			errorType = destBuf.sprintf("{0}", new object[]
			{
				separator
			});
			if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return errorType;
			}
			return errorType;
		}
	}
}
