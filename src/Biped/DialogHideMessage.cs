/*
 * Network message whose only payload is handleID, written and read as an int, with a shared static
 * instance.
 */
using System.Xml.Serialization;

namespace Biped
{
    public class DialogHideMessage : Message
    {
        public DialogHideMessage() : base(NetMsgId.DialogHide,true) { name = "DialogHideMessage";}
        public static DialogHideMessage instance = new DialogHideMessage();
        public int handleID;
        public override void DoEncode(WriteStream stream)
        {
	        stream.WriteInt(handleID);
        }

        public override void DoDecode(ReadStream stream)
        {
	        stream.ReadInt(ref handleID);
        }
    }
}
