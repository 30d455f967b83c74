/*
 * Draws a square field of size × size cells in one of two modes chosen by usePrefab. In prefab
 * mode, Start spawns one child per cell, and Update resizes each child every frame to an animated
 * Perlin-noise height. In mesh mode, Start builds one raised-cell mesh, points the material at
 * heightGenerator's height map, allocates two render textures and attaches a command buffer to the
 * generator's camera. Update then rebinds the material and records a blit between the two
 * textures, which runs when that camera renders. usePrefab is read in both Start and Update, and
 * each mode's state exists only if Start ran in that mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class Pintable : MonoBehaviour
{
    [Range(1,100)]
    public int size;
    public GameObject prefab;
    /// <summary>
    /// Children in row-major order, i outer and j inner, so cell (i, j) is at index i * size + j.
    /// Filled only in prefab mode.
    /// </summary>
    private List<GameObject> objs;
    public float speed;
    public Vector2 dir;
    public float maxHeight;
    public float gridSize = 1f;
    public float innerGridSize = 0.9f;
    public float noiseScale;
    public Mesh meshGrid;
    public HeightGenerator heightGenerator;

    public bool usePrefab = true;

    /// <summary>
    /// Pair that swaps roles each frame: the material samples index 0, the blit writes index 1, and
    /// then the two are exchanged.
    /// </summary>
    public RenderTexture[] currentHeightMap;
    Material heightProceduralMat;

    Shader heightProceduralShader;

    public Vector4 lerpValue;

    void Start()
    {
        if (usePrefab)
        {
            objs = new List<GameObject>();
            for (int i = 0; i < size; i++)
            {
                for (var j = 0; j < size; j++)
                {
                    objs.Add(
                        Instantiate(prefab, new Vector3(i * gridSize, 0, j * gridSize), Quaternion.identity,
                            transform)
                    );
                }
            }
        }
        else
        {
            MeshFilter filter = GetComponent<MeshFilter>();

            meshGrid = GenerateMeshGrid();
            filter.mesh = meshGrid;
            var renderer = GetComponent<MeshRenderer>();
            // Until the first Update replaces it, the material samples the generator's map
            // directly, with a fixed UV scale of 1/100 and no offset.
            renderer.material.SetTexture("HeightMap", heightGenerator.heightInfoMap);
            Vector4 uvScaleOffset = new Vector4(1f / 100f, 1f / 100f, 0f, 0f);
            renderer.material.SetVector("_HeightUVScaleOffset", uvScaleOffset);

            float zNear = heightGenerator.Cam.nearClipPlane;
            float zFar = heightGenerator.Cam.farClipPlane;
            float posY = heightGenerator.Cam.transform.position.y;
            float objY = transform.position.y;
            // x and y are the heights, relative to this object, of the far and near planes
            // measured straight down from the camera. For example, camera y 50, near 0.3, far 100
            // and object y 0 give (-50, 49.7).
            Vector4 range = new Vector4(posY - zFar - objY, posY - zNear - objY, 0f, 0f);
            renderer.material.SetVector("_HeightRange", range);

            heightProceduralShader = Shader.Find("Unlit/ProceduralHeightMap");
            heightProceduralMat = new Material(heightProceduralShader);
            currentHeightMap = new RenderTexture[2];
            for (int i = 0; i < currentHeightMap.Length; i++)
            {
                // Each texture takes heightInfoMap's size and format settings, so source, target
                // and sampled map match.
                currentHeightMap[i] = new RenderTexture(heightGenerator.heightInfoMap);
            }
            heightProceduralCmd = new CommandBuffer();
            // Attached once and refilled every frame by ContructHeightProcedural, so its blit runs
            // after opaque geometry whenever that camera renders.
            heightGenerator.Cam.AddCommandBuffer(CameraEvent.AfterForwardOpaque, heightProceduralCmd);

        }
    }

    void ContructHeightProcedural()
    {
        heightProceduralMat.SetVector("lerpValue", lerpValue);
        heightProceduralMat.SetTexture("_TargetHeightMap", heightGenerator.heightInfoMap);


        // Clearing first keeps exactly one blit in the buffer; without it, the camera would replay
        // every earlier frame's blit as well.
        heightProceduralCmd.Clear();
        heightProceduralCmd.Blit(currentHeightMap[0], currentHeightMap[1], heightProceduralMat);

        // The swap happens when the blit is recorded, not when it runs, so this frame's target
        // becomes index 0 and is what UpdateMeshGrid binds next frame.
        RenderTexture temp = currentHeightMap[0];
        currentHeightMap[0] = currentHeightMap[1];
        currentHeightMap[1] = temp;
    }


    /// <summary>
    /// Corners are stored row by row with size + 1 per row; for size 2, corner (1, 2) is 1 * 3 + 2
    /// = 5.
    /// </summary>
    private int GetOutVertexIndex(int i, int j)
    {
        return i * (size + 1) + j;
    }

    private int GetInnerFaceIndex(int i, int j)
    {
        return i * size + j;
    }

    /// <summary>
    /// Builds quads only. Each cell gets one top quad from four inset vertices at y = 1, plus four
    /// side quads joining its edges on the shared y = 0 corner lattice to the matching top edges.
    /// For size 2 that is 9 + 16 = 25 vertices and 4 cells × 5 quads × 4 = 80 indices.
    /// </summary>
    Mesh GenerateMeshGrid()
    {
        var mesh = new Mesh();

        var numTriangles = size * size;
        var num = numTriangles;
        var numQuad = (size + 1) * (size + 1);
        var numOutQuad = numTriangles * 4;

        var numVertices = (numQuad + numOutQuad);

        int numIndex = 5;

        int numIndices = num * numIndex * 4;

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
        
        // With gridSize 1 and innerGridSize 0.9, each top quad spans 0.05 to 0.95 within its cell.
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

        Logger.Assert(offset == numVertices, "invalid offset", this.gameObject);

        var indices = new int[numIndices];
        offset = 0;
        for (int i = 0;i < size; i++)
        {
            for (int j = 0; j < size; j++)
            {
                // Selects this cell's four inset vertices at innerOffset + index * 4, in the order
                // they were written above.
                var index = i * size + j;
                // inner face
                indices[offset++] = innerOffset + index * 4 + 3;
                indices[offset++] = innerOffset + index * 4 + 2;
                indices[offset++] = innerOffset + index * 4 + 1;
                indices[offset++] = innerOffset + index * 4;
                // out outFace; (i, j), (i+1, j), (i+1, j+1), (i, j+1)
                indices[offset++] = GetOutVertexIndex(i, j);
                indices[offset++] = innerOffset + index * 4;
                indices[offset++] = innerOffset + index * 4 + 1;
                indices[offset++] = GetOutVertexIndex(i + 1, j);

                indices[offset++] = GetOutVertexIndex(i + 1, j);
                indices[offset++] = innerOffset + index * 4 + 1;
                indices[offset++] = innerOffset + index * 4 + 2;
                indices[offset++] = GetOutVertexIndex(i + 1, j + 1);

                indices[offset++] = GetOutVertexIndex(i + 1, j + 1);
                indices[offset++] = innerOffset + index * 4 + 2;
                indices[offset++] = innerOffset + index * 4 + 3;
                indices[offset++] = GetOutVertexIndex(i, j + 1);

                indices[offset++] = GetOutVertexIndex(i, j + 1);
                indices[offset++] = innerOffset + index * 4 + 3;
                indices[offset++] = innerOffset + index * 4;
                indices[offset++] = GetOutVertexIndex(i, j);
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
        // Final bounds run from (0, -1000, 0) to (size * gridSize, 1000, size * gridSize).
        Vector3 max = Vector3.one * (size * gridSize);
        max.y = 1000;
        bounds.min = min;
        bounds.max = max;
        mesh.bounds = bounds;
        return mesh;
    }

    void UpdatePrefabGrid()
    {
        for (int i = 0; i < size; i++)
        {
            for (var j = 0; j < size; j++)
            {
                // Noise is sampled per cell index rather than per gridSize step, shifted by the
                // object's world x and z, divided by size and drifted over time by speed * dir.
                var index = new Vector2((transform.position.x + i * 1f) / (float)size, (transform.position.z + j * 1f) / (float)size)
                            + speed * dir * Time.time;
                index *= noiseScale;
                // PerlinNoise returns values near 0 to 1, so heights fall roughly between 0 and
                // maxHeight.
                var value = Mathf.PerlinNoise(index.x, index.y) * maxHeight;
                objs[i * size + j].transform.localScale = new Vector3(gridSize, value, gridSize);
                var pos = objs[i * size + j].transform.localPosition;
                pos.x = i * gridSize;
                pos.z = j * gridSize;
                // Using half the height as y keeps the base at y = 0 for a prefab whose mesh is
                // centred on its pivot.
                pos.y = value / 2f;
                objs[i * size + j].transform.localPosition = pos;
            }
        }
    }

    CommandBuffer heightProceduralCmd = null;

    public void OnPostRender(){
        return ;

    }

    void UpdateMeshGrid()
    {
        var renderer = GetComponent<MeshRenderer>();
        renderer.material.SetTexture("HeightMap", currentHeightMap[0]);
        Vector4 uvScaleOffset = new Vector4(1f / 100f, 1f / 100f, 0f, 0f);
        renderer.material.SetVector("_HeightUVScaleOffset", uvScaleOffset);

        float zNear = heightGenerator.Cam.nearClipPlane;
        float zFar = heightGenerator.Cam.farClipPlane;
        float posY = heightGenerator.Cam.transform.position.y;
        float objY = transform.position.y;
        Vector4 range = new Vector4(posY - zFar - objY, posY - zNear - objY, 0f, 0f);
        renderer.material.SetVector("_HeightRange", range);

        // Must come after the material is given index 0, because this call swaps the pair.
        ContructHeightProcedural();
    }

    // Update is called once per frame
    void Update()
    {
        if (usePrefab)
        {
            UpdatePrefabGrid();
        }
        else
        {
            UpdateMeshGrid();
        }
    }
}
