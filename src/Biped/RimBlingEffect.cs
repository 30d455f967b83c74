/*
 * Caches this object's renderer material on Start, beside an inspector-set rim power curve and a
 * time value.
 */
using UnityEngine;

namespace Biped
{
    public class RimBlingEffect : MonoBehaviour
    {
        Material material;
        public AnimationCurve rimPowerCurve;
        public float time;

        void Start()
        {
            material = GetComponent<Renderer>().material;
        }

        void Update()
        {
        }
    }
}
