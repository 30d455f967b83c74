/*
 * Static registry of probe groups: adding skips duplicates, removal ignores absent entries, and
 * GetAllSquares returns the list itself, so callers see later changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class SquareLightProbeSystem : MonoBehaviour
{
    static List<SquareLightProbeGroup> squares = new List<SquareLightProbeGroup>();

    public static void AddSquare(SquareLightProbeGroup square)
    {
        if (!squares.Contains(square))
        {
            squares.Add(square);
        }
    }


    public static void RemoveSquare(SquareLightProbeGroup square)
    {
        if (squares.Contains(square))
        {
            squares.Remove(square);
        }
    }

    public static List<SquareLightProbeGroup> GetAllSquares()
    {
        return squares;
    }

}
