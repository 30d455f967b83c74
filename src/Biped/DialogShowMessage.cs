/*
 * Network message carrying nine dialog fields, which DoEncode writes and DoDecode reads back in
 * the same field order. Any change to the order or to a field's type must be made in both methods,
 * or every later field is misread.
 */
using System.Xml.Serialization;

namespace Biped
{
    public class DialogShowMessage : Message
    {
        public DialogShowMessage() : base(NetMsgId.DialogShow,true) { name = "DialogShowMessage";}
        public static DialogShowMessage instance = new DialogShowMessage();
        public int handleID;
        public int alignment;
        public string content;
        public int creatureVoice;
        public string mood;
        public float displayInterval;
        public bool shakeTag;
        public bool autoFinish;
        public bool isBig;
        public override void DoEncode(WriteStream stream)
        {
	        stream.WriteInt(handleID);
	        stream.WriteInt(alignment);
	        stream.WriteString(content);
	        stream.WriteInt(creatureVoice);
	        stream.WriteString(mood);
	        // This 500 argument has to match the one passed to ReadFloat in DoDecode.
	        stream.WriteFloat(displayInterval , 500);
	        stream.WriteBool(shakeTag);
	        stream.WriteBool(autoFinish);
	        stream.WriteBool(isBig);
        }

        public override void DoDecode(ReadStream stream)
        {
	        stream.ReadInt(ref handleID);
	        stream.ReadInt(ref alignment);
	        stream.ReadString(ref content);
	        stream.ReadInt(ref creatureVoice);
	        stream.ReadString(ref mood);
	        stream.ReadFloat(ref displayInterval , 500);
	        stream.ReadBool(ref shakeTag);
	        stream.ReadBool(ref autoFinish);
	        stream.ReadBool(ref isBig);
        }
    }
}
