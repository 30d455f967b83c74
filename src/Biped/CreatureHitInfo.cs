/*
 * Describes one hit between a sender and a receiver collider: its 0..1 strength, planar direction
 * and speed, contact point, relative velocity, tick and type. GetReversedInfo gives the same hit
 * seen from the receiver.
 */
using UnityEngine;

namespace Biped
{
    public struct CreatureHitInfo
    {
        #region Property

        public float ratio;

        public Vector3 direction;

        public float magnitude;

        public Vector3 point;

        public Vector3 relativeVelocity;

        public int tick;

        public Creature creature;

        public CreatureHitType type;

        public Collider senderCol;

        public CreatureHitReceiver senderHitReceiver;

        public Collider receiverCol;

        public CreatureHitReceiver receiverHitReceiver;

        #endregion

        #region Constructor

        public CreatureHitInfo(float r, Vector3 d, float m, Vector3 p, Vector3 rV, int t, Creature c, CreatureHitType cHT, Collider sC, Collider rC)
        {
            ratio = r;
            direction = d;
            magnitude = m;
            point = p;
            relativeVelocity = rV;
            tick = t;
            creature = c;
            type = cHT;

            senderCol = sC;
            // Both colliders must be non-null; either receiver is null when no CreatureHitReceiver
            // exists on the collider or its parents.
            senderHitReceiver = sC.GetComponentInParent<CreatureHitReceiver>();

            receiverCol = rC;
            receiverHitReceiver = rC.GetComponentInParent<CreatureHitReceiver>();
        }

        #endregion

        #region Method

        /// <summary>
        /// 获得反转信息
        /// </summary>
        /// <returns></returns>
        public CreatureHitInfo GetReversedInfo()
        {
            // Swaps the colliders, so the receivers are looked up again, and negates direction and
            // relative velocity; ratio, point, tick, creature and type are kept.
            return new CreatureHitInfo(ratio, -direction, magnitude, point, -relativeVelocity, tick,
                creature, type, receiverCol, senderCol);
        }

        #endregion
    }
}
