/*
 * Network message carrying targetLevel and targetPoint as unsigned ints. Both sides handle them in
 * that order, and a static instance is shared.
 */
using System.Xml.Serialization;

namespace Biped
{
    public class LoadSavePointMessage : Message
    {
        public LoadSavePointMessage() : base(NetMsgId.LoadSavePoint,true) { name = "LoadSavePointMessage";}
        public static LoadSavePointMessage instance = new LoadSavePointMessage();
        public uint targetLevel;
        public uint targetPoint;
        public override void DoEncode(WriteStream stream)
        {
	        stream.WriteUInt(targetLevel);
	        stream.WriteUInt(targetPoint);
        }

        public override void DoDecode(ReadStream stream)
        {
	        stream.ReadUInt(ref targetLevel);
	        stream.ReadUInt(ref targetPoint);
        }
    }
}
