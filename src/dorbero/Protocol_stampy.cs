/*
 * Defines three message classes, C2SPing, S2CPing and C2SUDPPing, which share one layout: a single
 * int, iArg1, with a presence bit, encoded as TLV through the tsf4g_tdr_csharp library. Encoding
 * writes a one-byte magic that records whether integers are variable-length, then reserves a
 * four-byte length slot. It then writes the field-1 tag and value and patches the total size into
 * the slot. Decoding reads the magic to choose the integer format and checks the declared length
 * against the supplied size. It then reads tags until the body length is consumed, storing field 1
 * and skipping any other field by its type id. The visualize pair renders iArg1 as labelled text.
 */
using System;

namespace dorbero
{
    /// <summary>
    /// Client-to-server ping carrying one int. S2CPing and C2SUDPPing below repeat these members
    /// line for line, so the three wire formats stay the same only while all three are edited
    /// together.
    /// </summary>
    public class C2SPing : tsf4g_tdr_csharp.tsf4g_csharp_interface , tsf4g_tdr_csharp.IPackable, tsf4g_tdr_csharp.IUnpackable
    { 
	
        /// <summary>
        /// Wire field id 1. packTLV always writes it, whatever the presence bit says. unpackTLV
        /// overwrites it for every field-1 entry it meets, so if a message holds duplicates the
        /// last one wins.
        /// </summary>
        public int iArg1;
	
	
        /// <summary>
        /// Sets bit 0 of has_bits_[0], the presence flag for iArg1. unpackTLV sets this flag when
        /// it finds field 1; packTLV never reads it.
        /// </summary>
        public void set_has_Arg1()
        {
            has_bits_[0] |= 0x0000000000000001;
        }

        private void clear_has_Arg1()
        {
            has_bits_[0] &= (~0x00000001u);
        }

        /// <summary>
        /// A new instance reports false, because has_bits_ starts as a zeroed array.
        /// </summary>
        public bool has_Arg1()
        {
            return (has_bits_[0] & 0x0000000000000001) != 0;
        }
        /// <summary>
        /// No field counts as required. lostRequiredFields in unpackTLV stays 0, so its check
        /// compares 0 &lt; 0 and never returns TDR_ERR_LOST_REQUIRED_FIELD for this type.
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
	/// One word of presence flags, of which this class uses only bit 0.
	/// </summary>
	private UInt32[] has_bits_ = new UInt32[1];
	
        public C2SPing ()
        {
        }

        /// <summary>
        /// construct
        /// </summary>
        /// <returns>错误码,详见TdrError.ErrorType</returns>
        public tsf4g_tdr_csharp.TdrError.ErrorType construct()
        {

            return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;
        }

        /// <summary>
        /// 把TLV编码结果pack到byte[]
        /// </summary>
        /// <param name="buffer">目标byte[]</param>
        /// <param name="size">目标byte[]的size</param>
        /// <param name="used">目标byte[]被使用了多少字节</param>
        /// <param name="useVarInt">编码时是否采用变长编码格式(INT,UNIT)，此参数只对下一层结构有效</param>
        /// <returns>错误码,详见TdrError.ErrorType</returns>
        public tsf4g_tdr_csharp.TdrError.ErrorType packTLV (ref byte[] buffer,	int size, ref int used,	bool useVarInt)
        {
            // These argument errors return before a write buffer is built, so no byte of buffer is
            // touched.
            if (buffer == null || buffer.GetLength(0) == 0 || size > buffer.GetLength(0))
            {
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
            }

			//将buffer转化为writeBuf进行写操作
			tsf4g_tdr_csharp.TdrWriteBuf destWBuf = new tsf4g_tdr_csharp.TdrWriteBuf(ref buffer, size);	
		
			tsf4g_tdr_csharp.TdrError.ErrorType errCode = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;
			
			// magic : useVarInt ? 0xAA : 0x99
			if (useVarInt)
			{
				errCode = destWBuf.writeUInt8(0xAA);
			}
			else
			{
				errCode = destWBuf.writeUInt8(0x99);
			}

            // Every failure path returns before used is assigned, so the caller's used value means
            // something only on TDR_NO_ERROR.
            if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
            {
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return errCode;
            }

			// 中间隔出一个位置保存ulLength
			int lenOffset = destWBuf.getUsedSize();
			// lenOffset marks where the length slot begins, just after the magic byte. reserve(4)
			// skips over it so the body can be written first, because the total length is known
			// only after the body is encoded.
			errCode = destWBuf.reserve(4);

            if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
            {
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return errCode;
            }


			// 主体消息
			errCode = packTLV(ref destWBuf, useVarInt);

            if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
            {
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return errCode;
            }

			// used counts everything written from the start of buffer: magic byte, length slot and
			// body. Writing that same number into the slot means the stored length includes the
			// header, which is why unpackTLV subtracts TLV_MSG_MIN_SIZE to find the body length.
			used =  destWBuf.getUsedSize();
			destWBuf.writeInt32(used, lenOffset);	//回写

		    return errCode;

        }

