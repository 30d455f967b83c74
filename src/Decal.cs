/*
 * Registers the decal with the shared decal system while it is enabled and removes it when it is
 * disabled. It also draws a cube gizmo in local space, so the transform's position, rotation and
 * scale show the volume the decal covers.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Decal : MonoBehaviour
{
    public DecalType type;
    public Texture2D diffuse;
    public Texture2D wetMask;

    void Start()
    {
        // Start and OnEnable both register the decal, and AddDecal ignores duplicates. Decals that
        // are enabled before the system exists are collected by the system's Awake instead.
        if(DecalSystem.Instance)
            DecalSystem.Instance.AddDecal(this);
    }
    
    public void OnEnable() 
    {
        if (DecalSystem.Instance)
            DecalSystem.Instance.AddDecal(this);
    }
    
    public void OnDisable() 
    {
        if (DecalSystem.Instance)
            DecalSystem.Instance.RemoveDecal(this);
    }
    
    void DrawGizmo(bool selected)
    {    
        var c = new Color(0, .7f, 1, 1.0f);
        c.a = selected ? .3f : .1f;
        Gizmos.color = c;
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.DrawCube(Vector3.zero, Vector3.one);
        c.a = selected ? .5f : .2f; Gizmos.color = c; 
        Gizmos.DrawWireCube(Vector3.zero, Vector3.one);
    }
    
    public void OnDrawGizmos()
    {
        DrawGizmo(false);
    }
    
    public void OnDrawGizmosSelected()
    {
        DrawGizmo(true);
    }
}
