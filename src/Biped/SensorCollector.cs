/*
 * Tracks which matching colliders overlap a sphere collider on the same object, keeping one pooled
 * SensorInfo per collider across ticks. Each Tick marks every entry inactive, queries overlaps
 * with the sphere's radius, and confirms each candidate with ComputePenetration. It then reuses or
 * creates the entry, refreshes its contact point, normal and separation, and sends any entry not
 * seen this tick back to a shared static pool. The pool is created lazily from three static
 * callbacks that build, prepare and clear SensorInfo objects.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Biped
{
    public class SensorCollector : EntityLogicComponent
    {
        [System.NonSerialized]
        SphereCollider senseCollider;
        [System.NonSerialized]
        Collider[] sensedColliders;
        [System.NonSerialized]
        public List<SensorInfo> senseInfoList;

        public GameObjectMatcher matcher = new GameObjectMatcher();
        static SimplePool<SensorInfo> _sensorInfoPool;

        public override EntityComponentType ComponentType { get { return EntityComponentType.ECT_SensorCollector; } }

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);

            senseCollider = GetComponent<SphereCollider>();
            // The 16-slot buffer caps how many overlaps one tick can see; further colliders are
            // not reported by OverlapSphereNonAlloc.
            sensedColliders = new Collider[16];
            senseInfoList = new List<SensorInfo>();
        }

        public override void Tick(int tickID)
        {
            SenseFixedUpdate();
        }

        void SenseFixedUpdate()
        {
            // Without a sphere collider the tick does nothing and the list keeps its previous
            // contents.
            if (!senseCollider)
            {
                return;
            }

            // Everything starts inactive, and only entries found again this tick are marked active
            // before the sweep at the end.
            foreach (var value in this.senseInfoList)
            {
                value.activeTag = false;
            }

            // 计算
            int numFound = Physics.OverlapSphereNonAlloc(transform.position, senseCollider.radius, this.sensedColliders);
            for (int i = 0; i < numFound; i++)
            {
                Collider c = this.sensedColliders[i];
                // The sensor's own collider and colliders the matcher rejects are skipped.
                if (c != this.senseCollider && this.matcher.IsMatching(c.gameObject))
                {
                    Vector3 dir = Vector3.zero;
                    float dist = 0;
                    // A collider only counts when ComputePenetration reports real overlap, not
                    // just a hit from the sphere query.
                    if (Physics.ComputePenetration(this.senseCollider, this.senseCollider.transform.position,
                        this.senseCollider.transform.rotation, c, c.transform.position, c.transform.rotation, out dir,
                        out dist))
                    {
                        SensorInfo info = null;
                        // A linear search by collider finds an existing entry; activeFrame then
                        // counts the ticks it has been seen again since it was added.
                        foreach (var value in this.senseInfoList)
                        {
                            if (value.collider == c)
                            {
                                info = value;
                                info.activeTag = true;
                                info.activeFrame++;
                                break;
                            }
                        }

                        if (info == null)
                        {
                            // New entries come from the pool built with SensorInfoInitializer,
                            // which sets activeTag to true, so they survive the sweep below.
                            info = sensorInfoPool.Get();
                            info.collider = c;
                            this.senseInfoList.Add(info);
                        }

                        // The point is moved from the sensor's position against the push-out
                        // direction by radius minus depth. With radius 1, depth 0.2 and dir
                        // (1,0,0), it lies at position minus (0.8,0,0).
                        info.point = transform.position + (-dir) * (this.senseCollider.radius - dist);
                        info.normal = dir;
                        info.separation = dist;
                    }
                }
            }

            // Iterating backwards keeps RemoveAt from shifting entries not yet visited; each stale
            // entry goes back to the pool before removal.
            for (int i = this.senseInfoList.Count - 1; i >= 0; i--)
            {
                var value = this.senseInfoList[i];
                if (!value.activeTag)
                {
                    sensorInfoPool.Release(value);
                    this.senseInfoList.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Static, so every SensorCollector shares one pool; it is created on first access.
        /// </summary>
        public static SimplePool<SensorInfo> sensorInfoPool
        {
            get
            {
                if (_sensorInfoPool == null)
                {
                    _sensorInfoPool = new SimplePool<SensorInfo>(SensorInfoGenerator, SensorInfoInitializer, SensorInfoResetter);
                }
                return _sensorInfoPool;
            }
        }

        static SensorInfo SensorInfoGenerator()
        {
            return new SensorInfo();
        }

        static void SensorInfoInitializer(SensorInfo sI)
        {
            sI.poolTag = false;
            sI.activeTag = true;
        }

        /// <summary>
        /// Clears every field so a reused entry carries no collider or contact data from its
        /// previous use.
        /// </summary>
        static void SensorInfoResetter(SensorInfo sI)
        {
            sI.poolTag = true;
            sI.activeTag = false;
            sI.activeFrame = 0;
            sI.collider = null;
            sI.normal = Vector3.zero;
            sI.point = Vector3.zero;
            sI.separation = 0;
        }
    }
}
