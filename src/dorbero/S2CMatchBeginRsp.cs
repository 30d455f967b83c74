/*
 * Encodes a message holding one 64-bit sequence value into a tag-length-value byte layout, decodes
 * it back, and renders it as text. The byte-array packTLV writes one header byte chosen by the
 * varint flag, reserves four bytes, lets the buffer-level packTLV append the tagged field, then
 * fills the reserved slot with the total byte count. The byte-array unpackTLV reverses this: the
 * header byte picks varint or fixed-width decoding, the stored total bounds the body, and the
 * buffer-level overload walks the tags. has_bits_ records which fields arrived while decoding.
 */
using System;
using tsf4g_tdr_csharp;

namespace dorbero
{
	public class S2CMatchBeginRsp : tsf4g_csharp_interface, IPackable, IUnpackable
	{
		/// <summary>
		/// Bit 0 is set when field 1 is decoded; packing does not consult it and writes ullMatchSeq
		/// in every case.
		/// </summary>
		private uint[] has_bits_ = new uint[1];

		public UInt64 ullMatchSeq;

		public void set_has_MatchSeq()
		{
			this.has_bits_[0] |= 1u;
		}

		private void clear_has_MatchSeq()
		{
			// The constant is 2^64 − 2, with every bit set except bit 0, so after the cast back to
			// uint the AND clears only the flag that set_has_MatchSeq sets.
			this.has_bits_[0] = (uint)(this.has_bits_[0] & 18446744073709551614uL);
		}

		public bool has_MatchSeq()
		{
			return (this.has_bits_[0] & 1u) != 0u;
		}

		public S2CMatchBeginRsp()
		{
		}

		public int requiredFieldNum()
		{
			// With zero required fields, the requiredCount check at the end of the buffer-level
			// unpackTLV cannot fail.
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

		public TdrError.ErrorType packTLV(ref byte[] buffer, int size, ref int used, bool useVarInt)
		{
			// Rejects a null or empty array, or a size larger than the array, before any writer is
			// built.
			if (buffer == null || buffer.GetLength(0) == 0 || size > buffer.GetLength(0))
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
			}
			TdrWriteBuf tdrWriteBuf = new TdrWriteBuf(ref buffer, size);
			TdrError.ErrorType errorType = TdrError.ErrorType.TDR_NO_ERROR;
			// The header byte records which integer encoding follows, and the byte-array unpackTLV
			// maps the two magic values back to useVarInt.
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
			// This is the offset just past the header byte, where the four-byte total is written
			// once the body size is known.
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
			// used counts the header, the length slot and the body together; in fixed-width mode
			// with a t-byte tag it is 1 + 4 + t + 8.
			used = tdrWriteBuf.getUsedSize();
			tdrWriteBuf.writeInt32(used, usedSize);
			return errorType;
		}

		public TdrError.ErrorType packTLV(ref TdrWriteBuf destBuf, bool useVarInt)
		{
			TdrError.ErrorType errorType = TdrError.ErrorType.TDR_NO_ERROR;
			if (useVarInt)
			{
				// In varint mode the tag type id lets a decoder that does not know field 1 skip
				// it.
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
				// In fixed-width mode the value always takes eight bytes after its tag.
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
			return errorType;
		}

		public TdrError.ErrorType unpackTLV(ref byte[] buffer, int size, ref int used)
		{
			if (buffer == null || buffer.GetLength(0) == 0 || size > buffer.GetLength(0))
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
			}
			// A buffer shorter than TLV_MSG_MIN_SIZE cannot hold the header, so decoding fails
			// before any read.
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
			// Any header byte other than the two magic values is rejected, so one decoding mode
			// applies to the whole message.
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
			if (size < totalSize)
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
			}
			// The stored total includes the header, so subtracting TLV_MSG_MIN_SIZE leaves the
			// body length that bounds the tag loop.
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
			// A zero or negative length returns an error, so an empty body fails instead of
			// leaving the fields at their defaults.
			if (srcBuf == null || length <= 0)
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_ARG_IS_NULL;
			}
			TdrError.ErrorType errorType = TdrError.ErrorType.TDR_NO_ERROR;
			UInt32 tag = 0u;
			int requiredCount = 0;
			int usedSize = srcBuf.getUsedSize();
			// Reads tags until the body span is consumed; if field 1 appears twice, the later
			// value overwrites the earlier one.
			while (srcBuf.getUsedSize() < usedSize + length)
			{
				errorType = srcBuf.readVarUInt32(ref tag);
				if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return errorType;
				}
				if (TdrTLV.getFieldId(tag) == 1u)
				{
					if (!this.has_MatchSeq())
					{
						this.set_has_MatchSeq();
					}
					// The encoding comes from the message header rather than the tag's type id, so
					// sender and receiver must agree on the mode.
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
				}
				else
				{
					// Unknown field ids are skipped by their wire type, so extra fields from a
					// sender do not stop decoding.
					TdrTLV.TdrTLVTypeId typeId = (TdrTLV.TdrTLVTypeId)TdrTLV.getTypeId(tag);
					errorType = TdrTLV.skipUnknownFields(ref srcBuf, typeId);
					if (errorType != TdrError.ErrorType.TDR_NO_ERROR)
					{
						TdrDebug.tdrTrace();
						return errorType;
					}
				}
			}
			// If the last field ends past the span, the stated length disagrees with the content.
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
			// The text is copied out even when printing fails partway, so the caller receives
			// partial output together with the error.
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
			return errorType;
		}
	}
}
