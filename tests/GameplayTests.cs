using System.Collections.Generic;
using Biped;
using UnityEngine;
using Xunit;

public class GameplayTests
{
    static void AssertNear(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 1e-3f, $"expected {expected}, got {actual}");
    }

    [Fact]
    public void SplineIsSampledAtItsEndsAndMiddle()
    {
        // A symmetric arc from (0,0,0) to (2,0,0) bulging toward +z.
        var spline = new GameObject("spline").AddComponent<Spline>();
        spline.nodes.Add(new SplineNode { position = Vector3.zero, direction = new Vector3(0, 0, 1) });
        spline.nodes.Add(new SplineNode { position = new Vector3(2, 0, 0), direction = new Vector3(2, 0, -1) });

        AssertNear(Vector3.zero, spline.GetLocationAlongSplineAtDistance(0));
        AssertNear(new Vector3(1, 0, 0.75f), spline.GetLocationAlongSplineAtDistance(spline.length / 2));
        AssertNear(Vector3.right, spline.GetTangentAlongSplineAtDistance(spline.length / 2));
        AssertNear(new Vector3(2, 0, 0), spline.GetLocationAlongSplineAtDistance(spline.length));
        AssertNear(new Vector3(1, 0, 0.75f), spline.GetLocationAlongSpline(0.5f));
    }

    static Collision Touch(Collider own, Collider other, Vector3 normal)
    {
        return new Collision { collider = other, relativeVelocity = Vector3.down, contacts = new[] { new ContactPoint { thisCollider = own, otherCollider = other, point = Vector3.zero, normal = normal } } };
    }

    [Fact]
    public void GroundCheckerSortsTheContactsItsCollectorGathered()
    {
        var foot = new GameObject("foot");
        var sole = foot.AddComponent<BoxCollider>();
        var collector = foot.AddComponent<CollisionCollector>();
        var checker = foot.AddComponent<GroundChecker>();
        checker.Init(default(EntityID), 0);
        var ground = new GameObject("ground").AddComponent<BoxCollider>();
        var wall = new GameObject("wall").AddComponent<BoxCollider>();

        foot.SendMessage("OnCollisionEnter", Touch(sole, ground, Vector3.up));
        foot.SendMessage("OnCollisionStay", Touch(sole, wall, Vector3.right));
        collector.Tick(1);
        checker.Tick(1);
        Assert.Equal(2, collector.collisionInfoDict.Count);
        Assert.True(collector.IsSubPartCollided(sole));
        Assert.Equal(GroundCheckerContactType.LAND, checker.contactType);
        Assert.Same(ground, checker.contactCollider);
        Assert.Single(checker.contactCollisionInfoLists[(int)GroundCheckerContactType.WALL]);

        // A step with no contact leaves the foot in the air.
        collector.Tick(2);
        checker.Tick(2);
        Assert.Empty(collector.collisionInfoDict);
        Assert.Equal(GroundCheckerContactType.NONE, checker.contactType);
    }

    [Fact]
    public void CounterSwitchComparesTheCountWithEachCondition()
    {
        var go = new GameObject("counter");
        var counter = go.AddComponent<Counter>();
        var sw = go.AddComponent<CounterSwitch>();
        sw.counter = counter;
        sw.referenceCount = 2;
        // Expected matchTag for counts 1, 2 and 3.
        var expected = new Dictionary<CondType, bool[]>
        {
            [CondType.CondEQ] = new[] { false, true, false },
            [CondType.CondLess] = new[] { true, false, false },
            [CondType.CondLessEq] = new[] { true, true, false },
            [CondType.CondMore] = new[] { false, false, true },
            [CondType.CondMoreEq] = new[] { false, true, true },
        };
        foreach (var pair in expected)
        {
            sw.conditionType = pair.Key;
            for (int count = 1; count <= 3; count++)
            {
                counter.count = count;
                Assert.Equal(pair.Value[count - 1], sw.matchTag);
            }
        }
    }
}
