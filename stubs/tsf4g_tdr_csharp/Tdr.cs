// Stands in for the tsf4g TDR C# runtime (namespace tsf4g_tdr_csharp): the read and write buffers,
// TLV tags, error codes and text dump that the generated room protocol (dorbero/) and
// Biped.ReadStream/WriteStream pack and unpack with. Written from those callers: fixed-width numbers in
// network byte order, var-ints as LEB128 (signed ones zigzagged), strings as raw UTF-8 bytes.
using System;
using System.Diagnostics;
using System.Text;

namespace tsf4g_tdr_csharp
{
    public class TdrError
    {
        public enum ErrorType
        {
            TDR_NO_ERROR = 0,
            TDR_ERR_SHORT_BUF_FOR_WRITE = -1,
            TDR_ERR_SHORT_BUF_FOR_READ = -2,
            TDR_ERR_STR_LEN_TOO_BIG = -3,
            TDR_ERR_NULL_ARRAY = -4,
            TDR_ERR_MINUS_REFER_VALUE = -5,
            TDR_ERR_REFER_SURPASS_COUNT = -6,
            TDR_ERR_ARG_IS_NULL = -7,
            TDR_ERR_INVALID_BUFFER_PARAMETER = -8,
            TDR_ERR_UNION_SELECTE_FIELD_IS_NULL = -9,
            TDR_ERR_BAD_TLV_MAGIC = -10,
            TDR_ERR_UNMATCHED_LENGTH = -11,
            TDR_ERR_LOST_REQUIRED_FIELD = -12,
            TDR_ERR_UNKNOWN_TYPE_ID = -13,
        }
    }

    public interface tsf4g_csharp_interface
    {
        TdrError.ErrorType construct();
        TdrError.ErrorType visualize(ref TdrVisualBuf destBuf, int indent, char separator);
    }

    public interface IPackable
    {
    }

    public interface IUnpackable
    {
    }

    public static class PackSize
    {
        public const int INT32_SIZE = 4;
    }

    public class TdrWriteBuf
    {
        private byte[] beginPtr;
        private int position;
        private int length;

        public TdrWriteBuf()
        {
        }

        public TdrWriteBuf(ref byte[] buffer, int size)
        {
            set(ref buffer, size);
        }

        public void set(ref byte[] buffer, int size)
        {
            beginPtr = buffer;
            length = buffer == null ? 0 : Math.Min(size, buffer.Length);
            position = 0;
        }

        public byte[] getBeginPtr()
        {
            return beginPtr;
        }

        public int getUsedSize()
        {
            return position;
        }

        public TdrError.ErrorType reserve(int size)
        {
            if (size < 0)
                return TdrError.ErrorType.TDR_ERR_MINUS_REFER_VALUE;
            if (size > length - position)
                return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_WRITE;
            position += size;
            return TdrError.ErrorType.TDR_NO_ERROR;
        }

        // Writes count bytes of value, most significant first, at pos (or at the end when pos < 0).
        private TdrError.ErrorType put(ulong value, int count, int pos = -1)
        {
            int at = pos < 0 ? position : pos;
            if (at + count > (pos < 0 ? length : position))
                return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_WRITE;
            for (int i = count - 1; i >= 0; i--, value >>= 8)
                beginPtr[at + i] = (byte)value;
            if (pos < 0)
                position += count;
            return TdrError.ErrorType.TDR_NO_ERROR;
        }

        public TdrError.ErrorType writeInt8(sbyte src) { return put((byte)src, 1); }
        public TdrError.ErrorType writeUInt8(byte src) { return put(src, 1); }
        public TdrError.ErrorType writeUInt16(ushort src) { return put(src, 2); }
        public TdrError.ErrorType writeInt32(int src) { return put((uint)src, 4); }
        public TdrError.ErrorType writeUInt32(uint src) { return put(src, 4); }
        public TdrError.ErrorType writeInt64(long src) { return put((ulong)src, 8); }
        public TdrError.ErrorType writeUInt64(ulong src) { return put(src, 8); }
        public TdrError.ErrorType writeFloat(float src) { return put((uint)BitConverter.SingleToInt32Bits(src), 4); }
        public TdrError.ErrorType writeDouble(double src) { return put((ulong)BitConverter.DoubleToInt64Bits(src), 8); }

        /// <summary>Overwrites 4 bytes already written at pos; the used size stays.</summary>
        public TdrError.ErrorType writeInt32(int src, int pos) { return put((uint)src, 4, pos); }
        public TdrError.ErrorType writeUInt32(uint src, int pos) { return put(src, 4, pos); }

