/*
 * Creates hit records from a shared pool and registers each with its dealer, its receiver and
 * hitInfoList. SendInfo fills a record and starts its count at 0. Each FixedUpdate increments
 * every count; once a count reaches lastingFrame, the record is removed from both sides and
 * released to the pool. Released records are then dropped from the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class HitManager : MonoBehaviour
    {
        public static HitManager Instance;

        public List<HitInfo> hitInfoList;

        /// <summary>
        /// Static, so all HitManager instances share one pool; it is created on first use by the
        /// hitInfoPool property.
        /// </summary>
        private static SimplePool<HitInfo> _hitInfoPool = null;

        private void Awake()
        {
            OnAwake();
        }
        private void OnAwake()
        {
            Instance = this;
            hitInfoList = new List<HitInfo>();
        }


        private void FixedUpdate()
        {
            InfoFixedUpdate();
        }

        private void OnDestroy()
        {
            Instance = null;
        }

        /// <summary>
        /// Example: with lastingFrame 1, the record is sent at count 0, and the next pass raises
        /// the count to 1 and releases it. HitReceiver acts only at count 0, so the receiver's
        /// FixedUpdate must run before this pass in the same step for the hit to take effect.
        /// </summary>
        private void InfoFixedUpdate()
        {
            foreach (HitInfo cI in hitInfoList)
            {
                cI.lastingFrameRuntime++;

                if (cI.lastingFrameRuntime >= cI.lastingFrame)
                {
                    if (cI.dealer)
                    {
                        cI.dealer.RemoveInfo(cI);
                    }
                    if (cI.receiver)
                    {
                        cI.receiver.RemoveInfo(cI);
                    }
                    hitInfoPool.Release(cI);
                }
            }

            // HitInfoResetter sets poolTag on released records, and those are removed here after
            // the loop, because removing from a List during foreach throws.
            hitInfoList.RemoveAll(cI => cI.poolTag);
        }

        public void SendInfo(HitDealer dealer, HitReceiver receiver, Vector3 point, Vector3 direction, float impulse, float damage, int lastingFrame = 1)
        {
            HitInfo info = hitInfoPool.Get();
            info.dealer = dealer;
            info.receiver = receiver;
            info.point = point;
            info.direction = direction;
            info.impulse = impulse;
            info.damage = damage;
            info.lastingFrame = lastingFrame;
            info.lastingFrameRuntime = 0;

            // Dealer and receiver must be non-null. The dealer's Start must also have run, or its
            // dictionary is null.
            info.dealer.AddInfo(info);
            info.receiver.AddInfo(info);
            hitInfoList.Add(info);
        }

        private static HitInfo HitInfoGenerator()
        {
            return new HitInfo();
        }
        private static void HitInfoInitializer(HitInfo hI)
        {
            hI.poolTag = false;
        }
        private static void HitInfoResetter(HitInfo hI)
        {
            hI.poolTag = true;
            hI.point = Vector3.zero;
            hI.direction = Vector3.zero;
            hI.damage = 0f;
            hI.impulse = 0f;
            hI.lastingFrame = 0;
            hI.lastingFrameRuntime = 0;
        }
        private static SimplePool<HitInfo> hitInfoPool
        {
            get
            {
                if (_hitInfoPool == null)
                {
                    _hitInfoPool = new SimplePool<HitInfo>(HitInfoGenerator, HitInfoInitializer, HitInfoResetter);
                }
                return _hitInfoPool;
            }
        }

    }
}
