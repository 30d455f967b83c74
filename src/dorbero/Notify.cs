/*
 * Serializes a record of seven numeric fields to and from a tagged binary TLV layout, and renders
 * it as text. The byte-array packTLV writes a one-byte magic, reserves a 32-bit total length and
 * calls the buffer-level packTLV for the fields, then back-fills the length. The byte-array
 * unpackTLV reads the magic to pick varint or fixed-width decoding, checks the stored total, and
 * hands the remaining byte count to the buffer-level unpackTLV. That loop reads tags in any order
 * and sets a bit in has_bits_ for each known field it decodes. The two visualize overloads print
 * every field in declaration order.
 */
using System;

namespace dorbero
{
	/// <summary>
	/// Each public field has a fixed TLV field number: iNotify is 1, iArg1 to iArg4 are 2 to 5,
	/// llArg5 is 6 and ullArg6 is 7. These numbers must match between packing and unpacking.
	/// </summary>
	public class Notify : tsf4g_tdr_csharp.tsf4g_csharp_interface, tsf4g_tdr_csharp.IPackable, tsf4g_tdr_csharp.IUnpackable
	{
		public int iNotify;
		public int iArg1;
		public int iArg2;
		public int iArg3;
		public int iArg4;
		/// <summary>
		/// Signed 64-bit field number 6. It is written as a varint in varint mode and as an 8-byte
		/// value otherwise.
		/// </summary>
		public Int64 llArg5;
		/// <summary>
		/// Unsigned 64-bit field number 7. It uses the unsigned 64-bit read and write calls, so its
		/// full range survives a round trip.
		/// </summary>
		public UInt64 ullArg6;

		public Notify ()
		{
		}

		/// <summary>
		/// Leaves every field and has_bits_ untouched and reports success.
		/// </summary>
		public tsf4g_tdr_csharp.TdrError.ErrorType construct ()
		{
			return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;
		}

		/// <summary>
		/// Packs the whole message into buffer and sets used to the number of bytes written. Only
		/// the first size bytes of buffer are given to the writer. On any error it returns that
		/// error without setting used.
		/// </summary>
		public tsf4g_tdr_csharp.TdrError.ErrorType packTLV (ref byte[] buffer, int size, ref int used, bool useVarInt)
		{
			// A null or zero-length array, or a size larger than the array, is rejected before any
			// writer is created.
			if (buffer == null || 0 == buffer.GetLength (0) || size > buffer.GetLength (0)) {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
				return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
			}
			tsf4g_tdr_csharp.TdrWriteBuf destBuf = new tsf4g_tdr_csharp.TdrWriteBuf (ref buffer, size);
			tsf4g_tdr_csharp.TdrError.ErrorType iRet = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;

			// The magic byte records which encoding the body uses, so the reader can choose its
			// decoding without a separate flag.
			if (useVarInt) {
				iRet = destBuf.writeUInt8 ((byte)0xAA);
			} else {
				iRet = destBuf.writeUInt8 ((byte)0x99);
			}
			if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
				return iRet;
			}

			// Remembers where the length slot starts. If the writer starts at offset 0, this is 1,
			// just after the magic byte.
			int iTotal = destBuf.getUsedSize ();
			// Reserves a 4-byte slot now because the total is only known after the body is
			// written. If the slot did not exist, the later writeInt32 would overwrite body bytes.
			iRet = destBuf.reserve (sizeof(int));
			if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
				return iRet;
			}

