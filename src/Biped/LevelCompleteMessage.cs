/*
 * Network message reporting level results in nine fields, written and read in identical order.
 * Both float fields use the same 500 argument on each side.
 */
using System.Xml.Serialization;

namespace Biped
{
    public class LevelCompleteMessage : Message
    {
	    public LevelCompleteMessage() : base(NetMsgId.LevelComplete,true) { name = "LevelCompleteMessage";}
	    public static LevelCompleteMessage instance = new LevelCompleteMessage();
        public int useTick;
	    public bool bMainLevelComplete;
	    public bool bTrainingLevelComplete;
	    public int levelBadgeNum;
	    public int avgMatch;
	    public float stayTime;
	    public int DeadTimes;
	    public float BeaconValue;
	    public int LevelID;
        /// <summary>
        /// Changing the order, type or count of any write here needs the matching change in
        /// DoDecode, or every field after it is misread.
        /// </summary>
        public override void DoEncode(WriteStream stream)
        {
	        stream.WriteInt(useTick);
	        stream.WriteBool(bMainLevelComplete);
	        stream.WriteBool(bTrainingLevelComplete);
	        stream.WriteInt(levelBadgeNum);
	        stream.WriteInt(avgMatch);
	        stream.WriteFloat(stayTime , 500);
	        stream.WriteInt(DeadTimes);
	        stream.WriteFloat(BeaconValue , 500);
	        stream.WriteInt(LevelID);
        }

        public override void DoDecode(ReadStream stream)
        {
	        stream.ReadInt(ref useTick);
	        stream.ReadBool(ref bMainLevelComplete);
	        stream.ReadBool(ref bTrainingLevelComplete);
	        stream.ReadInt(ref levelBadgeNum);
	        stream.ReadInt(ref avgMatch);
	        stream.ReadFloat(ref stayTime , 500);
	        stream.ReadInt(ref DeadTimes);
	        stream.ReadFloat(ref BeaconValue , 500);
	        stream.ReadInt(ref LevelID);
        }
    }
}
