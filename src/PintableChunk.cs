/*
 * Caches a chunk's MeshFilter and MeshRenderer so PintableSystem can assign the grid mesh and set
 * this chunk's material values.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class PintableChunk : MonoBehaviour
{
    MeshFilter filter;

    MeshRenderer meshRenderer;

    void Awake()
    {
        filter = GetComponent<MeshFilter>();
        meshRenderer = GetComponent<MeshRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void SetMesh(Mesh gridMesh)
    {
        // Fetches the filter if Awake has not cached it yet.
        if (filter == null)
        {
            filter = GetComponent<MeshFilter>();
        }
        filter.mesh = gridMesh;
    }

    public Material GetMaterial()
    {
        return meshRenderer.material;
    }
}
