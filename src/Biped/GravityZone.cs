/*
 * Base class for gravity zones. GravityController uses priority to pick one overlapping zone, and
 * inverseTag flips the result's sign through inverseDirection. The default returns world gravity;
 * subclasses override CalculateGravity.
 */
using UnityEngine;

namespace Biped
{
    public abstract class GravityZone : MonoBehaviour
    {
        public int priority;
        public bool inverseTag;
        public float inverseDirection
        {
            get
            {
                if (!inverseTag)
                {
                    return 1f;
                }
                return -1f;
            }
        }

        public virtual Vector3 CalculateGravity(Vector3 point)
        {
            return Physics.gravity * inverseDirection;
        }
    }
}