        public TdrError.ErrorType writeVarUInt64(ulong src)
        {
            int at = position;
            do
            {
                if (at >= length)
                    return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_WRITE;
                byte b = (byte)(src & 0x7F);
                src >>= 7;
                beginPtr[at++] = src != 0 ? (byte)(b | 0x80) : b;
            } while (src != 0);
            position = at;
            return TdrError.ErrorType.TDR_NO_ERROR;
        }

        public TdrError.ErrorType writeVarInt64(long src) { return writeVarUInt64((ulong)((src << 1) ^ (src >> 63))); }
        public TdrError.ErrorType writeVarUInt32(uint src) { return writeVarUInt64(src); }
        public TdrError.ErrorType writeVarInt32(int src) { return writeVarUInt64((uint)((src << 1) ^ (src >> 31))); }
        public TdrError.ErrorType writeVarUInt16(ushort src) { return writeVarUInt64(src); }
        public TdrError.ErrorType writeVarInt16(short src) { return writeVarInt32(src); }

        public TdrError.ErrorType writeBytes(ref byte[] src, int count)
        {
            if (count < 0)
                return TdrError.ErrorType.TDR_ERR_MINUS_REFER_VALUE;
            if (count > 0 && (src == null || src.Length < count))
                return TdrError.ErrorType.TDR_ERR_NULL_ARRAY;
            if (count > length - position)
                return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_WRITE;
            if (count > 0)
                Buffer.BlockCopy(src, 0, beginPtr, position, count);
            position += count;
            return TdrError.ErrorType.TDR_NO_ERROR;
        }

        /// <summary>The UTF-8 bytes of str without a terminator; they must be fewer than maxLen.</summary>
        public TdrError.ErrorType writeCString(ref string str, int maxLen)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(str ?? string.Empty);
            if (bytes.Length >= maxLen)
                return TdrError.ErrorType.TDR_ERR_STR_LEN_TOO_BIG;
            return writeBytes(ref bytes, bytes.Length);
        }

