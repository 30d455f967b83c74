/*
 * Collects the renderers under this object once in Awake, and registers itself with
 * CustomDepthSystem only while enabled.
 */
using System;
using UnityEngine;

namespace Biped
{
    public class CustomDepthRenderer : MonoBehaviour
    {
        [NonSerialized]
        public Renderer[] renderers;

        private void Awake()
        {
            renderers = GetComponentsInChildren<Renderer>();
        }

        public void OnEnable()
        {
            CustomDepthSystem.AddRenderer(this);
        }

        public void OnDisable()
        {
            CustomDepthSystem.RemoveRenderer(this);
        }
    }
}
