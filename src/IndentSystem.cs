/*
 * Builds a top-down map of indents that registered objects press around a moving centre, drawn by
 * a command buffer on this camera. Before each render the buffer is rebuilt: the previous map is
 * faded and scrolled into the current one, then brush quads are stamped along each object's path
 * since last frame, one instanced draw per brush texture. The two render textures then swap, so
 * each result becomes the next frame's history.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

[RequireComponent(typeof(Camera))]
public class IndentSystem : MonoBehaviour
{
    public RawImage showPlane;
    public float range;
    public int size;
    public float fadeSpeed;
    public float minDistance;
    public float indentDepth;
    private Vector3 lastCenter;
    private Vector3 currentCenter;
    [ReadOnly]
    public RenderTexture indentMap;
    [ReadOnly]
    public RenderTexture lastIndentMap;
    public Material fadeMaterial;
    public Material indentMaterial;
    public static List<IndentObject> indentObjects = new List<IndentObject>();

    /// <summary>
    /// Per-brush batch slots, index-aligned across these four lists; they only grow, and slots past
    /// indentInstancesBatchCount are leftovers from earlier frames that get reused.
    /// </summary>
    List<Matrix4x4[]> indentInstancesMatrix = new List<Matrix4x4[]>();
    List<Texture2D> indentInstancesTexture = new List<Texture2D>();
    List<Material> indentInstancesMaterial = new List<Material>();
    List<int> indentInstancesCount = new List<int>();

    static readonly int IndentMapId = Shader.PropertyToID("_Indentmap");
    static readonly int CenterRangeId = Shader.PropertyToID("_centerRange");
    static readonly int IndentMapSizeParamId = Shader.PropertyToID("_IndentMapSizeParam");
    static readonly int MaixTexId = Shader.PropertyToID("_MainTex");
    static readonly int OffsetScaleId = Shader.PropertyToID("_offsetScale");
    /// <summary>
    /// 1023 is the most instances DrawMeshInstanced accepts per call; stamp indices and draw counts
    /// are clamped to it.
    /// </summary>
    static int MaxInstanceCount = 1023;

    private Camera cam;
    public CommandBuffer IndentCommand 
    {
        get
        {
            if (indentCommandBuffer == null)
            {
                indentCommandBuffer = new CommandBuffer();
                indentCommandBuffer.name = "IndentCommand";
            }
            return indentCommandBuffer;
        }
    }
    private CommandBuffer indentCommandBuffer;

    public Camera Cam 
    {
        get
        {
            if (cam == null)
            {
                cam = GetComponent<Camera>();
            }
            return cam;
        }
    }

    Mesh indentMesh;
    private Mesh IndentMesh
    {
        get
        {
            if (indentMesh == null)
            {
                indentMesh = MeshUtil.CreateFullscreenQuad();
            }
            return indentMesh;
        }
    }

    /// <summary>
    /// Loads the stamp material from Resources when none is assigned; each brush batch draws with
    /// its own copy of it.
    /// </summary>
    private Material IndentMaterial
    {
        get
        {
            if (indentMaterial == null)
            {
                var material = Resources.Load("Procedural/Material/Stamp");
                indentMaterial = material as Material;
                Logger.Assert(indentMaterial != null, "invalid indent materail");
            }
            return indentMaterial;
        }
    }

    int indentInstancesBatchCount;

    /// <summary>
    /// Packs a stamp's world y into the quad's z: y from -100 to 100 maps to 0..1, e.g. y 20 gives
    /// 0.6.
    /// </summary>
    const float HeightUnitSize = 100;

    Vector4 indentMapSizeParam;
    /// <summary>
    /// Makes the first rebuild clear both maps to black, so the first fade reads no leftover
    /// texture contents.
    /// </summary>
    bool justStart = true;
    public static void AddIndentObject(IndentObject o)
    {
        indentObjects.Add(o);
    }

    public static void RemoveIndentObject(IndentObject o)
    {
        indentObjects.Remove(o);
    }

    private void Awake()
    {
        // Each map is size by size texels of one half-precision channel spanning 2*range world
        // units, so size must be set before Awake.
        indentMap = new RenderTexture(size, size, 0, RenderTextureFormat.RHalf);
        indentMap.name = "IndentMap";
        lastIndentMap = new RenderTexture(size, size, 0, RenderTextureFormat.RHalf);
        lastIndentMap.name = "LastIndentMap";
        IndentMaterial.enableInstancing = true;
        InitCamera();
        indentMapSizeParam = new Vector4(size, size, 1.0f / size, 1.0f / size);
        justStart = true;
    }
    private void OnDestroy()
    {
        Destroy(indentMap);
        Destroy(lastIndentMap);
    }

    void InitCamera()
    {
        Cam.AddCommandBuffer(CameraEvent.BeforeForwardOpaque, IndentCommand);
    }

    /// <summary>
    /// Snaps x and z down to whole texel widths, truncating toward zero. With range 50 and size 512
    /// a texel is 0.1953125 units, so x 10.3 becomes 52 texels, 10.15625; snapped centres keep each
    /// scroll a whole number of texels.
    /// </summary>
    private Vector3 ToPixelCorrectPosition(Vector3 position)
    {
        float pDis = range * 2 / size;
        position.x = (int)(position.x / pDis) * pDis;
        position.z = (int)(position.z / pDis) * pDis;
        return position;
    }

    /// <summary>
    /// Averages objects flagged calculateCenter; with none flagged it returns lastCenter, so the
    /// map does not scroll.
    /// </summary>
    private Vector3 CalculateCenter() 
    {
        Vector3 center = Vector3.zero;
        int count = 0;
        for (int i = 0; i < indentObjects.Count; ++i) 
        {
            if (indentObjects[i].calculateCenter) 
            {
                center += indentObjects[i].transform.position;
                ++count;
            }
        }
        if (count == 0)
        {
            return lastCenter;
        }
        center /= count;
        return ToPixelCorrectPosition(center);
    }
    private void Update()
    {
        if (showPlane) 
        {
            showPlane.texture = indentMap;
        }
    }


    void ConstructCommandBuffer(CommandBuffer commandBuffer) 
    {
        currentCenter = CalculateCenter();
        // The fade blit is shifted by minus the centre's horizontal move over the map width
        // 2*range, in UV units: range 50 and a 1 unit move in +x give x offset -0.01.
        var delta = currentCenter - lastCenter;
        Vector4 scaleOffset = Vector4.zero;
        scaleOffset.x = -delta.x;
        scaleOffset.y = -delta.z;
        scaleOffset /= range * 2f;
        fadeMaterial.SetVector(OffsetScaleId, scaleOffset);
        fadeMaterial.SetFloat("fadeValue", fadeSpeed);

        Vector4 worldValue = new Vector4(currentCenter.x, currentCenter.z, range, indentDepth);
        commandBuffer.SetGlobalVector(CenterRangeId, worldValue);
        commandBuffer.SetGlobalVector(IndentMapSizeParamId, indentMapSizeParam);
        commandBuffer.SetGlobalTexture(IndentMapId, indentMap);
        if (justStart) 
        {
            commandBuffer.SetRenderTarget(indentMap);
            commandBuffer.ClearRenderTarget(false, true, Color.black);
            commandBuffer.SetRenderTarget(lastIndentMap);
            commandBuffer.ClearRenderTarget(false, true, Color.black);
            justStart = false;
        }
        // This frame's map starts as the previous one, faded and scrolled; stamps are drawn on
        // top.
        commandBuffer.SetRenderTarget(indentMap);
        commandBuffer.ClearRenderTarget(false, true, Color.black);
        commandBuffer.Blit(lastIndentMap, indentMap, fadeMaterial);

        Vector3 vIndentCenter = currentCenter;
        // Identity view and a -1..1 orthographic projection let stamp matrices place quads
        // directly in map space, where ±1 is ±range from the centre.
        commandBuffer.SetViewProjectionMatrices(Matrix4x4.identity, Matrix4x4.Ortho(-1, 1, -1, 1, -1, 1));


        indentInstancesBatchCount = 0;
        for (int i = 0; i < indentObjects.Count; ++i) 
        {
            var o = indentObjects[i];
            Vector3 currentPos = o.transform.position;
            Vector3 lastPos = o.lastPos;

            Vector3 offset = currentPos - vIndentCenter;
            offset.y = 0;
            // Objects beyond range horizontally, or not drawing, only update lastPos, so on return
            // no trail is drawn from a stale position.
            if ((offset.sqrMagnitude) > (range* range) || !o.needDraw)
            {
                o.lastPos = o.transform.position;
                continue;
            }
            // Finds the batch for this brush texture; a new brush takes the next slot, resets its
            // count, and creates a material copy and matrix array only the first time that slot
            // exists.
            int index = -1;
            for (int indentIndex = 0; indentIndex < indentInstancesBatchCount; ++indentIndex) 
            {
                if (indentInstancesTexture[indentIndex] == o.brush)
                {
                    index = indentIndex;
                    break;
                }
            }
            if (index == -1) 
            {
                indentInstancesBatchCount++;
                index = indentInstancesBatchCount - 1;
                if (indentInstancesBatchCount > indentInstancesTexture.Count)
                {
                    indentInstancesTexture.Add(o.brush);
                    indentInstancesCount.Add(0);
                }
                else 
                {
                    indentInstancesTexture[index] = o.brush;
                    indentInstancesCount[index] = 0;
                }
                if (indentInstancesMaterial.Count <= index)
                {
                    indentInstancesMaterial.Add(new Material(IndentMaterial));
                }
                if (indentInstancesMatrix.Count <= index)
                {
                    indentInstancesMatrix.Add(new Matrix4x4[MaxInstanceCount]);
                }
            }
            // direction
            Vector3 dir = currentPos - lastPos;
            dir.y = 0;
            float scale = o.size / range;
            float distance = dir.magnitude;
            // Path length is capped at range; with minDistance zero or less, stamps are 0.02 units
            // apart.
            distance = Mathf.Min(distance, range);
            var unitSizeDis = minDistance;
            if (unitSizeDis <= 0) 
            {
                unitSizeDis = 0.02f;
            }
            // E.g. 0.05 units of travel at spacing 0.02 gives 2 stamps, at 0.02 and 0.04 along the
            // path, plus a final one at the current position.
            int stepCount = (int)(distance / unitSizeDis);
            
            // Moves faster than 10 units per second stamp nothing this frame; lastPos still moves
            // to the current position.
            if (distance <= 10.0 * Time.deltaTime) 
            {
                Vector3 step = Vector3.zero;
                if (stepCount > 0 ) 
                {
                    step = dir.normalized;
                }
                // Start is the current position moved back by the capped distance, keeping the
                // current y since dir has no vertical part.
                Vector3 startPos = currentPos;
                startPos -= step * distance;
                int drawCount = stepCount + 1;
                var matrix = Matrix4x4.Scale(Vector3.one * scale);
                for (int stepIndex = 0; stepIndex < stepCount; ++stepIndex) 
                {
                    startPos += step * unitSizeDis;

                    var pos = startPos;
                    // x and y come from the offset over range, z from height; indices past the
                    // array end collapse onto slot 1022.
                    var offsetPos = (pos - vIndentCenter) / range;
                    int offsetIndex = Mathf.Min(MaxInstanceCount - 1, indentInstancesCount[index] + stepIndex);
                    indentInstancesMatrix[index][offsetIndex] = Matrix4x4.Translate(
                                        new Vector3(offsetPos.x, offsetPos.z, startPos.y / HeightUnitSize * 0.5f + 0.5f)) * matrix;
                }
                Vector3 cPos = offset / range;
                Vector3 tmpPos = startPos;
                int curretIndex = Mathf.Min(MaxInstanceCount - 1, indentInstancesCount[index] + stepCount);
                indentInstancesMatrix[index][curretIndex] = Matrix4x4.Translate(
                                        new Vector3(cPos.x, cPos.z, tmpPos.y / HeightUnitSize * 0.5f + 0.5f)) * matrix;

                indentInstancesCount[index] += drawCount;
            }
            o.lastPos = o.transform.position;
        }
        Logger.Assert(indentInstancesCount.Count == indentInstancesTexture.Count, "");
        // Material textures are read when the buffer runs, so each batch needs its own material or
        // all would draw the last brush.
        for (int index = 0; index < indentInstancesBatchCount; ++index) 
        {
            var texture = indentInstancesTexture[index];
            indentInstancesMaterial[index].SetTexture(MaixTexId, texture);
            commandBuffer.DrawMeshInstanced(IndentMesh, 0, indentInstancesMaterial[index], 0,
                                indentInstancesMatrix[index], Mathf.Min(MaxInstanceCount, indentInstancesCount[index]));
        }

        // The map written this frame becomes the fade source for the next rebuild, and lastCenter
        // records where it was centred.
        RenderTexture temp = indentMap;
        indentMap = lastIndentMap;
        lastIndentMap = temp;

        lastCenter = currentCenter;
    }

    private void OnPreRender()
    {
        // Reads the field directly, relying on Awake's InitCamera having created the buffer
        // through IndentCommand.
        indentCommandBuffer.Clear();
        ConstructCommandBuffer(indentCommandBuffer);
    }
}
