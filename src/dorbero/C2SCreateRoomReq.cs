/*
 * Holds a create-room request (an integer argument, a host string, a 64-bit game version and a
 * platform integer) and converts it to and from a tagged TLV byte form, plus a readable text dump.
 * The byte-array packTLV writes a one-byte magic that picks varint or fixed-width integers and
 * reserves a 4-byte total length. It then fills in the fields through the TdrWriteBuf overload and
 * backfills the length. The byte-array unpackTLV reads the magic and length and hands the
 * remaining field region to the TdrReadBuf overload, which sets a presence bit for each field it
 * meets. Packing writes every field whatever the presence bits say.
 */
using System;
using tsf4g_tdr_csharp;

namespace dorbero{
	public class C2SCreateRoomReq: tsf4g_tdr_csharp.tsf4g_csharp_interface, tsf4g_tdr_csharp.IPackable, tsf4g_tdr_csharp.IUnpackable
	{
		/// <summary>
		/// Host string capacity; the same 128 limit also appears as literals in packTLV and
		/// unpackTLV.
		/// </summary>
		public static readonly UInt32 LENGTH_szHost = 128 ;

		public Int32	iIArg;
		public string	szHost;
		public UInt64	ullGameVersion;
		public Int32	iPlat;
		/// <summary>
		/// One presence bit per field, set by unpackTLV when that field's tag is read: bit 0 iIArg,
		/// bit 1 szHost, bit 2 ullGameVersion, bit 3 iPlat. The set_ masks 1, 2, 4 and 8 match
		/// these shift positions.
		/// </summary>
		private UInt32[] has_bits_ = new UInt32[1];
		public void set_has_iArg() { has_bits_[0] |= 1U;}
		private void clear_has_iArg() { has_bits_[0] = (UInt32)(has_bits_[0] & ~(1UL << 0)); }
		public bool has_iArg() { return (has_bits_[0] & ( 1U << 0)) !=0;}
		public void set_has_Host() { has_bits_[0] |= 2U;}
		private void clear_has_Host() { has_bits_[0] = (UInt32)(has_bits_[0] & ~(1UL << 1)); }
		public bool has_Host() { return (has_bits_[0] & ( 1U << 1)) !=0;}
		public void set_has_GameVersion() { has_bits_[0] |= 4U;}
		private void clear_has_GameVersion() { has_bits_[0] = (UInt32)(has_bits_[0] & ~(1UL << 2)); }
		public bool has_GameVersion() { return (has_bits_[0] & ( 1U << 2)) !=0;}
		public void set_has_Plat() { has_bits_[0] |= 8U;}
		private void clear_has_Plat() { has_bits_[0] = (UInt32)(has_bits_[0] & ~(1UL << 3)); }
		public bool has_Plat() { return (has_bits_[0] & ( 1U << 3)) !=0;}



		/// <summary>
		/// szHost starts as an empty string, so packTLV and visualize, which pass it by ref, get a
		/// non-null value even before any assignment.
		/// </summary>
		public C2SCreateRoomReq()
		{
		szHost=string.Empty;
		}

		public TdrError.ErrorType construct()
		{
			  return TdrError.ErrorType.TDR_NO_ERROR;
		}

