/*
 * Static builders for procedural meshes, each returning a new Mesh owned by the caller. They make
 * a box centred on the origin with a triangle submesh and an edge-line submesh. They also make a
 * quad spanning -1..1 used as a fullscreen quad, a unit quad, and a double cone.
 */
using UnityEngine;

public class MeshUtil
{
    /// <summary>
    /// Uses 24 vertices, four per face, so each face gets its own flat normal and full 0..1 UVs.
    /// Faces run in the order down, left, front, back, right, up.
    /// </summary>
    public static Mesh CreateBox(float width, float height, float depth)
    {
        Mesh mesh = new Mesh();
        mesh.Clear();

        Vector3 p0 = new Vector3(-width * .5f, -height * .5f, depth * .5f);
        Vector3 p1 = new Vector3(width * .5f, -height * .5f, depth * .5f);
        Vector3 p2 = new Vector3(width * .5f, -height * .5f, -depth * .5f);
        Vector3 p3 = new Vector3(-width * .5f, -height * .5f, -depth * .5f);
        Vector3 p4 = new Vector3(-width * .5f, height * .5f, depth * .5f);
        Vector3 p5 = new Vector3(width * .5f, height * .5f, depth * .5f);
        Vector3 p6 = new Vector3(width * .5f, height * .5f, -depth * .5f);
        Vector3 p7 = new Vector3(-width * .5f, height * .5f, -depth * .5f);

        Vector3[] vertices = {
            p0, p1, p2, p3,
            p7, p4, p0, p3, p4, p5, p1, p0,
            p6, p7, p3, p2, p5, p6, p2, p1, 
            p7, p6, p5, p4
        };

        Vector3 up = Vector3.up;
        Vector3 down = Vector3.down;
        Vector3 front = Vector3.forward;
        Vector3 back = Vector3.back;
        Vector3 left = Vector3.left;
        Vector3 right = Vector3.right;

        Vector3[] normales = {
            down, down, down, down,
            left, left, left, left, 
            front, front, front, front,
            back, back, back, back, 
            right, right, right, right,
            up, up, up, up
        };

        Vector2 _00 = new Vector2(0f, 0f);
        Vector2 _10 = new Vector2(1f, 0f);
        Vector2 _01 = new Vector2(0f, 1f);
        Vector2 _11 = new Vector2(1f, 1f);

        Vector2[] uvs = {
            _11, _01, _00, _10,
            _11, _01, _00, _10,
            _11, _01, _00, _10,
            _11, _01, _00, _10,
            _11, _01, _00, _10,
            _11, _01, _00, _10,
        };

        // Face f owns vertices 4f to 4f+3 and is split into triangles (4f+3, 4f+1, 4f) and (4f+3,
        // 4f+2, 4f+1); for the left face (f=1) that is 7,5,4 and 7,6,5.
        int[] triangles = {
            3, 1, 0,
            3, 2, 1,    
            7, 5, 4,
            7, 6, 5,    
            11, 9, 8,
            11, 10, 9,    
            15, 13, 12,
            15, 14, 13,    
            19, 17, 16,
            19, 18, 17,    
            23, 21, 20,
            23, 22, 21,
        };

        // Pairs of indices for submesh 1 as lines. Indices 0 to 3 are the bottom corners p0 to p3,
        // and 20 to 23 are the top corners p7, p6, p5, p4. The first eight pairs trace the bottom
        // rectangle, the next eight the top one. The last four join p0-p4, p1-p5, p2-p6 and p3-p7,
        // giving all 12 box edges.
        int[] normalList = {
             0, 1, 1, 2, 2, 3, 3, 0, 
             20, 21, 21, 22, 22, 23, 23, 20, 
             0, 23, 1, 22, 2, 21, 3, 20
        };

        mesh.vertices = vertices;
        mesh.normals = normales;
        mesh.uv = uvs;

        mesh.subMeshCount = 2;
        mesh.SetIndices(triangles, MeshTopology.Triangles, 0);
        mesh.SetIndices(normalList, MeshTopology.Lines, 1);

        mesh.RecalculateBounds();
        return mesh;
    }

