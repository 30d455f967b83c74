/*
 * Registers itself with Biped.BendInfoSystem while enabled and unregisters when disabled, carrying
 * a size and its own MaterialPropertyBlock.
 */
using UnityEngine;

public class NormalInfoVirtualObject : MonoBehaviour
{
    public Vector2 size;
    public MaterialPropertyBlock materialBlock;

    private void Awake()
    {
        materialBlock = new MaterialPropertyBlock();
    }

    void OnEnable()
    {
        Biped.BendInfoSystem.AddNormalInfoObject(this);
    }

    void OnDisable()
    {
        Biped.BendInfoSystem.RemoveNormalInfoObject(this);
    }
}
