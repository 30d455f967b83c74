/*
 * Pulls toward this zone's position at the magnitude of world gravity; inverseTag reverses this
 * into a push.
 */
using UnityEngine;

namespace Biped
{
    public class GravityPointZone : GravityZone
    {
        public override Vector3 CalculateGravity(Vector3 point)
        {
            Vector3 diff = point - transform.position;

            float defaultG = Physics.gravity.magnitude;
            return -diff.normalized * defaultG * inverseDirection;
        }
    }
}
