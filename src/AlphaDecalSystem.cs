/*
 * Keeps a singleton list of enabled receivers and, whenever Render is called for a camera,
 * re-records that camera's command buffer. The buffer draws each visible receiver's mesh with a
 * depth-writing material into a given render texture after the G-buffer pass. Buffers are kept per
 * camera in AlphaDepthCmd and reused. ClearCmdBuffer detaches them but keeps them for later reuse.
 * Each draw carries the receiver's current mask value through one shared property block.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class AlphaDepthCmd : InstanceDataDictionary<Camera, CommandBuffer>
{
    public AlphaDepthCmd(int size):base(size)
    {
    }

    /// <summary>
    /// Linear scan over the first count slots of the base storage, skipping empty slots; returns
    /// the first slot whose key is this camera, or -1 when none matches.
    /// </summary>
    public override int FindInsData(Camera type)
    {
        int findIndex = -1;
        for (int i = 0; i < count; i++)
        {
            if (arrInstance[i] != null && arrInstance[i].key == type)
            {
                findIndex = i;
                break;
            }
        }

        return findIndex;
    }
}

/// <summary>
/// Renderer and mask are fetched once in AddAlphaDecal, so a component added to the object later is
/// not seen until the receiver is registered again.
/// </summary>
public class AlphaDecalReceiverData
{
    public AlphaDecalReceiver receiver;
    public Renderer render;
    public PelbeRa.Decals.DynamicDecalMask dm;
}

public class AlphaDecalSystem
{
    private static AlphaDecalSystem sys;
    private List<AlphaDecalReceiverData> receivers = new List<AlphaDecalReceiverData>();
    private List<MeshRenderer> listMr = new List<MeshRenderer>();
    private bool bUpdate = false;
    MaterialPropertyBlock block = new MaterialPropertyBlock();
    /// <summary>
    /// One command buffer per camera that Render has been called for; 4 is the size handed to the
    /// base dictionary.
    /// </summary>
    private AlphaDepthCmd arrCmd = new AlphaDepthCmd(4);
    Material writeDepth;
    /// <summary>
    /// Created on first call, which also builds the depth material; receivers reach it from
    /// OnEnable and OnDisable.
    /// </summary>
    public static AlphaDecalSystem GetInstance()
    {
        if (sys == null)
        {
            sys = new AlphaDecalSystem();
            sys.InitSystem();
        }
        return sys;
    }

    void InitSystem()
    {
        writeDepth = new Material(Shader.Find("Biped/Surf/DCDepth"));
    }
    /// <summary>
    /// Receivers are matched by reference, so enabling the same component twice keeps a single
    /// entry.
    /// </summary>
    public void AddAlphaDecal(AlphaDecalReceiver receiver)
    {
        bool bAdd = false;
        for(int i = 0;i< receivers.Count;i++)
        {
            if(receivers[i].receiver == receiver)
            {
                bAdd = true;
                break;
            }
        }
        if(!bAdd)
        {
            AlphaDecalReceiverData ari = new AlphaDecalReceiverData();
            ari.receiver = receiver;
            ari.render = receiver.GetComponent<Renderer>();
            ari.dm = receiver.GetComponent<PelbeRa.Decals.DynamicDecalMask>();
            receivers.Add(ari);
        }
        bUpdate = true;
    }

    /// <summary>
    /// Removes only the first matching entry; an unregistered receiver leaves the list unchanged.
    /// </summary>
    public void RemoveAlphaDecal(AlphaDecalReceiver receiver)
    {
        int finIndex = -1;
        for (int i = 0; i < receivers.Count; i++)
        {
            if (receivers[i].receiver == receiver)
            {
                finIndex = i;
                break;
            }
        }

        if (finIndex >= 0)
        {
            receivers.RemoveAt(finIndex);
        }
        bUpdate = true;
    }

    /// <summary>
    /// The buffer is created once and attached to the camera. Later calls reuse it, clear it and
    /// attach it again (it may have been detached), so Render replaces last frame's commands instead of appending.
    /// </summary>
    private CommandBuffer GetCommanderBuffer(Camera Cam)
    {
        CommandBuffer rt = null;
        if (Cam != null)
        {
            int index = arrCmd.FindInsData(Cam);
            if (index >= 0)
            {
                rt = arrCmd.GetInsData(index).value;
                rt.Clear();
                // Removing before adding leaves the buffer attached at AfterGBuffer once, even
                // when it was still attached.
                Cam.RemoveCommandBuffer(CameraEvent.AfterGBuffer, rt);
                Cam.AddCommandBuffer(CameraEvent.AfterGBuffer, rt);
            }
            else
            {
                rt = new CommandBuffer();

                rt.name = "AlphaDepth";
                arrCmd.AddInsData(Cam, rt);
                Cam.AddCommandBuffer(CameraEvent.AfterGBuffer, rt);
            }
        }
        return rt;
    }
    /// <summary>
    /// Values such as mask strength are read while recording, not when the buffer runs, so this
    /// must be called again for changes to show.
    /// </summary>
    public void Render(Camera Cam, RenderTexture rt)
    {
        if(Cam!= null && rt!= null)
        {
            CommandBuffer cmd = GetCommanderBuffer(Cam);
            cmd.SetGlobalTexture("_normalBuffer", BuiltinRenderTextureType.GBuffer2);

            // Colour is written to rt, while the camera target serves as the depth attachment.
            cmd.SetRenderTarget(rt, BuiltinRenderTextureType.CameraTarget);
            for (int i = 0; i < receivers.Count; i++)
            {
                if (receivers[i] == null || receivers[i].receiver.ms == null || writeDepth == null || receivers[i].receiver.gameObject == null)
                {
                    continue;
                }
                Renderer render = receivers[i].render;
                // Without a mask component the draw uses 1 for _Maskbase.
                float Maskbase = 1;
                PelbeRa.Decals.DynamicDecalMask dm = receivers[i].dm;
                if (dm != null)
                {
                    Maskbase = dm.GetCurrentMaskValue();
                }

                // A receiver with no Renderer, or one Unity reports as visible to no camera,
                // records no draw.
                if (render != null && render.isVisible)
                {
                    block.Clear();
                    block.SetFloat("_Maskbase", Maskbase);
                    // Submesh 0 with pass 0 of the depth material, placed by the receiver's world
                    // transform.
                    cmd.DrawMesh(receivers[i].receiver.ms, receivers[i].receiver.transform.localToWorldMatrix, writeDepth, 0, 0, block);
                }
            }
        }
    }

    /// <summary>
    /// Detaches buffers from cameras, but keeps them in arrCmd. A later GetCommanderBuffer finds
    /// them there and attaches them again.
    /// </summary>
    public void ClearCmdBuffer()
    {
        int max = arrCmd.GetListLength();
        for (int i = 0; i < max; i++)
        {
            var insData = arrCmd.GetInsData(i);
            // Key and value are checked separately, so an entry without a camera still has its
            // commands cleared.
            if (insData.value != null)
            {
                insData.value.Clear();
            }
            if (insData.key != null)
            {
                insData.key.RemoveCommandBuffer(CameraEvent.AfterGBuffer, insData.value);
            }
        }
    }
}