			// Writes the fields after the header using the same encoding flag that chose the magic
			// byte.
			iRet = packTLV (ref destBuf, useVarInt);
			if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
				return iRet;
			}
			// used counts the header as well as the body. For example, a 12-byte body gives 1 + 4
			// + 12 = 17, and 17 is then stored in the slot at offset 1.
			used = destBuf.getUsedSize ();
			destBuf.writeInt32 (used, iTotal);
			return iRet;
		}

		/// <summary>
		/// Writes each field as a varint tag followed by its value, in field-number order 1 to 7.
		/// Every field is written whether or not its has bit is set. The first failing write stops
		/// packing and returns its error, leaving earlier bytes in destBuf.
		/// </summary>
		public tsf4g_tdr_csharp.TdrError.ErrorType packTLV (ref tsf4g_tdr_csharp.TdrWriteBuf destBuf, bool useVarInt)
		{
			tsf4g_tdr_csharp.TdrError.ErrorType iRet =
					tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;
			// The tag combines the field number with a type id. The reader later splits it with
			// getFieldId and getTypeId, so the type id here must describe the value that follows.
			if (useVarInt) {
				uint iTag;
				// In varint mode every field is tagged VARINT, so its value takes a variable
				// number of bytes.
				iTag = tsf4g_tdr_csharp.TdrTLV.makeTag (1, tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
				iRet = destBuf.writeVarUInt32 (iTag);
				if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
					return iRet;
				}
				iRet = destBuf.writeVarInt32 (iNotify);
				if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
					return iRet;
				}
			} else {
				uint iTag;
				// In fixed mode the 32-bit fields are tagged 4_BYTE and written as full 32-bit
				// values.
				iTag = tsf4g_tdr_csharp.TdrTLV.makeTag (1, tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
				iRet = destBuf.writeVarUInt32 (iTag);
				if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
					return iRet;
				}
				iRet = destBuf.writeInt32 (iNotify);
				if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
					return iRet;
				}
			}
            
			if (useVarInt) {
				uint iTag;
				iTag = tsf4g_tdr_csharp.TdrTLV.makeTag (2, tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
				iRet = destBuf.writeVarUInt32 (iTag);
				if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
					return iRet;
				}
				iRet = destBuf.writeVarInt32 (iArg1);
				if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
					return iRet;
				}
			} else {
				uint iTag;
				iTag = tsf4g_tdr_csharp.TdrTLV.makeTag (2, tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
				iRet = destBuf.writeVarUInt32 (iTag);
				if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
					return iRet;
				}
				iRet = destBuf.writeInt32 (iArg1);
				if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
					return iRet;
				}
			}
            
			if (useVarInt) {
				uint iTag;
				iTag = tsf4g_tdr_csharp.TdrTLV.makeTag (3, tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
				iRet = destBuf.writeVarUInt32 (iTag);
				if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
					return iRet;
				}
				iRet = destBuf.writeVarInt32 (iArg2);
				if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
					return iRet;
				}
			} else {
				uint iTag;
				iTag = tsf4g_tdr_csharp.TdrTLV.makeTag (3, tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
				iRet = destBuf.writeVarUInt32 (iTag);
				if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
					return iRet;
				}
				iRet = destBuf.writeInt32 (iArg2);
				if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
					return iRet;
				}
			}
            
			if (useVarInt) {
				uint iTag;
				iTag = tsf4g_tdr_csharp.TdrTLV.makeTag (4, tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
				iRet = destBuf.writeVarUInt32 (iTag);
				if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
					return iRet;
				}
				iRet = destBuf.writeVarInt32 (iArg3);
				if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
					return iRet;
				}
			} else {
				uint iTag;
				iTag = tsf4g_tdr_csharp.TdrTLV.makeTag (4, tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
				iRet = destBuf.writeVarUInt32 (iTag);
				if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
					return iRet;
				}
				iRet = destBuf.writeInt32 (iArg3);
				if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
					return iRet;
				}
			}
            
			if (useVarInt) {
				uint iTag;
				iTag = tsf4g_tdr_csharp.TdrTLV.makeTag (5, tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
				iRet = destBuf.writeVarUInt32 (iTag);
				if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
					return iRet;
				}
				iRet = destBuf.writeVarInt32 (iArg4);
				if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
					return iRet;
				}
			} else {
				uint iTag;
				iTag = tsf4g_tdr_csharp.TdrTLV.makeTag (5, tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
				iRet = destBuf.writeVarUInt32 (iTag);
				if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
					return iRet;
				}
				iRet = destBuf.writeInt32 (iArg4);
				if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
					return iRet;
				}
			}
            
			// Field 6 is 64-bit, so fixed mode tags it 8_BYTE instead of 4_BYTE. The varint branch
			// uses the 64-bit varint writer.
			if (useVarInt) {
				uint iTag;
				iTag = tsf4g_tdr_csharp.TdrTLV.makeTag (6, tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
				iRet = destBuf.writeVarUInt32 (iTag);
				if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
					return iRet;
				}
				iRet = destBuf.writeVarInt64 (llArg5);
				if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
					return iRet;
				}
			} else {
				uint iTag;
				iTag = tsf4g_tdr_csharp.TdrTLV.makeTag (6, tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_8_BYTE);
				iRet = destBuf.writeVarUInt32 (iTag);
				if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
					return iRet;
				}
				iRet = destBuf.writeInt64 (llArg5);
				if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
					return iRet;
				}
			}
            
			// Field 7 is unsigned, so the unsigned varint and UInt64 writers are used. This keeps
			// values above Int64.MaxValue intact.
			if (useVarInt) {
				uint iTag;
				iTag = tsf4g_tdr_csharp.TdrTLV.makeTag (7, tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
				iRet = destBuf.writeVarUInt32 (iTag);
				if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
					return iRet;
				}
				iRet = destBuf.writeVarUInt64 (ullArg6);
				if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
					return iRet;
				}
			} else {
				uint iTag;
				iTag = tsf4g_tdr_csharp.TdrTLV.makeTag (7, tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_8_BYTE);
				iRet = destBuf.writeVarUInt32 (iTag);
				if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
					return iRet;
				}
				iRet = destBuf.writeUInt64 (ullArg6);
				if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
					return iRet;
				}
			}
            
			// Reaching here means all seven fields were written, so iRet holds the last success
			// code.
			return iRet;
		}

		/// <summary>
		/// Unpacks a message produced by the byte-array packTLV. On success, used is set to the
		/// bytes consumed, including the header.
		/// </summary>
		public tsf4g_tdr_csharp.TdrError.ErrorType unpackTLV (ref byte[] buffer, int size, ref int used)
		{
			if (buffer == null || 0 == buffer.GetLength (0) || size > buffer.GetLength (0)) {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
				return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
			}

			// A size below the library's minimum message size cannot hold the header, so it is
			// refused before anything is read.
			if (size < tsf4g_tdr_csharp.TdrTLV.TLV_MSG_MIN_SIZE) {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
				return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
			}
            
			tsf4g_tdr_csharp.TdrReadBuf srcBuf = new tsf4g_tdr_csharp.TdrReadBuf (ref buffer, size);
			tsf4g_tdr_csharp.TdrError.ErrorType iRet = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;
			byte iChar = 0;
			bool useVarInt = true;
			/*get magic first, and then get the read method */
			iRet = srcBuf.readUInt8 (ref iChar);
			if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
				return iRet;
			}
			// Only the two magic values written by packTLV are accepted. Any other first byte
			// returns a bad-magic error without reading further.
			if ((byte)0xAA == iChar) {
				useVarInt = true;
			} else if ((byte)0x99 == iChar) {
				useVarInt = false;
			} else {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
				return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_BAD_TLV_MAGIC;
			}

			// The stored total counts the header too. It must fit within size, or the message is
			// treated as truncated.
			int iTotal = 0;
			srcBuf.readInt32 (ref iTotal);
			if (size < iTotal) {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
				return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
			}

			// Subtracting the minimum message size from the stored total leaves the body length
			// that the field loop may consume.
			iRet = unpackTLV (ref srcBuf, iTotal - tsf4g_tdr_csharp.TdrTLV.TLV_MSG_MIN_SIZE, useVarInt);
			if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
				return iRet;
			}

			used = srcBuf.getUsedSize ();
			return iRet;
		}


		/// <summary>
		/// Decodes fields from srcBuf until length bytes past the current position are consumed.
		/// Fields may arrive in any order. A field that appears twice keeps its last value. Fields
		/// that never appear keep whatever value they already held.
		/// </summary>
		public tsf4g_tdr_csharp.TdrError.ErrorType unpackTLV (ref tsf4g_tdr_csharp.TdrReadBuf srcBuf, int length, bool useVarInt)
		{
			// A length of zero or less is rejected, so a message whose body is empty does not
			// unpack.
			if (srcBuf == null || 0 >= length) {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
				return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_ARG_IS_NULL;
			}

			tsf4g_tdr_csharp.TdrError.ErrorType iRet =
					tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;

            
			uint varTag = 0;
			uint iTag;
			int fieldNum = 0;
			int iPlanRead = 0;
			// The loop is measured from the reader's current position, so srcBuf may already be
			// partway through a larger buffer.
			iPlanRead = srcBuf.getUsedSize ();
			// Each pass consumes one tag and its value. The loop stops as soon as the position
			// reaches or passes the planned end.
			while (srcBuf.getUsedSize () < iPlanRead + length) {
				iRet = srcBuf.readVarUInt32 (ref varTag);
				if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
					tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
					return iRet;
				}
                
				// Only the field-number part of the tag picks the case. The type part matters only
				// when an unknown field is skipped.
				iTag = tsf4g_tdr_csharp.TdrTLV.getFieldId (varTag);
				switch (iTag) {
				case 1:
					// Sets the has bit for field 1, so callers can tell the value came from the
					// data and not from the previous contents.
					if (!has_Notify ()) {
						set_has_Notify ();
					}

					// The useVarInt flag comes from the magic byte, not from each tag's type, so
					// all fields in one message are read the same way.
					if (useVarInt) {
						iRet = srcBuf.readVarInt32 (ref iNotify);
						if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
							tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
							return iRet;
						}
					} else {
						iRet = srcBuf.readInt32 (ref iNotify);
						if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
							tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
							return iRet;
						}
					}
                    
					break;
				case 2:
					if (!has_Arg1 ()) {
						set_has_Arg1 ();
					}

					if (useVarInt) {
						iRet = srcBuf.readVarInt32 (ref iArg1);
						if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
							tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
							return iRet;
						}
					} else {
						iRet = srcBuf.readInt32 (ref iArg1);
						if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
							tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
							return iRet;
						}
					}
                    
					break;
				case 3:
					if (!has_Arg2 ()) {
						set_has_Arg2 ();
					}

					if (useVarInt) {
						iRet = srcBuf.readVarInt32 (ref iArg2);
						if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
							tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
							return iRet;
						}
					} else {
						iRet = srcBuf.readInt32 (ref iArg2);
						if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
							tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
							return iRet;
						}
					}
                    
					break;
				case 4:
					if (!has_Arg3 ()) {
						set_has_Arg3 ();
					}

					if (useVarInt) {
						iRet = srcBuf.readVarInt32 (ref iArg3);
						if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
							tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
							return iRet;
						}
					} else {
						iRet = srcBuf.readInt32 (ref iArg3);
						if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
							tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
							return iRet;
						}
					}
                    
					break;
				case 5:
					if (!has_Arg4 ()) {
						set_has_Arg4 ();
					}

					if (useVarInt) {
						iRet = srcBuf.readVarInt32 (ref iArg4);
						if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
							tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
							return iRet;
						}
					} else {
						iRet = srcBuf.readInt32 (ref iArg4);
						if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
							tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
							return iRet;
						}
					}
                    
					break;
				// Field 6 uses the 64-bit readers, matching the 8_BYTE or 64-bit varint encoding
				// written for llArg5.
				case 6:
					if (!has_Arg5 ()) {
						set_has_Arg5 ();
					}

					if (useVarInt) {
						iRet = srcBuf.readVarInt64 (ref llArg5);
						if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
							tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
							return iRet;
						}
					} else {
						iRet = srcBuf.readInt64 (ref llArg5);
						if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
							tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
							return iRet;
						}
					}
                    
					break;
				case 7:
					if (!has_Arg6 ()) {
						set_has_Arg6 ();
					}

					// Field 7 uses the unsigned 64-bit readers, matching how ullArg6 was packed.
					if (useVarInt) {
						iRet = srcBuf.readVarUInt64 (ref ullArg6);
						if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
							tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
							return iRet;
						}
					} else {
						iRet = srcBuf.readUInt64 (ref ullArg6);
						if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
							tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
							return iRet;
						}
					}
                    
					break;
				// Unknown field numbers are skipped by their tag's type id. This lets data with
				// extra fields still decode the known ones.
				default:
					uint iType = 0;
					iType = tsf4g_tdr_csharp.TdrTLV.getTypeId (varTag);
					iRet = tsf4g_tdr_csharp.TdrTLV.skipUnknownFields (ref srcBuf, (tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId)iType);
					if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
						tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
						return iRet;
					}
					break;
				}
			}

			// A last field that runs past the planned end leaves the position beyond it, which is
			// reported as a length mismatch.
			if (srcBuf.getUsedSize () > iPlanRead + length) {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
				return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_UNMATCHED_LENGTH;
			}

			// fieldNum stays 0 and requiredFieldNum returns 0, so this comparison does not fail
			// for this record.
			if (fieldNum < requiredFieldNum ()) {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
				return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_LOST_REQUIRED_FIELD;
			}

			return iRet;
		}


		/// <summary>
		/// Builds the text in a fresh visual buffer and copies it into buffer. The copy happens
		/// even when printing fails, so buffer then holds the fields printed before the error.
		/// </summary>
		public tsf4g_tdr_csharp.TdrError.ErrorType visualize (ref string buffer, int indent, char separator)
		{
			tsf4g_tdr_csharp.TdrVisualBuf destBuf = new tsf4g_tdr_csharp.TdrVisualBuf ();

			tsf4g_tdr_csharp.TdrError.ErrorType iRet = visualize (ref destBuf, indent, separator);
			buffer = destBuf.getVisualBuf ();
			return iRet;
		}

		/// <summary>
		/// Appends one line per field with the given indent and separator, using the "{0:d}"
		/// integer format. It stops at the first failed print and returns that error.
		/// </summary>
		public tsf4g_tdr_csharp.TdrError.ErrorType visualize (ref tsf4g_tdr_csharp.TdrVisualBuf destBuf, int indent, char separator)
		{
			tsf4g_tdr_csharp.TdrError.ErrorType iRet = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;

			iRet = tsf4g_tdr_csharp.TdrBufUtil.printVariable (ref destBuf, indent, separator, "[iNotify]", "{0:d}", iNotify);
			if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
				return iRet;
			}

			iRet = tsf4g_tdr_csharp.TdrBufUtil.printVariable (ref destBuf, indent, separator, "[iArg1]", "{0:d}", iArg1);
			if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
				return iRet;
			}

			iRet = tsf4g_tdr_csharp.TdrBufUtil.printVariable (ref destBuf, indent, separator, "[iArg2]", "{0:d}", iArg2);
			if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
				return iRet;
			}

			iRet = tsf4g_tdr_csharp.TdrBufUtil.printVariable (ref destBuf, indent, separator, "[iArg3]", "{0:d}", iArg3);
			if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
				return iRet;
			}

			iRet = tsf4g_tdr_csharp.TdrBufUtil.printVariable (ref destBuf, indent, separator, "[iArg4]", "{0:d}", iArg4);
			if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
				return iRet;
			}

			iRet = tsf4g_tdr_csharp.TdrBufUtil.printVariable (ref destBuf, indent, separator, "[llArg5]", "{0:d}", llArg5);
			if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
				return iRet;
			}

			// ullArg6 is printed with the same integer format as the signed fields.
			iRet = tsf4g_tdr_csharp.TdrBufUtil.printVariable (ref destBuf, indent, separator, "[ullArg6]", "{0:d}", ullArg6);
			if (iRet != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR) {
				tsf4g_tdr_csharp.TdrDebug.tdrTrace ();
				return iRet;
			}

			return iRet;
		}

		/// <summary>
		/// One 32-bit word holds a presence bit per field. Bits 0x01 to 0x40 cover fields 1 to 7,
		/// so only the low seven bits are used.
		/// </summary>
		private uint[] has_bits_ = new uint[1];

		/// <summary>
		/// ORs in bit 0x01, so calling it twice leaves the same state.
		/// </summary>
		public void set_has_Notify ()
		{
			has_bits_ [0] |= (0x00000001);
		}

		/// <summary>
		/// Clears the bit by ANDing with its complement. The clear_has methods are private, so
		/// outside code can set bits but not reset them.
		/// </summary>
		void clear_has_Notify ()
		{
			has_bits_ [0] &= ~(0x00000001u);
		}

		/// <summary>
		/// Reports true once field 1 has been decoded or its setter called, whatever the value of
		/// iNotify.
		/// </summary>
		public bool has_Notify ()
		{
			return (has_bits_ [0] & (0x00000001)) != 0;
		}

		public void set_has_Arg1 ()
		{
			has_bits_ [0] |= (0x00000002);
		}

		void clear_has_Arg1 ()
		{
			has_bits_ [0] &= ~(0x00000002u);
		}

		public bool has_Arg1 ()
		{
			return (has_bits_ [0] & (0x00000002)) != 0;
		}

		public void set_has_Arg2 ()
		{
			has_bits_ [0] |= (0x00000004);
		}

		void clear_has_Arg2 ()
		{
			has_bits_ [0] &= ~(0x00000004u);
		}

		public bool has_Arg2 ()
		{
			return (has_bits_ [0] & (0x00000004)) != 0;
		}

		public void set_has_Arg3 ()
		{
			has_bits_ [0] |= (0x00000008);
		}

		void clear_has_Arg3 ()
		{
			has_bits_ [0] &= ~(0x00000008u);
		}

		public bool has_Arg3 ()
		{
			return (has_bits_ [0] & (0x00000008)) != 0;
		}

		public void set_has_Arg4 ()
		{
			has_bits_ [0] |= (0x00000010);
		}

		void clear_has_Arg4 ()
		{
			has_bits_ [0] &= ~(0x00000010u);
		}

		public bool has_Arg4 ()
		{
			return (has_bits_ [0] & (0x00000010)) != 0;
		}

		/// <summary>
		/// Bit 0x20 belongs to llArg5. The has methods are numbered one lower than the fields, so
		/// has_Arg5 tracks field number 6.
		/// </summary>
		public void set_has_Arg5 ()
		{
			has_bits_ [0] |= (0x00000020);
		}

		void clear_has_Arg5 ()
		{
			has_bits_ [0] &= ~(0x00000020u);
		}

		public bool has_Arg5 ()
		{
			return (has_bits_ [0] & (0x00000020)) != 0;
		}

		/// <summary>
		/// Bit 0x40 tracks ullArg6, which is field number 7.
		/// </summary>
		public void set_has_Arg6 ()
		{
			has_bits_ [0] |= (0x00000040);
		}

		void clear_has_Arg6 ()
		{
			has_bits_ [0] &= ~(0x00000040u);
		}

		public bool has_Arg6 ()
		{
			return (has_bits_ [0] & (0x00000040)) != 0;
		}

		/// <summary>
		/// This record declares no required fields, so the required-field check during unpacking
		/// has nothing to enforce.
		/// </summary>
		public int requiredFieldNum ()
		{
			return 0;
		}

		/// <summary>
		/// No required fields exist, so there are never any lost field names to report.
		/// </summary>
		public string getLastLostRequiredFields ()
		{
			return "";
		}
	};
}
