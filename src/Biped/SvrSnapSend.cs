/*
 * Holds an outgoing snapshot buffer, its length, a reliability flag and sequence, acknowledgement
 * and frame fields.
 */
namespace Biped
{
	public struct SvrSnapSend
	{
		public byte[] data;
		public int dataLen;
		public bool Reliable;

		// 可靠传输内部数据
		public uint seq;
		public uint ackSeq;
		public int frame;
	}
}
