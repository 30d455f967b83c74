using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

public class ToolsJobsTests
{
    // Job 19: the 60 Hz clock the level drives each frame, and the tick timers and loopers built on it.
    [Fact]
    public void ClockGivesDueTicksAndBlend()
    {
        TimeCounter.Init();
        Assert.Equal(2, TimeCounter.Update(0.02f));
        Assert.Equal(0.2f, TimeCounter.MixValue, 3);
        Assert.Equal(0, TimeCounter.Update(0.01f));
        Assert.Equal(0.8f, TimeCounter.MixValue, 3);
        TimeCounter.ClientInit(600);
        Assert.Equal(10f, TimeCounter.TotalTime, 3);
        TimeCounter.Init();

        var pingPong = new TimeLooper { loopType = LooperType.LT_PINGPANG, phaseTickCount = 10, phaseRatio = 1f };
        Assert.Equal(7, pingPong.GetTickOffset(13));
        var timer = new TickTimer();
        timer.Reset(120);
        for (int i = 0; i < 60; i++)
            timer.Tick();
        Assert.Equal(1f, timer.RemainTime, 3);
    }

    // Job 20: snapshot queue, pools, request signing and gzip.
    [Fact]
    public void BuffersKeepOrderAndOwners()
    {
        var ring = new RingBuffer<StringBuilder>(2);
        var a = new StringBuilder("a");
        Assert.True(ring.Write(a) && ring.Write(new StringBuilder("b")));
        Assert.False(ring.Write(new StringBuilder("c")));
        Assert.True(ring.Read(out var first));
        Assert.Same(a, first);

        var seq = new SequenceBuffer<int>(8);
        Assert.Equal(3, seq.Insert(11));
        Assert.Equal(-1, seq.Insert(3));
        Assert.True(seq.Exists(11));
        Assert.Equal(3, seq.Find(11));

        var seq32 = new SequenceBuffer32<object>(16);
        seq32.Insert(4);
        seq32.Insert(9);
        Assert.Equal(10u, seq32.GetSequence());
        seq32.Insert(39);
        Assert.Equal(-1, seq32.Insert(23));
        Assert.Equal(8, seq32.Insert(24));
    }

    [Fact]
    public void Md5AndGzipRoundTrip()
    {
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5Helper.EncryptString("abc"));
        var raw = Encoding.UTF8.GetBytes("level level level");
        var packed = raw.Compress();
        Assert.Equal(new byte[] { 0x1f, 0x8b }, packed.Take(2));
        Assert.Equal(raw, packed.Decompress());
    }

    // Job 21: math and mesh helpers.
    [Fact]
    public void MathAndMeshHelpers()
    {
        Assert.Equal(-3f, MathUtils.WrapSigned(7f, 10f));
        Assert.Equal(7f, MathUtils.Wrap(-3f, 10f));
        Assert.Equal(3u, MathUtils.Clamp(1, 5, 3));

        var box = MeshUtil.CreateBox(1, 1, 1);
        Assert.Equal(24, box.vertices.Length);
        Assert.Equal(36, box.triangles.Length);
        var cone = MeshUtil.GenerateCone(1, 2, 128);
        Assert.Equal(387, cone.vertices.Length);
        Assert.Equal(1536, cone.triangles.Length);

        var points = PoissonDiskGenerator.PoissonDiskSampling(0.2f, 30);
        Assert.NotEmpty(points);
        Assert.All(points, p => Assert.True(p.x >= 0 && p.x < 1 && p.y >= 0 && p.y < 1));
        for (int i = 0; i < points.Count; i++)
            for (int j = i + 1; j < points.Count; j++)
                Assert.True(Vector2.Distance(points[i], points[j]) >= 0.2f);
    }

    // Job 15: a level-editor save file's '#'-separated Base64 sections.
    [Fact]
    public void EditorSaveSectionsAreSplit()
    {
        byte[][] data = null;
        EditorLevelLoader.LoadFromStr("AAEC#AwQ=", d => data = d);
        Assert.Equal(new byte[] { 0, 1, 2 }, data[0]);
        Assert.Equal(new byte[] { 3, 4 }, data[1]);
        EditorLevelLoader.LoadFromStr("not base64!#x", d => data = d);
        Assert.Null(data);
    }
}
