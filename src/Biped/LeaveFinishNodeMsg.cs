/*
 * Message with no payload; the id given to the base constructor is its whole content.
 */
using System.Xml.Serialization;

namespace Biped
{
    public class LeaveFinishNodeMsg : Message
    {
	    public LeaveFinishNodeMsg() : base(NetMsgId.LeaveFinisNode,true) { name = "LeaveFinishNodeMsg";}
	    public static LeaveFinishNodeMsg instance = new LeaveFinishNodeMsg();
    }
}
