/*
 * Network message carrying a user id, a quick chat message id and a show time. The float goes
 * through the same 500 argument when written and read, and the field order must match in both
 * methods.
 */
using System.Xml.Serialization;

namespace Biped
{
    public class QuickChatMessage : Message
    {
	    public QuickChatMessage() : base(NetMsgId.QuickChat,true) { name = "QuickChatMessage";}
	    public static QuickChatMessage instance = new QuickChatMessage();
        public uint userID;
	    public uint quickChatMessageID;
	    public float showTime;
        public override void DoEncode(WriteStream stream)
        {
	        stream.WriteUInt(userID);
	        stream.WriteUInt(quickChatMessageID);
	        stream.WriteFloat(showTime , 500);
        }

        public override void DoDecode(ReadStream stream)
        {
	        stream.ReadUInt(ref userID);
	        stream.ReadUInt(ref quickChatMessageID);
	        stream.ReadFloat(ref showTime , 500);
        }
    }
}