		   /// <summary>
		   /// Packs the whole message into the first size bytes of buffer: magic 0xaa (varint
		   /// integers) or 0x99 (fixed-width), a 4-byte total length, then the fields. On success
		   /// used receives the total bytes written. The same total, counting the magic and the
		   /// length slot themselves, is stored in the slot.
		   /// </summary>
		   public TdrError.ErrorType packTLV(ref byte[] buffer,int size,ref int used,bool useVarInt)
		{
			  if(buffer == null || buffer.GetLength(0) == 0 || size > buffer.GetLength(0))
			  {
						TdrDebug.tdrTrace();
						return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
			   }
			   TdrWriteBuf destBuf = new TdrWriteBuf(ref buffer,size);
			   TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;
			   if(useVarInt)
			   {
					ret = destBuf.writeUInt8((byte)0xaa);
			   }
			   else
			   {
					ret = destBuf.writeUInt8((byte)0x99);
			   }

			   if(ret != TdrError.ErrorType.TDR_NO_ERROR)
			   {
					TdrDebug.tdrTrace();
					return ret;
			   }
				  // bodyPos is the offset of the length slot, just after the magic byte. reserve
				  // skips 4 bytes there so the length can be backfilled once the fields are
				  // written.
				  int bodyPos = destBuf.getUsedSize();
			   ret = destBuf.reserve(4);
			   if(ret != TdrError.ErrorType.TDR_NO_ERROR)
			   {
					TdrDebug.tdrTrace();
					return ret;
			   }
			   ret = packTLV(ref destBuf,useVarInt);
			   if(ret != TdrError.ErrorType.TDR_NO_ERROR)
			   {
					TdrDebug.tdrTrace();
					return ret;
			   }
			   // Example: the magic at offset 0, the slot at 1 to 4 and fields taking 20 bytes
			   // give used = 25, which is written at offset 1. unpackTLV later subtracts
			   // TdrTLV.TLV_MSG_MIN_SIZE from it to find the field region.
			   used = destBuf.getUsedSize();
			   destBuf.writeInt32(used,bodyPos);
			   return ret;
		}

