/*
 * A serializable speed tier holding a speed, a SoundRtpc value and a VFX trigger.
 */
using System;
using UnityEngine;

namespace Biped
{
    [Serializable]
    public struct MoveLevel
    {
        [SerializeField]
        public float Speed;

        [SerializeField]
        public float SoundRtpc;

        [SerializeField]
        public VFXTrigger Trigger;
    }
}
