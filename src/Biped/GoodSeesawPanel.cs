/*
 * Caches the panel's first child Collider and ForcePlaneZone on Awake, so GoodSeesaw can toggle
 * its collision, friction and gravity zone.
 */
using System;
using UnityEngine;

namespace Biped
{
    public class GoodSeesawPanel : MonoBehaviour
    {
        [NonSerialized]
        public Collider col;
        [NonSerialized]
        public ForcePlaneZone gravityZone;
        
        private void Awake()
        {
            col = GetComponentInChildren<Collider>();
            gravityZone = GetComponentInChildren<ForcePlaneZone>();
        }
    }
}
