/*
 * Gives the renderer its own copy of its material at Awake and sets _CullMode on that copy to
 * CullMode.Off, leaving the shared original unchanged.
 */
using UnityEngine;

namespace Effect
{
    [RequireComponent(typeof(Renderer))]
    public class DoubleFaceEffect : MonoBehaviour
    {
        void Awake()
        {
            var renderer = GetComponent<Renderer>();
            var tempMat = new Material(renderer.sharedMaterial);;
            renderer.sharedMaterial = tempMat;
            tempMat.SetInt("_CullMode",(int) UnityEngine.Rendering.CullMode.Off);
        }
    }
}
