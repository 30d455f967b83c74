/*
 * Turns off drawing of the mesh renderers on this object and its children when Unity reports the
 * object invisible to all cameras. It turns them back on when the object becomes visible again.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeactivateObjectOnOUtOfCamera : MonoBehaviour
{
    List<MeshRenderer> renderers;

    private void Awake()
    {
        renderers = new List<MeshRenderer>();

        MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
        if (meshRenderer != null)
        {
            renderers.Add(meshRenderer);
        }

        renderers.AddRange(GetComponentsInChildren<MeshRenderer>());
    }

    private void OnBecameInvisible()
    {
        Debug.Log("Invisible");
        foreach(MeshRenderer renderer in renderers)
        {
            renderer.forceRenderingOff = true;
        }
    }

    private void OnBecameVisible()
    {
        Debug.Log("Visible");
        foreach (MeshRenderer renderer in renderers)
        {
            renderer.forceRenderingOff = false;
        }
    }
}
