using UnityEngine;
using PelbeRa.Decals;

[ExecuteInEditMode]
[RequireComponent(typeof(ProjectionRenderer))]
public class DecalAtlas : MonoBehaviour
{
    public ProjectionRenderer projectionRenderer;
    [Header("Size")]
    public Vector2Int gridSize = Vector2Int.one;
    public int index = 0;
    int lastIndex = -1;


    void Awake()
    {
        projectionRenderer = GetComponent<ProjectionRenderer>();
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Recomputes only on change. lastIndex starts at -1, so the first Update always sets the
        // renderer's tiling.
        if (index != lastIndex)
        {
            float h = 1.0f / gridSize.y;
            float w = 1.0f / gridSize.x;
            Vector2 size = new Vector2(w, h);
            // Cells count left to right from the top row, while UV y grows upward. For a 4x2 grid,
            // index 5 gives offset (0.25, 0).
            Vector2 pos = new Vector2(w * (index % gridSize.x), h * (gridSize.y - 1 - index / gridSize.x));
            projectionRenderer.Tiling = size;
            projectionRenderer.Offset = pos;
            projectionRenderer.UpdateProperties();
            lastIndex = index;
        }

    }
}
