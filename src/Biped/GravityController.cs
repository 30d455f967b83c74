/*
 * Applies a per-object gravity to every Rigidbody under this GameObject. The gravity is chosen
 * from the GravityZone triggers that a TriggerCollector reports. Zone selection reruns only when
 * the collector's Seq differs from the value stored at the last selection. The chosen zone then
 * computes gravity at the collector's position, and that vector is added as a force to each cached
 * body. When no zone is overlapped, the previous zone and gravity are kept.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class GravityController : MonoBehaviour
    {
        [System.NonSerialized]
        public Vector3 gravity = Physics.gravity;

        [System.NonSerialized]
        private List<GravityZone> zoneList = new List<GravityZone>();
        [System.NonSerialized]
        private List<GravityZone> prevZoneList = new List<GravityZone>();

        public TriggerCollector triggerCollector;
        [System.NonSerialized]
        public List<Rigidbody> rigList;

        [System.NonSerialized]
        private GravityZone zone = null;
        /// <summary>
        /// The collector's Seq value at the last zone selection; it is compared with HasChanged to
        /// skip unchanged steps.
        /// </summary>
        private int prevSeq = 0;

        private void Start()
        {
            // Filled once here, so bodies added later are not included; destroyed ones are skipped
            // by the null check below.
            rigList = new List<Rigidbody>(GetComponentsInChildren<Rigidbody>());
        }

        private void FixedUpdate()
        {
            if (triggerCollector.HasChanged(prevSeq))
            {
                ZoneFixedUpdate();
                prevSeq = triggerCollector.Seq;
            }

            GravityFixedUpdate();
            RigidbodyFixedUpdate();
        }

        private void ZoneFixedUpdate()
        {
            if (!triggerCollector)
            {
                return;
            }

            prevZoneList.Clear();
            prevZoneList.AddRange(zoneList);

            zoneList.Clear();
            foreach (TriggerCollector.TriggerColliderData data in triggerCollector.currentTriggerInfoList)
            {
                GravityZone newZone = data.triggerCol.GetComponent<GravityZone>();
                if (newZone)
                {
                    zoneList.Add(newZone);
                }
            }

            GravityZone nextZone = null;

            if (zoneList.Count > 0)
            {
                // The current zone stays unless another zone has a higher priority, or an equal
                // priority and was not overlapped at the previous selection. Example: the current
                // zone has priority 1, and new zone B also has priority 1, so B wins.
                if (zoneList.Contains(zone))
                {
                    nextZone = zone;
                    foreach (GravityZone z in zoneList)
                    {
                        if (z == zone)
                        {
                            continue;
                        }

                        if (nextZone.priority < z.priority ||
                            (nextZone.priority == z.priority && !prevZoneList.Contains(z)))
                        {
                            nextZone = z;
                        }
                    }
                }
                else
                {
                    // With no current zone among the overlaps, the highest priority wins. The
                    // comparison is strict, so ties go to the zone earliest in the list.
                    nextZone = zoneList[0];
                    foreach (GravityZone z in zoneList)
                    {
                        if (nextZone.priority < z.priority)
                        {
                            nextZone = z;
                        }
                    }
                }
            }

            //상호작용에 진입하지 못했다면, 이전 상태 유지
            if (nextZone)
            {
                zone = nextZone;
            }
        }

        private void GravityFixedUpdate()
        {
            if (zone)
            {
                gravity = zone.CalculateGravity(triggerCollector.transform.position);
            }
        }

        private void RigidbodyFixedUpdate()
        {
            foreach (Rigidbody r in rigList)
            {
                if (r)
                {
                    // With the default ForceMode.Force, each body's acceleration is the gravity
                    // vector divided by its mass.
                    r.AddForce(gravity);

                    // When this GameObject is named "RightFoot", each body receives four times the
                    // gravity in total, and a blue debug line is drawn along it.
                    if (name == "RightFoot")
                    {
                        r.AddForce(gravity * 3f);
                        Debug.DrawLine(r.transform.position, r.transform.position + gravity, Color.blue);
                    }
                }
            }
        }
    }
}