        /// <summary>
        /// 以TLV编码格式把结果写到释放类的内部缓冲区
        /// </summary>
        /// <param name="destBuf">写缓冲区类</param>
        /// <param name="useVarInt">编码时是否采用变长编码格式(INT,UNIT)，此参数只对下一层结构有效</param>
        /// <returns>错误码,详见TdrError.ErrorType</returns>
        public tsf4g_tdr_csharp.TdrError.ErrorType packTLV(ref tsf4g_tdr_csharp.TdrWriteBuf destBuf, bool useVarInt)
        {

			// Writes only the body, with no magic or length, so the outer packTLV can append it
			// after its header in the same write buffer.
			tsf4g_tdr_csharp.TdrError.ErrorType errCode = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;

			// In both branches the tag goes out as a variable-length unsigned int. useVarInt only
			// chooses how iArg1 itself is encoded.
			if (useVarInt)
			{

				// The type id packed into the tag is what a reader uses to skip this entry when it
				// does not handle field 1, so it must match the value encoding written next.
				uint tag = tsf4g_tdr_csharp.TdrTLV.makeTag(1, tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);

				errCode = destBuf.writeVarUInt32(tag);
				if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
				{
                    tsf4g_tdr_csharp.TdrDebug.tdrTrace();											
					return errCode;
				}

				errCode = destBuf.writeVarInt32(iArg1);
				if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
				{
                    tsf4g_tdr_csharp.TdrDebug.tdrTrace();											
					return errCode;
				}

			}
			else
			{

				// Fixed-width branch: TDR_TYPE_ID_4_BYTE pairs with writeInt32, so the value takes
				// four bytes whatever its magnitude.
				uint tag = tsf4g_tdr_csharp.TdrTLV.makeTag(1, tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);

				errCode = destBuf.writeVarUInt32(tag);
				if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
				{
                    tsf4g_tdr_csharp.TdrDebug.tdrTrace();											
					return errCode;
				}

				errCode = destBuf.writeInt32(iArg1);
				if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
				{
                    tsf4g_tdr_csharp.TdrDebug.tdrTrace();											
					return errCode;
				}

			}




			return errCode;

		}

        /// <summary>
        /// 以TLV编码格式解码
        /// </summary>
        /// <param name="buffer">存放TLV消息的Buffer</param>
        /// <param name="size">解码buffer大小</param>
        /// <param name="used">解码字节数</param>
        /// <returns>错误码,详见TdrError.ErrorType</returns>
        public tsf4g_tdr_csharp.TdrError.ErrorType unpackTLV(ref byte[] buffer, int size, ref int used)
        {

            if (buffer == null || buffer.GetLength(0) == 0 || size > buffer.GetLength(0))
            {
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
            }


            // After the argument checks, size must reach TLV_MSG_MIN_SIZE before the magic and
            // length header can be read.
            if (size < tsf4g_tdr_csharp.TdrTLV.TLV_MSG_MIN_SIZE)
            {
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
            }
            

			tsf4g_tdr_csharp.TdrReadBuf srcReadBuf = new tsf4g_tdr_csharp.TdrReadBuf(ref buffer, size);

			tsf4g_tdr_csharp.TdrError.ErrorType errCode = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;

			byte magic = 0;
			bool useVarInt = true;

            errCode = srcReadBuf.readUInt8(ref magic);

            if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
            {
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return errCode;
            }

			// The integer format comes from the magic byte, not from the caller, so decoding
			// follows whichever choice the encoder made.
			if (0xAA == magic)
			{
				useVarInt = true;
			}
			else if (0x99 == magic)
			{
				useVarInt = false;
			}
            else
            {
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();						
                return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_BAD_TLV_MAGIC;
            }

			int ulLength = 0;
			srcReadBuf.readInt32(ref ulLength);
			// ulLength is the total message length stored by packTLV. If it claims more bytes than
			// size, the message counts as truncated. Example: size 20 with ulLength 24 returns
			// TDR_ERR_SHORT_BUF_FOR_READ.
			if (size < ulLength)
			{
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();								
                return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
			}

			// If ulLength equals TLV_MSG_MIN_SIZE the body length passed is 0, and the inner
			// unpackTLV rejects that with TDR_ERR_ARG_IS_NULL.
			errCode = unpackTLV(ref srcReadBuf, ulLength - tsf4g_tdr_csharp.TdrTLV.TLV_MSG_MIN_SIZE, useVarInt);

            if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
            {
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return errCode;
            }

			// used is the reader's position after the body, header included.
			used = srcReadBuf.getUsedSize();		
            return errCode;

        }		


