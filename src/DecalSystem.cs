/*
 * Acts as a scene-wide singleton that holds the live decals and regroups them by texture every
 * frame. Update pushes the global wet level and rebuilds the batches. Later, when a DecalRenderer
 * camera is about to render, ConstructDecalCmd records those batches into that camera's buffer.
 * Diffuse decals go into GBuffer0 and wet decals into a temporary single-channel target. Each
 * batch is drawn as one instanced draw of a unit box.
 */
using UnityEngine;
using UnityEngine.Rendering;

using System.Collections.Generic;

[ExecuteInEditMode]
public class DecalSystem : MonoBehaviour
{
    public List<Decal> decals;
    public List<DecalDiffuseBatch> diffuseDecalBatches;
    public List<DecalWetBatch> wetDecalBatches;

    private Shader diffuseDecalShader;
    private Shader wetDecalShader;
  
    private Mesh box;
    private Mesh fullscreen;

    private static readonly int WetBufferId = Shader.PropertyToID("_WetBuffer");
    private static readonly int SpecularCopyBufferId = Shader.PropertyToID("_SpecularCopyBuffer");
    private static readonly int NormalCopyBufferId = Shader.PropertyToID("_NormalCopyBuffer");
    private static readonly int WetLevelId = Shader.PropertyToID("_WetLevel");

    [Range(0, 1)]
    public float WetLevel;

    private static DecalSystem m_Instance;
    public static DecalSystem Instance
    {
        get { return m_Instance; }
    }

    void Awake()
    {
        // The system that wakes last becomes the instance that decals register with.
        m_Instance = this;
        this.decals = new List<Decal>();
        diffuseDecalBatches = new List<DecalDiffuseBatch>();
        wetDecalBatches = new List<DecalWetBatch>();
        box = MeshUtil.CreateBox(1, 1, 1);
        fullscreen = MeshUtil.CreateFullscreenQuad();

        diffuseDecalShader = Shader.Find("Decal/DecalDiffuse");
        wetDecalShader = Shader.Find("Decal/DecalWet");

        // Decals enabled before this Awake had no instance to register with, so existing ones are
        // gathered here. AddDecal skips any decal that is already listed.
        Decal[] decals = FindObjectsOfType<Decal>();
        for (int i = 0; i < decals.Length; ++i)
        {
            AddDecal(decals[i]);
        }
    }

    void ClearBatch()
    { 
        for (int i = 0; i < wetDecalBatches.Count; ++i)
        {
            wetDecalBatches[i].Destroy();
        }
        wetDecalBatches.Clear();

        for (int i = 0; i < diffuseDecalBatches.Count; ++i)
        {
            diffuseDecalBatches[i].Destroy();
        }
        diffuseDecalBatches.Clear();
    }

    void Update()
    {
        UpdateProperty();
        UpdateDecalBatch();
    }

    void UpdateProperty()
    {
        Shader.SetGlobalFloat(WetLevelId, WetLevel);
    }

    void UpdateDecalBatch()
    {
        // Batches and their materials are destroyed and rebuilt every frame, so a change to a
        // decal's type or texture takes effect on the next Update.
        ClearBatch();

        var diffuseMap = new Dictionary<Texture2D, DecalDiffuseBatch>();
        var wetMap = new Dictionary<Texture2D, DecalWetBatch>();

        // For example, decals A and B using texture T and decal C using texture U give two diffuse
        // batches: T holds A and B, and U holds C. That makes two draw calls.
        for (int i = 0; i < decals.Count; ++i)
        {
            var decal = decals[i];
            switch (decal.type)
            {
                case DecalType.DT_Diffuse:
                    // A decal without a texture joins no batch. Here continue moves on to the next
                    // decal rather than only leaving the switch.
                    if (decal.diffuse == null)
                        continue;

                    DecalDiffuseBatch batch1 = null;
                    if (!diffuseMap.TryGetValue(decal.diffuse, out batch1))
                    {
                        batch1 = new DecalDiffuseBatch(diffuseDecalShader, decal.diffuse);
                        batch1.diffuse = decal.diffuse;
                        diffuseDecalBatches.Add(batch1);
                        diffuseMap[decal.diffuse] = batch1;
                    }
                    batch1.decals.Add(decal);
                    break;
                case DecalType.DT_Wet:
                    if (decal.wetMask == null)
                        continue;

                    DecalWetBatch batch2 = null;
                    if (!wetMap.TryGetValue(decal.wetMask, out batch2))
                    {
                        batch2 = new DecalWetBatch(wetDecalShader, decal.wetMask);
                        batch2.wetMask = decal.wetMask;
                        wetDecalBatches.Add(batch2);
                        wetMap[decal.wetMask] = batch2;
                    }
                    batch2.decals.Add(decal);
                    break;
            }
        }
    }