    /// <summary>
    /// Corners lie at x and y of ±1 with z 0, and v is flipped against y: the corner at (-1, -1)
    /// gets uv (0, 1).
    /// </summary>
    public static Mesh CreateFullscreenQuad()
    {
        Mesh mesh = new Mesh
        {
            vertices = new[]
            {
                new Vector3(-1f, -1f, 0f),
                new Vector3(-1f, 1f, 0f),
                new Vector3(1f, 1f, 0f),
                new Vector3(1f, -1f, 0f)
            },
            uv = new[]
            {
                new Vector2(0f, 1f),
                new Vector2(0f, 0f),
                new Vector2(1f, 0f),
                new Vector2(1f, 1f)
            }
        };
        mesh.SetIndices(new[] { 0, 1, 2, 2, 3, 0 }, MeshTopology.Triangles, 0);
        return mesh;
    }

    /// <summary>
    /// Same layout and UVs as CreateFullscreenQuad, but the corners are at ±0.5, giving a 1×1 quad.
    /// </summary>
    public static Mesh CreateQuad()
    {
        Mesh mesh = new Mesh
        {
            vertices = new[]
            {
                new Vector3(-0.5f, -0.5f, 0f),
                new Vector3(-0.5f, 0.5f, 0f),
                new Vector3(0.5f, 0.5f, 0f),
                new Vector3(0.5f, -0.5f, 0f)
            },
            uv = new[]
            {
                new Vector2(0f, 1f),
                new Vector2(0f, 0f),
                new Vector2(1f, 0f),
                new Vector2(1f, 1f)
            }
        };
        mesh.SetIndices(new[] { 0, 1, 2, 2, 3, 0 }, MeshTopology.Triangles, 0);
        return mesh;
    }

    /// <summary>
    /// Builds three rings of slices+1 vertices: a tip at +height/2, a circle of the given radius at
    /// y 0, and a tip at -height/2. The result is two cones joined at their base. slices must be at
    /// least 1, since the UVs and angle step divide by it. For slices 4: 5 vertices per ring, 15
    /// vertices, 48 indices.
    /// </summary>
    public static Mesh GenerateCone(float radius, float height, int slices)
    {
        int vertexPreLoop = slices + 1;
        int vertices = 3 * vertexPreLoop;
        int indices = 2 * slices * 2 * 3;
        Vector3[] verticesArray = new Vector3[vertices];
        Vector2[] uv = new Vector2[vertices];
        int[] indexArray = new int[indices];

        float halfHeight = height / 2.0f;

        int j = 0;
        for (int i = 0; i < slices + 1; ++i)
        {
            verticesArray[j] = new Vector3(0, halfHeight, 0);
            uv[j] = new Vector2((i * 1.0f) / slices, 0);
            j++;
        }

        float sliceInterval = 2.0f * Mathf.PI / slices;
        // The last vertex repeats the first at 2π so u can reach 1 at the seam.
        for (int i = 0; i < slices + 1; ++i)
        {
            float theta = (i * 1.0f) * sliceInterval;
            float x = Mathf.Cos(theta) * radius;
            float z = Mathf.Sin(theta) * radius;
            verticesArray[j] = new Vector3(x, 0, z);
            uv[j] = new Vector2((i * 1.0f) / slices, 0.5f);
            j++;
        }

        for (int i = 0; i < slices + 1; ++i)
        {
            verticesArray[j] = new Vector3(0, -halfHeight, 0);
            uv[j] = new Vector2((i * 1.0f) / slices, 1.0f);
            j++;
        }

        // Each slice of each layer adds two triangles between ring layer and ring layer+1. Every
        // tip vertex shares one position, so the first triangle of each pair has zero area and
        // only the second spans the slice.
        int k = 0;
        for (int layer = 0; layer < 2; ++layer)
        {
            for (int sliceIndex = 0; sliceIndex < slices; ++sliceIndex)
            {
                indexArray[k++] = layer * vertexPreLoop + sliceIndex;
                indexArray[k++] = layer * vertexPreLoop + sliceIndex + 1;
                indexArray[k++] = (layer + 1) * vertexPreLoop + sliceIndex;
                indexArray[k++] = (layer + 1) * vertexPreLoop + sliceIndex;
                indexArray[k++] = layer * vertexPreLoop + sliceIndex + 1;
                indexArray[k++] = (layer + 1) * vertexPreLoop + sliceIndex + 1;
            }
        }

        Mesh mesh = new Mesh
        {
            vertices = verticesArray,
            uv = uv
        };
        mesh.SetIndices(indexArray, MeshTopology.Triangles, 0);
        // Bounds are fixed, not computed: a 10-unit cube centred on the origin. With RainSystem's
        // values (radius 1, height 10) the mesh spans y -5 to 5, exactly filling the box
        // vertically.
        mesh.bounds = new Bounds(Vector3.zero, Vector3.one * 10f);
        return mesh;
    }
}