		   /// <summary>
		   /// Appends the fields in id order 1 to 4, each as a varint tag from TdrTLV.makeTag(field
		   /// id, type id) followed by the value. useVarInt selects varint or fixed 4- and 8-byte
		   /// integers, and the matching type id goes into the tag so a reader can skip the field.
		   /// The first failing write aborts and returns its error, leaving destBuf partly written.
		   /// </summary>
		   public TdrError.ErrorType packTLV(ref TdrWriteBuf destBuf,bool useVarInt)
		{
			TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;

			UInt32 tag;
			if(useVarInt)
			{
				tag = TdrTLV.makeTag(1, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
				ret = destBuf.writeVarUInt32(tag);
				if(ret != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return ret;
				}
			ret = destBuf.writeVarInt32(iIArg);
			if(ret != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return ret;
			}
			}
			else
			{
				tag = TdrTLV.makeTag(1, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
				ret = destBuf.writeVarUInt32(tag);
				if(ret != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return ret;
				}
			ret = destBuf.writeInt32(iIArg);
			if(ret != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return ret;
			}
			}

			{
				tag = TdrTLV.makeTag(2, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
				ret = destBuf.writeVarUInt32(tag);
				if(ret != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return ret;
				}
				// The host is length-delimited: a 4-byte slot is reserved, the string is written
				// bounded by 128, and the slot is backfilled with the byte count after it. For
				// example, a slot at 10 and a used size of 20 afterwards give 20 - 10 - 4 = 6.
				int szHostPos = destBuf.getUsedSize();
				ret= destBuf.reserve(4);
				if(ret != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return ret;
				}
				ret = destBuf.writeCString(ref szHost, 128 );
				if(ret != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return ret;
				}
				int szHostLen = destBuf.getUsedSize() - szHostPos - 4;
				ret = destBuf.writeUInt32((uint)szHostLen, szHostPos);
				if(ret != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return ret;
				}
			}

			if(useVarInt)
			{
				tag = TdrTLV.makeTag(3, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
				ret = destBuf.writeVarUInt32(tag);
				if(ret != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return ret;
				}

			ret= destBuf.writeVarUInt64(ullGameVersion);
			if(ret != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return ret;
			}
			}
			else
			{
				tag = TdrTLV.makeTag(3, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_8_BYTE);
				ret = destBuf.writeVarUInt32(tag);
				if(ret != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return ret;
				}

			ret= destBuf.writeUInt64(ullGameVersion);
			if(ret != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return ret;
			}
			}

			if(useVarInt)
			{
				tag = TdrTLV.makeTag(4, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
				ret = destBuf.writeVarUInt32(tag);
				if(ret != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return ret;
				}
			ret = destBuf.writeVarInt32(iPlat);
			if(ret != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return ret;
			}
			}
			else
			{
				tag = TdrTLV.makeTag(4, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
				ret = destBuf.writeVarUInt32(tag);
				if(ret != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return ret;
				}
			ret = destBuf.writeInt32(iPlat);
			if(ret != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return ret;
			}
			}

			return ret;
		}

	   /// <summary>
	   /// Parses a message made by the byte-array packTLV from the first size bytes of buffer. A
	   /// magic other than 0xaa or 0x99 fails with TDR_ERR_BAD_TLV_MAGIC, and a stored total larger
	   /// than size fails as a short buffer. On success used is the number of bytes consumed.
	   /// </summary>
	   public TdrError.ErrorType unpackTLV(ref byte[] buffer ,int size,ref int used)
		{
			if(buffer == null || buffer.GetLength(0) == 0 || size > buffer.GetLength(0) )
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
			}
			if(size < TdrTLV.TLV_MSG_MIN_SIZE)
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
			}

			TdrReadBuf srcBuf= new TdrReadBuf(ref buffer,size)	;
			TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;
			byte magic=0;
			Boolean bUseVarint = true;

			ret = srcBuf.readUInt8(ref magic);
			if(ret != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return ret;
			}

			if ((byte)(0xaa) == magic)
			{
				bUseVarint = true;
			}
			else if ((byte)(0x99) == magic)
			{
				bUseVarint = false;
			}
			else
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_BAD_TLV_MAGIC;
			}

			int nLength = 0;
			srcBuf.readInt32(ref nLength);
			if(size < nLength)
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
			}
			// The stored total includes the header, so subtracting TLV_MSG_MIN_SIZE leaves the
			// length of the field region.
			ret = unpackTLV(ref srcBuf,nLength - TdrTLV.TLV_MSG_MIN_SIZE,bUseVarint);
			if(ret != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return ret;
			}
			used = srcBuf.getUsedSize();
			return ret;
		}

		   /// <summary>
		   /// Reads tagged fields until length bytes past the starting position are consumed,
		   /// dispatching on the field id in each tag. Fields may come in any order, a repeated id
		   /// overwrites the earlier value, and a field absent from the data keeps the object's
		   /// prior value. Unknown ids are skipped by their type id. A length of 0 or less is
		   /// rejected.
		   /// </summary>
		   public TdrError.ErrorType unpackTLV(ref TdrReadBuf srcBuf ,int length,bool useVarInt)
		{
			if(srcBuf == null || length<= 0)
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_ARG_IS_NULL;
			}
			TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;
			UInt32 tag = 0;
			UInt32 fieldId = 0;
			int elemCount = 0;
			int posAfterLen = srcBuf.getUsedSize();

			while(srcBuf.getUsedSize() < (posAfterLen + length))
			{
				ret = srcBuf.readVarUInt32(ref tag);
				if(ret != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return ret;
				}
				fieldId = TdrTLV.getFieldId(tag);
				switch(fieldId)
				{
					// Each known field sets its presence bit before decoding, so the bit stays set
					// even if the read then fails.
					case 1:
					{
						if(!has_iArg())
							set_has_iArg();
						if(useVarInt)
						{
							ret = srcBuf.readVarInt32(ref iIArg);
							if(ret != TdrError.ErrorType.TDR_NO_ERROR)
							{
								TdrDebug.tdrTrace();
								return ret;
							}
						}
						else
						{
							ret = srcBuf.readInt32(ref iIArg);
							if(ret != TdrError.ErrorType.TDR_NO_ERROR)
							{
								TdrDebug.tdrTrace();
								return ret;
							}
						}
						break;
					}
					case 2:
					{
						if(!has_Host())
							set_has_Host();
						int csLegnth= 0;
						// The 4-byte string length is checked before reading: 127 is accepted, and
						// 128 or more fails with TDR_ERR_STR_LEN_TOO_BIG.
						ret = srcBuf.readInt32(ref csLegnth);
						if(ret != TdrError.ErrorType.TDR_NO_ERROR)
						{
							TdrDebug.tdrTrace();
							return ret;
						}
						if (128<= csLegnth)
						{
							TdrDebug.tdrTrace();
							return TdrError.ErrorType.TDR_ERR_STR_LEN_TOO_BIG;
						}
						ret = srcBuf.readCString(ref szHost, csLegnth);
						if(ret != TdrError.ErrorType.TDR_NO_ERROR)
						{
							TdrDebug.tdrTrace();
							return ret;
						}
						break;
					}
					case 3:
					{
						if(!has_GameVersion())
							set_has_GameVersion();
						if(useVarInt)
						{
							ret = srcBuf.readVarUInt64(ref ullGameVersion);
							if(ret != TdrError.ErrorType.TDR_NO_ERROR)
							{
								TdrDebug.tdrTrace();
								return ret;
							}
						}
						else
						{
							ret = srcBuf.readUInt64(ref ullGameVersion);
							if(ret != TdrError.ErrorType.TDR_NO_ERROR)
							{
								TdrDebug.tdrTrace();
								return ret;
							}
						}
						break;
					}
					case 4:
					{
						if(!has_Plat())
							set_has_Plat();
						if(useVarInt)
						{
							ret = srcBuf.readVarInt32(ref iPlat);
							if(ret != TdrError.ErrorType.TDR_NO_ERROR)
							{
								TdrDebug.tdrTrace();
								return ret;
							}
						}
						else
						{
							ret = srcBuf.readInt32(ref iPlat);
							if(ret != TdrError.ErrorType.TDR_NO_ERROR)
							{
								TdrDebug.tdrTrace();
								return ret;
							}
						}
						break;
					}
					default:
					{
						UInt32 typeId = TdrTLV.getTypeId(tag);
						ret = TdrTLV.skipUnknownFields(ref srcBuf, (TdrTLV.TdrTLVTypeId)typeId);
						if(ret != TdrError.ErrorType.TDR_NO_ERROR)
						{
							TdrDebug.tdrTrace();
							return ret;
						}
						break;
					}
				}
			}
			// A last field that runs past the end of the region fails with
			// TDR_ERR_UNMATCHED_LENGTH.
			if(srcBuf.getUsedSize() > (posAfterLen + length))
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_UNMATCHED_LENGTH;
			}
			// requiredFieldNum returns 0, so this check passes for this message.
			if(elemCount < requiredFieldNum())
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_LOST_REQUIRED_FIELD;
			}