	/// <summary>
	/// 以TLV编码格式解码
	/// </summary>
	/// <param name="srcBuf">源缓冲区</param>
	/// <param name="length">需要解码的长度</param>
	/// <param name="useVarInt">编码时是否采用变长编码格式(INT,UNIT)，此参数只对下一层结构有效</param>
        /// <returns>错误码,详见TdrError.ErrorType</returns>
        public tsf4g_tdr_csharp.TdrError.ErrorType unpackTLV(ref tsf4g_tdr_csharp.TdrReadBuf srcBuf, int length, bool useVarInt)
	{


		// A length of zero or less gets the same code as a null reader.
		if (null == srcBuf || length <= 0)
		{
            tsf4g_tdr_csharp.TdrDebug.tdrTrace();
		    return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_ARG_IS_NULL;
		}
		
		tsf4g_tdr_csharp.TdrError.ErrorType errCode = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;
		uint cascadeTag=0;
		int lostRequiredFields = 0;
		
		// iResume is the reader position where the body starts. The loop keeps reading entries
		// until the position reaches iResume + length.
		int iResume = srcBuf.getUsedSize();

		while(srcBuf.getUsedSize() < iResume + length)
		{

			// Each entry opens with a varint tag that holds the field id and type id, mirroring
			// the tag packTLV writes.
			errCode = srcBuf.readVarUInt32(ref cascadeTag);

			if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
			{
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return errCode;
			}

			if ( tsf4g_tdr_csharp.TdrTLV.getFieldId(cascadeTag) == 1 )		
			{

				// The presence bit is set before the value is read, so it stays set even when the
				// read below fails.
				if (!has_Arg1())
				{
				    set_has_Arg1();
				}
			
				if (useVarInt)
				{
					errCode = srcBuf.readVarInt32(ref iArg1);
					if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
					{
                        tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				  	  	return errCode;
					}
				}
				else
				{
					errCode = srcBuf.readInt32(ref iArg1);
					if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
					{
                        tsf4g_tdr_csharp.TdrDebug.tdrTrace();
					  	return errCode;
					}
				}
			}
			else
			{

				// Any field id other than 1 is skipped using only its wire type. Its content is
				// thrown away, so messages carrying extra fields still decode.
				uint typeId = tsf4g_tdr_csharp.TdrTLV.getTypeId(cascadeTag);

				errCode = tsf4g_tdr_csharp.TdrTLV.skipUnknownFields(ref srcBuf, (tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId)typeId);
				if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
				{
                    tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				   	return errCode;
				}



			}
		}

		// The last entry can run past the declared end. Example: length 4 with a one-byte tag and
		// a four-byte value leaves the reader at iResume + 5, past iResume + 4, so the body is
		// rejected.
		if (srcBuf.getUsedSize() > iResume + length)
		{
            tsf4g_tdr_csharp.TdrDebug.tdrTrace();
			return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_UNMATCHED_LENGTH;
        }
		if (lostRequiredFields < requiredFieldNum())
		{
             tsf4g_tdr_csharp.TdrDebug.tdrTrace();
			return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_LOST_REQUIRED_FIELD;
        }
		return errCode;

	}



		/// <summary>
		/// 按照设定格式打印出内容的内部函数
		/// </summary>
        /// <param name="buffer">格式打印的输出文件指针</param>
		/// <param name="indent">起始空格数</param>
		/// <param name="separator">单独一行还是由逗号和空格隔开</param>
		/// <returns>错误码,详见TdrError.ErrorType</returns>
		public tsf4g_tdr_csharp.TdrError.ErrorType visualize(ref string buffer, int indent, char separator)
		{
			// Renders into a new TdrVisualBuf and copies out its text. buffer is assigned even
			// when an error code is returned.
			tsf4g_tdr_csharp.TdrVisualBuf destVisualBuf = new tsf4g_tdr_csharp.TdrVisualBuf();
			tsf4g_tdr_csharp.TdrError.ErrorType errCode = visualize(ref destVisualBuf, indent, separator);
			buffer = destVisualBuf.getVisualBuf();
			return errCode;

		}

		/// <summary>
		/// 按照设定格式打印出内容的内部函数
		/// </summary>
        /// <param name="destBuf">格式打印的输出文件指针</param>
		/// <param name="indent">起始空格数</param>
		/// <param name="separator">单独一行还是由逗号和空格隔开</param>
		/// <returns>错误码,详见TdrError.ErrorType</returns>
		public tsf4g_tdr_csharp.TdrError.ErrorType visualize(ref tsf4g_tdr_csharp.TdrVisualBuf destBuf, int indent, char separator)
		{

			tsf4g_tdr_csharp.TdrError.ErrorType errCode = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;


			// has_Arg1 is not consulted, so a field that was never decoded still prints its
			// current value, in decimal, under the label [iArg1].
			errCode = tsf4g_tdr_csharp.TdrBufUtil.printVariable(ref destBuf, indent, separator, "[iArg1]", "{0:d}", iArg1);

			if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
			{
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return errCode;
			}


			return errCode;

        }
	}	



