/*
 * Network message carrying isPause as an int rather than a bool, serialized the same way in both
 * directions.
 */
using System.Xml.Serialization;

namespace Biped
{
    public class PauseUIMessage : Message
    {
        public PauseUIMessage() : base(NetMsgId.PauseGame,true) { name = "PauseUIMessage";}
        public static PauseUIMessage instance = new PauseUIMessage();
        public int isPause;
        public override void DoEncode(WriteStream stream)
        {
	        stream.WriteInt(isPause);
        }

        public override void DoDecode(ReadStream stream)
        {
	        stream.ReadInt(ref isPause);
        }
    }
}
