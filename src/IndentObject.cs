/*
 * Keeps the object in IndentSystem's static list while enabled, and records its starting position
 * so its first stamp trail begins where it woke.
 */
using UnityEngine;

public class IndentObject : MonoBehaviour
{
    public float size;
    public Texture2D brush;
    public Material materail;
    public Vector3 lastPos;
    public bool needDraw;
    public bool calculateCenter;

    private void Awake()
    {
        lastPos = transform.position;
    }

    private void OnEnable()
    {
        IndentSystem.AddIndentObject(this);
    }

    private void OnDisable()
    {
        IndentSystem.RemoveIndentObject(this);
    }
}