	/// <summary>
	/// Server-to-client twin of C2SPing with the same field id, tags and header. Bytes packed by
	/// either class therefore decode into the other.
	/// </summary>
	public class S2CPing : tsf4g_tdr_csharp.tsf4g_csharp_interface , tsf4g_tdr_csharp.IPackable, tsf4g_tdr_csharp.IUnpackable
	{ 
	
	/// <summary>
	/// Field id 1 on the wire. The value survives a decode that meets no field-1 entry, because
	/// unpackTLV never resets it.
	/// </summary>
	public int iArg1;
	
	
		/// <summary>
		/// Idempotent: OR-ing bit 0 again leaves has_bits_[0] unchanged, so repeated field-1
		/// entries are harmless here.
		/// </summary>
		public void set_has_Arg1()
		{
			has_bits_[0] |= 0x0000000000000001;
		}

		private void clear_has_Arg1()
		{
			has_bits_[0] &= (~0x00000001u);
		}

		public bool has_Arg1()
		{
			return (has_bits_[0] & 0x0000000000000001) != 0;
		}
        /// <summary>
        /// A zero here keeps the lost-required check at the end of unpackTLV from ever failing.
        /// </summary>
        public int requiredFieldNum()
        {
            return 0;
        }

        public string getLastLostRequiredFields()
        {
		    return "";
        }
		private UInt32[] has_bits_ = new UInt32[1];
	
		public S2CPing ()
		{
		}

        /// <summary>
        /// construct
        /// </summary>
        /// <returns>错误码,详见TdrError.ErrorType</returns>
        public tsf4g_tdr_csharp.TdrError.ErrorType construct()
		{

			return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;
		}

        /// <summary>
        /// 把TLV编码结果pack到byte[]
        /// </summary>
        /// <param name="buffer">目标byte[]</param>
        /// <param name="size">目标byte[]的size</param>
        /// <param name="used">目标byte[]被使用了多少字节</param>
        /// <param name="useVarInt">编码时是否采用变长编码格式(INT,UNIT)，此参数只对下一层结构有效</param>
        /// <returns>错误码,详见TdrError.ErrorType</returns>
        public tsf4g_tdr_csharp.TdrError.ErrorType packTLV (ref byte[] buffer,	int size, ref int used,	bool useVarInt)
		{
            // The size limit is checked against the array's real length, so a caller cannot
            // declare more room than the array has.
            if (buffer == null || buffer.GetLength(0) == 0 || size > buffer.GetLength(0))
            {
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
            }

			//将buffer转化为writeBuf进行写操作
			tsf4g_tdr_csharp.TdrWriteBuf destWBuf = new tsf4g_tdr_csharp.TdrWriteBuf(ref buffer, size);	
		
			tsf4g_tdr_csharp.TdrError.ErrorType errCode = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;
			
			// magic : useVarInt ? 0xAA : 0x99
			if (useVarInt)
			{
				errCode = destWBuf.writeUInt8(0xAA);
			}
			else
			{
				errCode = destWBuf.writeUInt8(0x99);
			}

            if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
            {
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return errCode;
            }

			// 中间隔出一个位置保存ulLength
			int lenOffset = destWBuf.getUsedSize();
			// The four bytes reserved here hold the total length, written back once used is known.
			errCode = destWBuf.reserve(4);

            if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
            {
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return errCode;
            }


			// 主体消息
			errCode = packTLV(ref destWBuf, useVarInt);

            if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
            {
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return errCode;
            }

			// Example: with a one-byte tag and the fixed-width branch, used would be 1 + 4 + 1 + 4
			// = 10, and 10 is stored at lenOffset.
			used =  destWBuf.getUsedSize();
			destWBuf.writeInt32(used, lenOffset);	//回写

		    return errCode;

		}

        /// <summary>
        /// 以TLV编码格式把结果写到释放类的内部缓冲区
        /// </summary>
        /// <param name="destBuf">写缓冲区类</param>
        /// <param name="useVarInt">编码时是否采用变长编码格式(INT,UNIT)，此参数只对下一层结构有效</param>
        /// <returns>错误码,详见TdrError.ErrorType</returns>
        public tsf4g_tdr_csharp.TdrError.ErrorType packTLV(ref tsf4g_tdr_csharp.TdrWriteBuf destBuf, bool useVarInt)
		{

			tsf4g_tdr_csharp.TdrError.ErrorType errCode = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;

			// The same useVarInt flag also picks the magic byte in the outer packTLV, so the
			// header and the body encoding agree.
			if (useVarInt)
			{

				uint tag = tsf4g_tdr_csharp.TdrTLV.makeTag(1, tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);

				errCode = destBuf.writeVarUInt32(tag);
				if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
				{
                    tsf4g_tdr_csharp.TdrDebug.tdrTrace();											
					return errCode;
				}

				errCode = destBuf.writeVarInt32(iArg1);
				if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
				{
                    tsf4g_tdr_csharp.TdrDebug.tdrTrace();											
					return errCode;
				}

			}
			else
			{

				uint tag = tsf4g_tdr_csharp.TdrTLV.makeTag(1, tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);

				errCode = destBuf.writeVarUInt32(tag);
				if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
				{
                    tsf4g_tdr_csharp.TdrDebug.tdrTrace();											
					return errCode;
				}

				errCode = destBuf.writeInt32(iArg1);
				if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
				{
                    tsf4g_tdr_csharp.TdrDebug.tdrTrace();											
					return errCode;
				}

			}




			return errCode;

		}