        public TdrError.ErrorType writeCString(ref string str, uint maxLen)
        {
            return writeCString(ref str, (int)Math.Min(maxLen, int.MaxValue));
        }
    }

    public class TdrReadBuf
    {
        private byte[] beginPtr;
        private int position;
        private int length;

        public TdrReadBuf()
        {
        }

        public TdrReadBuf(ref byte[] buffer, int size)
        {
            set(ref buffer, size);
        }

        public void set(ref byte[] buffer, int size)
        {
            beginPtr = buffer;
            length = buffer == null ? 0 : Math.Max(0, Math.Min(size, buffer.Length));
            position = 0;
        }

        public int getUsedSize()
        {
            return position;
        }

        internal TdrError.ErrorType skip(int count)
        {
            if (count < 0)
                return TdrError.ErrorType.TDR_ERR_MINUS_REFER_VALUE;
            if (count > length - position)
                return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
            position += count;
            return TdrError.ErrorType.TDR_NO_ERROR;
        }

        // Reads count bytes, most significant first.
        private TdrError.ErrorType get(ref ulong value, int count)
        {
            if (count > length - position)
                return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
            value = 0;
            for (int i = 0; i < count; i++)
                value = (value << 8) | beginPtr[position++];
            return TdrError.ErrorType.TDR_NO_ERROR;
        }

        public TdrError.ErrorType readInt8(ref sbyte dest) { ulong v = 0; var r = get(ref v, 1); if (r == 0) dest = (sbyte)v; return r; }
        public TdrError.ErrorType readUInt8(ref byte dest) { ulong v = 0; var r = get(ref v, 1); if (r == 0) dest = (byte)v; return r; }
        public TdrError.ErrorType readUInt16(ref ushort dest) { ulong v = 0; var r = get(ref v, 2); if (r == 0) dest = (ushort)v; return r; }
        public TdrError.ErrorType readInt32(ref int dest) { ulong v = 0; var r = get(ref v, 4); if (r == 0) dest = (int)v; return r; }
        public TdrError.ErrorType readUInt32(ref uint dest) { ulong v = 0; var r = get(ref v, 4); if (r == 0) dest = (uint)v; return r; }
        public TdrError.ErrorType readInt64(ref long dest) { ulong v = 0; var r = get(ref v, 8); if (r == 0) dest = (long)v; return r; }
        public TdrError.ErrorType readUInt64(ref ulong dest) { return get(ref dest, 8); }
        public TdrError.ErrorType readFloat(ref float dest) { ulong v = 0; var r = get(ref v, 4); if (r == 0) dest = BitConverter.Int32BitsToSingle((int)v); return r; }
        public TdrError.ErrorType readDouble(ref double dest) { ulong v = 0; var r = get(ref v, 8); if (r == 0) dest = BitConverter.Int64BitsToDouble((long)v); return r; }

        public TdrError.ErrorType readVarUInt64(ref ulong dest)
        {
            ulong value = 0;
            int at = position;
            for (int shift = 0; ; shift += 7)
            {
                if (at >= length)
                    return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
                byte b = beginPtr[at++];
                if (shift < 64)
                    value |= (ulong)(b & 0x7F) << shift;
                if ((b & 0x80) == 0)
                    break;
            }
            position = at;
            dest = value;
            return TdrError.ErrorType.TDR_NO_ERROR;
        }

        public TdrError.ErrorType readVarInt64(ref long dest)
        {
            ulong v = 0;
            var r = readVarUInt64(ref v);
            if (r == TdrError.ErrorType.TDR_NO_ERROR)
                dest = (long)(v >> 1) ^ -(long)(v & 1);
            return r;
        }

        public TdrError.ErrorType readVarUInt32(ref uint dest) { ulong v = 0; var r = readVarUInt64(ref v); if (r == 0) dest = (uint)v; return r; }
        public TdrError.ErrorType readVarInt32(ref int dest) { long v = 0; var r = readVarInt64(ref v); if (r == 0) dest = (int)v; return r; }
        public TdrError.ErrorType readVarUInt16(ref ushort dest) { ulong v = 0; var r = readVarUInt64(ref v); if (r == 0) dest = (ushort)v; return r; }
        public TdrError.ErrorType readVarInt16(ref short dest) { long v = 0; var r = readVarInt64(ref v); if (r == 0) dest = (short)v; return r; }

        /// <summary>Copies count bytes into dest, which is replaced by a larger array when it cannot hold them.</summary>
        public TdrError.ErrorType readBytes(ref byte[] dest, int count)
        {
            if (count < 0)
                return TdrError.ErrorType.TDR_ERR_MINUS_REFER_VALUE;
            if (count > length - position)
                return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
            if (dest == null || dest.Length < count)
                dest = new byte[count];
            Buffer.BlockCopy(beginPtr, position, dest, 0, count);
            position += count;
            return TdrError.ErrorType.TDR_NO_ERROR;
        }

        /// <summary>Reads count bytes of UTF-8 text; a NUL among them ends the string.</summary>
        public TdrError.ErrorType readCString(ref string dest, int count)
        {
            if (count < 0)
                return TdrError.ErrorType.TDR_ERR_MINUS_REFER_VALUE;
            if (count > length - position)
                return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
            int end = Array.IndexOf(beginPtr, (byte)0, position, count);
            dest = Encoding.UTF8.GetString(beginPtr, position, (end < 0 ? position + count : end) - position);
            position += count;
            return TdrError.ErrorType.TDR_NO_ERROR;
        }
    }

    public class TdrTLV
    {
        public enum TdrTLVTypeId
        {
            TDR_TYPE_ID_VARINT = 0,
            TDR_TYPE_ID_1_BYTE = 1,
            TDR_TYPE_ID_2_BYTE = 2,
            TDR_TYPE_ID_4_BYTE = 3,
            TDR_TYPE_ID_8_BYTE = 4,
            TDR_TYPE_ID_LENGTH_DELIMITED = 5,
        }

        public const int TDR_TLV_MAGIC = 0x99;
        public const int TDR_TLV_MAGIC_VARINT = 0xAA;
        public const int TDR_LENGTH_SIZE = 4;
        public const int TLV_FIELD_LENGTH_SIZE = 4;
        public const int TLV_MSG_LENGTH_SIZE = 4;
        /// <summary>The magic byte and the 4-byte total length that start every packed message.</summary>
        public const int TLV_MSG_MIN_SIZE = 1 + TLV_MSG_LENGTH_SIZE;

        /// <summary>A tag holds the field id above four bits of type id.</summary>
        public static uint makeTag(uint fieldId, TdrTLVTypeId typeId)
        {
            return (fieldId << 4) | (uint)typeId;
        }

        public static uint getFieldId(uint tag)
        {
            return tag >> 4;
        }

        public static uint getTypeId(uint tag)
        {
            return tag & 0x0F;
        }

        /// <summary>Steps over the value of a field this reader does not know, by the type in its tag.</summary>
        public static TdrError.ErrorType skipUnknownFields(ref TdrReadBuf srcBuf, TdrTLVTypeId typeId)
        {
            switch (typeId)
            {
                case TdrTLVTypeId.TDR_TYPE_ID_VARINT:
                    ulong v = 0;
                    return srcBuf.readVarUInt64(ref v);
                case TdrTLVTypeId.TDR_TYPE_ID_1_BYTE: return srcBuf.skip(1);
                case TdrTLVTypeId.TDR_TYPE_ID_2_BYTE: return srcBuf.skip(2);
                case TdrTLVTypeId.TDR_TYPE_ID_4_BYTE: return srcBuf.skip(4);
                case TdrTLVTypeId.TDR_TYPE_ID_8_BYTE: return srcBuf.skip(8);
                case TdrTLVTypeId.TDR_TYPE_ID_LENGTH_DELIMITED:
                    int len = 0;
                    var r = srcBuf.readInt32(ref len);
                    return r != TdrError.ErrorType.TDR_NO_ERROR ? r : srcBuf.skip(len);
                default:
                    return TdrError.ErrorType.TDR_ERR_UNKNOWN_TYPE_ID;
            }
        }
    }

    /// <summary>The text a visualize call builds.</summary>
    public class TdrVisualBuf
    {
        private readonly StringBuilder text = new StringBuilder();

        public TdrError.ErrorType sprintf(string format, params object[] args)
        {
            text.AppendFormat(format, args);
            return TdrError.ErrorType.TDR_NO_ERROR;
        }

        public string getVisualBuf()
        {
            return text.ToString();
        }
    }

    public static class TdrBufUtil
    {
        // One level of indent is four spaces; a negative indent prints none.
        private static void printIndent(TdrVisualBuf buf, int indent)
        {
            if (indent > 0)
                buf.sprintf("{0}", new string(' ', 4 * indent));
        }

        /// <summary>Prints a member's name before its nested content, followed by the separator when withSeparator.</summary>
        public static TdrError.ErrorType printVariable(ref TdrVisualBuf buf, int indent, char separator, string name, bool withSeparator)
        {
            printIndent(buf, indent);
            return withSeparator ? buf.sprintf("{0}{1}", name, separator) : buf.sprintf("{0}", name);
        }

        /// <summary>The same for element index of an array member.</summary>
        public static TdrError.ErrorType printVariable(ref TdrVisualBuf buf, int indent, char separator, string name, int index, bool withSeparator)
        {
            return printVariable(ref buf, indent, separator, name + "[" + index + "]", withSeparator);
        }

        public static TdrError.ErrorType printVariable(ref TdrVisualBuf buf, int indent, char separator, string name, string format, params object[] args)
        {
            printIndent(buf, indent);
            buf.sprintf("{0}: ", name);
            buf.sprintf(format, args);
            return buf.sprintf("{0}", separator);
        }

        /// <summary>Starts an array line; the caller prints the elements and the separator.</summary>
        public static TdrError.ErrorType printArray(ref TdrVisualBuf buf, int indent, char separator, string name, long count)
        {
            printIndent(buf, indent);
            return buf.sprintf("{0}[{1}]: ", name, count);
        }

        public static TdrError.ErrorType printString(ref TdrVisualBuf buf, int indent, char separator, string name, ref string str)
        {
            printIndent(buf, indent);
            return buf.sprintf("{0}: {1}{2}", name, str, separator);
        }

        /// <summary>An IPv4 address held as the number read from the wire, first octet highest.</summary>
        public static TdrError.ErrorType printTdrIP(ref TdrVisualBuf buf, int indent, char separator, string name, uint ip)
        {
            printIndent(buf, indent);
            return buf.sprintf("{0}: {1}.{2}.{3}.{4}{5}", name, ip >> 24, (ip >> 16) & 0xFF, (ip >> 8) & 0xFF, ip & 0xFF, separator);
        }

        /// <summary>Turns each unitSize-byte element between host and network byte order.</summary>
        public static void covertBytesOrder(byte[] data, int unitSize)
        {
            if (!BitConverter.IsLittleEndian || unitSize <= 1 || data == null)
                return;
            for (int i = 0; i + unitSize <= data.Length; i += unitSize)
                Array.Reverse(data, i, unitSize);
        }
    }

    public static class TdrDebug
    {
        /// <summary>Notes where an error passed on its way up; only in builds with TDR_DEBUG defined.</summary>
        [Conditional("TDR_DEBUG")]
        public static void tdrTrace()
        {
            Console.Error.WriteLine("tdr: " + new StackFrame(1, true));
        }
    }
}
