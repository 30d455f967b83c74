/*
 * Serializable runtime data for a creature, including an up direction blended toward the attach
 * direction.
 */
using System;
using UnityEngine;

namespace Biped
{
    [Serializable]
    public class CreatureRuntimeState
    {
        public MotionMode motionMode;
        public bool inAir;
        public float attachSlerpRatio = 0.2f;    // init

        public Vector3 attachDir = Vector3.up;     // dynamic
        
        public Vector3 Up
        {
            get
            {
                // Ratio 0 gives world up and 1 gives attachDir; the default 0.2 starts a fifth of
                // the angle between them.
                return Vector3.Slerp(Vector3.up, attachDir, attachSlerpRatio);
            }
        }
    }
    
    [Serializable]
    public class CollectData
    {
        public ItemType type;
        public int collectCount;
    }
}