        /// <summary>
        /// 以TLV编码格式解码
        /// </summary>
        /// <param name="buffer">存放TLV消息的Buffer</param>
        /// <param name="size">解码buffer大小</param>
        /// <param name="used">解码字节数</param>
        /// <returns>错误码,详见TdrError.ErrorType</returns>
        public tsf4g_tdr_csharp.TdrError.ErrorType unpackTLV(ref byte[] buffer, int size, ref int used)
        {

            if (buffer == null || buffer.GetLength(0) == 0 || size > buffer.GetLength(0))
            {
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
            }


            // Shorter buffers cannot hold the header and are refused before any read.
            if (size < tsf4g_tdr_csharp.TdrTLV.TLV_MSG_MIN_SIZE)
            {
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
            }
            

			tsf4g_tdr_csharp.TdrReadBuf srcReadBuf = new tsf4g_tdr_csharp.TdrReadBuf(ref buffer, size);

			tsf4g_tdr_csharp.TdrError.ErrorType errCode = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;

			byte magic = 0;
			bool useVarInt = true;

            errCode = srcReadBuf.readUInt8(ref magic);

            if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
            {
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return errCode;
            }

			// Only 0xAA and 0x99 are accepted. Any other first byte ends decoding with
			// TDR_ERR_BAD_TLV_MAGIC before the length is read.
			if (0xAA == magic)
			{
				useVarInt = true;
			}
			else if (0x99 == magic)
			{
				useVarInt = false;
			}
            else
            {
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();						
                return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_BAD_TLV_MAGIC;
            }

			int ulLength = 0;
			srcReadBuf.readInt32(ref ulLength);
			// Only the declared length is compared with size, so bytes in buffer after ulLength
			// are left unread.
			if (size < ulLength)
			{
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();								
                return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
			}

			errCode = unpackTLV(ref srcReadBuf, ulLength - tsf4g_tdr_csharp.TdrTLV.TLV_MSG_MIN_SIZE, useVarInt);

            if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
            {
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return errCode;
            }

			used = srcReadBuf.getUsedSize();		
            return errCode;

        }		


	/// <summary>
	/// 以TLV编码格式解码
	/// </summary>
	/// <param name="srcBuf">源缓冲区</param>
	/// <param name="length">需要解码的长度</param>
	/// <param name="useVarInt">编码时是否采用变长编码格式(INT,UNIT)，此参数只对下一层结构有效</param>
    /// <returns>错误码,详见TdrError.ErrorType</returns>
    public tsf4g_tdr_csharp.TdrError.ErrorType unpackTLV(ref tsf4g_tdr_csharp.TdrReadBuf srcBuf, int length, bool useVarInt)
	{


		// The inner overload can also be called directly on an existing reader positioned at a
		// body, with useVarInt supplied by the caller.
		if (null == srcBuf || length <= 0)
		{
            tsf4g_tdr_csharp.TdrDebug.tdrTrace();
		    return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_ARG_IS_NULL;
		}
		
		tsf4g_tdr_csharp.TdrError.ErrorType errCode = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;
		uint cascadeTag=0;
		int lostRequiredFields = 0;
		
		int iResume = srcBuf.getUsedSize();

		// Termination relies on each read advancing the reader. A read that fails returns at once
		// instead of looping.
		while(srcBuf.getUsedSize() < iResume + length)
		{

			errCode = srcBuf.readVarUInt32(ref cascadeTag);

			if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
			{
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return errCode;
			}

			// Field id 1 is the only one this type stores.
			if ( tsf4g_tdr_csharp.TdrTLV.getFieldId(cascadeTag) == 1 )		
			{

				if (!has_Arg1())
				{
				    set_has_Arg1();
				}
			
				if (useVarInt)
				{
					errCode = srcBuf.readVarInt32(ref iArg1);
					if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
					{
                        tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				  	  	return errCode;
					}
				}
				else
				{
					errCode = srcBuf.readInt32(ref iArg1);
					if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
					{
                        tsf4g_tdr_csharp.TdrDebug.tdrTrace();
					  	return errCode;
					}
				}
			}
			else
			{

				uint typeId = tsf4g_tdr_csharp.TdrTLV.getTypeId(cascadeTag);

				// The type id is cast straight to TdrTLVTypeId, and skipUnknownFields' result
				// decides whether decoding can go on.
				errCode = tsf4g_tdr_csharp.TdrTLV.skipUnknownFields(ref srcBuf, (tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId)typeId);
				if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
				{
                    tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				   	return errCode;
				}



			}
		}

		// Landing exactly on iResume + length is the only successful end. Overshooting it returns
		// TDR_ERR_UNMATCHED_LENGTH.
		if (srcBuf.getUsedSize() > iResume + length)
		{
            tsf4g_tdr_csharp.TdrDebug.tdrTrace();
			return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_UNMATCHED_LENGTH;
		}
		if (lostRequiredFields < requiredFieldNum())
		{
            tsf4g_tdr_csharp.TdrDebug.tdrTrace();
			return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_LOST_REQUIRED_FIELD;
        }
		return errCode;

	}



