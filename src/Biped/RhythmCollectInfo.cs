/*
 * Serializable pairing of a time with an item area group.
 */
using System;
using UnityEngine;

namespace Biped
{
    // ..::: 아이템 :::..
    [Serializable]
    public class RhythmCollectInfo
    {
        public float time;
        public ItemAreaGroup group;
    }
}