    public void AddDecal(Decal decal)
    {
        // Decals call this from both Start and OnEnable, so the check keeps each decal listed only
        // once.
        if (!decals.Contains(decal))
        {
            decals.Add(decal);
        }
    }

    public void RemoveDecal(Decal decal)
    {
        decals.Remove(decal);
    }

    void ConstructDiffuseDecalCmd(CommandBuffer decalCommandBuffer)
    {
        if (diffuseDecalBatches.Count == 0)
        {
            return;
        }

        RenderTargetIdentifier renderTargetId = BuiltinRenderTextureType.GBuffer0;
        // Colour is written to GBuffer0 while the camera's own depth buffer stays bound, so the
        // boxes draw against the scene's depth.
        decalCommandBuffer.SetRenderTarget(renderTargetId, BuiltinRenderTextureType.CameraTarget);

        for (int i = 0; i < diffuseDecalBatches.Count; ++i)
        {
            var batch = diffuseDecalBatches[i];

            // Each decal contributes one world matrix, in batch order, which places and scales one
            // instance of the unit box.
            Matrix4x4[] mat = new Matrix4x4[batch.decals.Count];
            for (int j = 0; j < batch.decals.Count; ++j)
            {
                var decal = batch.decals[j];
                mat[j] = decal.transform.localToWorldMatrix;
            }
            decalCommandBuffer.DrawMeshInstanced(box, 0, batch.material, 0, mat);
        }
    }

    void ConstructWetDecalCmd(CommandBuffer cmd)
    {
        if (wetDecalBatches.Count == 0)
        {
            return;
        }

        // A width and height of -1 request a temporary texture at the camera's full pixel size.
        int size = -1;

        cmd.GetTemporaryRT(WetBufferId, size, size, 24, FilterMode.Point, RenderTextureFormat.R8, RenderTextureReadWrite.Linear, 1);
        cmd.SetRenderTarget(WetBufferId, BuiltinRenderTextureType.CameraTarget); 
        // Only colour is cleared to zero, which leaves the camera depth intact for the wet boxes.
        cmd.ClearRenderTarget(false, true, new Color(0, 0, 0, 0));

        for (int i = 0; i < wetDecalBatches.Count; ++i)
        {
            var batch = wetDecalBatches[i];

            Matrix4x4[] mat = new Matrix4x4[batch.decals.Count];
            for (int j = 0; j < batch.decals.Count; ++j)
            {
                var decal = batch.decals[j];
                mat[j] = decal.transform.localToWorldMatrix;
            }
            cmd.DrawMeshInstanced(box, 0, batch.material, 0, mat);
        }
    }

    public void ConstructDecalCmd(DecalRenderer renderer)
    {
        CommandBuffer cmd = renderer.Cmd;
        // The buffer stays attached to the camera, so it is emptied before it is refilled;
        // otherwise commands from every frame would pile up. Diffuse decals are recorded before
        // wet ones.
        cmd.Clear();

        ConstructDiffuseDecalCmd(cmd);

        ConstructWetDecalCmd(cmd);
    }

 }