		/// <summary>
		/// 按照设定格式打印出内容的内部函数
		/// </summary>
        /// <param name="buffer">格式打印的输出文件指针</param>
		/// <param name="indent">起始空格数</param>
		/// <param name="separator">单独一行还是由逗号和空格隔开</param>
		/// <returns>错误码,详见TdrError.ErrorType</returns>
		public tsf4g_tdr_csharp.TdrError.ErrorType visualize(ref string buffer, int indent, char separator)
		{
			// Convenience overload that returns the rendered text as a string instead of filling a
			// caller-owned TdrVisualBuf.
			tsf4g_tdr_csharp.TdrVisualBuf destVisualBuf = new tsf4g_tdr_csharp.TdrVisualBuf();
			tsf4g_tdr_csharp.TdrError.ErrorType errCode = visualize(ref destVisualBuf, indent, separator);
			buffer = destVisualBuf.getVisualBuf();
			return errCode;

		}

		/// <summary>
		/// 按照设定格式打印出内容的内部函数
		/// </summary>
        /// <param name="destBuf">格式打印的输出文件指针</param>
		/// <param name="indent">起始空格数</param>
		/// <param name="separator">单独一行还是由逗号和空格隔开</param>
		/// <returns>错误码,详见TdrError.ErrorType</returns>
		public tsf4g_tdr_csharp.TdrError.ErrorType visualize(ref tsf4g_tdr_csharp.TdrVisualBuf destBuf, int indent, char separator)
		{

			tsf4g_tdr_csharp.TdrError.ErrorType errCode = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;


			// indent and separator are passed straight to printVariable, which controls the
			// layout.
			errCode = tsf4g_tdr_csharp.TdrBufUtil.printVariable(ref destBuf, indent, separator, "[iArg1]", "{0:d}", iArg1);

			if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
			{
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return errCode;
			}


			return errCode;

        }
	}	



	/// <summary>
	/// UDP ping from client to server, encoded exactly like C2SPing: one int under field id 1 with
	/// the same magic and length header.
	/// </summary>
	public class C2SUDPPing : tsf4g_tdr_csharp.tsf4g_csharp_interface , tsf4g_tdr_csharp.IPackable, tsf4g_tdr_csharp.IUnpackable
	{ 
	
	/// <summary>
	/// Written on every pack, whether or not a decode ever set it.
	/// </summary>
	public int iArg1;
	
	
		public void set_has_Arg1()
		{
			has_bits_[0] |= 0x0000000000000001;
		}

		private void clear_has_Arg1()
		{
			// Clears bit 0 with a mask of every bit except the lowest, leaving any other bits in
			// the word unchanged.
			has_bits_[0] &= (~0x00000001u);
		}

