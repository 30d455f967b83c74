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
}
