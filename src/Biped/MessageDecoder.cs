/*
 * Turns received byte buffers into Message objects. The header is read first, and a compressed
 * wrapper has its payload unzipped into the shared compression buffer and then decoded again, so
 * the caller gets the inner message. Packet bunch messages go to the BunchManager, whose result
 * replaces the decoded message. Each call restarts the shared decode stream, so any earlier read
 * position is lost.
 */
using UnityEngine;
using System.IO;
using System.IO.Compression;

namespace Biped
{
	public class MessageDecoder
	{
		public ReadStream decodeStream = new ReadStream();
		public ZlibMessage compress = new ZlibMessage();
		public BunchManager bunch_;
		public MessageDecoder()
		{
			bunch_ = new BunchManager(this);
		}
        public void ResetBunchManager()
        {
            bunch_.ResetBunchManager(this);
        }
        /// <summary>
        /// Reads only the header; decodeStream is left positioned just after it.
        /// </summary>
        public MsgHead PeekHead(ref byte[] data, int len)
		{
			decodeStream.Start(ref data, len);
			MsgHead head = new MsgHead();
			head.Decode(decodeStream);
			return head;
		}
		public Message UnCompressMessage()
		{
			try {
				int size = 0;
				using (var inMs = new MemoryStream(compress.zipBuffer, 0, compress.dataLen))
				{
					using (GZipStream zipStream = new GZipStream(inMs, CompressionMode.Decompress))
					{
						int cnt = 0; 
						// Reads in chunks of at most 1024 bytes until the output buffer is full or
						// the gzip stream ends.
						while (size < compress.unzipBuffer.Length && (cnt = zipStream.Read(compress.unzipBuffer, size, System.Math.Min(1024, compress.unzipBuffer.Length - size))) > 0)
							size += cnt;
						// A full buffer with at least one byte still unread means the data would
						// not fit, so this throws; the catch below logs it and returns null.
						if (size >= compress.unzipBuffer.Length && zipStream.ReadByte() != -1)
							throw new InvalidDataException("uncompressed data exceeds buffer size");
					}
				}
				compress.readSteam.Start(ref compress.unzipBuffer, size);
			}
			catch (System.Exception e) {
				Debug.LogWarning("Error Decompresss message: " + e.Message);
				return null;
			}
			return DeCodeMessage(compress.readSteam);
		}

		public Message DeCodeMessage(ReadStream stream)
		{
			MsgHead head = new MsgHead();
			head.Decode(stream);
			// Decoding recurses through UnCompressMessage, so a compressed message holding another
			// compressed message is unwrapped again.
			if (head.msgId == NetMsgId.ZlibMessage)
			{
				compress.DoDecode(stream);
				return UnCompressMessage();
			}

			Message msg = Message.CreateMessage(head.msgId, true);
			if (msg != null)
			{
				msg.head = head;
				msg.DoDecode(stream);
			}
			if (msg.head.msgId == NetMsgId.PacketBunch)
				msg = bunch_.RecvBunch(msg as BunchMessage);

			return msg;
		}

		public Message DeCodeMessage(ref byte[] data, int len)
		{
			decodeStream.Start(ref data, len);
			return DeCodeMessage(decodeStream);
		}
	}
}