		public bool has_Arg1()
		{
			return (has_bits_[0] & 0x0000000000000001) != 0;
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
		/// Presence flags start as zero, so has_Arg1 is false until a decode finds field 1.
		/// </summary>
		private UInt32[] has_bits_ = new UInt32[1];
	
		public C2SUDPPing ()
		{
		}

        /// <summary>
        /// construct
        /// </summary>
        /// <returns>错误码,详见TdrError.ErrorType</returns>
        public tsf4g_tdr_csharp.TdrError.ErrorType construct()
		{

			return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;
		}

        /// <summary>
        /// 把TLV编码结果pack到byte[]
        /// </summary>
        /// <param name="buffer">目标byte[]</param>
        /// <param name="size">目标byte[]的size</param>
        /// <param name="used">目标byte[]被使用了多少字节</param>
        /// <param name="useVarInt">编码时是否采用变长编码格式(INT,UNIT)，此参数只对下一层结构有效</param>
        /// <returns>错误码,详见TdrError.ErrorType</returns>
        public tsf4g_tdr_csharp.TdrError.ErrorType packTLV (ref byte[] buffer,	int size, ref int used,	bool useVarInt)
		{
            // A null or empty array, or a size past the array's end, fails with
            // TDR_ERR_INVALID_BUFFER_PARAMETER.
            if (buffer == null || buffer.GetLength(0) == 0 || size > buffer.GetLength(0))
            {
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
            }

			//将buffer转化为writeBuf进行写操作
			tsf4g_tdr_csharp.TdrWriteBuf destWBuf = new tsf4g_tdr_csharp.TdrWriteBuf(ref buffer, size);	
		
			tsf4g_tdr_csharp.TdrError.ErrorType errCode = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;
			
			// magic : useVarInt ? 0xAA : 0x99
			if (useVarInt)
			{
				errCode = destWBuf.writeUInt8(0xAA);
			}
			else
			{
				errCode = destWBuf.writeUInt8(0x99);
			}

            if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
            {
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return errCode;
            }

			// 中间隔出一个位置保存ulLength
			int lenOffset = destWBuf.getUsedSize();
			// Writing the body before the length is why a slot is set aside here instead of the
			// length being written directly.
			errCode = destWBuf.reserve(4);

            if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
            {
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return errCode;
            }


			// 主体消息
			errCode = packTLV(ref destWBuf, useVarInt);

            if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
            {
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return errCode;
            }

			used =  destWBuf.getUsedSize();
			// The total written, header included, goes into the slot, which gives the reader its
			// ulLength.
			destWBuf.writeInt32(used, lenOffset);	//回写

		    return errCode;

		}

        /// <summary>
        /// 以TLV编码格式把结果写到释放类的内部缓冲区
        /// </summary>
        /// <param name="destBuf">写缓冲区类</param>
        /// <param name="useVarInt">编码时是否采用变长编码格式(INT,UNIT)，此参数只对下一层结构有效</param>
        /// <returns>错误码,详见TdrError.ErrorType</returns>
        public tsf4g_tdr_csharp.TdrError.ErrorType packTLV(ref tsf4g_tdr_csharp.TdrWriteBuf destBuf, bool useVarInt)
		{

			tsf4g_tdr_csharp.TdrError.ErrorType errCode = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;

			// The varint branch writes the tag with type TDR_TYPE_ID_VARINT and then iArg1 as a
			// varint. The other branch uses a four-byte type and a fixed four-byte value.
			if (useVarInt)
			{

				uint tag = tsf4g_tdr_csharp.TdrTLV.makeTag(1, tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);

				errCode = destBuf.writeVarUInt32(tag);
				if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
				{
                    tsf4g_tdr_csharp.TdrDebug.tdrTrace();											
					return errCode;
				}

				errCode = destBuf.writeVarInt32(iArg1);
				if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
				{
                    tsf4g_tdr_csharp.TdrDebug.tdrTrace();											
					return errCode;
				}

			}
			else
			{

				uint tag = tsf4g_tdr_csharp.TdrTLV.makeTag(1, tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);

				errCode = destBuf.writeVarUInt32(tag);
				if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
				{
                    tsf4g_tdr_csharp.TdrDebug.tdrTrace();											
					return errCode;
				}

				errCode = destBuf.writeInt32(iArg1);
				if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
				{
                    tsf4g_tdr_csharp.TdrDebug.tdrTrace();											
					return errCode;
				}

			}




			return errCode;

		}

        /// <summary>
        /// 以TLV编码格式解码
        /// </summary>
        /// <param name="buffer">存放TLV消息的Buffer</param>
        /// <param name="size">解码buffer大小</param>
        /// <param name="used">解码字节数</param>
        /// <returns>错误码,详见TdrError.ErrorType</returns>
        public tsf4g_tdr_csharp.TdrError.ErrorType unpackTLV(ref byte[] buffer, int size, ref int used)
        {

            if (buffer == null || buffer.GetLength(0) == 0 || size > buffer.GetLength(0))
            {
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
            }


            if (size < tsf4g_tdr_csharp.TdrTLV.TLV_MSG_MIN_SIZE)
            {
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
            }
            

			// Decoding reads from the start of buffer, so a message has to begin at index 0 of the
			// array passed in.
			tsf4g_tdr_csharp.TdrReadBuf srcReadBuf = new tsf4g_tdr_csharp.TdrReadBuf(ref buffer, size);

			tsf4g_tdr_csharp.TdrError.ErrorType errCode = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;

			byte magic = 0;
			bool useVarInt = true;

            errCode = srcReadBuf.readUInt8(ref magic);

            if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
            {
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return errCode;
            }

			// 0xAA selects varint values and 0x99 selects fixed four-byte values, the same pairing
			// packTLV uses.
			if (0xAA == magic)
			{
				useVarInt = true;
			}
			else if (0x99 == magic)
			{
				useVarInt = false;
			}
            else
            {
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();						
                return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_BAD_TLV_MAGIC;
            }

			int ulLength = 0;
			srcReadBuf.readInt32(ref ulLength);
			if (size < ulLength)
			{
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();								
                return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
			}

			// The inner call is given the body length only. It reads from the reader's current
			// position, just past the header.
			errCode = unpackTLV(ref srcReadBuf, ulLength - tsf4g_tdr_csharp.TdrTLV.TLV_MSG_MIN_SIZE, useVarInt);

            if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
            {
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return errCode;
            }

			used = srcReadBuf.getUsedSize();		
            return errCode;

        }		


	/// <summary>
	/// 以TLV编码格式解码
	/// </summary>
	/// <param name="srcBuf">源缓冲区</param>
	/// <param name="length">需要解码的长度</param>
	/// <param name="useVarInt">编码时是否采用变长编码格式(INT,UNIT)，此参数只对下一层结构有效</param>
    /// <returns>错误码,详见TdrError.ErrorType</returns>
    public tsf4g_tdr_csharp.TdrError.ErrorType unpackTLV(ref tsf4g_tdr_csharp.TdrReadBuf srcBuf, int length, bool useVarInt)
	{


		if (null == srcBuf || length <= 0)
		{
            tsf4g_tdr_csharp.TdrDebug.tdrTrace();
		    return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_ARG_IS_NULL;
		}
		
		tsf4g_tdr_csharp.TdrError.ErrorType errCode = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;
		uint cascadeTag=0;
		int lostRequiredFields = 0;
		
		// Body bounds are measured from where the reader stands on entry, not from the start of
		// the buffer.
		int iResume = srcBuf.getUsedSize();

		while(srcBuf.getUsedSize() < iResume + length)
		{

			errCode = srcBuf.readVarUInt32(ref cascadeTag);

			if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
			{
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return errCode;
			}

			// Field 1 goes into iArg1. A later field-1 entry replaces the earlier value.
			if ( tsf4g_tdr_csharp.TdrTLV.getFieldId(cascadeTag) == 1 )		
			{

				if (!has_Arg1())
				{
				    set_has_Arg1();
				}
			
				if (useVarInt)
				{
					errCode = srcBuf.readVarInt32(ref iArg1);
					if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
					{
                        tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				  	  	return errCode;
					}
				}
				else
				{
					errCode = srcBuf.readInt32(ref iArg1);
					if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
					{
                        tsf4g_tdr_csharp.TdrDebug.tdrTrace();
					  	return errCode;
					}
				}
			}
			else
			{

				uint typeId = tsf4g_tdr_csharp.TdrTLV.getTypeId(cascadeTag);

				// Unknown fields are skipped by wire type so that decoding can reach later
				// entries.
				errCode = tsf4g_tdr_csharp.TdrTLV.skipUnknownFields(ref srcBuf, (tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId)typeId);
				if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
				{
                    tsf4g_tdr_csharp.TdrDebug.tdrTrace();
				   	return errCode;
				}



			}
		}

		// Reaching the end exactly means the entries filled the declared body with nothing left
		// over.
		if (srcBuf.getUsedSize() > iResume + length)
		{
            tsf4g_tdr_csharp.TdrDebug.tdrTrace();
			return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_UNMATCHED_LENGTH;
        }
		if (lostRequiredFields < requiredFieldNum())
		{
             tsf4g_tdr_csharp.TdrDebug.tdrTrace();
			return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_LOST_REQUIRED_FIELD;
        }
		return errCode;

	}



		/// <summary>
		/// 按照设定格式打印出内容的内部函数
		/// </summary>
        /// <param name="buffer">格式打印的输出文件指针</param>
		/// <param name="indent">起始空格数</param>
		/// <param name="separator">单独一行还是由逗号和空格隔开</param>
		/// <returns>错误码,详见TdrError.ErrorType</returns>
		public tsf4g_tdr_csharp.TdrError.ErrorType visualize(ref string buffer, int indent, char separator)
		{
			// Each call builds a new TdrVisualBuf, so output from earlier calls does not build up.
			tsf4g_tdr_csharp.TdrVisualBuf destVisualBuf = new tsf4g_tdr_csharp.TdrVisualBuf();
			tsf4g_tdr_csharp.TdrError.ErrorType errCode = visualize(ref destVisualBuf, indent, separator);
			buffer = destVisualBuf.getVisualBuf();
			return errCode;

		}

		/// <summary>
		/// 按照设定格式打印出内容的内部函数
		/// </summary>
        /// <param name="destBuf">格式打印的输出文件指针</param>
		/// <param name="indent">起始空格数</param>
		/// <param name="separator">单独一行还是由逗号和空格隔开</param>
		/// <returns>错误码,详见TdrError.ErrorType</returns>
		public tsf4g_tdr_csharp.TdrError.ErrorType visualize(ref tsf4g_tdr_csharp.TdrVisualBuf destBuf, int indent, char separator)
		{

			tsf4g_tdr_csharp.TdrError.ErrorType errCode = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;


			// Prints iArg1 with the label [iArg1] using the {0:d} decimal format. Any error from
			// printVariable is passed back to the caller.
			errCode = tsf4g_tdr_csharp.TdrBufUtil.printVariable(ref destBuf, indent, separator, "[iArg1]", "{0:d}", iArg1);

			if (errCode != tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR)
			{
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return errCode;
			}


			return errCode;

        }
	}	



}
