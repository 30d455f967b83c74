/*
 * One pooled hit record. poolTag is true while the record sits released in the pool, and
 * lastingFrameRuntime counts physics steps toward lastingFrame.
 */
using UnityEngine;

namespace Biped
{
    public class HitInfo
    {
        public bool poolTag;

        public HitDealer dealer;
        public HitReceiver receiver;

        public float damage;
        public float impulse;
        public int lastingFrame;
        public int lastingFrameRuntime;

        public Vector3 direction = Vector3.zero;
        public Vector3 point = Vector3.zero;
    }
}
