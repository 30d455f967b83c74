/*
 * Reads fields from a byte buffer in the exact order and encoding WriteStream used, delegating
 * each read to TdrReadBuf. Start must bind the received bytes first, and each later Read advances
 * the same buffer position. Most integers are read as variable-length values, while ReadFixUInt,
 * WriteFixULong, the 8-bit reads, unscaled ReadFloat and ReadDouble use the buffer's non-Var
 * calls. Vectors and quaternions are built from these primitives component by component.
 */
using System;
using tsf4g_tdr_csharp;

using RegisterFunc = System.UInt32;
using UnityEngine;
namespace Biped
{
    public class ReadStream
    {
        private TdrReadBuf readbuf = new TdrReadBuf();

        /// <summary>
        /// Reused by every ReadQuaternion call on this instance; its x, y, z and sel are
        /// overwritten before each Dequantize.
        /// </summary>
        private NetQuaternion qu = new NetQuaternion(0, 20, 39, 1);

        /// <summary>
        /// Static scratch buffer shared by all ReadStream instances for strings of up to 1024
        /// bytes; a longer string gets its own array.
        /// </summary>
        private static byte[] strByte = new byte[1024];

        public void Start(ref byte[] data, int len)
        {
            readbuf.set(ref data, len);
        }

        public void ReadInt8(ref sbyte src)
        {
            readbuf.readInt8(ref src);
        }

        public void ReadBool(ref bool v)
        {
            SByte t=0;
            ReadInt8(ref t);
            v = false;
            // Only a byte of exactly 1 gives true; 0 or any other value gives false.
            if (t == 1)
            {
                v = true;
            }
        }

        public void ReadMsgId(ref NetMsgId id)
        {
            int ttt=0;
            ReadInt(ref ttt);
            id = (NetMsgId) ttt;
        }

        public void ReadUInt8(ref Byte src)
        {
            readbuf.readUInt8(ref src);
        }

        public void ReadInt16(ref Int16 value)
        {
            readbuf.readVarInt16(ref value);
        }

        public void ReadUInt16(ref UInt16 value)
        {
            readbuf.readVarUInt16(ref value);
        }

        public void ReadInt(ref Int32 value)
        {
            readbuf.readVarInt32(ref value);
        }

        public void ReadFixUInt(ref UInt32 value)
        {
            readbuf.readUInt32(ref value);
        }

        public void WriteFixULong(ref ulong value)
        {
            readbuf.readUInt64(ref value);
        }
        public void ReadUInt(ref UInt32 value)
        {
            readbuf.readVarUInt32(ref value);
        }

        public void ReadInt64(ref Int64 value)
        {
            readbuf.readVarInt64(ref value);
        }

        public void ReadUInt64(ref UInt64 value)
        {
            readbuf.readVarUInt64(ref value);
        }

        public void ReadFloat(ref float value, int FixedNum = 0)
        {
            // FixedNum must equal the value the writer passed: zero reads a float, otherwise a
            // varint divided by FixedNum, e.g. 1234 with FixedNum 100 gives 12.34.
            if (FixedNum == 0)
            {
                readbuf.readFloat(ref value);
            }
            else
            {
                int temp = 0;
                ReadInt(ref temp);
                value = temp / (float) FixedNum;
            }
        }

        public void ReadDouble(ref double value)
        {
            readbuf.readDouble(ref value);
        }

        public void ReadString(ref string str)
        {
            Int16 length=0;
            ReadInt16(ref length);
            // A length of zero or less reads no bytes and leaves str holding whatever the caller
            // passed in; WriteString sends 0 for null and empty strings.
            if (length > 0)
            {
                byte[] buffer = length <= strByte.Length ? strByte : new byte[length];
                readbuf.readBytes(ref buffer, length);
                // Decodes only the first length bytes, because the shared buffer can still hold
                // leftovers from a longer earlier string.
                str = System.Text.Encoding.UTF8.GetString(buffer, 0, length);
            }
        }

        public void ReadBuffer(ref byte[] data, int len)
        {
            readbuf.readBytes(ref data, len);
        }

        public void ReadVector3(ref Vector3 v3, int FixedNum = 0)
        {
            ReadFloat(ref v3.x, FixedNum);
            ReadFloat(ref v3.y, FixedNum);
            ReadFloat(ref v3.z, FixedNum);
        }

        public void ReadNetVector3(ref NetVector3 v3)
        {
            ReadInt(ref v3.x);
            ReadInt(ref v3.y);
            ReadInt(ref v3.z);
        }

        public void ReadQuaternion(ref Quaternion q, int FixedNum=0)
        {
            int packedX=0;
            int packedY = 0;
            int packedZ = 0;
            byte sel = 0;
           
            // Field order is one byte for sel, then x, y and z as varints, matching
            // WriteQuaternion.
            ReadUInt8(ref sel);
            ReadInt(ref packedX);
            ReadInt(ref packedY);
            ReadInt(ref packedZ);
            qu.x = packedX;
            qu.y = packedY;
            qu.z = packedZ;
            qu.sel = sel;
            q = qu.Dequantize();
        }

        public void ReadNetQuaternion(ref NetQuaternion q)
        {
            // Unlike ReadQuaternion, sel is read here as a varint, to match WriteNetQuaternion.
            ReadInt(ref q.sel);
            ReadInt(ref q.x);
            ReadInt(ref q.y);
            ReadInt(ref q.z);
        }

        public void ReadVector2(ref Vector2 v2, int FixedNum = 0)
        {
            ReadFloat(ref v2.x, FixedNum);
            ReadFloat(ref v2.y, FixedNum);
        }

        public void ReadNetVector2(ref NetVector2 v2)
        {
            ReadInt(ref v2.x);
            ReadInt(ref v2.y);
        }
    }
}
