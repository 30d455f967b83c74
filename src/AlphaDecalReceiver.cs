/*
 * Keeps this component registered with the alpha decal system exactly while it is enabled, edit
 * mode included.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AlphaDecalReceiver : MonoBehaviour {
    public Mesh ms;
    private void OnEnable()
    {
        AlphaDecalSystem.GetInstance().AddAlphaDecal(this);
    }
    private void OnDisable()
    {
        AlphaDecalSystem.GetInstance().RemoveAlphaDecal(this);
    }
}
