/*
 * Component carrying a single public integer score, serialized with its object.
 */
using UnityEngine;
public class PieScore : MonoBehaviour
{
    public int score;
}
