/*
 * Writes fields into a caller-supplied byte array through TdrWriteBuf, mirroring ReadStream call
 * for call. Start binds the array and its usable length, the Write methods append in order, and
 * Data and DataLen then give the array and the number of bytes used. Most integers are written as
 * variable-length values, and scaled floats become varints. Vectors and quaternions are written
 * component by component.
 */
using System;
using System.Text;
using tsf4g_tdr_csharp;

using RegisterFunc = System.UInt32;
using NetWorkUInt16 = System.UInt16;
using NetWorkUInt8 = System.Byte;
using UnityEngine;

namespace Biped
{
    public class WriteStream
    {
        /// <summary>
        /// Being public, it can be driven directly by other code, which moves the same position the
        /// Write methods use.
        /// </summary>
        public TdrWriteBuf writeBuf = new TdrWriteBuf();
        /// <summary>
        /// Static scratch space shared by all WriteStream instances; WriteString encodes into it,
        /// so an encoded string must fit in its 1024 bytes.
        /// </summary>
        private static byte[] stringBytes = new byte[1024];

        public void Start(Byte[] buffer, int len)
        {
            writeBuf.set(ref buffer, len);
        }

        public void WriteMsgId(NetMsgId id)
        {
            WriteInt((int) id);
        }

        public Byte[] Data()
        {
            return writeBuf.getBeginPtr();
        }

        /// <summary>
        /// Only the first DataLen bytes of Data are content written since Start.
        /// </summary>
        public int DataLen()
        {
            return writeBuf.getUsedSize();
        }

        public void WriteInt8(SByte src)
        {
            writeBuf.writeInt8(src);
        }

        public void WriteBool(bool v)
        {
            if (v)
            {
                writeBuf.writeInt8(1);
            }
            else
            {
                writeBuf.writeInt8(0);
            }
        }

        public void WriteUInt8(Byte src)
        {
            writeBuf.writeUInt8(src);
        }

        public void WriteInt16(Int16 value)
        {
            writeBuf.writeVarInt16(value);
        }

        public void WriteUInt16(UInt16 value)
        {
            writeBuf.writeVarUInt16(value);
        }

        public void WriteInt(Int32 value)
        {
            writeBuf.writeVarInt32(value);
        }

        public void WriteFixUInt(UInt32 value)
        {
            writeBuf.writeUInt32(value);
        }

        public void WriteFixULong(ulong value)
        {
            writeBuf.writeUInt64(value);
        }

        public void WriteUInt(UInt32 value)
        {
            writeBuf.writeVarUInt32(value);
        }

        public void WriteInt64(Int64 value)
        {
            writeBuf.writeVarInt64(value);
        }

        public void WriteUInt64(UInt64 value)
        {
            writeBuf.writeVarUInt64(value);
        }

        public void WriteFloat(float value, int FixedNum = 0)
        {
            if (FixedNum == 0)
            {
                writeBuf.writeFloat(value);
            }
            else
            {
                // Multiplies and truncates toward zero, e.g. 12.345 with FixedNum 100 sends 1234,
                // which ReadFloat turns back into 12.34; the reader must use the same FixedNum.
                WriteInt((int) (FixedNum * value));
            }
        }

        public void WriteDouble(double value)
        {
            writeBuf.writeDouble(value);
        }

        public void WriteString(string str)
        {
            if (!String.IsNullOrEmpty(str))
            {
                var length = System.Text.Encoding.UTF8.GetBytes(str, 0, str.Length, stringBytes, 0);
                // The prefix is the UTF-8 byte count, not the character count; the two differ
                // whenever a character needs more than one byte.
                WriteInt16((Int16) length);
                writeBuf.writeBytes(ref stringBytes, length);
            }
            else
            {
                WriteInt16(0);
            }
        }

        public void WriteBuffer(ref byte[] data, int len)
        {
            writeBuf.writeBytes(ref data, len);
        }

        public void WriteVector3(ref Vector3 v3, int FixedNum = 0)
        {
            WriteFloat(v3.x, FixedNum);
            WriteFloat(v3.y, FixedNum);
            WriteFloat(v3.z, FixedNum);
        }

        public void WriteNetVector3(ref NetVector3 v3)
        {
            WriteInt(v3.x);
            WriteInt(v3.y);
            WriteInt(v3.z);
        }

        public void WriteVector2(ref Vector2 v2, int FixedNum = 0)
        {
            WriteFloat(v2.x, FixedNum);
            WriteFloat(v2.y, FixedNum);
        }

        public void WriteNetVector2(ref NetVector2 v2)
        {
            WriteInt(v2.x);
            WriteInt(v2.y);
        }

        public void WriteQuaternion(ref Quaternion q)
        {
            var qu = NetQuaternion.Quantize(q);
            // sel goes out as a single byte, which ReadQuaternion reads back as an unsigned byte,
            // followed by the three varint components.
            WriteInt8((SByte)qu.sel);
            WriteInt(qu.x);
            WriteInt(qu.y);
            WriteInt(qu.z);
        }
        
        public void WriteNetQuaternion(ref NetQuaternion q)
        {
            // Here sel goes as a varint, matching ReadNetQuaternion rather than the one-byte form
            // used by WriteQuaternion.
            WriteInt(q.sel);
            WriteInt(q.x);
            WriteInt(q.y);
            WriteInt(q.z);
        }
    }
}
