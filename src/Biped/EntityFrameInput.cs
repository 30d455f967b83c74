
/*
 * Per-tick input snapshot for one entity, holding both limbs' sticks and buttons, the camera
 * forward and a quick message, plus its stream serialization. Decode must read fields in exactly
 * the order Encode writes them; tickID, seq and time are not in the stream and keep whatever the
 * receiving struct already holds.
 */
namespace Biped
{
    public struct EntityFrameInput
    {
        public uint entityID;
        public CreatureLimbInputInfo Left_;
        public CreatureLimbInputInfo Right_;

        public UnityEngine.Vector3 cameraForward;
        public int tickID;
        public int seq;
        public int quickMsg;
        public float time;

        public static EntityFrameInput def;

        public void Encode(WriteStream stream)
        {
            stream.WriteUInt(entityID);

            stream.WriteNetVector2(ref Left_._stick);

            stream.WriteNetVector2(ref Right_._stick);

            stream.WriteFloat(Left_.buttonOne, 255);
            stream.WriteFloat(Left_.buttonTwo, 255);
            stream.WriteFloat(Right_.buttonOne, 255);
            stream.WriteFloat(Right_.buttonTwo, 255);

            // Camera forward travels as a NetVector3, and Decode turns it back into a Vector3 with
            // DeQuantize.
            NetVector3 f = new NetVector3(cameraForward);
            stream.WriteNetVector3(ref f);
            stream.WriteInt(quickMsg);

        }

        public void Decode(ReadStream stream)
        {
            stream.ReadUInt(ref entityID);

            stream.ReadNetVector2(ref Left_._stick);

            stream.ReadNetVector2(ref Right_._stick);

            stream.ReadFloat(ref Left_.buttonOne, 255);
            stream.ReadFloat(ref Left_.buttonTwo, 255);
            stream.ReadFloat(ref Right_.buttonOne, 255);
            stream.ReadFloat(ref Right_.buttonTwo, 255);

            NetVector3 f = new NetVector3();

            stream.ReadNetVector3(ref f);
            cameraForward = f.DeQuantize();
            stream.ReadInt(ref quickMsg);


        }
    }
}
