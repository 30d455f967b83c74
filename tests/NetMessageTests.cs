using Biped;
using UnityEngine;
using Xunit;

public class NetMessageTests
{
    [Fact]
    public void NetQuaternionKeepsRotationWithinItsPrecision()
    {
        Quaternion q = Quaternion.Euler(30f, -140f, 75f);
        Quaternion back = NetQuaternion.Quantize(q).Dequantize();
        Assert.True(Quaternion.Angle(q, back) < 0.1f);
    }
}
