/*
 * Wraps floats and vectors into repeating ranges, clamps unsigned values, checks vectors for NaN
 * and interpolates 2D vectors; the vector overloads apply the float versions to each axis
 * separately.
 */
using UnityEngine;

public static class MathUtils
{
    public static Vector3 WrapSigned(Vector3 value, Vector3 size)
    {
        Vector3 result;
        result.x = WrapSigned(value.x, size.x);
        result.y = WrapSigned(value.y, size.y);
        result.z = WrapSigned(value.z, size.z);
        return result;
    }
    /// <summary>
    /// Wrap value between -n/2 to n/2
    /// </summary>
    /// <param name="value"></param>
    /// <param name="size"></param>
    /// <returns></returns>
    public static float WrapSigned(float value, float size)
    {
        // Rounds value/size to the nearest whole number and subtracts that many sizes, so the
        // result lies in [-size/2, size/2); e.g. value 7, size 10: Floor(0.7 + 0.5) = 1, so 7 - 10
        // = -3.
        return value - Mathf.Floor(value / size + 0.5f) * size;
    }
    /// <summary>
    /// 对三个轴分别去模
    /// </summary>
    /// <param name="value"></param>
    /// <param name="size"></param>
    /// <returns></returns>
    public static Vector3 Wrap(Vector3 value, Vector3 size)
    {
        Vector3 result;
        result.x = Wrap(value.x, size.x);
        result.y = Wrap(value.y, size.y);
        result.z = Wrap(value.z, size.z);
        return result;
    }
    public static bool NANCheck(Vector3 value)
    {
        // True only when no component is NaN.
        return !(float.IsNaN(value.x) || float.IsNaN(value.y) || float.IsNaN(value.z));
    }
    public static float Wrap(float value, float size)
    {
        // Gives a result in [0, size) for positive size; e.g. -3 with size 10: Floor(-0.3) = -1,
        // so -3 + 10 = 7.
        return value - Mathf.Floor(value / size) * size;
    }
    /// <summary>
    /// 退化版的Mathi.Clamp, 此版本不做最大最小的检查，以减少函数体的大小，允许被内联。
    /// </summary>
    /// <param name="value"></param>
    /// <param name="min"></param>
    /// <param name="max"></param>
    /// <returns></returns>
    public static uint Clamp(uint value, uint min, uint max)
    {
        uint result = value;
        // When min exceeds max the later check wins: Clamp(5, 8, 3) first becomes 8, then 3.
        if (result < min)
        {
            result = min;
        }
        if (result > max)
        {
            result = max;
        }
        return result;
    }
    public static Vector2 ToVector2XZ(Vector3 v)
    {
        return new Vector2(v.x, v.z);
    }

    public static Vector2 SlerpVector2(Vector2 a, Vector2 b, float t)
    {
        // On the XZ plane, Vector3.Slerp turns the vector about the Y axis and blends the two
        // lengths.
        Vector3 tmpa = new Vector3(a.x, 0, a.y);
        Vector3 tmpb = new Vector3(b.x, 0, b.y);
        return MathUtils.ToVector2XZ(Vector3.Slerp(tmpa, tmpb, t));
    }
    public static Vector2 LerpVector2(Vector2 a, Vector2 b, float t)
    {
        return Vector2.Lerp(a, b, t);
    }
}
