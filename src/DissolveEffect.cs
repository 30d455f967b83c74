/*
 * Plays a directional dissolve by working on clones of a set of mesh renderers. Start clones each
 * renderer under the same parent, gives the clones their own material copies, then scales the
 * originals to zero and hides the clones. Play shows the clones, and Update advances one step per
 * frame, writing a dissolve amount for each clone until frame steps have passed. At the end, or on
 * destroy, the dissolve keyword is turned off, the originals get their scale back from the clones
 * and the clones are hidden. renderers and copyedRenderers are matched by index.
 */
using System.Collections.Generic;
using Biped;
using UnityEngine;

public class DissolveEffect : MonoBehaviour
{
    public List<MeshRenderer> renderers = new List<MeshRenderer>();
    /// <summary>
    /// Number of Update steps the dissolve takes. It counts frames, not seconds, so the duration
    /// follows the frame rate.
    /// </summary>
    public int frame = 30;

    public Transform from;
    public Transform to;
    /// <summary>
    /// Axis, in each clone's local space, onto which the moving reference point is projected. A
    /// DissolveDirection on a clone overrides it for that clone.
    /// </summary>
    public Vector3 localAxis = Vector3.zero;

    List<MeshRenderer> copyedRenderers = new List<MeshRenderer>();
    /// <summary>
    /// Maps each shared material to a single copy, so clones that shared a material share one copy
    /// and the originals' materials are not changed.
    /// </summary>
    Dictionary<Material, Material> copyedMat = new Dictionary<Material, Material>();

    MaterialPropertyBlock props;

    int current;
    bool animated;

    void Awake()
    {
    }

    void HideRender()
    {
        for (int i = 0; i < renderers.Count; i++)
        {
            renderers[i].transform.localScale = Vector3.zero;
        }
    }

    void ShowCopyedRender()
    {
        for (int i = 0; i < copyedRenderers.Count; i++)
        {
            copyedRenderers[i].gameObject.SetActive(true);
        }
    }

    void HideCopyedRender()
    {
        for (int i = 0; i < copyedRenderers.Count; i++)
        {
            copyedRenderers[i].gameObject.SetActive(false);
        }
    }

    void ShowRender()
    {
        for (int i = 0; i < renderers.Count; i++)
        {
            // Relies on copyedRenderers having the same order and count as renderers.
            renderers[i].transform.localScale = copyedRenderers[i].transform.localScale;
        }
    }

    void CopyRender()
    {
        copyedRenderers.Clear();
        for (int i = 0; i < renderers.Count; i++)
        {
            // Each clone goes under the original's parent, so the clone keeps the same local
            // transform.
            var clone = Instantiate(renderers[i].gameObject, renderers[i].transform.parent);
            copyedRenderers.Add(clone.GetComponent<MeshRenderer>());
        }
    }

    void CopyMat()
    {
        for (int i = 0; i < copyedRenderers.Count; i++)
        {
            if (!copyedMat.ContainsKey(copyedRenderers[i].sharedMaterial))
            {
                copyedMat.Add(copyedRenderers[i].sharedMaterial,
                    new Material(copyedRenderers[i].sharedMaterial));
            }

            // The renderer's sharedMaterial changes here, so the next loop pass looks up the new
            // renderer's material, not this one.
            copyedRenderers[i].sharedMaterial = copyedMat[copyedRenderers[i].sharedMaterial];
        }
    }

    void Start()
    {
        if (renderers.Count == 0)
        {
            renderers = new List<MeshRenderer>(GetComponentsInChildren<MeshRenderer>());
        }

        this.CopyRender();
        this.CopyMat();
        // Order matters: the clones are made before the originals are scaled to zero, so each
        // clone keeps the original scale that ShowRender later copies back.
        this.HideRender();
        this.HideCopyedRender();

        props = new MaterialPropertyBlock();
        current = 0;
        // Draws step 0 so the clones hold their starting dissolve values before Play shows them.
        this.Render();
    }

    void OnDestroy()
    {
        this.Disable();
        copyedMat.Clear();
    }

    public void Play()
    {
        // The sound and showing the clones happen only when Play is called while not already
        // animating.
        if (!animated)
        {
            SoundManager.GetInstance().PlaySoundEffect("Play_SFX_Board_Spawn", gameObject);
            this.ShowCopyedRender();
        }

        animated = true;
    }

    public void Stop()
    {
        // While animating, Stop only halts the stepping and leaves the clones visible. Called when
        // already stopped, it hides them.
        if (!animated)
        {
            this.HideCopyedRender();
        }

        animated = false;
    }

    public void Reset()
    {
        // Rewinds to step 0 and redraws, but neither shows nor hides anything.
        current = 0;
        this.Render();
        animated = false;
    }

    void Disable()
    {
        for (int j = 0; j < copyedRenderers.Count; j++)
        {
            copyedRenderers[j].sharedMaterial.DisableKeyword("_DISSOLVE");
        }

        this.ShowRender();
        this.HideCopyedRender();
    }

    void Render()
    {
        // Progress runs from 0 to 1 over frame steps. With frame 30 and current 15, mix is the
        // midpoint between from and to.
        var cul = current * 1f / frame;
        var mix = Vector3.Lerp(from.position, to.position, cul);
        for (int i = 0; i < copyedRenderers.Count; i++)
        {
            copyedRenderers[i].sharedMaterial.EnableKeyword("_DISSOLVE");
            var point = copyedRenderers[i].transform.InverseTransformPoint(mix);

            var directionItem = copyedRenderers[i].GetComponent<DissolveDirection>();

            // The dissolve amount is the reference point, in the clone's local space, projected on
            // the axis. With axis (0,1,0) it is that point's local y.
            var x = point.x * localAxis.x;
            var y = point.y * localAxis.y;
            var z = point.z * localAxis.z;

            // Reading the existing block first keeps any other per-renderer properties already set
            // on it.
            copyedRenderers[i].GetPropertyBlock(props);
            if (directionItem != null)
            {
                props.SetVector("_DissolveDirection", directionItem.localAxis);
                x = point.x * directionItem.localAxis.x;
                y = point.y * directionItem.localAxis.y;
                z = point.z * directionItem.localAxis.z;
            }
            else
            {
                props.SetVector("_DissolveDirection", localAxis);
            }

            var v = x + y + z;
            props.SetFloat("_DissolveAmount", v);
            copyedRenderers[i].SetPropertyBlock(props);
        }
    }

    void Update()
    {
        if (animated)
        {
            current += 1;
            this.Render();
            // When the last step is reached, Stop (with animated still true) leaves the clones up,
            // and Disable then restores the originals and hides the clones.
            if (current >= frame)
            {
                this.Stop();
                this.Disable();
            }
        }
    }
}
