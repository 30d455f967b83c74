/*
 * Evaluates cubic Bezier curves whose four points are the Transform positions held in a
 * BezierPoints value. It returns either a point on the curve or the normalized direction of travel
 * at parameter t. The public point method passes point1, controlPoint1, controlPoint2 and point2
 * to the private weighted overload. The tangent method applies the derivative weights to the same
 * four positions.
 */
using UnityEngine;

public class Bezier : MonoBehaviour
{
    public BezierPoints                 controlPoints;
    public BezierPoints                 avatarPoints;
    int                                 SEGMENT_COUNT = 50;
    int                                 layerOrder;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void DrawCurve()
    {
        
    }

    /// <summary>
    /// 计算出t在两点之间的对应点
    /// </summary>
    /// <param name="t">0-1 比例因子</param>
    /// <param name="p0">启始点</param>
    /// <param name="p1">控制点A</param>
    /// <param name="p2">控制点B</param>
    /// <param name="p3">终点</param>
    private Vector3 CalculateCubicBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
    {
        // The weights u³, 3u²t, 3ut² and t³ always sum to 1. At t = 0.5 they are 0.125, 0.375,
        // 0.375 and 0.125, so the result leans equally toward both control points.
        float u   = 1 - t;
		float t2  = t * t;
		float u2  = u * u;
		float u3  = u2 * u;
		float t3  = t2 * t;

		Vector3 result = (u3) * p0;
		result += (3 * u2 * t) * p1;
		result += (3 * u * t2) * p2;
		result += (t3) * p3;
        
		return result;
    }

    public Vector3 CalculateCubicBezierPoint(BezierPoints bezier, float t)
    {
        return CalculateCubicBezierPoint(t, bezier.point1.position, bezier.controlPoint1.position, bezier.controlPoint2.position, bezier.point2.position);
    }

    public Vector3 BezierTangent(BezierPoints bezier, float t)
    {
        float omt   = 1f - t;
		float omt2  = omt * omt;
		float t2    = t * t;

		// These coefficients are the derivative of the weighted form: -3(1-t)², 3((1-t)²-2(1-t)t),
		// 3(2(1-t)t-t²) and 3t². Normalizing drops the speed, and Unity returns a zero vector
		// where the derivative is near zero.
		Vector3 tangent = bezier.point1.position * 3f * omt2 * -1f;
		tangent += bezier.controlPoint1.position * 3f * (omt2 - 2f * omt * t);
		tangent += bezier.controlPoint2.position * 3f * (2f * omt * t - t2);
		tangent += bezier.point2.position * 3f * t2;

		return tangent.normalized;
    }
}
