/*
 * Gives a uniform gravity: world gravity rotated by this zone's rotation, whatever the point.
 */
using UnityEngine;

namespace Biped
{
    public class GravityPlaneZone : GravityZone
    {
        public override Vector3 CalculateGravity(Vector3 point)
        {
            return transform.rotation * Physics.gravity;
        }
    }
}
