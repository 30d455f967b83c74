/*
 * Encodes and decodes a message carrying a 64-bit room ID and a 64-bit user ID in a
 * tag-length-value byte layout, and formats it as indented text. Packing writes a one-byte
 * encoding marker, reserves four bytes for the length, appends each field as a tag followed by its
 * value in varint or fixed 8-byte form, then stores the final size in the reserved bytes.
 * Unpacking validates the marker and stored length, then walks the body tag by tag. Known fields
 * are stored and flagged present, and unknown ones are skipped by their wire type.
 */
using System;
using tsf4g_tdr_csharp;

namespace dorbero
{
   public class S2CTryJionRoomNtf :tsf4g_tdr_csharp.tsf4g_csharp_interface, tsf4g_tdr_csharp.IPackable, tsf4g_tdr_csharp.IUnpackable
   {
      /// <summary>
      /// Field 1 on the wire; packTLV writes it every time, regardless of its presence bit.
      /// </summary>
      public  UInt64 ullRoomID;
      public  UInt64 ullUiD;
      /// <summary>
      /// Presence flags: bit 0 means the room ID was set or decoded, and bit 1 means the user ID
      /// was.
      /// </summary>
      private UInt32[] has_bits_ = new UInt32[1];
      public void set_has_RoomID()
      {
          has_bits_[0] |= (UInt32)(1u);
      }
      private void clear_has_RoomID()
      {
          // The mask is applied as a 64-bit AND and truncated back to 32 bits, which clears bit 0
          // alone.
          has_bits_[0] = (UInt32)(has_bits_[0] & 18446744073709551614u);
      }

      public  bool has_RoomID()
      {
          return (has_bits_[0] & (UInt32)(1u)) != (UInt32)0;
      }
      public void set_has_UiD()
      {
          has_bits_[0] |= (UInt32)(2u);
      }
      private void clear_has_UiD()
      {
          has_bits_[0] = (UInt32)(has_bits_[0] & 18446744073709551613u);
      }

      public  bool has_UiD()
      {
          return (has_bits_[0] & (UInt32)(2u)) != (UInt32)0;
      }

    public S2CTryJionRoomNtf() 
    {
     
    }

    public  tsf4g_tdr_csharp.TdrError.ErrorType construct()
    {
   // No setup is needed, because the fields default to zero and no presence bit is set.
   return TdrError.ErrorType.TDR_NO_ERROR;
    }

    /// <summary>
    /// Serializes the message from offset 0 of buffer. On success, used holds the byte count, which
    /// equals the value written into the length slot.
    /// </summary>
    public TdrError.ErrorType packTLV(ref Byte[] buffer, Int32 size, ref Int32 used, bool useVarInt)
    {
        // A null or empty array, or a size larger than the array, is rejected before anything is
        // written.
        if (null == buffer || 0 == buffer.GetLength(0) || size > buffer.GetLength(0))
        {            
            tsf4g_tdr_csharp.TdrDebug.tdrTrace();
            return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
        }

        tsf4g_tdr_csharp.TdrWriteBuf destBuf = new tsf4g_tdr_csharp.TdrWriteBuf(ref buffer, size);
        TdrError.ErrorType iRet = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;

        // unpackTLV maps this marker back to the same useVarInt value, so the two sides agree on
        // how every integer in the body is encoded.
        if (useVarInt) 
        {
            iRet = destBuf.writeUInt8((Byte)0xAA);
        }
        else 
        {
            iRet = destBuf.writeUInt8((Byte)0x99);
        }

        if (TdrError.ErrorType.TDR_NO_ERROR != iRet) 
        {            
            tsf4g_tdr_csharp.TdrDebug.tdrTrace();
            return iRet;
        }

        // The length slot begins right after the one-byte marker. It is reserved first because the
        // message size is unknown until both fields are written.
        Int32 pos = destBuf.getUsedSize();
        iRet = destBuf.reserve(4);

        if (TdrError.ErrorType.TDR_NO_ERROR != iRet) 
        {            
            tsf4g_tdr_csharp.TdrDebug.tdrTrace();
            return iRet;
        }

        iRet = packTLV(ref destBuf, useVarInt);

        if (TdrError.ErrorType.TDR_NO_ERROR != iRet) 
        {            
            tsf4g_tdr_csharp.TdrDebug.tdrTrace();
            return iRet;
        }

        used = destBuf.getUsedSize();
        // Stores the total count, marker and slot included, at the reserved offset. For example, a
        // message ending at byte 21 stores 21 at pos.
        destBuf.writeInt32(used, pos);
        return iRet;
    }

