/*
 * Serializes a message header and body into the caller's buffer and returns how many bytes were
 * written. When the encoded size passes BunchQueue.BUNCHSIZE, the encoded bytes are gzipped and
 * the buffer is rewritten as a compressed wrapper that keeps the original header but carries the
 * ZlibMessage id.
 */
using UnityEngine;
using System.IO;
using System.IO.Compression;

namespace Biped {
	public class MessageEncoder
	{
		public WriteStream encodeStream = new WriteStream();
		public ZlibMessage compress = new ZlibMessage();

		public int EncodeMessage(Message msg, ref byte[] dstBuffer)
		{
			encodeStream.Start(dstBuffer, dstBuffer.Length);
			msg.head.Encode(encodeStream);
			msg.DoEncode(encodeStream);

			if (encodeStream.DataLen() > BunchQueue.BUNCHSIZE)
			{
				CompressMessage(ref msg.head, dstBuffer, encodeStream.DataLen());
				encodeStream.Start(dstBuffer, dstBuffer.Length);
				compress.head.Encode(encodeStream);
				compress.DoEncode(encodeStream);
			}

			return encodeStream.DataLen();
		}

		public void CompressMessage(ref MsgHead head, byte[] data, int len)
		{
			compress.head = head;
			compress.head.msgId = NetMsgId.ZlibMessage;
			using (MemoryStream msOut = new MemoryStream())
			{
					using (GZipStream zipStream = new GZipStream(msOut, CompressionLevel.Fastest, true))
					{
						zipStream.Write(data, 0, len);
					}
					compress.dataLen = (int)msOut.Length;
					// GetBuffer exposes the whole backing array, which may be longer than the
					// data, so only dataLen bytes are copied.
					System.Buffer.BlockCopy(msOut.GetBuffer(), 0, compress.zipBuffer, 0, compress.dataLen);

			}
		}
	}
}
