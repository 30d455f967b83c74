/*
 * Brakes motion along the zone's up axis for every rigidbody whose collider the TriggerCollector
 * currently reports inside the zone.
 */
using UnityEngine;

namespace Biped
{
    public class VelocityPlaneLimitZone : EntityLogicComponent
    {
        public float speedLimit = 0.5f;
        public float brakeFactor = 0.5f;
        public TriggerCollector collector;
        public override EntityComponentType ComponentType
        {
            get
            {
                return EntityComponentType.ECT_VelocityPlaneLimitZone;
            }
        }
        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            collector = GetComponent<TriggerCollector>();
        }

        public override void Tick(int tickID)
        {
            foreach (var triggerInfo in collector.currentTriggerInfoList)
            {
                // Only Rigidbodies on the collider's own object are found, not those on its
                // parents.
                Rigidbody[] components = triggerInfo.triggerCol.gameObject.GetComponents<Rigidbody>();
                foreach (var rig in components)
                {
                    // Movement in either direction along the axis counts. With limit 0.5 and
                    // factor 0.5, an up-speed of 2 becomes 1, then 0.5, and then stays there;
                    // sideways motion is untouched.
                    if (Vector3.Project(rig.velocity, transform.up).magnitude > speedLimit)
                    {
                        rig.velocity -= brakeFactor * Vector3.Project(rig.velocity, transform.up);
                    }
                }
            }
        }
    }
}