    /// <summary>
    /// Writes field 1, then field 2, each as a varint-encoded tag and its value, with no marker or
    /// length prefix. It returns at the first failing write, and any bytes already appended stay in
    /// destBuf.
    /// </summary>
    public TdrError.ErrorType packTLV(ref tsf4g_tdr_csharp.TdrWriteBuf destBuf, bool useVarInt)
    {
        TdrError.ErrorType iRet = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;

        // write member ullRoomID

        if (useVarInt) 
        {
            // In varint mode the tag carries the varint type, and the value's width depends on its
            // size.
            UInt32 tag = tsf4g_tdr_csharp.TdrTLV.makeTag(1, tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
            iRet = destBuf.writeVarUInt32(tag);

            if (TdrError.ErrorType.TDR_NO_ERROR != iRet) 
            {                
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return iRet;
            }

            iRet = destBuf.writeVarUInt64(ullRoomID);

            if (TdrError.ErrorType.TDR_NO_ERROR != iRet) 
            {                
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return iRet;
            }

        }
        else 
        {
            // In fixed mode the tag carries the 8-byte type, and the value always takes eight
            // bytes.
            UInt32 tag = tsf4g_tdr_csharp.TdrTLV.makeTag(1, tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_8_BYTE);
            iRet = destBuf.writeVarUInt32(tag);

            if (TdrError.ErrorType.TDR_NO_ERROR != iRet) 
            {                
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return iRet;
            }

            iRet = destBuf.writeUInt64(ullRoomID);

            if (TdrError.ErrorType.TDR_NO_ERROR != iRet) 
            {                
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return iRet;
            }

        }// write member ullUiD

        if (useVarInt) 
        {
            UInt32 tag = tsf4g_tdr_csharp.TdrTLV.makeTag(2, tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
            iRet = destBuf.writeVarUInt32(tag);

            if (TdrError.ErrorType.TDR_NO_ERROR != iRet) 
            {                
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return iRet;
            }

            iRet = destBuf.writeVarUInt64(ullUiD);

            if (TdrError.ErrorType.TDR_NO_ERROR != iRet) 
            {                
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return iRet;
            }

        }
        else 
        {
            UInt32 tag = tsf4g_tdr_csharp.TdrTLV.makeTag(2, tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_8_BYTE);
            iRet = destBuf.writeVarUInt32(tag);

            if (TdrError.ErrorType.TDR_NO_ERROR != iRet) 
            {                
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return iRet;
            }

            iRet = destBuf.writeUInt64(ullUiD);

            if (TdrError.ErrorType.TDR_NO_ERROR != iRet) 
            {                
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return iRet;
            }
        }
        return iRet;
    }    

    /// <summary>
    /// Decodes one message from the start of buffer and returns the consumed byte count in used. It
    /// does not reset fields the input lacks, so they keep their previous values.
    /// </summary>
    public TdrError.ErrorType unpackTLV(ref Byte[] buffer, Int32 size, ref Int32 used)
    {
        if (null == buffer || 0 == buffer.GetLength(0) || size > buffer.GetLength(0)) 
        {
            tsf4g_tdr_csharp.TdrDebug.tdrTrace();
            return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
        }

        // Inputs smaller than the minimum header cannot contain a marker and length, so they are
        // refused up front.
        if (size < tsf4g_tdr_csharp.TdrTLV.TLV_MSG_MIN_SIZE) 
        {            
            tsf4g_tdr_csharp.TdrDebug.tdrTrace();
            return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
        }

        tsf4g_tdr_csharp.TdrReadBuf srcBuf = new tsf4g_tdr_csharp.TdrReadBuf(ref buffer, size);
        TdrError.ErrorType iRet = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;
        byte magic = 0;
        bool useVarInt = true;

        iRet = srcBuf.readUInt8(ref magic);

        if (TdrError.ErrorType.TDR_NO_ERROR != iRet) 
        {            
            tsf4g_tdr_csharp.TdrDebug.tdrTrace();
            return iRet;
        }

        // Only the two markers that packTLV writes are accepted, and any other first byte ends
        // decoding with a bad-magic error.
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

        Int32 len = 0;
        // len is the full message size stored by packTLV, and it must not exceed size, or the body
        // would run past the readable bytes.
        srcBuf.readInt32(ref len);

        if (size < len) 
        {            
            tsf4g_tdr_csharp.TdrDebug.tdrTrace();
            return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
        }

        // The header size is subtracted to get the body length. An empty body gives zero, which
        // the body reader rejects.
        iRet = unpackTLV(ref srcBuf, len - tsf4g_tdr_csharp.TdrTLV.TLV_MSG_MIN_SIZE, useVarInt);

        if (TdrError.ErrorType.TDR_NO_ERROR != iRet) 
        {            
            tsf4g_tdr_csharp.TdrDebug.tdrTrace();
            return iRet;
        }

        used = srcBuf.getUsedSize();
        return iRet;
    }

    /// <summary>
    /// Reads tag-value pairs until exactly length bytes past the starting position are consumed.
    /// Order does not matter, a repeated field keeps its last value, and useVarInt has to match the
    /// packing mode.
    /// </summary>
    public TdrError.ErrorType unpackTLV(ref tsf4g_tdr_csharp.TdrReadBuf srcBuf, Int32 length, bool useVarInt)
    {
        if (null == srcBuf || length <= 0) 
        {            
            tsf4g_tdr_csharp.TdrDebug.tdrTrace();
            return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_ARG_IS_NULL;
        }

        TdrError.ErrorType iRet = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;
        UInt32 tag = 0;
        UInt32 fieldId = 0;	
        Int32 iRequiredFields = 0;
        int oldpos = srcBuf.getUsedSize();

        // The condition only tests whether the end has been reached, so an overrun by the final
        // value is caught after the loop ends.
        while (srcBuf.getUsedSize() < oldpos + length)
        {           
        iRet = srcBuf.readVarUInt32(ref tag);

        if (TdrError.ErrorType.TDR_NO_ERROR != iRet) 
        {            
        tsf4g_tdr_csharp.TdrDebug.tdrTrace();
        return iRet;
        }

        // The case is chosen by field number alone, and known values are read in the marker's
        // encoding rather than by the tag's type bits.
        fieldId = tsf4g_tdr_csharp.TdrTLV.getFieldId(tag); 

        switch (fieldId) 
        {
        case 1:
        // The presence bit is set before the read, so it remains set even if reading the value
        // fails.
        if(false == has_RoomID())
        {
        set_has_RoomID();
        }
        if (useVarInt) 
        {
           iRet = srcBuf.readVarUInt64(ref ullRoomID);
           if (TdrError.ErrorType.TDR_NO_ERROR != iRet) 
           {                         
               tsf4g_tdr_csharp.TdrDebug.tdrTrace();
               return iRet;
           }

        }
        else 
        {
            iRet = srcBuf.readUInt64(ref ullRoomID);
            if (TdrError.ErrorType.TDR_NO_ERROR != iRet) 
            {                        
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return iRet;
            }

        }

        break;
        case 2:
        if(false == has_UiD())
        {
        set_has_UiD();
        }
        if (useVarInt) 
        {
           iRet = srcBuf.readVarUInt64(ref ullUiD);
           if (TdrError.ErrorType.TDR_NO_ERROR != iRet) 
           {                         
               tsf4g_tdr_csharp.TdrDebug.tdrTrace();
               return iRet;
           }

        }
        else 
        {
            iRet = srcBuf.readUInt64(ref ullUiD);
            if (TdrError.ErrorType.TDR_NO_ERROR != iRet) 
            {                        
                tsf4g_tdr_csharp.TdrDebug.tdrTrace();
                return iRet;
            }

        }

        break;
        default:
           {                    
        // For unrecognized field numbers, the tag's type bits tell skipUnknownFields how many
        // bytes to pass over, so extra fields do not stop decoding.
        UInt32 typeId = tsf4g_tdr_csharp.TdrTLV.getTypeId(tag);
        iRet = tsf4g_tdr_csharp.TdrTLV.skipUnknownFields(ref srcBuf, (tsf4g_tdr_csharp.TdrTLV.TdrTLVTypeId)typeId);

        if (TdrError.ErrorType.TDR_NO_ERROR != iRet) 
        {                   
        tsf4g_tdr_csharp.TdrDebug.tdrTrace();
        return iRet;
        }

           }
        break;
        }// end of switch

        }//end of while

        // Ending beyond the declared body means a value crossed the length boundary, which is
        // reported as a mismatch.
        if(srcBuf.getUsedSize() > (oldpos + length))
        {
        tsf4g_tdr_csharp.TdrDebug.tdrTrace();
        return TdrError.ErrorType.TDR_ERR_UNMATCHED_LENGTH;
        }

        // requiredFieldNum returns 0, so this comparison never reports a lost required field for
        // this message.
        if (iRequiredFields < this.requiredFieldNum()) 
        {       
        tsf4g_tdr_csharp.TdrDebug.tdrTrace();
        return TdrError.ErrorType.TDR_ERR_LOST_REQUIRED_FIELD;
        }

        return iRet;
    }

    public  int requiredFieldNum()
    {
        return 0;
    }

    public  string getLastLostRequiredFields()
    {
        // Always empty, since this message declares no required fields.
        return "";
    }

    /// <summary>
    /// Prints into a new visual buffer and copies its text out. The copy happens even on error, so
    /// buffer then holds the partial output.
    /// </summary>
    public TdrError.ErrorType visualize(ref string buffer, int indent, char separator)
    {
        tsf4g_tdr_csharp.TdrVisualBuf destBuf = new tsf4g_tdr_csharp.TdrVisualBuf();
        TdrError.ErrorType iRet = visualize(ref destBuf, indent, separator);
        buffer = destBuf.getVisualBuf();
        return iRet;
    }

    /// <summary>
    /// Emits the room ID and then the user ID in decimal with the given indent and separator, and
    /// returns at the first printing failure.
    /// </summary>
    public TdrError.ErrorType visualize(ref tsf4g_tdr_csharp.TdrVisualBuf destBuf, int indent, char separator)
    {
        TdrError.ErrorType iRet = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;

        iRet = tsf4g_tdr_csharp.TdrBufUtil.printVariable(ref destBuf, indent, separator, "[ullRoomID]", "{0:d}", this.ullRoomID);
        if (TdrError.ErrorType.TDR_NO_ERROR != iRet) 
        {
            tsf4g_tdr_csharp.TdrDebug.tdrTrace();
            return iRet;
        }

        iRet = tsf4g_tdr_csharp.TdrBufUtil.printVariable(ref destBuf, indent, separator, "[ullUiD]", "{0:d}", this.ullUiD);
        if (TdrError.ErrorType.TDR_NO_ERROR != iRet) 
        {
            tsf4g_tdr_csharp.TdrDebug.tdrTrace();
            return iRet;
        }

        return iRet;
    }

   }
}
