using Biped;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one world per process, so tests that drive it must not run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class UnityCoreTests
{
    public UnityCoreTests()
    {
        EngineHost.Reset();
    }

    [Fact]
    public void StartRunsBeforeFirstUpdate()
    {
        var target = new GameObject("Target");
        var follower = new GameObject("Follower");
        follower.transform.position = new Vector3(3, 0, 0);
        follower.AddComponent<FollowMain>().trans_Obj = target.transform;

        EngineHost.RunFrame(0.02f);  // Start takes the offset, Update keeps it
        target.transform.position = new Vector3(5, 0, 0);
        EngineHost.RunFrame(0.02f);

        Assert.Equal(8f, follower.transform.position.x, 4);
    }

    [Fact]
    public void FixedStepsCountAndDestroyTakesEffectAtEndOfFrame()
    {
        var go = new GameObject("Debris");
        go.AddComponent<SelfDestroy>().destructionFrame = 2;

        EngineHost.RunFrame(0.05f);  // two fixed steps: counts 0 -> 2
        Assert.True(go != null);
        EngineHost.RunFrame(0.05f);  // the next step asks for the destroy; the object goes at the end of the frame
        Assert.True(go == null);
        Assert.False(go);
    }

    [Fact]
    public void ReachingTargetClonesEffectAndDestroysItselfAndSource()
    {
        var target = new GameObject("Target");
        var source = new GameObject("Source");
        var particle = new GameObject("Particle");
        particle.transform.position = new Vector3(0.1f, 0, 0);
        var absorb = particle.AddComponent<AbsorbEffect>();  // its curves are filled as serialized fields
        absorb.absorbFX = new GameObject("FX");
        absorb.threshold = 0.5f;
        absorb.Initialize(target.transform, source);

        EngineHost.RunFrame(0.02f);

        Assert.NotNull(GameObject.Find("FX(Clone)"));
        Assert.True(particle == null && source == null);
    }

    [Fact]
    public void JsonUtilityReadsTableRows()
    {
        var reader = new LevelDataTableReader();
        reader.LoadSheetData("[{\"id\":1,\"levelId\":101,\"strLevelSceneName\":\"Level01\",\"bShowLevel\":true,\"fMovieStayTime\":2.5}," +
                             "{\"id\":2,\"levelId\":102,\"bShowLevel\":false}]");

        LevelDataTableItem row = reader.GetLevelSheetData_byID(101);
        Assert.Equal("Level01", row.strLevelSceneName);
        Assert.Equal(2.5f, row.fMovieStayTime);
        Assert.Equal(2, reader.GetLevelDataLength());
        Assert.Equal(1, reader.GetDisplayLevelDataLength());
    }
}
