/*
 * Fills the area of this object's box collider with grass. Each grassScale-sized cell whose pixels
 * show alpha in terrainInfoMap and grey in heightMap gets an instance of the grass prefab, and the
 * cell's world matrix is stored so command buffers can draw one mesh instanced. Awake sets this up
 * in order: collider, bounds, population, then material parameters, because population and the
 * material both read bounds. All instances and the instanced draws share one material copy,
 * created lazily. GrassSystem switches the whole set on or off through CullAll.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
[ExecuteInEditMode]
public class GrassGroup : MonoBehaviour
{
    [Range(0.0f, 1.0f)]
    public float shadow_factor = 1.0f;
    public float grassScale;
    BoxCollider boxCollider;
    public Texture2D terrainInfoMap;
    public Texture2D grassDiffuse;
    public TextureSizeType terrainTexSize;
    Material grassMat;
    public List<GameObject> grasses;
    Matrix4x4[] grassesMatrix;
    public GameObject grassPrefab;
    public GameObject grassPrefabLow;
    /// <summary>
    /// Quality levels 0 and 1 use the low prefab. Both the material copy and the instanced mesh
    /// come from whichever prefab this returns when they are first fetched.
    /// </summary>
    GameObject m_GrassPrefab { get { return QualitySettings.GetQualityLevel() < 2 ? grassPrefabLow : grassPrefab; } }
    public float grassWidth;
    public float grassHeight;
    public float grassYOffset;
    public float grassXDistanceWeight;
    public Color grassHUE;
    public Texture2D heightMap;

    Vector3 matchSize;

    const string GrassTag = "Grass";
    GameObject grassRoot;
    Mesh grassMesh;

    public bool culled;
    [ReadOnly]
    public Bounds bounds;
    [Header("Debug")]
    public bool dynamicUpdate;

    void Awake()
    {
        // A BoxCollider on this object is required; every bounds calculation reads it.
        boxCollider = GetComponent<BoxCollider>();
        grasses = new List<GameObject>();
        grassMat = GetGrassMat();

        if (terrainInfoMap)
        {
            // Widths other than 128, 256, 512 or 1024 map to TS_DEFAULT.
            terrainTexSize = GetTextureSizeType(terrainInfoMap.width);
        }

        // 清除子节点
        foreach (var mr in gameObject.GetComponentsInChildren<MeshRenderer>())
        {
            // DestroyImmediate is used because the component also runs in edit mode, where Destroy
            // cannot be called.
            DestroyImmediate(mr.gameObject);
        }

        // Must come before PopulateGrass and RefleshGrassMat, which both read bounds.
        RefleshBound();
        // 填充草
        PopulateGrass();
        RefleshGrassMat();

        // The collider only supplies a size, so it is left off afterwards.
        boxCollider.enabled = false;
    }

    private void RefleshBound()
    {
        // Unity reports an empty Collider.bounds for a disabled collider, so it is switched on
        // just long enough to read the box.
        if (!boxCollider.enabled)
        {
            boxCollider.enabled = true;
        }
        bounds = GetBounds();
        boxCollider.enabled = false;
    }

    void Update()
    {
    }

    /// <summary>
    /// Compares distance in the horizontal plane only, by moving each instance to the center's
    /// height. Example: center (0,5,0) and instance (3,0,4) give 5, which is hidden when
    /// visibleRange is 5 because the test is strict.
    /// </summary>
    public void Culling(Vector3 center, float visibleRange)
    {
        List<GameObject> gs = grasses;

        for (int i = 0; i < gs.Count; i++)
        {
            Vector3 pos = gs[i].transform.position;
            pos.y = center.y;

            float dis = Vector3.Distance(center, pos);
            gs[i].SetActive(dis < visibleRange);
        }
    }

    public void CmdGBufferGenerate(CommandBuffer cmd)
    {
        DrawInstancedBatches(cmd, 0);

    }

    public void CmdShadowGenerate(CommandBuffer cmd)
    {
        DrawInstancedBatches(cmd, 1);
    }

    /// <summary>
    /// DrawMeshInstanced takes at most 1023 matrices per call, so 2500 instances draw as 1023, 1023
    /// and 454. PopulateGrass must have run first so grassesMatrix and grassMesh exist.
    /// </summary>
    private void DrawInstancedBatches(CommandBuffer cmd, int pass)
    {
        const int maxBatch = 1023;
        for (int start = 0; start < grassesMatrix.Length; start += maxBatch)
        {
            int count = Mathf.Min(maxBatch, grassesMatrix.Length - start);
            var batch = new Matrix4x4[count];
            System.Array.Copy(grassesMatrix, start, batch, 0, count);
            cmd.DrawMeshInstanced(grassMesh, 0, GetGrassMat(), pass, batch, count);
        }
    }

    #region Debug

    TextureSizeType GetTextureSizeType(int textureSize)
    {
        switch (textureSize)
        {
            case 128:
                return TextureSizeType.TS_128;
            case 256:
                return TextureSizeType.TS_256;
            case 512:
                return TextureSizeType.TS_512;
            case 1024:
                return TextureSizeType.TS_1024;
            default:
                return TextureSizeType.TS_DEFAULT;
        }

    }

    /// <summary>
    /// Rounds the x and z extents up to whole cells and leaves y unchanged. Example: x extent 10
    /// with grassScale 3 gives ceil(3.33)=4 cells, so 12.
    /// </summary>
    public Vector3 GetMatchSize()
    {
        var min = boxCollider.bounds.min;
        var size = boxCollider.bounds.max - min;

        int width = Mathf.CeilToInt(size.z / grassScale);
        int height = Mathf.CeilToInt(size.x / grassScale);
        return new Vector3(grassScale * height, size.y, grassScale * width);
    }

    public Bounds GetBounds()
    {
        var size = default(Bounds);
        var min = boxCollider.bounds.min;
        var max = boxCollider.bounds.max;
        size.min = min;
        size.max = min + GetMatchSize();
        return size;
    }

    /// <summary>
    /// Maps the world xz of both points into 0..1 across bounds, turns that into a pixel rectangle
    /// clamped to the map, and reads that rectangle from both maps. Example: bounds x from 0 to 12
    /// on a 128-wide map with from.x 3 and to.x 6 gives columns 32 to 64. Both textures must be
    /// readable for GetPixels.
    /// </summary>
    public bool InGrass(Vector3 from,Vector3 to)
    {
        var bounds = this.bounds;
        if (terrainInfoMap && heightMap)
        {
            Vector2 rScale = new Vector2(1 / bounds.size.x, 1 / bounds.size.z);
            Vector2 rOffset = new Vector2(-bounds.min.x / bounds.size.x, -bounds.min.z / bounds.size.z);

            var muminUV = new Vector2(from.x * rScale.x + rOffset.x, from.z * rScale.y + rOffset.y);
            var maxUV = new Vector2(to.x * rScale.x + rOffset.x, to.z * rScale.y + rOffset.y);

            Vector2 uvMin = new Vector2(Mathf.FloorToInt(muminUV.x * terrainInfoMap.width), Mathf.FloorToInt(muminUV.y * terrainInfoMap.height));
            Vector2 uvMax = new Vector2(Mathf.FloorToInt(maxUV.x * terrainInfoMap.width), Mathf.FloorToInt(maxUV.y * terrainInfoMap.height));
            uvMin.x = Mathf.Max(uvMin.x,0);
            uvMin.y = Mathf.Max(uvMin.y, 0);
            uvMax.x = Mathf.Min(uvMax.x, terrainInfoMap.width);
            uvMax.y = Mathf.Min(uvMax.y, terrainInfoMap.height);

            Vector2 box = new Vector2(uvMax.x - uvMin.x, uvMax.y - uvMin.y);
            // A rectangle that is empty or inverted after clamping, such as one lying wholly
            // outside the map, gives false.
            if (box.x >0 && box.y > 0 )
            {
                Color[] cs = terrainInfoMap.GetPixels((int)uvMin.x, (int)uvMin.y, (int)box.x, (int)box.y);
                Color[] hs = heightMap.GetPixels((int)uvMin.x, (int)uvMin.y, (int)box.x, (int)box.y);
                for (int i = 0; i < cs.Length; i++)
                {
                    if (cs[i].a > 0)
                    {
                        // Index i is the same texel in both arrays because both reads use the same
                        // rectangle. A cell counts only where terrainInfoMap has alpha and the
                        // height texel is grey.
                        if (hs[i].r == hs[i].g && hs[i].r == hs[i].b)
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Reads a single texel with the same world-to-UV mapping. Unlike the range overload, it does
    /// not check that terrainInfoMap is set.
    /// </summary>
    public bool InGrass(Vector3 pos)
    {
        var bounds = this.bounds;

        Vector2 rScale = new Vector2(1 / bounds.size.x, 1 / bounds.size.z);
        Vector2 rOffset = new Vector2(-bounds.min.x / bounds.size.x, -bounds.min.z / bounds.size.z);

        var scaleOffset = new Vector2(pos.x * rScale.x + rOffset.x, pos.z * rScale.y + rOffset.y);
        var c = terrainInfoMap.GetPixel(Mathf.FloorToInt(scaleOffset.x * terrainInfoMap.width), Mathf.FloorToInt(scaleOffset.y * terrainInfoMap.height));
        return c.a > 0;
    }

    public void RefleshGrassMat()
    {
        GetGrassMat().SetTexture("TerrainInfoMap", terrainInfoMap);

        // The same scale and offset as InGrass, so the shader maps world xz onto the terrain info
        // map exactly as population did.
        Vector4 terrainUVScaleOffset = new Vector4(1 / bounds.size.x, 1 / bounds.size.z, -bounds.min.x / bounds.size.x, -bounds.min.z / bounds.size.z);
        GetGrassMat().SetVector("_TerrainUVScaleOffset", terrainUVScaleOffset);

        Vector4 posScaleOffset = Vector4.zero;
        posScaleOffset.x = grassScale;
        posScaleOffset.y = grassScale;

        Vector4 heightRange = Vector4.zero;
        // The height range comes from the y extent of bounds.
        heightRange.x = bounds.min.y;
        heightRange.y = bounds.max.y;

        GetGrassMat().SetVector("_PosScaleOffset", posScaleOffset);
        GetGrassMat().SetVector("_HeightRange", heightRange);

        Vector4 grassInfo = new Vector4(grassWidth, grassHeight, grassYOffset, grassXDistanceWeight);
        GetGrassMat().SetVector("_GrassInfo", grassInfo);

        GetGrassMat().SetTexture("HeightMap", heightMap);
        GetGrassMat().SetTexture("GrassDiffuse", grassDiffuse);
        GetGrassMat().SetColor("_HueVariation", grassHUE);
    }

    /// <summary>
    /// grasses must already exist, which Awake ensures.
    /// </summary>
    public void ClearGrass()
    {
        foreach (var item in grasses)
        {
            DestroyImmediate(item);
        }
        grasses.Clear();

        if (grassRoot != null)
            DestroyImmediate(grassRoot);
    }

    public Material GetGrassMat()
    {
        if (grassMat == null)
        {
            // The copy is made once per group. Every instance and every instanced draw then shares
            // it, so material changes reach all grass in the group.
            grassMat = new Material(m_GrassPrefab.GetComponent<MeshRenderer>().sharedMaterial);
        }

        return grassMat;
    }

    /// <summary>
    /// The culled flag and the root's active state are set independently of each other.
    /// </summary>
    public void CullAll(bool culling, bool enable)
    {
        culled = culling;
        if (grassRoot != null)
        {
            grassRoot.SetActive(enable);
        }
    }

    /// <summary>
    /// Loops i over rows along z and j over columns along x. Each cell is tested over its own
    /// square and, on a hit, gets an instance at height 0. shadow_factor builds up an accumulator:
    /// with 0.25, the sums run 0.25, 0.5, 0.75, 1.0, so every fourth instance casts shadows and the
    /// sum drops back by 1.
    /// </summary>
    public void PopulateGrass()
    {
        // 清除草地
        ClearGrass();


        { 
            grassRoot = new GameObject("grassRoot");
            grassRoot.transform.parent = transform;
            grassRoot.transform.localPosition = Vector3.zero;
            grassRoot.transform.localRotation = Quaternion.identity;
            // DontSave keeps the generated root out of saved scenes.
            grassRoot.hideFlags = HideFlags.DontSave;

            var bounds = this.bounds;

            int width = Mathf.CeilToInt(bounds.size.z / grassScale);
            int height = Mathf.CeilToInt(bounds.size.x / grassScale);

            Vector3 grassPosOffset = new Vector3(grassScale, 0, grassScale);
            float shadowcount = 0f;
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    Vector3 grassPos = bounds.min + new Vector3(j * grassScale, 0, i * grassScale);
                    if (InGrass(grassPos, grassPos + grassPosOffset))
                    {
                        var g = Instantiate(m_GrassPrefab, new Vector3(grassPos.x,0, grassPos.z), Quaternion.identity);
                        g.hideFlags = HideFlags.HideAndDontSave;
                        g.tag =GrassTag;
                        g.layer = LayerMask.NameToLayer("GrassSystem");
                        g.transform.parent = grassRoot.transform;
                        var mr = g.GetComponent<MeshRenderer>();
                        mr.material = GetGrassMat();
                        shadowcount += shadow_factor;
                        if (shadowcount < 1.0f)
                            mr.shadowCastingMode = ShadowCastingMode.Off;
                        else
                        {
                            mr.shadowCastingMode = ShadowCastingMode.On;
                            shadowcount -= 1.0f;
                        }
                        mr.receiveShadows = false;
                        grasses.Add(g);
                    }
                }
            }

            // Taken once after creation, so instances moved later are still drawn at their old
            // positions.
            grassesMatrix = new Matrix4x4[grasses.Count];
            for (int i = 0; i < grassesMatrix.Length; i++)
            {
                grassesMatrix[i] = grasses[i].transform.localToWorldMatrix;
            }

            grassMesh = m_GrassPrefab.GetComponent<MeshFilter>().sharedMesh;
        }

        // Runs again so the material sees the current textures and bounds after a rebuild.
        RefleshGrassMat();
    }

    /// <summary>
    /// Converts terrainTexSize back to a pixel count; TS_DEFAULT and any other value give 128.
    /// </summary>
    public int TerrainSize
    {
        get
        {
            switch (terrainTexSize)
            {
                case TextureSizeType.TS_128:
                    return 128;
                case TextureSizeType.TS_256:
                    return 256;
                case TextureSizeType.TS_512:
                    return 512;
                case TextureSizeType.TS_1024:
                    return 1024;
                default:
                    return 128;
            }
        }
    }

    #endregion
}
