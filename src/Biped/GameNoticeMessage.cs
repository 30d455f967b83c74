/*
 * Network message with three int fields, serialized in a fixed order and exposed through a shared
 * static instance.
 */
using System.Xml.Serialization;

namespace Biped
{
    public class GameNoticeMessage : Message
    {
        public GameNoticeMessage() : base(NetMsgId.GameNotice,true) { name = "GameNoticeMessage";}
        public static GameNoticeMessage instance = new GameNoticeMessage();
        public int TrainNoticeType;
        public int Express1;
        public int Express2;
        /// <summary>
        /// Zeroes all three fields so the shared instance can be refilled without carrying values
        /// from its last use.
        /// </summary>
        public void Reset()
        {
            TrainNoticeType = 0;
            Express1 = 0;
            Express2 = 0;
        }
        public override void DoEncode(WriteStream stream)
        {
	        stream.WriteInt(TrainNoticeType);
	        stream.WriteInt(Express1);
	        stream.WriteInt(Express2);
        }

        public override void DoDecode(ReadStream stream)
        {
	        stream.ReadInt(ref TrainNoticeType);
	        stream.ReadInt(ref Express1);
	        stream.ReadInt(ref Express2);
        }
    }
}
