/*
 * Pushes a rigidbody away from what it touched. On each tick it reads the averaged contact normal
 * and velocity from the assigned CollisionCollector, converts the normal to world space, and
 * applies an impulse along it. The impulse is scaled by scaleRatio and weakened for short normals.
 * Init must run before ticks, because it caches the Rigidbody that Tick pushes.
 */
using UnityEngine;

namespace Biped
{
    [RequireComponent(typeof(Rigidbody))]
    public class CreatureCollisionBounceHandler : EntityLogicComponent
    {
        public override EntityComponentType ComponentType
        {
            get
            {
                return EntityComponentType.ECT_CreatureCollisionBounceHandler;
            }
        }

        public CollisionCollector collector;

        public float scaleRatio = 2.0f;
        public float clampRatio = 5f;
        private Rigidbody rig;

        public override void Tick(int tickID)
        {
            if (collector != null && collector.CollectCount > 0)
            {
                Vector3 averageNormal = Vector3.zero;
                Vector3 averageVelocity = Vector3.zero;
                collector.GetAverageCollisionInfo(ref averageNormal, ref averageVelocity);

                if (rig)
                {
                    averageNormal = this.rig.transform.TransformVector(averageNormal);

                    // Normals shorter than clampRatio shrink the push in proportion. For example,
                    // magnitude 2.5 with clampRatio 5 gives 0.5, and any magnitude of 5 or more
                    // gives 1. TransformVector also applies the object's scale, so a scaled object
                    // changes this magnitude.
                    float clampBounce = Mathf.Min((averageNormal.magnitude / clampRatio), 1.0f);

                    rig.AddForce(averageNormal.normalized * scaleRatio * clampBounce, ForceMode.Impulse);
                }
                
            }
        }

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            rig = GetComponent<Rigidbody>();
        }

    }
}
