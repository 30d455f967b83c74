/*
 * Holds a room-list response, a count iRoomCnt plus a fixed array of 238 RoomInfo entries, and
 * converts it to and from the same magic-plus-length TLV byte form, plus a text dump. Packing
 * writes the count and then, only when it is positive, one length-delimited list of the first
 * iRoomCnt entries. Each entry carries its own 4-byte length prefix and is packed by
 * RoomInfo.packTLV. Unpacking decodes entries into the preallocated array until the list's bytes
 * are used up, then sets iRoomCnt to the number read. The count must lie within 0 to 238 for
 * packing and visualize to succeed.
 */
using System;
using tsf4g_tdr_csharp;

namespace dorbero{
	public class S2CRoomListRsp: tsf4g_tdr_csharp.tsf4g_csharp_interface, tsf4g_tdr_csharp.IPackable, tsf4g_tdr_csharp.IUnpackable
	{

		public Int32	iRoomCnt;
		public RoomInfo[] astRoomList;
		/// <summary>
		/// Bit 0 marks iRoomCnt and bit 1 marks the room list as seen by unpackTLV.
		/// </summary>
		private UInt32[] has_bits_ = new UInt32[1];
		public void set_has_RoomCnt() { has_bits_[0] |= 1U;}
		private void clear_has_RoomCnt() { has_bits_[0] = (UInt32)(has_bits_[0] & ~(1UL << 0)); }
		public bool has_RoomCnt() { return (has_bits_[0] & ( 1U << 0)) !=0;}
		public void set_has_RoomList() { has_bits_[0] |= 2U;}
		private void clear_has_RoomList() { has_bits_[0] = (UInt32)(has_bits_[0] & ~(1UL << 1)); }
		public bool has_RoomList() { return (has_bits_[0] & ( 1U << 1)) !=0;}



		/// <summary>
		/// All 238 entries are created up front, so unpackTLV decodes into existing objects and
		/// packTLV and visualize can index any slot below the count.
		/// </summary>
		public S2CRoomListRsp()
		{
			astRoomList = new RoomInfo[238];
			for(int count1_1 = 0;count1_1 < 238;count1_1++)
			{
				astRoomList[count1_1] = new RoomInfo();
			}
		}

		public TdrError.ErrorType construct()
		{
			  return TdrError.ErrorType.TDR_NO_ERROR;
		}

