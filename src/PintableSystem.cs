/*
 * Tiles the ground with chunks that share one generated grid mesh, and drives their materials from
 * a height map held by a HeightGenerator camera. Awake runs Init, which captures the map and
 * builds the mesh once. Init then either adopts the PintableChunk children already present or, if
 * there are none, spawns chunkRawCount × chunkRawCount chunks from pintablePrefab. Every Update
 * rewrites each chunk's material with the camera-derived UV mapping, height range, cell sizes,
 * noise, wave and surface values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PintableSystem : MonoBehaviour
{
    public int chunkRawCount;
    public Vector3 center;

    public float gridSize = 1f;
    public float innerGridRatio = 0.9f;
    public bool bevel = true;
    public float bevelGridRatio = 0.99f;
    public GameObject pintablePrefab;

    /// <summary>
    /// Filled only by Init; UpdateMaterial walks it every frame, so Init must run first.
    /// </summary>
    List<PintableChunk> chunks;

    public int PintableChunkGridRawCount = 64;
    /// <summary>
    /// Chunk spacing in world units; the default 64 cells of size 1 give 64.
    /// </summary>
    public float ChunkSize
    {
        get
        {
            return gridSize * PintableChunkGridRawCount;
        }
    }

    public Mesh gridMesh;

    public HeightGenerator heightGenerator;

    public Material pintableMat;

    Material heightProceduralMat;
    Shader heightProceduralShader;
    public Vector4 lerpValue;

    public Texture2D noiseMap;
    
    public Vector4 waveValue;
    
    public Color albedoColor;
    
    [Range(0f,1f)]
    public float smoothness;
    
    [Range(0f, 1f)]
    public float metallic;

    public void Awake() {
        Init();
    }

    public void Init() {
        // Capture runs before any chunk is set up, and only when a generator is assigned.
        if(heightGenerator) {
            heightGenerator.Capture();
        }
        // Built with unit cells (gridSize argument 1) and PintableChunkGridRawCount cells per
        // side, then assigned to every chunk.
        gridMesh =
            GenerateMeshGrid(
                PintableChunkGridRawCount,
                bevel,
                1f,
                innerGridRatio,
                bevelGridRatio,
                100000f
            );

        chunks = new List<PintableChunk>();
        
        var items = GetComponentsInChildren<PintableChunk>();;
        for (int i = 0; i < items.Length; i++)
        {
            InitPintable(items[i]);
            chunks.Add(items[i]);

        }

        // Spawning happens only when no chunk children were found, so existing children keep their
        // own positions.
        if (chunks.Count <= 0)
        {
            for (int i = 0; i < chunkRawCount; i++)
            {
                for (int j = 0; j < chunkRawCount; j++)
                {
                    var obj = InitPintable(i, j);
                    chunks.Add(obj);
                }
            }
        }
        heightProceduralShader = Shader.Find("Unlit/ProceduralHeightMap");
        heightProceduralMat = new Material(heightProceduralShader);
    }

    PintableChunk InitPintable(int i, int j)
    {
        var instant = Instantiate(pintablePrefab, transform);
        var chunk = instant.GetComponent<PintableChunk>();
        // Chunk (i, j) sits at (ChunkSize * i, 0, ChunkSize * j) locally; with ChunkSize 64, chunk
        // (2, 1) is at (128, 0, 64).
        chunk.transform.localPosition = new Vector3(ChunkSize * i, 0f, ChunkSize * j);
        chunk.SetMesh(gridMesh);
        return chunk;
    }

    void InitPintable(PintableChunk chunk)
    {
        chunk.SetMesh(gridMesh);
    }

    private int GetOutVertexIndex(int i, int j, int size)
    {
        // Corners are stored row by row with size + 1 per row; for size 64, corner (1, 0) is 65.
        return i * (size + 1) + j;
    }

    private int GetInnerFaceIndex(int i, int j, int size)
    {
        return i * size + j;
    }

    /// <summary>
    /// Lays out a corner lattice at y = 0 and an inset top ring per cell at y = 1. With bevel, it
    /// adds a second per-cell ring at y = 2, inset by bevelGridSize. Without bevel, each cell has
    /// five quads: the top plus four sides from the corners. With bevel it has nine, where four
    /// bridge the bevel ring and the top, and four bridge the corners and the bevel ring. For size
    /// 64 with bevel that is 4225 + 16384 + 16384 = 36993 vertices and 4096 × 9 × 4 = 147456
    /// indices.
    /// </summary>
    Mesh GenerateMeshGrid(int size, bool bevel, float gridSize, float innerGridSize, float bevelGridSize, float maxHeight)
    {
        var mesh = new Mesh();

        var numTriangles = size * size;
        var numQuad = (size + 1) * (size + 1);
        // 内底面，外侧面
        var numOutQuad = numTriangles * 4;

        var numVertices = (numQuad + numOutQuad);

        // 外底面
        if (bevel)
        {
            // The bevel ring adds four unshared vertices per cell.
            numVertices += numOutQuad;
        }
        int numIndex = 5;
        if (bevel)
        {
            // One top quad, four bevel-to-top quads and four corner-to-bevel quads.
            numIndex = 9;
        }


        int numIndices = numTriangles * numIndex * 4;

        var vertices = new Vector3[numVertices];

        int offset = 0;

        for (int i = 0;i < size + 1; i++)
        {
            for (var j = 0; j < size + 1; j++)
            {
                vertices[offset++] = new Vector3(i * gridSize, 0, j * gridSize);
            }
        }

        var innerOffset = offset;
        Logger.Assert(innerOffset == numQuad);
        
        var inner1Offset = (gridSize - innerGridSize) / 2f;
        var inner2Offset = gridSize - inner1Offset;
        for (int i = 0; i < size; i++)
        {
            for (int j = 0; j < size; j++)
            {
                vertices[offset++] = new Vector3(i * gridSize + inner1Offset, 1,  j * gridSize + inner1Offset);
                vertices[offset++] = new Vector3(i * gridSize + inner2Offset, 1, j * gridSize + inner1Offset);
                vertices[offset++] = new Vector3(i * gridSize + inner2Offset, 1, j * gridSize + inner2Offset);
                vertices[offset++] = new Vector3(i * gridSize + inner1Offset, 1, j * gridSize + inner2Offset);
            }
        }
        // Bevel vertices start right after the inset ones, at innerOffset + size * size * 4.
        var bevelOffset = offset;
        Logger.Assert(innerOffset + size * size * 4 == bevelOffset, "");


        // bevel
        if (bevel)
        {
            // With gridSize 1 and bevelGridSize 0.99, the ring spans 0.005 to 0.995, just inside
            // the cell edge and outside the 0.05 to 0.95 top.
            var bevel1Offset = (gridSize - bevelGridSize) / 2f;
            var bevel2Offset = gridSize - bevel1Offset;
            for (int i = 0; i < size; i++)
            {
                for (int j = 0; j < size; j++)
                {
                    vertices[offset++] = new Vector3(i * gridSize + bevel1Offset, 2, j * gridSize + bevel1Offset);
                    vertices[offset++] = new Vector3(i * gridSize + bevel2Offset, 2, j * gridSize + bevel1Offset);
                    vertices[offset++] = new Vector3(i * gridSize + bevel2Offset, 2, j * gridSize + bevel2Offset);
                    vertices[offset++] = new Vector3(i * gridSize + bevel1Offset, 2, j * gridSize + bevel2Offset);
                }
            }
        }

        Logger.Assert(offset == numVertices, "invalid offset", this.gameObject);

        var indices = new int[numIndices];
        offset = 0;
        for (int i = 0;i < size; i++)
        {
            for (int j = 0; j < size; j++)
            {
                var index = i * size + j;
                // inner face
                indices[offset++] = innerOffset + index * 4 + 3;
                indices[offset++] = innerOffset + index * 4 + 2;
                indices[offset++] = innerOffset + index * 4 + 1;
                indices[offset++] = innerOffset + index * 4;


                // innerEdge and outerEdge hold one band's upper and lower rings. The side code
                // after the bevel block always stitches outerEdge to innerEdge.
                int[] innerEdge = new int[]{
                    innerOffset + index * 4, innerOffset + index * 4 + 1,innerOffset + index * 4 + 2, innerOffset + index * 4 + 3,
                };
                int[] outerEdge = new int[]{
                    GetOutVertexIndex(i, j, size), GetOutVertexIndex(i + 1, j, size),GetOutVertexIndex(i + 1, j + 1, size), GetOutVertexIndex(i, j + 1, size)
                };
               
                if (bevel)
                {
                     // First band: the bevel ring stands in as the outer edge against the inset
                     // top.
                     outerEdge[0] = bevelOffset + index * 4;
                     outerEdge[1] = bevelOffset + index * 4 + 1;
                     outerEdge[2] = bevelOffset + index * 4 + 2;
                     outerEdge[3] = bevelOffset + index * 4 + 3;

                        indices[offset++] = outerEdge[0];
                        indices[offset++] = innerEdge[0];
                        indices[offset++] = innerEdge[1];
                        indices[offset++] = outerEdge[1];


                        indices[offset++] = outerEdge[1];
                        indices[offset++] = innerEdge[1];
                        indices[offset++] = innerEdge[2];
                        indices[offset++] = outerEdge[2];

                        indices[offset++] = outerEdge[2];
                        indices[offset++] = innerEdge[2];
                        indices[offset++] = innerEdge[3];
                        indices[offset++] = outerEdge[3];

                        indices[offset++] = outerEdge[3];
                        indices[offset++] = innerEdge[3];
                        indices[offset++] = innerEdge[0];
                        indices[offset++] = outerEdge[0];

                    // Shifts the rings outward: the bevel ring becomes the inner edge and the
                    // corner lattice the outer edge, so the code below emits the corner-to-bevel
                    // band.
                    for (int m = 0; m < 4; m++)
                    {
                        innerEdge[m] = outerEdge[m];
                    }

                    outerEdge[0] = GetOutVertexIndex(i, j, size);
                    outerEdge[1] = GetOutVertexIndex(i + 1, j, size);
                    outerEdge[2] = GetOutVertexIndex(i + 1, j + 1, size);
                    outerEdge[3] = GetOutVertexIndex(i, j + 1, size);
                }
                // Without bevel, this band joins the corners directly to the inset top.
                indices[offset++] = outerEdge[0];
                indices[offset++] = innerEdge[0];
                indices[offset++] = innerEdge[1];
                indices[offset++] = outerEdge[1];


                indices[offset++] = outerEdge[1];
                indices[offset++] = innerEdge[1];
                indices[offset++] = innerEdge[2];
                indices[offset++] = outerEdge[2];

                indices[offset++] = outerEdge[2];
                indices[offset++] = innerEdge[2];
                indices[offset++] = innerEdge[3];
                indices[offset++] = outerEdge[3];

                indices[offset++] = outerEdge[3];
                indices[offset++] = innerEdge[3];
                indices[offset++] = innerEdge[0];
                indices[offset++] = outerEdge[0];
            }
        }
        mesh.subMeshCount = 1;
        mesh.SetVertices(new List<Vector3>(vertices));
        mesh.SetIndices(indices, MeshTopology.Quads, 0);

        var bounds = new Bounds();
        bounds.min = Vector3.zero;
        bounds.max = Vector3.one * maxHeight;

        Vector3 min = Vector3.zero;
        min.y = -1000;
        // The footprint uses size alone, matching unit cells; for size 64 it runs from (0, -1000,
        // 0) to (64, 1000, 64).
        Vector3 max = Vector3.one * size;
        max.y = 1000;
        bounds.min = min;
        bounds.max = max;
        mesh.bounds = bounds;
        return mesh;
    }
    
    void ContructHeightProcedural()
    {
        heightProceduralMat.SetVector("lerpValue", lerpValue);
        heightProceduralMat.SetTexture("_TargetHeightMap", heightGenerator.heightInfoMap);
    }

    public void UpdateMaterial()
    {
        // orthographicSize is half the view height, so size is the full height in world units
        // covered by the capture camera.
        var size = heightGenerator.Cam.orthographicSize * 2f;
        center = heightGenerator.Cam.transform.position;
        for (int i = 0; i < chunks.Count; i++)
        {
            // GetMaterial returns the chunk's renderer.material, so each chunk's own material
            // instance is written.
            var renderer = chunks[i].GetMaterial();

            renderer.SetTexture("HeightMap", heightGenerator.heightInfoMap);
            var scale = 1f / size;
            // For a coordinate mapped as x * scale + offset, this puts camera x - size/2 at 0 and
            // camera x + size/2 at 1. With size 64 and camera x 100, scale is 1/64 and offset is
            // -1.0625, so x = 68 maps to 0.
            Vector2 offset = new Vector2(
                -(heightGenerator.Cam.transform.position.x - size / 2f) * scale,
                -(heightGenerator.Cam.transform.position.z - size / 2f) * scale
                );
            Vector4 uvScaleOffset = new Vector4(scale, scale, offset.x, offset.y);
            renderer.SetVector("_HeightUVScaleOffset", uvScaleOffset);

            float zNear = heightGenerator.Cam.nearClipPlane;
            float zFar = heightGenerator.Cam.farClipPlane;
            float posY = heightGenerator.Cam.transform.position.y;
            float objY = chunks[i].transform.position.y;
            // x and y are the far- and near-plane heights below the camera, relative to this
            // chunk. z is the cell size and w the inset top size, for example 1 and 0.9.
            Vector4 range = new Vector4(posY - zFar - objY, posY - zNear - objY, 
                gridSize, gridSize * innerGridRatio);
            renderer.SetVector("_SizeRange", range);
            
            renderer.SetTexture("_NoiseMap", noiseMap);
            renderer.SetVector("_Wave", waveValue);
            renderer.SetVector("_center", center);
            renderer.SetColor("_Color", albedoColor);
            renderer.SetFloat("_Glossiness", smoothness);
            renderer.SetFloat("_Metallic", metallic);
        }

        // Only sets the procedural material's properties; nothing here renders with it.
        ContructHeightProcedural();
    }


    public void Update()
    {
        // Runs every frame and reads heightGenerator without a null check, so one must be
        // assigned.
        UpdateMaterial();
    }

}
