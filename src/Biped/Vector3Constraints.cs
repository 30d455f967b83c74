/*
 * Serializable set of three per-axis flags for x, y and z.
 */
using System;
using UnityEngine;

namespace Biped
{
    [Serializable]
    public class Vector3Constraints
    {
        public bool x;
        public bool y;
        public bool z;
    }
}
