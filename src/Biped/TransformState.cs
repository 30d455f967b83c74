/*
 * Serializable data holding position, rotation and scale vectors.
 */
using System;
using UnityEngine;
namespace Biped
{
    [Serializable]
    public class TransformState
    {
        public Vector3 pos;
        public Vector3 rotate;
        public Vector3 scale;
    }
}
