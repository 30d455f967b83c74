/*
 * Each tick, overlaps a sphere at the object's position against senseLayerMask, ignoring triggers,
 * and records a penetration result for each hit other than the object's own collider. The
 * penetrations are combined into a depth-weighted offset and a direction, and their length is
 * stored as moveSenseDist. With no valid hit, the result falls back to a point one radius straight
 * down with an upward direction. The penetration test uses a trigger sphere added in Init, and all
 * results are left in public fields.
 */
using UnityEngine;

namespace Biped
{
    /// <summary>
    /// One overlap result; validTag is false for the object's own collider, which adds nothing to
    /// the totals.
    /// </summary>
    public struct SenseInfo
    {
        public Collider collider;
        public Vector3 dir;
        public float dist;
        public bool validTag;
    }

    public class SphereSensor : EntityLogicComponent
    {
        [Header("SensorInfo")]
        public float radius = 1.25f;
        public int moveSenseCount;
        public int moveSenseValidCount;
        public float moveSenseDist;
        public LayerMask senseLayerMask;

        [Header("Runtime")]
        public Vector3 moveSenseOffset = Vector3.zero;
        /// <summary>
        /// Both arrays hold 16 entries, which caps the overlaps handled per tick.
        /// </summary>
        public SenseInfo[] moveSenseInfos = new SenseInfo[16];
        public Collider[] moveSenseColliders = new Collider[16];
        public Vector3 moveSenseDir = Vector3.up;

        Collider curCollider;
        SphereCollider sensorCollider;

        public override EntityComponentType ComponentType { get { return EntityComponentType.ECT_SphereSensor; } }

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            this.curCollider = GetComponent<Collider>();
            this.sensorCollider = gameObject.AddComponent<SphereCollider>();
            this.sensorCollider.radius = radius;
            // The added sphere is a trigger, so the QueryTriggerInteraction.Ignore query below
            // never returns it; it is only used as the shape for ComputePenetration.
            this.sensorCollider.isTrigger = true;
        }

        public override void Tick(int tickID)
        {
            var collider = this.sensorCollider;
            float sumDist = 0;

            this.moveSenseOffset = Vector3.zero;
            this.moveSenseDir = Vector3.zero;

            // Only slots up to moveSenseCount are rewritten, so entries past it keep data from
            // earlier ticks.
            this.moveSenseCount = Mathf.Min(16, Physics.OverlapSphereNonAlloc(transform.position, this.radius,
                this.moveSenseColliders, this.senseLayerMask, QueryTriggerInteraction.Ignore));

            this.moveSenseValidCount = 0;
            for (int i = 0; i < this.moveSenseCount; i++)
            {
                Collider c = this.moveSenseColliders[i];
                this.moveSenseInfos[i].collider = c;
                this.moveSenseInfos[i].dir = Vector3.zero;
                this.moveSenseInfos[i].dist = 0;
                if (this.moveSenseInfos[i].collider == this.curCollider)
                {
                    this.moveSenseInfos[i].validTag = false;
                }
                else
                {
                    this.moveSenseInfos[i].validTag = true;
                    Physics.ComputePenetration(collider, collider.transform.position, collider.transform.rotation, c, c.transform.position
                        , c.transform.rotation, out this.moveSenseInfos[i].dir, out this.moveSenseInfos[i].dist);
                    this.moveSenseValidCount++;
                    sumDist += this.moveSenseInfos[i].dist;
                    // Each hit adds dir times (dist minus radius) weighted by dist. With radius
                    // 1.25, one hit with dist 0.25 and dir up gives (0,-0.25,0), which becomes
                    // (0,-1,0) after division by sumDist.
                    moveSenseOffset += this.moveSenseInfos[i].dir * (-collider.radius + this.moveSenseInfos[i].dist) * this.moveSenseInfos[i].dist;
                    moveSenseDir += this.moveSenseInfos[i].dir * this.moveSenseInfos[i].dist;
                }
            }

            if (this.moveSenseValidCount > 0)
            {
                // Guards against dividing by zero when every valid hit reported zero depth.
                if (sumDist != 0)
                {
                    this.moveSenseOffset /= sumDist;
                }
                this.moveSenseDir = this.moveSenseDir.normalized;
                this.moveSenseDist = this.moveSenseOffset.magnitude;
            }
            else
            {
                // The fallback mimics a contact directly below at the sphere's edge, so
                // moveSenseDist equals the radius.
                this.moveSenseOffset = -Vector3.up * collider.radius;
                this.moveSenseDir = Vector3.up;
                this.moveSenseDist = collider.radius;
            }

            // Debug line from the sensed offset along the direction, drawn for one frame only.
            Debug.DrawLine(moveSenseOffset + collider.transform.position, moveSenseDir + moveSenseOffset + collider.transform.position, Color.red, 0f, false);
        }
    }

}
