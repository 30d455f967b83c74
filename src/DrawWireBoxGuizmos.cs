/*
 * Despite the name, this draws nothing: in Start, also in edit mode, it rewrites the shared mesh's
 * UVs by projecting each vertex's x and z.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DrawWireBoxGuizmos : MonoBehaviour
{
    private void Start()
    {
        Draw();
    }

    public void Draw()
    {
        Mesh mesh = GetComponent<MeshFilter>().sharedMesh;
        Vector3[] vertices = mesh.vertices;

        Vector2[] uv = new Vector2[vertices.Length];
        Bounds b = mesh.bounds;

        for (int i = 0; i < uv.Length; i++)
        {
            // Both coordinates are divided by the bounds' width in x; for example, x 2, z 1 and
            // width 4 give UV (0.5, 0.25). The result changes every object that uses this shared
            // mesh.
            uv[i] = new Vector2(vertices[i].x/b.size.x, vertices[i].z/b.size.x);
        }

        mesh.uv = uv;
    }
}
