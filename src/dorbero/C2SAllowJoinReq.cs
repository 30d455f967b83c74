/*
 * Serializes a message holding two 64-bit values, a room ID and a user ID, to and from a
 * tag-length-value byte layout, and renders it as indented text. The array-level packTLV writes a
 * one-byte marker that selects varint or fixed-width encoding and reserves a four-byte length
 * slot. It then lets the buffer-level packTLV append each field as a tag plus value, and
 * back-fills the total size. unpackTLV mirrors this: it checks the marker and the length, then the
 * buffer-level overload loops over the tags, filling known fields, setting their presence bits and
 * skipping unknown ones.
 */
using System;
using tsf4g_tdr_csharp;

namespace dorbero
{
   public class C2SAllowJoinReq :tsf4g_tdr_csharp.tsf4g_csharp_interface, tsf4g_tdr_csharp.IPackable, tsf4g_tdr_csharp.IUnpackable
   {
      /// <summary>
      /// Field 1 on the wire; it is written on every pack, whether or not its presence bit is set.
      /// </summary>
      public  UInt64 ullRoomID;
      public  UInt64 ullUiD;
      /// <summary>
      /// Presence bits: bit 0 is the room ID and bit 1 the user ID. The public setters set them,
      /// and unpackTLV sets them when it reads a field's tag.
      /// </summary>
      private UInt32[] has_bits_ = new UInt32[1];
      public void set_has_RoomID()
      {
          has_bits_[0] |= (UInt32)(1u);
      }
      private void clear_has_RoomID()
      {
          // The AND is done in 64 bits and the cast keeps the low 32, so only bit 0 is cleared and
          // the user-ID bit survives.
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

    public C2SAllowJoinReq() 
    {
     
    }

    public  tsf4g_tdr_csharp.TdrError.ErrorType construct()
    {
   // There is nothing to initialise: the fields start at zero and the presence bits start clear.
   return TdrError.ErrorType.TDR_NO_ERROR;
    }

    /// <summary>
    /// Writes the whole message from the start of buffer and returns in used the number of bytes
    /// written. That count is also the value stored in the length slot.
    /// </summary>
    public TdrError.ErrorType packTLV(ref Byte[] buffer, Int32 size, ref Int32 used, bool useVarInt)
    {
        // size may not exceed the array length, and a null or empty array is rejected before any
        // byte is written.
        if (null == buffer || 0 == buffer.GetLength(0) || size > buffer.GetLength(0))
        {            
            tsf4g_tdr_csharp.TdrDebug.tdrTrace();
            return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
        }

        tsf4g_tdr_csharp.TdrWriteBuf destBuf = new tsf4g_tdr_csharp.TdrWriteBuf(ref buffer, size);
        TdrError.ErrorType iRet = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;

        // The marker byte tells unpackTLV which integer encoding the body uses, and it must agree
        // with the useVarInt flag passed to the field writer below.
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

        // pos is where the length slot starts, just after the one-byte marker. The slot is
        // reserved now because the total size is only known once the fields are written.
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
        // Back-fills the slot with the total byte count, including the marker and the slot itself.
        // For example, if the fields end at offset 21, then 21 is stored at pos.
        destBuf.writeInt32(used, pos);
        return iRet;
    }

    /// <summary>
    /// Appends both fields in order: the room ID as field 1, then the user ID as field 2, each as a
    /// varint tag followed by the value. It writes no marker or length of its own and stops at the
    /// first failing write, leaving the earlier bytes in destBuf.
    /// </summary>
    public TdrError.ErrorType packTLV(ref tsf4g_tdr_csharp.TdrWriteBuf destBuf, bool useVarInt)
    {
        TdrError.ErrorType iRet = tsf4g_tdr_csharp.TdrError.ErrorType.TDR_NO_ERROR;

        // write member ullRoomID

        if (useVarInt) 
        {
            // The tag combines the field number and the wire type. In varint mode the value after
            // it takes only as many bytes as its magnitude needs.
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
            // In fixed mode the type is 8-byte, so the value takes exactly eight bytes after the
            // tag.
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
    /// Reads one message from the start of buffer and returns the bytes consumed in used. Fields
    /// absent from the input keep the values they already had.
    /// </summary>
    public TdrError.ErrorType unpackTLV(ref Byte[] buffer, Int32 size, ref Int32 used)
    {
        if (null == buffer || 0 == buffer.GetLength(0) || size > buffer.GetLength(0)) 
        {
            tsf4g_tdr_csharp.TdrDebug.tdrTrace();
            return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
        }

        // A buffer shorter than the minimum message header cannot hold the marker and length, so
        // it is refused before any read.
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

        // Any marker other than the two that packTLV writes means the bytes are not in this
        // layout, and decoding stops.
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
        // len is the total size written by packTLV, header included. It is compared with size so
        // the whole message must lie inside the readable range.
        srcBuf.readInt32(ref len);

        if (size < len) 
        {            
            tsf4g_tdr_csharp.TdrDebug.tdrTrace();
            return tsf4g_tdr_csharp.TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
        }

        // Subtracting the header size leaves the body length. A message with no fields gives zero,
        // which the body reader rejects.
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
    /// Consumes exactly length bytes of tag-value pairs from the current read position. Tags may
    /// arrive in any order, a repeated tag overwrites the earlier value, and useVarInt must match
    /// the mode used when packing.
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

        // The loop ends once the position reaches the body end. A value that straddles that end is
        // only detected after the loop.
        while (srcBuf.getUsedSize() < oldpos + length)
        {           
        iRet = srcBuf.readVarUInt32(ref tag);

        if (TdrError.ErrorType.TDR_NO_ERROR != iRet) 
        {            
        tsf4g_tdr_csharp.TdrDebug.tdrTrace();
        return iRet;
        }

        // For known fields, the value is read with the encoding chosen by the marker, and the type
        // bits inside the tag are not consulted.
        fieldId = tsf4g_tdr_csharp.TdrTLV.getFieldId(tag); 

        switch (fieldId) 
        {
        case 1:
        // Field 1 is marked present before its value is read, so the bit stays set even if the
        // read below fails.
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
        // Unknown field numbers are skipped using the type bits of their tag, so a message
        // carrying extra fields still decodes.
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

        // A position past the body end means the last value overran the declared length, which is
        // reported as a length mismatch.
        if(srcBuf.getUsedSize() > (oldpos + length))
        {
        tsf4g_tdr_csharp.TdrDebug.tdrTrace();
        return TdrError.ErrorType.TDR_ERR_UNMATCHED_LENGTH;
        }

        // requiredFieldNum returns 0 here, so this check cannot fail for this message.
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

    /// <summary>
    /// Returns an empty string, which matches this message having no required fields.
    /// </summary>
    public  string getLastLostRequiredFields()
    {
        return "";
    }

    /// <summary>
    /// Builds the text into a fresh visual buffer and hands back its contents. buffer is assigned
    /// even when printing stops with an error, and then holds whatever was printed so far.
    /// </summary>
    public TdrError.ErrorType visualize(ref string buffer, int indent, char separator)
    {
        tsf4g_tdr_csharp.TdrVisualBuf destBuf = new tsf4g_tdr_csharp.TdrVisualBuf();
        TdrError.ErrorType iRet = visualize(ref destBuf, indent, separator);
        buffer = destBuf.getVisualBuf();
        return iRet;
    }

    /// <summary>
    /// Prints each field in decimal, in wire order, with the given indent and separator, and stops
    /// at the first printing error.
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
