/*
 * Registers its object with RippleSystem while it is enabled. On enable, it picks the first
 * MeshRenderer's GameObject in its hierarchy, or itself when there is none, and moves that object
 * to the "Ripple" layer. It then sets each child particle renderer's sorting order to the value
 * that AddRipple returns.
 */
using System;



using UnityEngine;

namespace Biped
{
    public class RippleObj : MonoBehaviour
    {
        [NonSerialized]
        public GameObject render;

        private void OnEnable()
        {
            Renderer renderer = GetComponentInChildren<MeshRenderer>();
            render = renderer != null ? renderer.gameObject : this.gameObject;
            render.layer = LayerMask.NameToLayer("Ripple");
            int index = RippleSystem.AddRipple(this);
            ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>();
            if (particleSystems != null)
            {
                for (int i = 0; i < particleSystems.Length; i++)
                {
                    ParticleSystemRenderer r = particleSystems[i].GetComponent<ParticleSystemRenderer>();
                    if(r)
                    {
                        r.sortingOrder = index;
                    }
                }
            }
        }

        private void OnDisable()
        {
            RippleSystem.RemoveRipple(this);
        }

        /// <summary>
        /// Only objects with this set count when RippleSystem averages positions to place the
        /// ripple map's center.
        /// </summary>
        public bool coreObj = true;
    }
}
