/*
 * Each batch owns one material, built from a shader and a single texture, and the list of decals
 * that share that texture. The decal system can then draw the whole batch in one instanced call.
 */
using UnityEngine;
using System.Collections.Generic;

public class DecalDiffuseBatch
{
    public Texture2D diffuse;
    public Material material;
    public List<Decal> decals;

    public DecalDiffuseBatch(Shader shader, Texture2D diff)
    {
        material = new Material(shader);
        // DontSave keeps this runtime material out of the saved scene, so Destroy has to release
        // it explicitly.
        material.hideFlags = HideFlags.DontSave;
        material.SetTexture("_Diffuse", diff);
        material.enableInstancing = true;
        decals = new List<Decal>();
    }

    public void Destroy()
    {
        Object.DestroyImmediate(material);
    }
}

public class DecalWetBatch
{
    public Texture2D wetMask;
    public Material material;
    public List<Decal> decals;

    public DecalWetBatch(Shader shader, Texture2D wetMap)
    {
        material = new Material(shader);
        material.hideFlags = HideFlags.DontSave;
        material.SetTexture("_WetMask", wetMap);
        material.enableInstancing = true;
        decals = new List<Decal>();
    }

    public void Destroy()
    {
        Object.DestroyImmediate(material);
    }
}
