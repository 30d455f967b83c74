/*
 * Requires a MeshRenderer on its object; Start and Update are empty.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class FaceExpression : MonoBehaviour
{
    void Start ()
    {
    }

    void Update ()
    {
    }
}
