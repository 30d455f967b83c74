/*
 * Converts a game server report record to and from a tag-length-value byte format, and renders it
 * as readable text. packTLV(byte[]) writes a one-byte magic that selects fixed or variable-length
 * integers and reserves a four-byte total length. It then has packTLV(TdrWriteBuf) write the
 * fields and fills in the total afterwards. unpackTLV(byte[]) reads the same header and passes the
 * remaining length to unpackTLV(TdrReadBuf), which picks the field from each tag's field id. The
 * nested stBase record is handled by its own methods of the same names, and has_bits_ records
 * which fields arrived while unpacking.
 */
using tsf4g_tdr_csharp;
namespace dorbero
{
	public class GSReport : tsf4g_tdr_csharp.tsf4g_csharp_interface , IPackable ,IUnpackable 
	{
		/// <summary>
		/// Presence flags for the four fields, one bit each: 0x1 GameSvrID, 0x2 Base, 0x4 BufLen,
		/// 0x8 Buf. Unpacking sets a bit when that field's tag is read, but packing writes the
		/// fields without checking these bits.
		/// </summary>
		private uint[] has_bits_ = new uint[1]   ;

					/// <summary>
					/// Written as a plain four-byte value whether or not variable-length integers
					/// are in use, and shown by visualize through printTdrIP.
					/// </summary>
					public  uint ulGameSvrID;
			 public void set_has_GameSvrID()
			 {
			 	has_bits_[0] |= (uint)0x1;	 
			 }
			 
			 private void clear_has_GameSvrID()
			 {
			 	has_bits_[0] = (uint)(has_bits_[0] & ~(uint)0x1);	 
			 }
			 
			 public  bool has_GameSvrID () 
			 {
			 	// 0x1 shifted by zero is 0x1, so this tests the same bit that set_has_GameSvrID
			 	// sets.
			 	return (has_bits_[0] & (0x1 << 0)) != 0;     	 
			 }

		
								public  GSBASE stBase;
			 public void set_has_Base()
			 {
			 	has_bits_[0] |= (uint)0x2;	 
			 }
			 
			 private void clear_has_Base()
			 {
			 	has_bits_[0] = (uint)(has_bits_[0] & ~(uint)0x2);	 
			 }
			 
			 public  bool has_Base () 
			 {
			 	return (has_bits_[0] & 0x2) != 0;     	 
			 }

		
											 /// <summary>
											 /// Number of szBuf entries in use. Packing rejects
											 /// values over 100, and a value of zero leaves field 4
											 /// out of the output.
											 /// </summary>
											 public  ushort wBufLen;
			 public void set_has_BufLen()
			 {
			 	has_bits_[0] |= (uint)0x4;	 
			 }
			 
			 private void clear_has_BufLen()
			 {
			 	has_bits_[0] = (uint)(has_bits_[0] & ~(uint)0x4);	 
			 }
			 
			 public  bool has_BufLen () 
			 {
			 	return (has_bits_[0] & 0x4) != 0;     	 
			 }

		 
								/// <summary>
								/// Fixed 100-element storage. Only the first wBufLen entries are
								/// packed, and unpacking copies at most 100 bytes into it.
								/// </summary>
								public  sbyte[] szBuf;	
			 public void set_has_Buf()
			 {
			 	has_bits_[0] |= (uint)0x8;	 
			 }
			 
			 private void clear_has_Buf()
			 {
			 	has_bits_[0] = (uint)(has_bits_[0] & ~(uint)0x8);	 
			 }
			 
			 public  bool has_Buf () 
			 {
			 	return (has_bits_[0] & 0x8) != 0;     	 
			 }

		 	
		/// <summary>
		/// No field is required, and element_count stays zero, so the required-field check at the
		/// end of unpackTLV(TdrReadBuf) compares 0 &lt; 0 and passes.
		/// </summary>
		public int requiredFieldNum()
		{
			return 0;
		}
		
