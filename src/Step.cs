/*
 * Moves source toward target by the absolute value of step, never past target.
 */
using UnityEngine;

public static class Step
{
    public static float CastFloat(float source, float target, float step)
    {
        return (target <= source) ? Mathf.Max(source - Mathf.Abs(step), target) : Mathf.Min(source + Mathf.Abs(step), target);
    }
}
