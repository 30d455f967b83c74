using Biped;
using Xunit;

public class NetMessageTests
{
    [Fact]
    public void MessageEncoderOutputDecodesToEqualFields()
    {
        CameraChangeMessage msg = Message.CreateMessage(NetMsgId.CameraSync) as CameraChangeMessage;
        msg.head.sendSeq = 9;
        msg.changeList.Add(new CameraChange { entityId = 42, Priority = -3, time = 1.5f });
        byte[] buf = new byte[4096];
        int len = new MessageEncoder().EncodeMessage(msg, ref buf);
        CameraChangeMessage back = new MessageDecoder().DeCodeMessage(ref buf, len) as CameraChangeMessage;
        Assert.Equal(9u, back.head.sendSeq);
        CameraChange c = Assert.Single(back.changeList);
        Assert.Equal((42u, -3, 1.5f), (c.entityId, c.Priority, c.time));
    }

    [Fact]
    public void ALeaveMessageDecodesAsTheStopThatDropsThePeer()
    {
        byte[] buf = new byte[4096];
        int len = new MessageEncoder().EncodeMessage(new LeaveMessage(), ref buf);
        Assert.IsType<StopMessage>(new MessageDecoder().DeCodeMessage(ref buf, len));
    }
}