		/// <summary>
		/// Returns an empty string, as there are no required fields to report.
		/// </summary>
		public string getLastLostRequiredFields()
		{
			 var sb = new System.Text.StringBuilder();
 		return sb.ToString();
		}
		
		/// <summary>
		/// stBase and szBuf are allocated here so that packing, unpacking and visualize can use
		/// them in place.
		/// </summary>
		public GSReport() 
		{
		stBase = new GSBASE	();
		szBuf = new sbyte[100 ];
		
 		 	
		}
		
		/// <summary>
		/// Always reports success.
		/// </summary>
		public tsf4g_tdr_csharp.TdrError.ErrorType construct ()
		{
			 return TdrError.ErrorType.TDR_NO_ERROR;
		}

		/// <summary>
		/// 以TLV（tag、length、value）方式组包
		/// </summary>
		/// <param name="buffer">存放打包后数据的buffer</param>
		/// <param name="size">buffer的总大小</param>
		/// <param name="used">打包占用的字节数</param>
		/// <param name="useVarInt">变长整型编码标志：true-按照变长整型编码（默认）；false-不按照变长整型编码</param>
		public  tsf4g_tdr_csharp.TdrError.ErrorType  packTLV(ref byte[] buffer,int size,ref int used,bool useVarInt)
		{
			 //参数检查
        	if (buffer == null || buffer.GetLength(0) == 0 || size > buffer.GetLength(0))
        	{
        		TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
        	}
                
        	TdrWriteBuf destBuf = new TdrWriteBuf(ref buffer, size);
        	// The order is: magic byte, then a reserved four-byte total length, then the fields.
        	// The total is known only after the fields are written, so it is reserved first and
        	// filled in last.
        	TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;
        	
        	//根据useVarInt选择对应的magic number
			if (useVarInt)
			{
				//根据序列化方式useVarInt方式	,说明采用了压缩算法的tlv打包方式
				ret = destBuf.writeUInt8(170);
			}
			else 
			{	
				//根据序列化方式不是	useVarInt方式,说明没采用压缩算法的tlv打包方式
				ret = destBuf.writeUInt8(153);
			}

			if (ret != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
                return ret;
			}
				
			//记录总长度字段的偏移值
        	int total_len_pos = destBuf.getUsedSize();        	
        	//预留总长度字段
        	ret = destBuf.reserve(4);
        	if (ret != TdrError.ErrorType.TDR_NO_ERROR)
        	{
        		TdrDebug.tdrTrace();
                return ret;
        	}

        	//打包
        	ret = packTLV(ref destBuf, useVarInt);

        	if (ret != TdrError.ErrorType.TDR_NO_ERROR)
        	{
        		TdrDebug.tdrTrace();
                return ret;
        	}

        	// used is the whole packet size, counting the magic byte and the length slot. For
        	// example, 20 bytes of fields give used = 25, and that 25 is written into the slot
        	// reserved right after the magic byte.
        	used = destBuf.getUsedSize();
			destBuf.writeInt32(used,total_len_pos);
        	
        	return ret;
		}

