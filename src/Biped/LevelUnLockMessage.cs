/*
 * Network message carrying a single int, UnLockInfo, written and read the same way, with a shared
 * static instance.
 */
using System.Xml.Serialization;

namespace Biped
{
    public class LevelUnLockMessage : Message
    {
        public LevelUnLockMessage() : base(NetMsgId.LevelUnlock,true) { name = "LevelUnLockMessage";}
        public static LevelUnLockMessage instance = new LevelUnLockMessage();
        public int UnLockInfo;
        public override void DoEncode(WriteStream stream)
        {
	        stream.WriteInt(UnLockInfo);
        }

        public override void DoDecode(ReadStream stream)
        {
	        stream.ReadInt(ref UnLockInfo);
        }
    }
}