			return ret;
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
		   /// buffer receives whatever text was printed, even when an error is returned partway
		   /// through.
		   /// </summary>
		   public TdrError.ErrorType visualize(ref string buffer,int indent,char separator)
		{
			TdrVisualBuf destBuf = new TdrVisualBuf();
			TdrError.ErrorType ret = visualize(ref destBuf,indent,separator);
			buffer = destBuf.getVisualBuf();
			return ret;
		}

		   /// <summary>
		   /// Prints the four fields in declaration order under their bracketed names, with
		   /// integers formatted by {0:d}; the first print error stops the dump.
		   /// </summary>
		   public TdrError.ErrorType visualize(ref TdrVisualBuf destBuf,int indent,char separator)
		{
			TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;


				  {
     					 ret = TdrBufUtil.printVariable(ref destBuf,indent,separator,"[iIArg]","{0:d}",iIArg );
					if(ret != TdrError.ErrorType.TDR_NO_ERROR)
					{
						TdrDebug.tdrTrace();
						return ret;
					}
				}

				  {
					ret = TdrBufUtil.printString(ref destBuf,indent,separator,"[szHost]",ref szHost );
					if(ret != TdrError.ErrorType.TDR_NO_ERROR)
					{
						TdrDebug.tdrTrace();
						return ret;
					}
				}

				  {
     					 ret = TdrBufUtil.printVariable(ref destBuf,indent,separator,"[ullGameVersion]","{0:d}",ullGameVersion );
					if(ret != TdrError.ErrorType.TDR_NO_ERROR)
					{
						TdrDebug.tdrTrace();
						return ret;
					}
				}

				  {
     					 ret = TdrBufUtil.printVariable(ref destBuf,indent,separator,"[iPlat]","{0:d}",iPlat );
					if(ret != TdrError.ErrorType.TDR_NO_ERROR)
					{
						TdrDebug.tdrTrace();
						return ret;
					}
				}

			return ret;

		}

	}
}