		   /// <summary>
		   /// Uses the same framing as the other messages: magic 0xaa or 0x99, then a 4-byte total
		   /// length backfilled at bodyPos with the full byte count including the header, then the
		   /// fields. used receives that count.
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
			   used = destBuf.getUsedSize();
			   destBuf.writeInt32(used,bodyPos);
			   return ret;
		}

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
			ret = destBuf.writeVarInt32(iRoomCnt);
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
			ret = destBuf.writeInt32(iRoomCnt);
			if(ret != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return ret;
			}
			}

			// The count is range-checked only after it has been written, so a negative count or
			// one above 238 returns an error with destBuf already holding field 1.
			if (iRoomCnt < 0)
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_MINUS_REFER_VALUE;
			}
			if (iRoomCnt > 238)
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_REFER_SURPASS_COUNT;
			}

			{
				// With a count of 0 the list field is not written at all; unpackTLV would reject a
				// list of length 0 with TDR_ERR_NULL_ARRAY.
				if(iRoomCnt > 0 )
				{
				   tag = TdrTLV.makeTag(2, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
					ret = destBuf.writeVarUInt32(tag);
					if(ret != TdrError.ErrorType.TDR_NO_ERROR)
					{
						TdrDebug.tdrTrace();
						return ret;
					}
					int astRoomListPos = destBuf.getUsedSize();
					ret= destBuf.reserve(4);
					if(ret != TdrError.ErrorType.TDR_NO_ERROR)
					{
						TdrDebug.tdrTrace();
						return ret;
					}
					for(int i=0;i < iRoomCnt;i++)
					{
						// Each element gets its own 4-byte slot, backfilled with the size of the
						// RoomInfo body just written.
						int ssPos = destBuf.getUsedSize();
						ret = destBuf.reserve(4);
						if(ret != TdrError.ErrorType.TDR_NO_ERROR)
						{
							TdrDebug.tdrTrace();
							return ret;
						}
						ret = astRoomList[i].packTLV(ref destBuf,useVarInt);
						if(ret != TdrError.ErrorType.TDR_NO_ERROR)
						{
							TdrDebug.tdrTrace();
							return ret;
						}
						int ssLen = destBuf.getUsedSize() - ssPos - 4;
						ret = destBuf.writeUInt32((uint)ssLen, ssPos);
						if(ret != TdrError.ErrorType.TDR_NO_ERROR)
						{
							TdrDebug.tdrTrace();
							return ret;
						}
					}
					// The list slot gets the bytes of all elements including their prefixes. For
					// example, two rooms packing to 11 bytes each take (4 + 11) * 2 = 30.
					int astRoomListLen = destBuf.getUsedSize() - astRoomListPos - 4;
					ret = destBuf.writeInt32(astRoomListLen, astRoomListPos);
					if(ret != TdrError.ErrorType.TDR_NO_ERROR)
					{
						TdrDebug.tdrTrace();
						return ret;
					}
				}
			}

			return ret;
		}

	   /// <summary>
	   /// Parses a framed message as in the byte-array packTLV: the magic picks the integer
	   /// encoding, and the stored total must fit in size. The field region after the header goes
	   /// to the TdrReadBuf overload, and used receives the bytes consumed.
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
		   /// Reads tagged fields over length bytes and skips unknown ids by their type id. A field
		   /// absent from the data keeps its earlier value, and a repeated id is read again over
		   /// the old one.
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
					case 1:
					{
						if(!has_RoomCnt())
							set_has_RoomCnt();
						if(useVarInt)
						{
							ret = srcBuf.readVarInt32(ref iRoomCnt);
							if(ret != TdrError.ErrorType.TDR_NO_ERROR)
							{
								TdrDebug.tdrTrace();
								return ret;
							}
						}
						else
						{
							ret = srcBuf.readInt32(ref iRoomCnt);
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
						if(!has_RoomList())
							set_has_RoomList();
						int astRoomListLength= 0;
						ret = srcBuf.readInt32(ref astRoomListLength);
						if(ret != TdrError.ErrorType.TDR_NO_ERROR)
						{
							TdrDebug.tdrTrace();
							return ret;
						}
						if (0 == astRoomListLength)
						{
							TdrDebug.tdrTrace();
							return TdrError.ErrorType.TDR_ERR_NULL_ARRAY;
						}
						int astRoomListPos = srcBuf.getUsedSize();
						int i = 0;
						// Reads up to 238 length-prefixed elements into astRoomList in order. An
						// element whose length is 0 is not decoded, so that slot keeps its
						// previous content.
						for(i=0; i < 238; ++i)
						{
							int ssLength = 0;
							ret = srcBuf.readInt32(ref ssLength);
							if(ret != TdrError.ErrorType.TDR_NO_ERROR)
							{
								TdrDebug.tdrTrace();
								return ret;
							}
							if (ssLength > 0)
							{
								ret = astRoomList[i].unpackTLV(ref srcBuf,ssLength,useVarInt);
								if(ret != TdrError.ErrorType.TDR_NO_ERROR)
								{
									TdrDebug.tdrTrace();
									return ret;
								}
							}
							// The list ends when the consumed bytes land exactly on its stated
							// end, and iRoomCnt then becomes the number of elements read,
							// replacing any count read earlier from field 1. With the 30-byte list
							// above, the first element ends at 15 and the second at 30, giving
							// iRoomCnt = 2. Overrunning the end fails, and if 238 elements are
							// read without landing on it, iRoomCnt is unchanged.
							if (srcBuf.getUsedSize() > (astRoomListPos + astRoomListLength))
							{
								TdrDebug.tdrTrace();
								return TdrError.ErrorType.TDR_ERR_UNMATCHED_LENGTH;
							}
							else if (srcBuf.getUsedSize() ==(UInt32)(astRoomListPos + astRoomListLength))
							{
								iRoomCnt = ( i + 1 );
								break;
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
		   /// Prints the count, then requires it to lie within 0 to 238 before walking the array.
		   /// Each non-null entry below the count gets an index line followed by its own fields.
		   /// Those fields are indented one level deeper, unless indent is negative, in which case
		   /// the same indent is passed on.
		   /// </summary>
		   public TdrError.ErrorType visualize(ref TdrVisualBuf destBuf,int indent,char separator)
		{
			TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;


				  {
     					 ret = TdrBufUtil.printVariable(ref destBuf,indent,separator,"[iRoomCnt]","{0:d}",iRoomCnt );
					if(ret != TdrError.ErrorType.TDR_NO_ERROR)
					{
						TdrDebug.tdrTrace();
						return ret;
					}
				}

			if (0 > iRoomCnt)
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_MINUS_REFER_VALUE;
			}
			if (238 < iRoomCnt)
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_REFER_SURPASS_COUNT;
			}
				for(int i=0;i < iRoomCnt;i++)
				{
					if(astRoomList[i]!=null)
					{
						ret = TdrBufUtil.printVariable(ref destBuf,indent,separator,"[astRoomList]",i,true);
						if(ret != TdrError.ErrorType.TDR_NO_ERROR)
						{
							TdrDebug.tdrTrace();
							return ret;
						}
						if(0 > indent)
						{
							ret = astRoomList[i].visualize(ref destBuf,indent,separator);
						}
						else
						{
							ret = astRoomList[i].visualize(ref destBuf,(indent+1) ,separator);
						}  						 						if(ret != TdrError.ErrorType.TDR_NO_ERROR)
						{
							TdrDebug.tdrTrace();
							return ret;
						}
					}
				}

			return ret;

		}

	}
}