		/// <summary>
		/// 以TLV方式将各字段写入写buffer
		/// </summary>
		/// <param name="destBuf">存放打包后数据的写buffer</param>
		/// <param name="useVarInt">变长整型编码标志：true-按照变长整型编码（默认）；false-不按照变长整型编码</param>
		public  tsf4g_tdr_csharp.TdrError.ErrorType  packTLV(ref TdrWriteBuf destBuf, bool useVarInt)
		{
			TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;

			//字段1：ulGameSvrID
			uint tag_1 = TdrTLV.makeTag(1, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
			// The tag combines field id 1 with the four-byte type id. The tag itself is always a
			// varint, but the value is written as a plain 32-bit integer even when useVarInt is
			// true.
			ret = destBuf.writeVarUInt32(tag_1);
			if (ret != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return ret;
			}
			ret = destBuf.writeUInt32(ulGameSvrID);
			if (ret != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return ret;
			}

			//字段2：stBase
			uint tag_2 = TdrTLV.makeTag(2, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
			ret = destBuf.writeVarUInt32(tag_2);
			if (ret != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return ret;
			}
			// Records where the nested record's length goes, reserves four bytes, packs stBase
			// after them, and then fills in the slot.
			int len_pos_2 = destBuf.getUsedSize();
			ret = destBuf.reserve(4);
			if (ret != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return ret;
			}
			ret = stBase.packTLV(ref destBuf, useVarInt);
			if (ret != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return ret;
			}
			// Example: if len_pos_2 is 10 and stBase ends at used size 32, then len_2 = 32 - 10 -
			// 4 = 18, which counts only the bytes of stBase.
			int len_2 = destBuf.getUsedSize() - len_pos_2 - 4;
			ret = destBuf.writeUInt32((uint)len_2, len_pos_2);
			if (ret != TdrError.ErrorType.TDR_NO_ERROR)
			{
				TdrDebug.tdrTrace();
				return ret;
			}

			//字段3：wBufLen
			if (useVarInt)
			{
				// The type id in the tag must match how the value is encoded, so the two branches
				// build different tags for field id 3. The reader instead chooses the decoding
				// from the message's magic byte.
				uint tag_3 = TdrTLV.makeTag(3, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
				ret = destBuf.writeVarUInt32(tag_3);
				if (ret != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return ret;
				}
				ret = destBuf.writeVarUInt16(wBufLen);
				if (ret != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return ret;
				}
			}
			else
			{
				uint tag_3 = TdrTLV.makeTag(3, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_2_BYTE);
				ret = destBuf.writeVarUInt32(tag_3);
				if (ret != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return ret;
				}
				ret = destBuf.writeUInt16(wBufLen);
				if (ret != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return ret;
				}
			}

			//字段4：szBuf，长度由wBufLen决定
			if (wBufLen > 100)
			{
				// A wBufLen beyond the 100-element szBuf capacity stops packing before any part of
				// field 4 is written.
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_REFER_SURPASS_COUNT;
			}

			// When wBufLen is zero, field 4 is left out entirely. The reader rejects an explicit
			// zero length, so leaving the field out is how an empty buffer is sent.
			if (wBufLen > 0)
			{
				uint tag_4 = TdrTLV.makeTag(4, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED);
				ret = destBuf.writeVarUInt32(tag_4);
				if (ret != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return ret;
				}
				int len_pos_4 = destBuf.getUsedSize();
				ret = destBuf.reserve(4);
				if (ret != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return ret;
				}

				int buffer_size_4 = wBufLen;
				byte[] buffer_szBuf_4 = new byte[buffer_size_4];
				// BlockCopy copies raw bytes, so each sbyte carries over bit for bit into the byte
				// array. Only the first wBufLen entries are taken.
				System.Buffer.BlockCopy(szBuf, 0, buffer_szBuf_4, 0, buffer_size_4);
				tsf4g_tdr_csharp.TdrBufUtil.covertBytesOrder(buffer_szBuf_4, 1);
				ret = destBuf.writeBytes(ref buffer_szBuf_4, buffer_size_4);
				if (ret != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return ret;
				}

				// Fills in the length the same way as field 2: for example, 7 buffer bytes give
				// len_4 = 7.
				int len_4 = destBuf.getUsedSize() - len_pos_4 - 4;
				ret = destBuf.writeInt32(len_4, len_pos_4);
				if (ret != TdrError.ErrorType.TDR_NO_ERROR)
				{
					TdrDebug.tdrTrace();
					return ret;
				}
			}

			return ret;
		}

		
		/// <summary>
		/// 从源数据缓冲区中以TLV的方式解包
		/// </summary>
		/// <param name="buffer">待解包的源数据buffer</param>
		/// <param name="size">buffer总长度</param>
		/// <param name="used">解包占用的字节数</param>
		public  tsf4g_tdr_csharp.TdrError.ErrorType  unpackTLV(ref byte[] buffer,int size,ref int used)
		{
			 //检查合法性
			if (buffer == null || buffer.GetLength(0) == 0 || size > buffer.GetLength(0))
        	{
        		TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
        	}
            
            // A buffer smaller than the TLV header, the magic byte plus the total length, is
            // rejected before anything is read.
            if (size < TdrTLV.TLV_MSG_MIN_SIZE)
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
            }
            
        	TdrReadBuf srcBuf = new TdrReadBuf(ref buffer, size);
        	TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;
        	
			byte magicNumber = 0;

			bool useVarInt = true;
			
			//读取TLV魔数
			ret = srcBuf.readUInt8(ref magicNumber);
						
			if (ret != TdrError.ErrorType.TDR_NO_ERROR)
            {
            	TdrDebug.tdrTrace();
                return ret;
            }
            
            //根据不同魔数确定变长整数编码方式
			if (magicNumber == 170)
			{
				useVarInt = true;
			} 
			else if (magicNumber == 153)
			{
				useVarInt = false;
				
			}
			else
			{
				// Any magic byte other than the two values packTLV writes is rejected here.
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_BAD_TLV_MAGIC;
			}

			int TotalLength=0;
			// The total length includes the header, just as packTLV writes it. It is therefore
			// checked against size, and the header size is subtracted from it before the fields
			// are parsed.
			srcBuf.readInt32(ref TotalLength);

			if(size < TotalLength)
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
			}
			
			//有效缓冲长度中扣除TLV的头部长度作为每个要素内部解析的缓冲依据
			ret = unpackTLV(ref srcBuf, TotalLength-TdrTLV.TLV_MSG_MIN_SIZE, useVarInt);

			if (ret != TdrError.ErrorType.TDR_NO_ERROR)
            {
            	TdrDebug.tdrTrace();
                return ret;
            }

			// used counts the bytes consumed from the start of buffer, header included.
			used = srcBuf.getUsedSize();
        	
        	return ret;
		}
		
		
		
				/// <summary>
		/// 从源数据缓冲区中以tlv的方式解包
		/// </summary>
		/// <param name="srcBuf">待解包的源数据读buffer</param>
		/// <param name="length">待解析的数据长度</param>
		/// <param name="useVarInt">变长整型编码标志：true-按照变长整型编码（默认）；false-不按照变长整型编码</param>
		public  tsf4g_tdr_csharp.TdrError.ErrorType  unpackTLV(ref TdrReadBuf srcBuf,int length, bool useVarInt)
		{
			//参数检查
        	if (srcBuf == null || length <= 0)
        	{
        		TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_ARG_IS_NULL;
        	}
                
        	TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;
        	
			uint tag = 0;
			uint field_id = 0;
			int element_count = 0;
			// Fields are read until exactly length bytes past this position have been consumed.
			// They may arrive in any order, and a repeated field overwrites the earlier value.
			int real_begin_pos = srcBuf.getUsedSize();
			
			while (srcBuf.getUsedSize() < real_begin_pos + length)
			{	
				//读取tag标签
				ret = srcBuf.readVarUInt32(ref tag);
				
				if (ret != TdrError.ErrorType.TDR_NO_ERROR)
            	{
            		TdrDebug.tdrTrace();
            		return ret;
            	}
            	
				//标签解码……

		   		field_id = TdrTLV.getFieldId(tag);

				//根据不同的field_id	，读取数据
				switch(field_id)
				{
							case 1 : 

						// The presence bit is set as soon as the tag is seen and before the value
						// is read, so it stays set even if the read then fails.
						if (!has_GameSvrID()){set_has_GameSvrID();}
						//使用读buffer读取数据		
						ret = srcBuf.readUInt32(ref ulGameSvrID);
						if (ret != TdrError.ErrorType.TDR_NO_ERROR)
						{
							TdrDebug.tdrTrace();
                			return ret;       
						}
			 			break;	

			 			 
					case 2 : 

						if (!has_Base()){set_has_Base();}
						// The four-byte length written by packTLV limits the nested parse. A zero
						// or negative length skips stBase and leaves its current contents
						// unchanged.
						int ulLength_2=0;
						ret = srcBuf.readInt32(ref ulLength_2);
						if (ret != TdrError.ErrorType.TDR_NO_ERROR)
						{
							TdrDebug.tdrTrace();
			                return ret;
						}

						if(ulLength_2 > 0)
						{
							ret = stBase.unpackTLV(ref srcBuf,ulLength_2,useVarInt);
							if (ret != TdrError.ErrorType.TDR_NO_ERROR)
							{
								TdrDebug.tdrTrace();
			                	return ret;       
							}
						}
			 			break;	

			 			 
					case 3 : 

						if (!has_BufLen()){set_has_BufLen();}
						// 根据编码方式，有变成和非变长整型两种编码方式	
						if (useVarInt)
						{
							ret = srcBuf.readVarUInt16(ref wBufLen);
							if (ret != TdrError.ErrorType.TDR_NO_ERROR)
							{
								TdrDebug.tdrTrace();
				                return ret;
							}
						}
						else
						{
							ret = srcBuf.readUInt16(ref wBufLen);
							if (ret != TdrError.ErrorType.TDR_NO_ERROR)
							{
				                TdrDebug.tdrTrace();
				                return ret;
							}
						}
			 			break;	

			 			 
					case 4 : 

						if (!has_Buf()){set_has_Buf();}
						int ulLength_4=0;
						ret = srcBuf.readInt32(ref ulLength_4);
						if (ret != TdrError.ErrorType.TDR_NO_ERROR)
						{
							TdrDebug.tdrTrace();
			                return ret;
						}

						// A zero length is an error because packTLV leaves field 4 out rather than
						// writing it empty.
						if (0 == ulLength_4)
						{
							TdrDebug.tdrTrace();
							return TdrError.ErrorType.TDR_ERR_NULL_ARRAY;
						}

						// Lengths outside 0..100 would overrun the 100-element szBuf.
						if (ulLength_4 < 0 || ulLength_4 > 100)
						{
							TdrDebug.tdrTrace();
							return TdrError.ErrorType.TDR_ERR_REFER_SURPASS_COUNT;
						}

                		int before_length_4= srcBuf.getUsedSize();
                		int buffer_size_4 = ulLength_4;
						byte[] buffer_szBuf_4 = new byte[buffer_size_4];
						ret = srcBuf.readBytes(ref buffer_szBuf_4,buffer_size_4);
						if (ret != TdrError.ErrorType.TDR_NO_ERROR)
						{
							TdrDebug.tdrTrace();
			                return ret;
						}
                		tsf4g_tdr_csharp.TdrBufUtil.covertBytesOrder(buffer_szBuf_4,1);
                		// Only the first ulLength_4 entries of szBuf are overwritten. wBufLen is
                		// not changed here; it is set only by field 3.
                		System.Buffer.BlockCopy(buffer_szBuf_4,0, szBuf, 0,buffer_size_4);
			 			break;	

			 			default:

						//skip unknow fields
						uint field_typeid = TdrTLV.getTypeId(tag);
												
						ret = TdrTLV.skipUnknownFields(ref srcBuf,(tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId)field_typeid);
						if (ret != TdrError.ErrorType.TDR_NO_ERROR)
                		{
                			TdrDebug.tdrTrace();
                			return ret;
                		} 
                		break;
				}//end switch
			}//end while

            // Ending past the limit means the last field ran over the declared length. For
            // example, with a length of 10, a field that ends 12 bytes in triggers this error.
            if (srcBuf.getUsedSize() > real_begin_pos + length)
            {
            	TdrDebug.tdrTrace();
            	return TdrError.ErrorType.TDR_ERR_UNMATCHED_LENGTH;
            }          

            //检查一致性约束：required
			if (element_count < requiredFieldNum())
			{
				TdrDebug.tdrTrace();
				return TdrError.ErrorType.TDR_ERR_LOST_REQUIRED_FIELD;
			}

        	return ret;
		}
		
		/// <summary>
		/// 对数据进行字符串的可视化，便于输出及查看数据
		/// </summary>
		/// <param name="buffer">用于接受字符串的存放空间</param>
		/// <param name="indent">可视化样式的缩进值，正数表示横向缩进，负数表示纵向缩进</param>
		/// <param name="separator">可视化样式的分隔符，一般用空格，换行符，逗号等</param>
		public  tsf4g_tdr_csharp.TdrError.ErrorType  visualize(ref string buffer,int indent,char separator)
		{
			// Builds the text in a new visual buffer and returns its contents even when an error
			// stopped the output partway.
			TdrVisualBuf destBuf = new TdrVisualBuf();
			TdrError.ErrorType ret = visualize(ref destBuf,indent,separator);
			buffer = destBuf.getVisualBuf();
			return ret;
		}
		
		public  tsf4g_tdr_csharp.TdrError.ErrorType  visualize(ref TdrVisualBuf destBuf,int indent,char separator)
		{
			 TdrError.ErrorType ret = TdrError.ErrorType.TDR_NO_ERROR;
            
			 ret = TdrBufUtil.printTdrIP(ref destBuf, indent, separator, "[ulGameSvrID]", ulGameSvrID);            		            	
            if (ret != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return ret;
            }

			 ret = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[stBase]", true);            		            	
            if (ret != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return ret;
            }
			// A negative indent is passed unchanged to the nested record. A zero or positive
			// indent is increased by one, so stBase prints one level deeper.
			if(0 > indent)
			{			
				ret = stBase.visualize(ref destBuf, indent, separator);
			}
			else
			{
				ret = stBase.visualize(ref destBuf,indent+1, separator);
			}			          	
            if (ret != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return ret;
            }

			 ret = TdrBufUtil.printVariable(ref destBuf, indent, separator, "[wBufLen]", "{0:d}",wBufLen);            		            	
            if (ret != TdrError.ErrorType.TDR_NO_ERROR)
            {
                TdrDebug.tdrTrace();
                return ret;
            }
            // Uses the same 100-element limit as packing; beyond it, no part of szBuf is printed.
            if (100 < wBufLen)
            {
                TdrDebug.tdrTrace();
                return TdrError.ErrorType.TDR_ERR_REFER_SURPASS_COUNT;
            }
            else
            {
                ret = TdrBufUtil.printArray(ref destBuf, indent, separator, "[szBuf]", wBufLen);            
	            if (ret != TdrError.ErrorType.TDR_NO_ERROR)
	            {
	                TdrDebug.tdrTrace();
	                return ret;
	            }
	            
	            // Each element prints as 0x followed by two hex digits with nothing between
	            // elements, and a single separator ends the array.
	            for (int i=0; i < wBufLen; i++)
	            {              	  
	            	ret = destBuf.sprintf ("0x{0:x2}",szBuf[i]);  
	            	if (ret != TdrError.ErrorType.TDR_NO_ERROR)
	            	{
	            		TdrDebug.tdrTrace();
	                	return ret;
	            	}              	
	            }
	            
            	ret = destBuf.sprintf("{0}", separator);	       
	            if (ret != TdrError.ErrorType.TDR_NO_ERROR)
	            {
	            	TdrDebug.tdrTrace();
	                return ret;
	            }

            }       
            
           return ret;
		}
	}
	
	 /// <summary>
	 /// Returns fixed identification strings as constants: a library name, an MD5 sum string and a
	 /// TDR version string.
	 /// </summary>
	 public class MetaLib
	{	
	 	public static string getName()
	 	{
	 		return "dorbero";
	 	}
	 	public static string getMd5Sum()
	 	{
	 		return "9ab515ede5933a28ab855e2f21e036e2";
	 	}
	 	public static string getTdrVersion()
	 	{
	 		return "2.7.30";
	 	}
	}
}
